/*
 * Walks the wizard pages as a user does, on the settings file and seed metabase that Wizard loads
 * for each test. The tests check each page's validation messages, what it stores into StartUp's
 * config, which page comes next and where Back returns. ClickAnswering returns the message box
 * text, so validation messages are matched exactly, trailing spaces included.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using webSetup.Controller;
using Xunit;

namespace webSetup.Tests
{
	/// <summary>
	/// The pages of the wizard, walked from the start as a user walks them.
	/// </summary>
	public class WizardTests : Wizard
	{
		[Fact]
		public void StartReadsTheSettingsCreatesThePagesLoadsTheLicenseAndListsTheSites()
		{
			// These values come from the webSetup.xml beside the test binaries, so they change
			// with that file.
			Assert.Equal("localhost", StartUp.mySqlConfig.DataSource);
			Assert.Equal("webSetup", StartUp.mySqlConfig.SqlAppend.DataBase);
			Assert.Equal("8080", StartUp.mySiteConfig.NewSiteConfig.SitePort);
			Assert.True(StartUp.mySiteConfig.boolUseVirDir);
			Assert.NotNull(StartUp.myForm_Install);
			Assert.True(StartUp.myForm_License.Visible);
			Assert.Equal("欢迎使用webSetup部署站点", StartUp.myForm_License.stepTitle);
			Assert.NotNull(Get<PictureBox>(StartUp.myForm_License, "pictureBox_Head").Image);
			Assert.StartsWith("使用条款和说明\r\n", Get<TextBox>(StartUp.myForm_License, "textBox_License").Text);
			// The seed metabase holds one site, so each box has one item: a display text and the
			// id "1".
			Assert.Equal(new object[] { "默认网站【80】" }, Get<ComboBox>(StartUp.myForm_SiteType, "comboBox_Site").Items.Cast<object>());
			Assert.Equal(new object[] { "1" }, Get<ComboBox>(StartUp.myForm_SiteType, "comboBox_SiteNum").Items.Cast<object>());
		}

		[Fact]
		public void MissingSettingsAndLicenseFileGiveTheirNotices()
		{
			string config = Path.Combine(TempDir, "empty.xml");
			// A settings file with only a user name: the missing elements deserialize to null.
			// With no license path configured, the license page shows its notice instead of text.
			File.WriteAllText(config, "<webSetup><SqlServerConfig><UserID>sa</UserID></SqlServerConfig></webSetup>");
			StartUp.Init(config);
			Assert.Equal("sa", StartUp.mySqlConfig.UserID);
			Assert.Null(StartUp.mySqlConfig.DataSource);
			Assert.Equal("没有配置授权说明文件路径。", Get<TextBox>(StartUp.myForm_License, "textBox_License").Text);

			// A configured path that does not exist gives the read-error text naming that path.
			StartUp.myUIConfig.LicenseTXT = "none.txt";
			StartUp.myForm_License.LoadLicenseTXT();
			Assert.Equal("读取出错：在路径【none.txt】中没发现文件。", Get<TextBox>(StartUp.myForm_License, "textBox_License").Text);
		}

		[Fact]
		public void LicenseNextOnlyWhileTicked()
		{
			Form license = StartUp.myForm_License;
			Check(license, "checkBox_OK");
			// Unticking after ticking must disable Next again, not merely leave it in its starting
			// state.
			Get<CheckBox>(license, "checkBox_OK").Checked = false;
			Assert.False(Get<Button>(license, "button_Next").Enabled);
			Check(license, "checkBox_OK");
			Click(license, "button_Next");
			Assert.True(StartUp.myForm_SqlConn.Visible);
			Assert.False(license.Visible);
		}

		[Fact]
		public void SqlConnectionChecksStoresGoesOnAndBack()
		{
			Form conn = GoToSqlConn();
			// A server name of only blanks is refused like an empty one. The password is checked
			// after the server name, and the page stays open.
			Set(conn, "textBox_DataSource", " ");
			Assert.Equal("请填写SQL服务器名称。  ", ClickAnswering(conn, "button_Next", DialogResult.OK));
			Set(conn, "textBox_DataSource", "127.0.0.1,1433");
			Set(conn, "textBox_PassWord", "");
			Assert.Equal("请填写SQL登陆密码。   ", ClickAnswering(conn, "button_Next", DialogResult.OK));
			Assert.True(conn.Visible);

			// Surrounding spaces are trimmed before storing, as the stored "secret" shows.
			Set(conn, "textBox_PassWord", " secret ");
			Click(conn, "button_Next");
			Assert.Equal("127.0.0.1,1433", StartUp.mySqlConfig.DataSource);
			Assert.Equal("secret", StartUp.mySqlConfig.PassWord);
			Assert.True(StartUp.myForm_SqlFile.Visible);

			Click(StartUp.myForm_SqlFile, "button_Back");
			Assert.True(conn.Visible);
			Click(conn, "button_Back");
			Assert.True(StartUp.myForm_License.Visible);
		}

		[Fact]
		public void SqlSkipGoesToTheSitePageAndItsBackReturns()
		{
			Form conn = GoToSqlConn();
			// Skipping SQL clears boolInstall_Sql and jumps past the file page. Back from the site
			// page then returns to the connection page, not the file page.
			Check(conn, "radioButton_Skip");
			Click(conn, "button_Next");
			Assert.False(StartUp.boolInstall_Sql);
			Assert.True(StartUp.myForm_SiteType.Visible);
			Click(StartUp.myForm_SiteType, "button_Back");
			Assert.True(conn.Visible);
		}

		[Fact]
		public void SqlFileScriptModeChecksAndStores()
		{
			Form file = GoToSqlFile();
			Check(file, "radioButton_Script");
			Set(file, "textBox_Script", Path.Combine(TempDir, "none.sql"));
			Assert.StartsWith("SQL脚本文件【", ClickAnswering(file, "button_Next", DialogResult.OK));
			string script = Path.Combine(TempDir, "db.sql");
			File.WriteAllText(script, "select 1");
			Set(file, "textBox_Script", script);
			Set(file, "textBox_ScriptPath", TempDir);
			Click(file, "button_Next");
			Assert.True(StartUp.mySqlConfig.boolUseScript);
			Assert.Equal(script, StartUp.mySqlConfig.SqlScript.SqlScript);
			Assert.Equal(TempDir, StartUp.mySqlConfig.SqlScript.DataBasePath);
			Assert.True(StartUp.myForm_SiteType.Visible);

			Click(StartUp.myForm_SiteType, "button_Back");
			Assert.True(file.Visible);
		}

		[Fact]
		public void SqlFileAttachModeChecksTheCopyFolderAndStores()
		{
			Form file = GoToSqlFile();
			string ldf = FillAttach(file);
			// Asking for a copy with no target folder is refused. Once a folder is given, the
			// attach paths and the copy flag are stored.
			Check(file, "checkBox_Copy");
			Assert.Equal("请选择附加数据库存放的新路径。   ", ClickAnswering(file, "button_Next", DialogResult.OK));
			Set(file, "textBox_NewPath", NewDir("data"));
			Click(file, "button_Next");
			Assert.False(StartUp.mySqlConfig.boolUseScript);
			Assert.Equal(ldf, StartUp.mySqlConfig.SqlAppend.SqlLdf);
			Assert.True(StartUp.mySqlConfig.SqlAppend.boolCopy);
			Assert.True(StartUp.myForm_SiteType.Visible);
		}

		[Fact]
		public void SiteVirtualDirectoryChecksStoresAndShowsTheSummary()
		{
			FillAttach(GoToSqlFile());
			Click(StartUp.myForm_SqlFile, "button_Next");
			Form site = StartUp.myForm_SiteType;
			// In virtual-directory mode, which the settings turn on, a site must be chosen from
			// the list before Next is accepted.
			Set(site, "textBox_FilePath", TempDir);
			Assert.Equal("请选择一个现有站点。   ", ClickAnswering(site, "button_Next", DialogResult.OK));
			Get<ComboBox>(site, "comboBox_Site").SelectedIndex = 0;
			Click(site, "button_Next");
			Assert.Equal("1", StartUp.mySiteConfig.VirDirConfig.SiteNum);
			Assert.Equal(TempDir, StartUp.mySiteConfig.FilePath);
			Assert.True(StartUp.myForm_Ready.Visible);
			// The Ready summary reflects the attach mode, the server from the settings, the
			// directory name and the chosen folder.
			string summary = Get<TextBox>(StartUp.myForm_Ready, "textBox_Config").Text;
			Assert.Contains("以 附加数据库 的方式安装到【localhost】上", summary);
			Assert.Contains("创建虚拟目录【webSetup】\r\n   文件目录【" + TempDir + "】", summary);
			Assert.True(Get<Button>(StartUp.myForm_Ready, "button_Next").Enabled);

			Click(StartUp.myForm_Ready, "button_Back");
			Assert.True(site.Visible);
		}

		[Fact]
		public void NewSiteNeedsAPortAndBothSkippedDisableInstall()
		{
			Form conn = GoToSqlConn();
			Check(conn, "radioButton_Skip");
			Click(conn, "button_Next");
			Form site = StartUp.myForm_SiteType;
			Set(site, "textBox_FilePath", TempDir);
			Check(site, "radioButton_NewSite");
			Set(site, "textBox_Port", "");
			Assert.Equal("请填写新建的 站点端口。   ", ClickAnswering(site, "button_Next", DialogResult.OK));
			Set(site, "textBox_Port", "8081");
			Click(site, "button_Next");
			Assert.Equal("8081", StartUp.mySiteConfig.NewSiteConfig.SitePort);
			Assert.Contains("创建全新站点【webSetup】，使用端口【8081】", Get<TextBox>(StartUp.myForm_Ready, "textBox_Config").Text);

			Click(StartUp.myForm_Ready, "button_Back");
			// With both parts skipped, the summary shows two skipped sections and Install stays
			// disabled.
			Check(site, "radioButton_Skip");
			Click(site, "button_Next");
			Assert.Equal(" ◇ SQL Server数据库安装\r\n   已跳过\r\n\r\n ◇ webSite站点部署\r\n   已跳过\r\n", Get<TextBox>(StartUp.myForm_Ready, "textBox_Config").Text);
			Assert.False(Get<Button>(StartUp.myForm_Ready, "button_Next").Enabled);
		}

		[Fact]
		public void CloseAsksBeforeTheInstallAndIsDisabledDuringIt()
		{
			Form license = StartUp.myForm_License;
			// Before the install, answering No to the exit question keeps the page open. The
			// Install page's close button starts out disabled.
			Assert.Equal("确定要退出安装程序吗？   ", ClickAnswering(license, "button_Close", DialogResult.No));
			Assert.True(license.Visible);
			Assert.False(Get<Button>(StartUp.myForm_Install, "button_Close").Enabled);

			// Yes ends the message loop that Main runs: a loop started now returns at once.
			ClickAnswering(license, "button_Close", DialogResult.Yes);
			// If Run returns before the five-second timer fires, ended stays true and proves the
			// exit took effect. Otherwise the timer ends the loop and clears ended.
			ApplicationContext loop = new ApplicationContext();
			bool ended = true;
			Timer stop = new Timer();
			stop.Interval = 5000;
			stop.Tick += delegate { ended = false; loop.ExitThread(); };
			stop.Start();
			Application.Run(loop);
			stop.Dispose();
			Assert.True(ended);
			Assert.False(license.Visible);
		}

		/// <summary>
		/// Chooses attach mode with two empty files as the data and log paths, and returns the log
		/// path for the caller to check.
		/// </summary>
		string FillAttach(Form file)
		{
			Check(file, "radioButton_Append");
			string mdf = Path.Combine(TempDir, "a.mdf"), ldf = Path.Combine(TempDir, "a_log.ldf");
			File.WriteAllText(mdf, "");
			File.WriteAllText(ldf, "");
			Set(file, "textBox_AppendMDF", mdf);
			Set(file, "textBox_AppendLDF", ldf);
			return ldf;
		}

		/// <summary>
		/// Reaches the file page by filling in a password on the connection page and pressing Next.
		/// </summary>
		static Form GoToSqlFile()
		{
			Form conn = GoToSqlConn();
			Set(conn, "textBox_PassWord", "secret");
			Click(conn, "button_Next");
			return StartUp.myForm_SqlFile;
		}
	}
}
