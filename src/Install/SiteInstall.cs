/*
 * Deploys a web application into IIS through the ADSI metabase provider, using settings copied
 * from StartUp.mySiteConfig when the object is built. Install first resolves the physical folder
 * with PrepareFilePath, copying the source tree when asked. It then either adds a virtual
 * directory under an existing site (CreateVirDir with RootEntry, GetVirDirs and UpdateDirInfo) or
 * creates a whole new site (CreateWebSite with EnsureSiteAvailable and GetNewWebSiteID). Progress
 * text goes out through the PostMsg delegate via PostBack, and a second argument of true marks the
 * message that ends the run.
 */
using System;
using System.IO;
using System.DirectoryServices;
using System.Text.RegularExpressions;
using System.Collections;

namespace webSetup.Install
{
	/// <summary>
	/// SiteInstall 的摘要说明。部署网站
	/// </summary>
	public class SiteInstall
	{
		/// <summary>
		/// Receives (message, finished) pairs; while it is null, PostBack drops every message.
		/// </summary>
		public PostMsgEventHandler PostMsg = null;//委托
		string _hostname = "localhost";

		/// <summary>
		/// These fields are filled once by the constructor and are all that Install and its helpers
		/// read, so later changes to StartUp.mySiteConfig are not seen by this instance.
		/// </summary>
		string _FilePath;
		bool _boolCopy;
		string _NewFilePath;
		bool _boolUseVirDir;
		/// <summary>
		/// Metabase id of the existing site that receives the virtual directory; it becomes the
		/// last segment of the ADSI path in CreateVirDir.
		/// </summary>
		string _VirDirConfig_SiteNum;
		string _VirDirConfig_VirDir;
		string _NewSiteConfig_SiteName;
		/// <summary>
		/// Port text given to WebSiteInfo for a new site and shown again in the access address
		/// message.
		/// </summary>
		string _NewSiteConfig_SitePort;


		/// <summary>
		/// StartUp.mySiteConfig and its VirDirConfig and NewSiteConfig members must already be set
		/// when a SiteInstall is constructed.
		/// </summary>
		public SiteInstall()
		{
			_FilePath			=  webSetup.Controller.StartUp.mySiteConfig.FilePath;
			_boolCopy			=  webSetup.Controller.StartUp.mySiteConfig.boolCopy;
			_NewFilePath		=  webSetup.Controller.StartUp.mySiteConfig.NewFilePath;
			_boolUseVirDir		=  webSetup.Controller.StartUp.mySiteConfig.boolUseVirDir;
			_VirDirConfig_SiteNum=  webSetup.Controller.StartUp.mySiteConfig.VirDirConfig.SiteNum;
			_VirDirConfig_VirDir=  webSetup.Controller.StartUp.mySiteConfig.VirDirConfig.VirDir;
			_NewSiteConfig_SiteName	=  webSetup.Controller.StartUp.mySiteConfig.NewSiteConfig.SiteName;
			_NewSiteConfig_SitePort	=  webSetup.Controller.StartUp.mySiteConfig.NewSiteConfig.SitePort;
		}


