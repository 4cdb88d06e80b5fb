/*
 * Installs the SQL Server database either by running a script file or by attaching existing mdf
 * and ldf files, with settings copied from StartUp.mySqlConfig at construction. Install picks the
 * mode; ExecuteScriptFile splits the script into batches on GO lines and fills placeholders
 * through ReplaceConfig before ExecuteCommand runs them, while ExecuteMdfLdf optionally copies the
 * files and then calls ExecuteAppend. Both paths share one lazily created connection to master,
 * opened and closed around each run. Progress goes out through PostMsg, with the finish flag set
 * on Install's last message.
 */
using System;
using System.IO;
using System.Data.SqlClient;
using System.Collections;

namespace webSetup.Install
{
	/// <summary>
	/// SqlInstall 的摘要说明。部署Sql数据库的类.
	/// </summary>
	public class SqlInstall
	{
		public PostMsgEventHandler PostMsg = null;
		private SqlConnection _conn;
		/// <summary>
		/// SQL login with the configured user and password; the initial catalog is master, so a
		/// script or attach can create a database that does not exist yet.
		/// </summary>
		private string ConnString
		{
			get
			{
				return string.Format("packet size=4096;data source={0};user id={1};password={2};persist security info=False;initial catalog=master",
					_DataSource , _UserID, _PassWord);
			}
		}
		/// <summary>
		/// Created on first use and reused; each caller opens it and closes it in a finally block,
		/// so it is closed between runs.
		/// </summary>
		private SqlConnection Connection
		{
			get
			{
				if(_conn == null)
					_conn = new SqlConnection(ConnString);
				return _conn;
			}
		}	
		
		string _DataSource;
		string _UserID;
		string _PassWord;
		bool _boolUseScript;
		string _SqlScriptConfig_SqlScript;
		string _SqlScriptConfig_DataBase;
		string _SqlScriptConfig_DataBasePath;
		string _SqlAppendConfig_SqlMdf;
		string _SqlAppendConfig_SqlLdf;
		string _SqlAppendConfig_DataBase;
		bool _SqlAppendConfig_boolCopy;
		string _SqlAppendConfig_NewDataBasePath;
		/// <summary>
		/// StartUp.mySqlConfig and its SqlScript and SqlAppend members must be set before a
		/// SqlInstall is constructed.
		/// </summary>
		public SqlInstall()
		{
			_DataSource						= webSetup.Controller.StartUp.mySqlConfig.DataSource;
			_UserID							= webSetup.Controller.StartUp.mySqlConfig.UserID;
			_PassWord						= webSetup.Controller.StartUp.mySqlConfig.PassWord;
			_boolUseScript					= webSetup.Controller.StartUp.mySqlConfig.boolUseScript;
			_SqlScriptConfig_SqlScript		= webSetup.Controller.StartUp.mySqlConfig.SqlScript.SqlScript;
			_SqlScriptConfig_DataBase		= webSetup.Controller.StartUp.mySqlConfig.SqlScript.DataBase;
			_SqlScriptConfig_DataBasePath	= webSetup.Controller.StartUp.mySqlConfig.SqlScript.DataBasePath;
			_SqlAppendConfig_SqlMdf			= webSetup.Controller.StartUp.mySqlConfig.SqlAppend.SqlMdf;
			_SqlAppendConfig_SqlLdf			= webSetup.Controller.StartUp.mySqlConfig.SqlAppend.SqlLdf;
			_SqlAppendConfig_DataBase		= webSetup.Controller.StartUp.mySqlConfig.SqlAppend.DataBase;
			_SqlAppendConfig_boolCopy		= webSetup.Controller.StartUp.mySqlConfig.SqlAppend.boolCopy;
			_SqlAppendConfig_NewDataBasePath= webSetup.Controller.StartUp.mySqlConfig.SqlAppend.NewDataBasePath;
		}

