/*
 * Tests site deployment against a temporary metabase file. Each test builds a site folder with
 * Web.config and a nested bin file, and asks for it to be copied to a new folder, by default as
 * virtual directory shop on site 1. Install runs SiteInstall directly and collects its messages,
 * which are checked alongside the metabase as read back through DirectoryEntry.
 */
using System.Collections.Generic;
using System.DirectoryServices;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using webSetup.Controller;
using webSetup.Install;
using Xunit;

namespace webSetup.Tests
{
	/// <summary>
	/// Site deployment through the IIS stand-in's metabase, and the Install page that runs both parts.
	/// </summary>
	public class InstallTests : Wizard
	{
		readonly string NewPath;

		public InstallTests()
		{
			string site = NewDir("site");
			NewPath = NewDir("new");
			File.WriteAllText(Path.Combine(site, "Web.config"), "<configuration/>");
			Directory.CreateDirectory(Path.Combine(site, "bin", "x"));
			File.WriteAllText(Path.Combine(site, "bin", "x", "site.dll"), "dll");
			StartUp.mySiteConfig.FilePath = site;
			StartUp.mySiteConfig.boolCopy = true;
			StartUp.mySiteConfig.NewFilePath = NewPath;
			UseVirDir("1", "shop");
		}

		[Fact]
		public void VirtualDirectoryIsCopiedAndCreatedUnderTheSiteRootAndADuplicateRefused()
		{
			// The sixth message gives the address. The copy must keep nested folders, as the
			// bin/x/site.dll check shows.
			Assert.Equal("可以通过【http://本机地址/shop/】访问", Install()[5]);
			Assert.Equal("<configuration/>", File.ReadAllText(Path.Combine(NewPath, "Web.config")));
			Assert.Equal("dll", File.ReadAllText(Path.Combine(NewPath, "bin", "x", "site.dll")));
			DirectoryEntry dir = new DirectoryEntry("IIS://localhost/w3svc/1/root/shop");
			Assert.Equal("IIsWebVirtualDir", dir.SchemaClassName);
			Assert.Equal(NewPath, dir.Properties["Path"].Value);
			// Scripts run there, so web clients get no write access.
			Assert.Equal(false, dir.Properties["AccessWrite"].Value);
			Assert.Equal("shop", dir.Properties["AppFriendlyName"].Value);
			Assert.NotNull(dir.Properties["AppRoot"].Value);

			// A second run on the same metabase finds shop present, so everything from the fifth
			// message on is the refusal and the failure.
			Assert.Equal(new[] { "虚拟目录已存在于选中站点之中", "虚拟目录【shop】创建失败" }, Install().Skip(4));
		}

		[Fact]
		public void NewSiteTakesTheSmallestFreeIdAndADuplicateBindingIsRefused()
		{
			// Turning off boolUseVirDir switches to creating a new site. The seed metabase holds
			// site 1, so 2 is the smallest free id.
			StartUp.mySiteConfig.boolUseVirDir = false;
			StartUp.mySiteConfig.NewSiteConfig.SiteName = "shop";
			StartUp.mySiteConfig.NewSiteConfig.SitePort = "8081";
			Assert.Contains("可以通过【http://本机地址:8081】访问", Install());
			DirectoryEntry site = new DirectoryEntry("IIS://localhost/w3svc/2");
			Assert.Equal("IIsWebServer", site.SchemaClassName);
			Assert.Equal(":8081:", site.Properties["ServerBindings"].Value);
			Assert.Equal("shop", site.Properties["ServerComment"].Value);
			DirectoryEntry root = new DirectoryEntry("IIS://localhost/w3svc/2/root");
			Assert.Equal(NewPath, root.Properties["Path"].Value);
			Assert.Equal(false, root.Properties["AccessWrite"].Value);

			Assert.Equal(new[] { "已经有了这样的网站了【:8081:】", "站点【shop】创建失败" }, Install().Skip(4));

			// A virtual directory on the new site is reached through its port.
			UseVirDir("2", "api");
			Assert.Contains("可以通过【http://本机地址:8081/api/】访问", Install());
		}

		[Fact]
		public void InstallPageLogsBothPartsAndFinishesAfterBoth()
		{
			// Both parts run here: the script only creates the database, which gives three Sql log
			// lines beside seven Site lines.
			UseSqlStandIn();
			UseScript(NewDir("data"), "CREATE DATABASE [{webSetup_DataBase}]\r\nGO\r\n");
			List<int> threads = new List<int>();
			// Records the thread of every log change, to show the messages reach the text box on
			// the test thread.
			Get<TextBox>(StartUp.myForm_Install, "textBox_Log").TextChanged += delegate { threads.Add(Thread.CurrentThread.ManagedThreadId); };
			Form page = StartInstall();
			// The close button comes back only after both parts finish, so this waits for the
			// whole install.
			WaitFor(() => Get<Button>(page, "button_Close").Enabled);
			Assert.Equal("部署完成", StartUp.myForm_Install.stepTitle);
			string log = Get<TextBox>(page, "textBox_Log").Text;
			Assert.Equal(3, Regex.Matches(log, "Sql：【..:..:..】").Count);
			Assert.Equal(7, Regex.Matches(log, "Site：【..:..:..】").Count);
			Assert.Contains("】SQL数据库成功安装完毕", log);
			Assert.Contains("】如有必要，可到【" + NewPath + "】下修改配置文件", log);
			// The installers' threads post; the log is written on the form's thread.
			Assert.All(threads, id => Assert.Equal(Thread.CurrentThread.ManagedThreadId, id));
		}

		[Fact]
		public void ASkippedPartLeavesTheOtherToFinish()
		{
			// With SQL skipped, the page logs a skip notice first, starts with close disabled and
			// finishes after the site part alone.
			StartUp.boolInstall_Sql = false;
			Form page = StartInstall();
			Assert.False(Get<Button>(page, "button_Close").Enabled);
			WaitFor(() => Get<Button>(page, "button_Close").Enabled);
			Assert.Equal("完成", page.Text);
			string log = Get<TextBox>(page, "textBox_Log").Text;
			Assert.StartsWith("Sql数据库安装已经跳过 \r\n\r\nSite：【", log);
			Assert.Equal(7, Regex.Matches(log, "Site：").Count);
		}

		static void UseVirDir(string site, string name)
		{
			StartUp.mySiteConfig.boolUseVirDir = true;
			StartUp.mySiteConfig.VirDirConfig.SiteNum = site;
			StartUp.mySiteConfig.VirDirConfig.VirDir = name;
		}

		/// <summary>
		/// Reaches the Install page as a user would: LoadConfig rebuilds the Ready summary, then
		/// its Next button opens the install page.
		/// </summary>
		static Form StartInstall()
		{
			StartUp.ExchangeForm(StartUp.myForm_License, StartUp.myForm_Ready);
			StartUp.myForm_Ready.LoadConfig();
			Click(StartUp.myForm_Ready, "button_Next");
			Assert.True(StartUp.myForm_Install.Visible);
			return StartUp.myForm_Install;
		}

		/// <summary>
		/// Calls Install directly and returns the messages posted to PostMsg in order; the finish
		/// flag is ignored.
		/// </summary>
		static List<string> Install()
		{
			List<string> log = new List<string>();
			SiteInstall site = new SiteInstall();
			site.PostMsg += delegate(string msg, bool finish) { log.Add(msg); };
			site.Install();
			return log;
		}
	}
}