		/// <summary>
		/// 部署网站
		/// </summary>
		public void Install()
		{
			// Filled by PrepareFilePath with the absolute folder that IIS will point at: the copy
			// target when copying, else the source folder.
			string strPath = "";
			if(PrepareFilePath(ref strPath))
			{
				PostBack("实际物理目录【" + strPath + "】");

				// Only one of the two branches runs, and each outcome that returns ends with a
				// message whose finish flag is true.
				if(_boolUseVirDir)//创建Web虚拟目录
				{
					PostBack("开始创建虚拟目录");
					string Port = "";
					bool boolResult = CreateVirDir(_VirDirConfig_SiteNum, _VirDirConfig_VirDir, strPath, ref Port);
					if(boolResult)
					{
						PostBack("虚拟目录【" + _VirDirConfig_VirDir + "】已成功创建");
						
						// Port "80" is left out of the shown address; "8080" gives ":8080" before
						// the directory name.
						string strPort = Port == "80" ? "" : ":" + Port;
						PostBack("可以通过【http://本机地址" + strPort + "/" + _VirDirConfig_VirDir + "/】访问");
						PostBack("如有必要，可到【" + strPath + "】下修改配置文件" , true);
					}
					else
					{
						PostBack("虚拟目录【" + _VirDirConfig_VirDir + "】创建失败" , true);
					}
				}
				else//创建新的Web站点
				{
					PostBack("开始创建全新站点");

					// Only the port, site name and folder are passed; the empty strings fill the
					// other WebSiteInfo arguments, and the BindString built from this object is
					// what CreateWebSite checks for clashes.
					WebSiteInfo mySiteInfo = new WebSiteInfo("",_NewSiteConfig_SitePort,"",_NewSiteConfig_SiteName,strPath);

					//创建
					bool boolResult = CreateWebSite(mySiteInfo);
					if(boolResult)
					{
						PostBack("站点【" + _NewSiteConfig_SiteName + "】已成功创建");
						PostBack("可以通过【http://本机地址:" + _NewSiteConfig_SitePort + "】访问");
						PostBack("如有必要，可到【" + strPath + "】下修改配置文件" , true);
					}
					else
					{
						PostBack("站点【" + _NewSiteConfig_SiteName + "】创建失败" , true);
					}
				}
			}
			else
			{
				// Reached for any false result of PrepareFilePath, after its own message; this is
				// the message that sets the finish flag.
				PostBack("目录拷贝失败" , true);
			}
		}

		/// <summary>
		/// 将目录复制到新的位置
		/// </summary>
		/// <param name="strPath">通过参数返回,实际物理路径</param>
		/// <returns></returns>
		bool PrepareFilePath(ref string strPath)
		{
			// The source folder must exist in both modes.
			if(!Directory.Exists(_FilePath))
			{
				PostBack("目录【" + _FilePath + "】不存在");
				return false;
			}

			//目录拷贝
			if(_boolCopy)
			{
				// The copy target must already exist; only the subfolders below it are created, by
				// CopyFolder.
				if(!Directory.Exists(_NewFilePath))
				{
					PostBack("目录【" + _NewFilePath + "】不存在");
					return false;
				}
				DirectoryInfo targetDir=new DirectoryInfo(_NewFilePath);
				// FullName turns a relative setting into an absolute path, which is what the
				// virtual directory or site Path later receives.
				string newFilePath = targetDir.FullName;

				DirectoryInfo sourceDir=new DirectoryInfo (_FilePath);
				DirectoryInfo[] dirList = sourceDir.GetDirectories();

				//复制文件夹
				PostBack("开始拷贝文件到【" + newFilePath + "】");
				// Each top-level subfolder is copied recursively first, then the top-level files;
				// copies overwrite files of the same name, and files in the target that the source
				// lacks stay in place.
				foreach(DirectoryInfo d in dirList)
				{
					// Path.Combine adds no second separator after a drive root "D:\" and keeps a
					// share's leading "\\".
					string destination = Path.Combine(newFilePath, d.Name);
					CopyFolder(d.FullName, destination);
				}

				//复制文件
				string[] fileList = Directory.GetFiles(sourceDir.FullName);
				foreach(string f in fileList)
				{
					string  destinationFileName  = Path.Combine(newFilePath, Path.GetFileName(f));
					File.Copy(f, destinationFileName , true);
				}

				PostBack("文件复制完毕");
				// strPath is set only after every copy has returned.
				strPath = newFilePath;
			}
			else
			{
				DirectoryInfo sourceDir=new DirectoryInfo(_FilePath);
				// Without copying, IIS is pointed at the source folder itself, made absolute.
				strPath = sourceDir.FullName;
			}

			return true;
		}