		/// <summary>
		/// 部署Sql数据库
		/// </summary>
		public void Install()
		{
			bool boolResult = false;
			// Either branch ends with one message whose flag is true, reporting the helper's
			// result.
			if(_boolUseScript)
			{
				PostBack("开始加载SQL脚本文件进行数据库安装...", false);
				boolResult = ExecuteScriptFile(_SqlScriptConfig_SqlScript);
				if(boolResult)
				{
					PostBack("SQL数据库成功安装完毕" , true);
				}
				else
				{
					PostBack("SQL数据库安装失败" , true);
				}
			}
			else
			{
				PostBack("开始附加数据文件进行Sql数据库安装...", false);
				boolResult = ExecuteMdfLdf(_SqlAppendConfig_SqlMdf,_SqlAppendConfig_SqlLdf);
				if(boolResult)
				{
					PostBack("SQL数据库成功安装完毕" , true);
				}
				else
				{
					PostBack("SQL数据库安装失败" , true);
				}
			}
		}

		#region 脚本方式
		/// <summary>
		/// 剥离GO
		/// </summary>
		/// <param name="strScriptFile"></param>
		private bool ExecuteScriptFile(string strScriptFile)
		{
			if(!File.Exists(strScriptFile))
			{
				PostBack("没有找文件【" + strScriptFile + "】" , false);
				return false;
			}

			//判断数据文件存不存在
			if(!Directory.Exists(_SqlScriptConfig_DataBasePath))
			{
				PostBack("目录【" + _SqlScriptConfig_DataBasePath + "】不存在" , false);
				return false;
			}
			// The field itself is overwritten with the absolute folder, so ReplaceConfig inserts
			// that full path into the script.
			FileInfo fi = new FileInfo(_SqlScriptConfig_DataBasePath);
			_SqlScriptConfig_DataBasePath = fi.FullName;

			StreamReader sr = File.OpenText(strScriptFile);//读取脚本文件
			ArrayList varSqlList = new ArrayList();			//varSqlList保存每一个Sql语句
			string varSql = "";
			string strline = "";
			// Lines are collected into one batch until a GO line, joined with CRLF; e.g. "CREATE
			// DATABASE x", "GO", "USE x" yield two batches, the second added after the loop.
			while(sr.Peek() > -1)
			{
				strline = sr.ReadLine();
				// Only a truly empty line is dropped; a line of spaces stays in the batch.
				if (strline == "")
				{
					continue;
				}
				// Only a line that is exactly "GO" (upper case, no spaces) splits batches.
				if(strline != "GO")
				{
					varSql += strline;
					varSql += "\r\n";
				}
				else
				{
					// Placeholders are filled per batch, as each batch is closed.
					varSql = ReplaceConfig(varSql);//修改脚本
					varSqlList.Add(varSql);
					varSql = "";
				}
			}
			sr.Close();
			//最后一个GO之后的语句
			if(varSql.Trim() != "")
			{
				varSqlList.Add(ReplaceConfig(varSql));
			}

			PostBack("SQL脚本文件加载完毕",false);

			// An error from any batch or from opening the connection becomes a posted message and
			// a false result.
			try
			{
				ExecuteCommand(varSqlList);
			}
			catch(Exception ee)
			{
				PostBack(ee.Message , false);
				return false;
			}
			return true;
		}
		/// <summary>
		/// 执行sql
		/// </summary>
		/// <param name="varSqlList">Sql字符串列表</param>
		private void ExecuteCommand(ArrayList varSqlList)
		{
			// Batches run in order on the same open connection, so a USE in one batch carries over
			// to the later ones.
			Connection.Open();
			SqlCommand cmd = new SqlCommand();
			cmd.Connection = Connection;
			try
			{
				// The first failing batch stops the loop; its exception reaches ExecuteScriptFile,
				// which reports failure.
				foreach (string varSql in varSqlList)
				{
					cmd.CommandText = varSql;
					cmd.ExecuteNonQuery();
				}
			}
			finally
			{
				Connection.Close();
			}
		}

