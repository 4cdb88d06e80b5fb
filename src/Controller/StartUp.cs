/*
 * Program entry and page switcher. Init loads the settings file, and Config_Loaded copies its
 * three parts into the static fields. Init then builds every wizard page and returns the license
 * page for Main to run. The pages are created after loading because FormBase reads myUIConfig in
 * its constructor. All state lives in statics, so calling Init again replaces the settings and
 * every page.
 */
using System;
using System.IO;
using System.Windows.Forms;
using webSetup.Controller.Struct;
using webSetup.UI;

namespace webSetup.Controller
{
	/// <summary>
	/// 程序入口：加载配置，创建各步骤窗体，负责窗体切换。
	/// </summary>
	public class StartUp
	{
		public static SqlServerConfig	mySqlConfig;
		public static WebSiteConfig		mySiteConfig;
		public static UIConfig			myUIConfig;
		/// <summary>  是否安装数据库   </summary>
		public static bool boolInstall_Sql = true;
		/// <summary>  是否部署站点   </summary>
		public static bool boolInstall_Site = true;

		public static LicenseForm	myForm_License;
		public static SqlForm_Conn	myForm_SqlConn;
		public static SqlForm_File	myForm_SqlFile;
		public static SiteForm_Type	myForm_SiteType;
		public static ReadyForm		myForm_Ready;
		public static InstallForm	myForm_Install;

		/// <summary>
		/// 应用程序的主入口点。
		/// </summary>
		[STAThread]
		static void Main()
		{
			Application.Run(Init(Path.Combine(Application.StartupPath, "webSetup.xml")));
		}

		/// <summary>
		/// 加载配置文件，创建全部窗体，返回第一个窗体
		/// </summary>
		public static Form Init(string strConfigFile)
		{
			LoadConfigControl myLoad = new LoadConfigControl();
			myLoad.ConfigLoaded += new ConfigLoadedEventHandler(Config_Loaded);
			myLoad.Load(strConfigFile);

			myForm_License	= new LicenseForm();
			myForm_SqlConn	= new SqlForm_Conn();
			myForm_SqlFile	= new SqlForm_File();
			myForm_SiteType	= new SiteForm_Type();
			myForm_Ready	= new ReadyForm();
			myForm_Install	= new InstallForm();

			myForm_License.LoadLicenseTXT();
			myForm_SiteType.SiteBinding();
			return myForm_License;
		}

		private static void Config_Loaded(ConfigLoadedEventArgs e)
		{
			mySqlConfig		= e.SqlServerConfig;
			mySiteConfig	= e.WebSiteConfig;
			myUIConfig		= e.UIConfig;
		}

		/// <summary>
		/// 在原窗体的位置显示新窗体，隐藏原窗体
		/// </summary>
		public static void ExchangeForm(Form from, Form to)
		{
			// Manual placement puts the new page where the old one sits, even if the user moved
			// it. Show comes before Hide so the next page is up before the current one goes.
			to.StartPosition = FormStartPosition.Manual;
			to.Location = from.Location;
			to.Show();
			from.Hide();
		}
	}
}