		/// <summary>
		/// 复制目录及其目录下所有的子文件夹、文件。
		/// </summary>
		/// <param name="strFromPath">要复制的文件夹路径</param>
		/// <param name="strToPath">目标文件夹路径</param>
		void CopyFolder(string strFromPath, string strToPath)
		{
			//如果目标路径不存在，则创建目标路径。
			if( !Directory.Exists(strToPath) )
			{
				// Creates each level of the target tree as the recursion reaches it.
				Directory.CreateDirectory(strToPath);
			}
			//将原目录下的所有文件复制到目标路径下。如果目标路径下已有同名文件，则直接覆盖。
			string[] strFileNames = Directory.GetFiles(strFromPath);	//得到原目录下的所有文件
			for( int i=0; i<strFileNames.Length; i++ )
			{
				// The file name is taken by Path.GetFileName, e.g. "C:\a\b.txt" gives "b.txt".
				string strName = Path.Combine(strToPath, Path.GetFileName(strFileNames[i]));
				File.Copy(strFileNames[i], strName, true);
			}

			//迭代，将原目录下的所有文件夹下的文件复制到目标路径下。
			DirectoryInfo dirInfo = new DirectoryInfo(strFromPath);	//获得原目录信息。
			DirectoryInfo[] dirInfoArray = dirInfo.GetDirectories();//获取原目录下的所有文件夹信息。
			for( int i=0; i<dirInfoArray.Length; i++ )
			{
				string strDir = Path.Combine(strToPath, dirInfoArray[i].Name);
				CopyFolder(dirInfoArray[i].FullName, strDir);
			}
		}
		#region 虚拟目录操作

		/// <summary>
		/// 创建虚拟目录
		/// </summary>
		/// <param name="strSiteNum">网站编号</param>
		/// <param name="strVirDir">虚拟目录名称</param>
		/// <param name="strPath">实际路径</param>
		/// <param name="strPort">端口</param>
		/// <returns></returns>
		bool CreateVirDir(string strSiteNum,string strVirDir,string strPath, ref string strPort)
		{
			// Only these five fields are set here; the rest keep what the VirtualDirectory
			// constructor gives, and UpdateDirInfo later writes all of them to the metabase.
			VirtualDirectory vdir = new VirtualDirectory(strVirDir);//设置虚拟目录默认属性
			vdir.Name = strVirDir;
			vdir.Path = strPath;
			vdir.AppFriendlyName = strVirDir;
			vdir.AccessWrite = false;
			vdir.AccessScript = true;

			string site = string.Format("IIS://{0}/w3svc/{1}", _hostname, strSiteNum );
			DirectoryEntry siteEntry = new DirectoryEntry(site);
			// The new directory goes under the site's "root" virtual directory when one is found,
			// so it appears as /name/ of that site.
			DirectoryEntry rootEntry = RootEntry(siteEntry);

			//判断虚拟目录是否已存在
			VirtualDirectories dirs = GetVirDirs(rootEntry.Children);
			// The lookup uses the name-keyed snapshot from GetVirDirs; a match stops the method
			// before anything is written.
			if(dirs.Contains(vdir.Name))
			{
				PostBack("虚拟目录已存在于选中站点之中");
				return false;
			}
			// Order matters: the entry is added, made an application with AppCreate and committed,
			// and only then are its properties written by UpdateDirInfo, which commits again.
			DirectoryEntry newvdir = rootEntry.Children.Add(vdir.Name,"IIsWebVirtualDir");
			newvdir.Invoke("AppCreate",true);//创建应用程序
			newvdir.CommitChanges();
			rootEntry.CommitChanges();
			UpdateDirInfo(newvdir, vdir);
			// ServerBindings is read from the site entry, not from root; the regex drops the
			// colons around the port, e.g. ":8080:" becomes "8080", which Install compares with
			// "80".
			strPort = siteEntry.Properties["ServerBindings"].Value.ToString();
			strPort = Regex.Replace(strPort, ":(?<port>\\d+):", "${port}");
			return true;
		}

		/// <summary>
		/// 取Root节点
		/// </summary>
		/// <param name="siteEntry"></param>
		/// <returns></returns>
		private DirectoryEntry RootEntry(DirectoryEntry siteEntry)
		{
			// Starts from the site entry, so a site with no "root" child returns the site entry
			// itself; the name match ignores case.
			DirectoryEntry de = siteEntry;
			foreach(DirectoryEntry child in siteEntry.Children)
			{
				if(child.SchemaClassName == "IIsWebVirtualDir")//找站点下面的子目录
				{
					if(child.Name.ToLower() == "root")
					{
						de = child;
					}
				}
			}
			return de;
		}