		/// <summary>
		/// 替换脚本配置
		/// </summary>
		/// <param name="str"></param>
		/// <returns></returns>
		private string ReplaceConfig(string str)
		{
			//替换新数据库名
			str = str.Replace("{webSetup_DataBase}", _SqlScriptConfig_DataBase);
			//替换数据库文件存放目录
			str = str.Replace("{webSetup_DataBasePath}", _SqlScriptConfig_DataBasePath);
			// Plain text replacement of both placeholders; "{webSetup_DataBase}" with its closing
			// brace is not part of "{webSetup_DataBasePath}", so the order of the two replacements
			// does not change the result.
			return str;
		}
		#endregion
		
		#region 附加方式
		private bool ExecuteMdfLdf(string strMdf, string strLdf)
		{
			// Both files must exist; their paths are then made absolute, since they are sent to
			// the server as text.
			if(!File.Exists(strMdf))
			{
				PostBack("在位置【" + strMdf + "】没有找到 数据文件" , false);
				return false;
			}
			if(!File.Exists(strLdf))
			{
				PostBack("在位置【" + strLdf + "】没有找到 事务日志" , false);
				return false;
			}

			FileInfo fileMdf = new FileInfo(strMdf);
			strMdf = fileMdf.FullName;
			FileInfo fileLdf = new FileInfo(strLdf);
			strLdf = fileLdf.FullName;

			//目录拷贝
			if(_SqlAppendConfig_boolCopy)
			{
				// The target folder must already exist; the copies overwrite files of the same
				// name, and attach then uses the copies, not the originals.
				if(!Directory.Exists(_SqlAppendConfig_NewDataBasePath))
				{
					PostBack("目录【" + _SqlAppendConfig_NewDataBasePath + "】不存在" , false);
					return false;
				}
				DirectoryInfo targetDir=new DirectoryInfo(_SqlAppendConfig_NewDataBasePath);
				string newFilePath = targetDir.FullName;

				string destinationMdfName	= Path.Combine(newFilePath, Path.GetFileName(strMdf));
				string destinationLdfName	= Path.Combine(newFilePath, Path.GetFileName(strLdf));
				File.Copy(strMdf, destinationMdfName, true);
				File.Copy(strLdf, destinationLdfName, true);
				PostBack("数据文件和事务日志已拷贝到【" + newFilePath + "】",false);

				try
				{
					ExecuteAppend(destinationMdfName,destinationLdfName);
				}
				catch(Exception ee)
				{
					PostBack(ee.Message,false);
					return false;
				}
			}
			else
			{
				try
				{
					ExecuteAppend(strMdf,strLdf);
				}
				catch(Exception ee)
				{
					PostBack(ee.Message,false);
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// Attaches the two files as a new database with sp_attach_db in master, on the shared
		/// connection.
		/// </summary>
		private void ExecuteAppend(string strMdf, string strLdf)
		{
			Connection.Open();
			SqlCommand cmd = new SqlCommand();
			cmd.Connection = Connection;
			try
			{
				// The database name and file paths go in as parameters, so they are never
				// spliced into the SQL text. A failure reaches the caller, which reports it.
				string sql = "use master  EXEC sp_attach_db @dbname = @dbname, @filename1 = @filename1,  @filename2 = @filename2";
				cmd.CommandText = sql;
				cmd.Parameters.AddWithValue("@dbname", _SqlAppendConfig_DataBase ?? string.Empty);
				cmd.Parameters.AddWithValue("@filename1", strMdf ?? string.Empty);
				cmd.Parameters.AddWithValue("@filename2", strLdf ?? string.Empty);
				cmd.ExecuteNonQuery();
			}
			finally
			{
				Connection.Close();
			}
		}
		#endregion

		/// <summary>
		/// 回发,传递进度信息
		/// </summary>
		/// <param name="str"></param>
		/// <param name="boolF"></param>
		private void PostBack(string str,bool boolF)
		{
			if(PostMsg != null)
			{
				PostMsg(str,boolF);//调用
			}
		}
	}
}
