/*
 * Tests the SQL connection check and both install modes, script and attach, against the server
 * given by SQLSERVER_PORT and SQLSERVER_PASSWORD. Each test gets its own database name from
 * Wizard. Install runs SqlInstall directly and gathers its messages, and results are checked from
 * that log and from the files left on disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Mono.Data.Sqlite;
using webSetup.Controller;
using webSetup.Install;
using Xunit;

namespace webSetup.Tests
{
	/// <summary>
	/// The connection test and both database installs, against the SQL Server stand-in that
	/// tests/run starts.
	/// </summary>
	public class SqlTests : Wizard
	{
		public SqlTests()
		{
			UseSqlStandIn();
		}

		[Fact]
		public void TestConnectionShowsSuccessOrTheServersMessage()
		{
			Form conn = GoToSqlConn();
			Set(conn, "textBox_DataSource", DataSource);
			Set(conn, "textBox_PassWord", Password);
			Assert.EndsWith("】 SQL连接成功", TestConnection(conn));
			Set(conn, "textBox_PassWord", "wrong");
			Assert.Contains("Login failed for user 'sa'.", TestConnection(conn));
		}

		[Fact]
		public void ScriptInstallRunsEveryBatchWithTheNameAndFolderReplaced()
		{
			string folder = NewDir("data");
			// The script uses both placeholders, and its last statement has no closing GO yet must
			// still run, as the row read back below proves.
			UseScript(folder, "CREATE DATABASE [{webSetup_DataBase}] ON (NAME = d, FILENAME = '{webSetup_DataBasePath}\\d.mdf')"
				+ " LOG ON (NAME = d_log, FILENAME = '{webSetup_DataBasePath}\\d_log.ldf')\r\nGO\r\n\r\n"
				+ "USE [{webSetup_DataBase}]\r\nCREATE TABLE news (id int, title nvarchar(50))\r\nGO\r\n"
				+ "INSERT INTO news VALUES (1, 'after the last GO')\r\n");
			List<string> log = Install();
			Assert.Equal(new[] { "开始加载SQL脚本文件进行数据库安装...", "SQL脚本文件加载完毕", "SQL数据库成功安装完毕" }, log);
			// The log file landing in the chosen folder shows the folder placeholder was replaced.
			Assert.True(File.Exists(Path.Combine(folder, "d_log.ldf")));
			using (SqliteConnection db = new SqliteConnection("Data Source=" + Path.Combine(folder, "d.mdf")))
			{
				db.Open();
				Assert.Equal("after the last GO", new SqliteCommand("select title from news where id = 1", db).ExecuteScalar());
			}
		}

		[Fact]
		public void AFailingBatchIsReportedAsFailure()
		{
			// CREATE TABLE ( is invalid, so the second batch fails, and the server's error becomes
			// the next-to-last message.
			UseScript(NewDir("data"), "CREATE DATABASE [{webSetup_DataBase}]\r\nGO\r\nUSE [{webSetup_DataBase}]\r\nCREATE TABLE (\r\nGO\r\n");
			List<string> log = Install();
			Assert.Contains("syntax error", log[log.Count - 2]);
			Assert.Equal("SQL数据库安装失败", log.Last());
		}

		[Fact]
		public void AttachCopiesTheFilesAndRefusesANameTaken()
		{
			string from = NewDir("from"), to = NewDir("to");
			File.WriteAllText(Path.Combine(from, "site.mdf"), "");
			File.WriteAllText(Path.Combine(from, "site_log.ldf"), "");
			StartUp.mySqlConfig.boolUseScript = false;
			StartUp.mySqlConfig.SqlAppend.SqlMdf = Path.Combine(from, "site.mdf");
			StartUp.mySqlConfig.SqlAppend.SqlLdf = Path.Combine(from, "site_log.ldf");
			StartUp.mySqlConfig.SqlAppend.DataBase = DataBase;
			StartUp.mySqlConfig.SqlAppend.boolCopy = true;
			StartUp.mySqlConfig.SqlAppend.NewDataBasePath = to;
			// With boolCopy set, both files end up copied into the new folder.
			Assert.Equal("SQL数据库成功安装完毕", Install().Last());
			Assert.True(File.Exists(Path.Combine(to, "site.mdf")));
			Assert.True(File.Exists(Path.Combine(to, "site_log.ldf")));

			// Attaching again under the same name is refused with the server's own message.
			List<string> log = Install();
			Assert.Contains("Database '" + DataBase + "' already exists.", log[log.Count - 2]);
			Assert.Equal("SQL数据库安装失败", log.Last());
		}

		/// <summary>
		/// Clicks the connection test. Next is disabled while it runs, and the helper waits for the
		/// test button to return. Recording the label change lets the caller check which thread
		/// wrote the result.
		/// </summary>
		static string TestConnection(Form conn)
		{
			Label msg = Get<Label>(conn, "label_Msg");
			msg.Text = "";
			int thread = 0;
			EventHandler changed = delegate { thread = Thread.CurrentThread.ManagedThreadId; };
			msg.TextChanged += changed;
			Click(conn, "button_ConnTest");
			Assert.False(Get<Button>(conn, "button_Next").Enabled);
			WaitFor(() => Get<Button>(conn, "button_ConnTest").Enabled);
			msg.TextChanged -= changed;
			// The check runs on a worker thread; its result is shown on the form's thread.
			Assert.Equal(Thread.CurrentThread.ManagedThreadId, thread);
			return msg.Text;
		}

		/// <summary>
		/// Runs SqlInstall.Install directly and returns its posted messages in order.
		/// </summary>
		static List<string> Install()
		{
			List<string> log = new List<string>();
			SqlInstall sql = new SqlInstall();
			sql.PostMsg += delegate(string msg, bool finish) { log.Add(msg); };
			sql.Install();
			return log;
		}
	}
}