		/// <summary>
		/// 取传入目录的子目录
		/// </summary>
		/// <param name="des"></param>
		/// <returns></returns>
		VirtualDirectories GetVirDirs(DirectoryEntries des)
		{
			// Builds a collection keyed by name from the IIsWebVirtualDir children only, reading
			// the first value of each metabase property; CreateVirDir uses only its keys.
			VirtualDirectories dirs = new VirtualDirectories();
			foreach(DirectoryEntry child in des)
			{
				if(child.SchemaClassName == "IIsWebVirtualDir")//找站点下面的子目录
				{
					VirtualDirectory _dir = new VirtualDirectory();
					_dir.Name = child.Name;
					_dir.AccessRead = (bool)child.Properties["AccessRead"][0];
					_dir.AccessExecute = (bool)child.Properties["AccessExecute"][0];
					_dir.AccessWrite = (bool)child.Properties["AccessWrite"][0];

					_dir.AnonymousUserName = (string)child.Properties["AnonymousUserName"][0];
					_dir.AnonymousUserPass = (string)child.Properties["AnonymousUserPass"][0];

					//身份验证
					_dir.AuthBasic = (bool)child.Properties["AuthBasic"][0];
					_dir.AuthNTLM = (bool)child.Properties["AuthNTLM"][0];

					_dir.ContentIndexed = (bool)child.Properties["ContentIndexed"][0];
					//文档
					_dir.EnableDefaultDoc = (bool)child.Properties["EnableDefaultDoc"][0];
					//目录浏览
					_dir.EnableDirBrowsing = (bool)child.Properties["EnableDirBrowsing"][0];

					//安全通道
					_dir.AccessSSL = (bool)child.Properties["AccessSSL"][0];
					_dir.AccessScript = (bool)child.Properties["AccessScript"][0];

					_dir.Path = (string)child.Properties["Path"][0];
					_dir.flag = 0;
					//IIS默认文档
					_dir.DefaultDoc = (string)child.Properties["DefaultDoc"][0];
					//IIS应用程序名
					_dir.AppFriendlyName = (string)child.Properties["AppFriendlyName"][0];

					dirs.Add(_dir.Name, _dir);
				}		
			}
			return dirs;
		}
		/// <summary>
		/// 更新虚拟目录
		/// </summary>
		/// <param name="de"></param>
		/// <param name="vd"></param>
		void UpdateDirInfo(DirectoryEntry de, VirtualDirectory vd)
		{
			// Writes every field of vd over the first value of the matching property, including
			// the Path and friendly name set by CreateVirDir, and saves them all with the one
			// CommitChanges at the end.
			de.Properties["AnonymousUserName"][0] = vd.AnonymousUserName;
			de.Properties["AnonymousUserPass"][0] = vd.AnonymousUserPass;
			//必需属性
			de.Properties["AccessRead"][0] = vd.AccessRead;
			de.Properties["AccessExecute"][0] = vd.AccessExecute;
			de.Properties["AccessWrite"][0] = vd.AccessWrite;
			//身份验证
			de.Properties["AuthBasic"][0] = vd.AuthBasic;
			de.Properties["AuthNTLM"][0] = vd.AuthNTLM;
			
			de.Properties["ContentIndexed"][0] = vd.ContentIndexed;
			//文档
			de.Properties["EnableDefaultDoc"][0] = vd.EnableDefaultDoc;
			//目录浏览
			de.Properties["EnableDirBrowsing"][0] = vd.EnableDirBrowsing;
			
			//安全通道
			de.Properties["AccessSSL"][0] = vd.AccessSSL;
			de.Properties["AccessScript"][0] = vd.AccessScript;

			de.Properties["DefaultDoc"][0] = vd.DefaultDoc;
			de.Properties["Path"][0] = vd.Path;
			de.Properties["AppFriendlyName"][0] = vd.AppFriendlyName;

			de.CommitChanges();
		}
		#endregion


		#region 站点方式

		/// <summary>
		/// 创建站点
		/// </summary>
		/// <param name="siteInfo">站点信息</param>
		/// <returns></returns>
		bool CreateWebSite(WebSiteInfo siteInfo)
		{
			// An exact text match of the binding on any existing site stops creation before any
			// metabase change.
			if (!EnsureSiteAvailable(siteInfo.BindString))
			{
				PostBack("已经有了这样的网站了【" + siteInfo.BindString + "】");
				
				return false;
			}
			string site = string.Format("IIS://{0}/w3svc", _hostname);
			DirectoryEntry siteEntry = new DirectoryEntry(site);
			//create a new Web Site here:
			string newWebSiteID = GetNewWebSiteID();
			// The site is committed right after Add so it exists before ServerBindings and
			// ServerComment are set, which then need their own commit.
			DirectoryEntry newSite=siteEntry.Children.Add(newWebSiteID,"IIsWebServer");

			//commit change
			newSite.CommitChanges();
			newSite.Properties["ServerBindings"].Value = siteInfo.BindString;
			newSite.Properties["ServerComment"].Value = siteInfo.CommentOfWebSite;

			//commit change
			newSite.CommitChanges();

			// Each new site gets a "root" virtual directory; its Path is the folder the site
			// serves.
			DirectoryEntry rootDir = newSite.Children.Add("root","IIsWebVirtualDir");

			//commit change
			rootDir.CommitChanges();

			//set web root dir to this root
			//set dir info
			rootDir.Properties["Path"].Value = siteInfo.WebPath;

			// AppCreate runs after Path is set; the friendly name and access values below are
			// written afterwards and are saved only by the final CommitChanges.
			rootDir.Invoke("AppCreate",true);//创建应用程序
			rootDir.CommitChanges();

			rootDir.Properties["AppFriendlyName"][0]="Default Application"; //IIS应用程序名
			rootDir.Properties["AccessRead"][0] = true;
			rootDir.Properties["AccessWrite"][0]= false;
			rootDir.Properties["AccessScript"][0] = true;
			rootDir.Properties["AspEnableParentPaths"][0] = true;
			//commit changes
			rootDir.CommitChanges();

			return true;
		}

    
		// return true if no site uses this bind string
		private bool EnsureSiteAvailable(string bindStr)
		{
		
			string site = string.Format("IIS://{0}/w3svc", _hostname);
			DirectoryEntry siteEntry = new DirectoryEntry(site);

			// Only IIsWebServer children count, and sites with no ServerBindings value are
			// skipped; the comparison is on the value's ToString text.
			foreach(DirectoryEntry child in siteEntry.Children)
			{
				if(child.SchemaClassName == "IIsWebServer")//正在运行的和暂停的
				{
					if(child.Properties["ServerBindings"].Value != null )
						if(child.Properties["ServerBindings"].Value.ToString() == bindStr)
						{
							return false;
						}
				}
			}
			return true;
		}
		private string GetNewWebSiteID()
		{
			ArrayList existIds=new ArrayList();

			string site = string.Format("IIS://{0}/w3svc", _hostname);
			DirectoryEntry siteEntry = new DirectoryEntry(site);
			foreach(DirectoryEntry child in siteEntry.Children)
			{
				if(child.SchemaClassName == "IIsWebServer")
				{
					//获取当前网站站点
					// Site names are assumed to be numeric; a non-numeric name throws
					// FormatException.
					existIds.Add  (Convert.ToInt32( child.Name)); 
				}
			}
			// After sorting, initInt moves up while it equals the next id, giving the smallest
			// unused id from 1: ids 1, 2, 4 give 3; ids 2, 3 give 1; no sites give 1.
			existIds.Sort(); 
			int initInt=1; 
			foreach(int val in existIds)
			{
				if(initInt==val) 
				{
					initInt++; 
				} 
			}
		
			return initInt.ToString();
		}
		#endregion

		/// <summary>
		/// 回发,传递进度信息
		/// </summary>
		/// <param name="str"></param>
		private void PostBack(string str)
		{
			// The one-argument form posts a progress line with the finish flag false.
			PostBack(str, false);
		}
		/// <summary>
		/// 回发,传递进度信息
		/// </summary>
		/// <param name="str"></param>
		/// <param name="boolF"></param>
		private void PostBack(string str,bool boolF)
		{
			// The handler runs on the thread that called Install, which for InstallForm is a
			// worker thread.
			if(PostMsg != null)
			{
				PostMsg(str,boolF);//调用
			}
		}
	}
}
