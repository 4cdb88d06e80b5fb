/*
 * A wizard step for web deployment. The user either skips it, adds a virtual directory under an
 * existing IIS site, or creates a new site, and picks a source folder with an optional copy
 * target. On load the form copies StartUp.boolInstall_Site and StartUp.mySiteConfig into the
 * controls, and the radio and checkbox handlers keep the related fields enabled or disabled
 * together. Next runs DirCheck, then VirCheck or NewSiteCheck, writes the values back to
 * StartUp.mySiteConfig, calls myForm_Ready.LoadConfig and swaps to that form. SiteBinding fills
 * comboBox_Site and the hidden comboBox_SiteNum in step, so one index names the same site in both.
 */
namespace webSetup.UI
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using System.IO;
	using System.Text.RegularExpressions;
	using System.DirectoryServices;

	using webSetup.Base;
	using webSetup.Controller;

	/// <summary>
	/// SiteForm_Type 的摘要说明。
	/// </summary>
	public class SiteForm_Type : webSetup.Base.FormBase
	{
		private System.Windows.Forms.Button button_Back;
		private System.Windows.Forms.Button button_Next;
		private System.Windows.Forms.RadioButton radioButton_Skip;
		private System.Windows.Forms.RadioButton radioButton_Site;
		private System.Windows.Forms.Panel panel_Site;
		private System.Windows.Forms.CheckBox checkBox_Copy;
		private System.Windows.Forms.TextBox textBox_NewPath;
		private System.Windows.Forms.GroupBox groupBox_SiteType;
		private System.Windows.Forms.RadioButton radioButton_VirDir;
		private System.Windows.Forms.RadioButton radioButton_NewSite;
		private System.Windows.Forms.ComboBox comboBox_Site;
		private System.Windows.Forms.Label label_VirDir;
		private System.Windows.Forms.TextBox textBox_VirDir;
		private System.Windows.Forms.TextBox textBox_Site;
		private System.Windows.Forms.TextBox textBox_Port;
		private System.Windows.Forms.TextBox textBox_FilePath;
		private System.Windows.Forms.Button button_FilePath;
		private System.Windows.Forms.Label label_Site;
		private System.Windows.Forms.Button button_NewPath;
		private System.Windows.Forms.Label label_Port;
		private System.Windows.Forms.Label label_FilePath;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog_Path;
		/// <summary>
		/// Hidden list kept parallel to comboBox_Site: entry i holds the metabase child name of the
		/// site shown at index i, and Next reads it through comboBox_Site.SelectedIndex.
		/// </summary>
		private System.Windows.Forms.ComboBox comboBox_SiteNum;
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog_NewPath;
		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public SiteForm_Type()
		{
			//
			// Windows 窗体设计器支持所必需的
			//
			InitializeComponent();
		}

		/// <summary>
		/// 清理所有正在使用的资源。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only an explicit Dispose call passes true, so the designer components are released
			// only on that path.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows 窗体设计器生成的代码

		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.button_Back = new System.Windows.Forms.Button();
			this.button_Next = new System.Windows.Forms.Button();
			this.radioButton_Skip = new System.Windows.Forms.RadioButton();
			this.radioButton_Site = new System.Windows.Forms.RadioButton();
			this.panel_Site = new System.Windows.Forms.Panel();
			this.button_FilePath = new System.Windows.Forms.Button();
			this.groupBox_SiteType = new System.Windows.Forms.GroupBox();
			this.comboBox_SiteNum = new System.Windows.Forms.ComboBox();
			this.textBox_Port = new System.Windows.Forms.TextBox();
			this.label_Port = new System.Windows.Forms.Label();
			this.textBox_Site = new System.Windows.Forms.TextBox();
			this.label_Site = new System.Windows.Forms.Label();
			this.textBox_VirDir = new System.Windows.Forms.TextBox();
			this.comboBox_Site = new System.Windows.Forms.ComboBox();
			this.radioButton_NewSite = new System.Windows.Forms.RadioButton();
			this.radioButton_VirDir = new System.Windows.Forms.RadioButton();
			this.label_VirDir = new System.Windows.Forms.Label();
			this.textBox_FilePath = new System.Windows.Forms.TextBox();
			this.textBox_NewPath = new System.Windows.Forms.TextBox();
			this.checkBox_Copy = new System.Windows.Forms.CheckBox();
			this.label_FilePath = new System.Windows.Forms.Label();
			this.button_NewPath = new System.Windows.Forms.Button();
			this.folderBrowserDialog_Path = new System.Windows.Forms.FolderBrowserDialog();
			this.folderBrowserDialog_NewPath = new System.Windows.Forms.FolderBrowserDialog();
			this.panel_Site.SuspendLayout();
			this.groupBox_SiteType.SuspendLayout();
			this.SuspendLayout();
			// 
			// button_Close
			// 
			this.button_Close.Name = "button_Close";
			// 
			// button_Back
			// 
			this.button_Back.Location = new System.Drawing.Point(214, 352);
			this.button_Back.Name = "button_Back";
			this.button_Back.TabIndex = 14;
			this.button_Back.Text = "上一步";
			this.button_Back.Click += new System.EventHandler(this.button_Back_Click);
			// 
			// button_Next
			// 
			this.button_Next.Location = new System.Drawing.Point(290, 352);
			this.button_Next.Name = "button_Next";
			this.button_Next.TabIndex = 13;
			this.button_Next.Text = "下一步";
			this.button_Next.Click += new System.EventHandler(this.button_Next_Click);
			// 
			// radioButton_Skip
			// 
			this.radioButton_Skip.Location = new System.Drawing.Point(24, 312);
			this.radioButton_Skip.Name = "radioButton_Skip";
			this.radioButton_Skip.Size = new System.Drawing.Size(112, 24);
			this.radioButton_Skip.TabIndex = 16;
			this.radioButton_Skip.Text = "跳过站点部署";
			this.radioButton_Skip.CheckedChanged += new System.EventHandler(this.radioButton_Skip_CheckedChanged);
			// 
			// radioButton_Site
			// 
			this.radioButton_Site.BackColor = System.Drawing.Color.Transparent;
			this.radioButton_Site.Checked = true;
			this.radioButton_Site.Location = new System.Drawing.Point(24, 90);
			this.radioButton_Site.Name = "radioButton_Site";
			this.radioButton_Site.Size = new System.Drawing.Size(120, 24);
			this.radioButton_Site.TabIndex = 16;
			this.radioButton_Site.TabStop = true;
			this.radioButton_Site.Text = "部署webSite站点";
			this.radioButton_Site.CheckedChanged += new System.EventHandler(this.radioButton_Site_CheckedChanged);
			// 
			// panel_Site
			// 
			this.panel_Site.Controls.Add(this.button_FilePath);
			this.panel_Site.Controls.Add(this.groupBox_SiteType);
			this.panel_Site.Controls.Add(this.textBox_FilePath);
			this.panel_Site.Controls.Add(this.textBox_NewPath);
			this.panel_Site.Controls.Add(this.checkBox_Copy);
			this.panel_Site.Controls.Add(this.label_FilePath);
			this.panel_Site.Controls.Add(this.button_NewPath);
			this.panel_Site.Location = new System.Drawing.Point(24, 104);
			this.panel_Site.Name = "panel_Site";
			this.panel_Site.Size = new System.Drawing.Size(424, 216);
			this.panel_Site.TabIndex = 17;
			// 
			// button_FilePath
			// 
			this.button_FilePath.Location = new System.Drawing.Point(384, 136);
			this.button_FilePath.Name = "button_FilePath";
			this.button_FilePath.Size = new System.Drawing.Size(32, 20);
			this.button_FilePath.TabIndex = 8;
			this.button_FilePath.Text = "...";
			this.button_FilePath.Click += new System.EventHandler(this.button_FilePath_Click);
			// 
			// groupBox_SiteType
			// 
			this.groupBox_SiteType.Controls.Add(this.comboBox_SiteNum);
			this.groupBox_SiteType.Controls.Add(this.textBox_Port);
			this.groupBox_SiteType.Controls.Add(this.label_Port);
			this.groupBox_SiteType.Controls.Add(this.textBox_Site);
			this.groupBox_SiteType.Controls.Add(this.label_Site);
			this.groupBox_SiteType.Controls.Add(this.textBox_VirDir);
			this.groupBox_SiteType.Controls.Add(this.comboBox_Site);
			this.groupBox_SiteType.Controls.Add(this.radioButton_NewSite);
			this.groupBox_SiteType.Controls.Add(this.radioButton_VirDir);
			this.groupBox_SiteType.Controls.Add(this.label_VirDir);
			this.groupBox_SiteType.Location = new System.Drawing.Point(16, 10);
			this.groupBox_SiteType.Name = "groupBox_SiteType";
			this.groupBox_SiteType.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.groupBox_SiteType.Size = new System.Drawing.Size(400, 120);
			this.groupBox_SiteType.TabIndex = 6;
			this.groupBox_SiteType.TabStop = false;
			this.groupBox_SiteType.Text = " 部署方式 ";
			// 
			// comboBox_SiteNum
			// 
			this.comboBox_SiteNum.Location = new System.Drawing.Point(120, 16);
			this.comboBox_SiteNum.Name = "comboBox_SiteNum";
			this.comboBox_SiteNum.Size = new System.Drawing.Size(121, 20);
			this.comboBox_SiteNum.TabIndex = 9;
			this.comboBox_SiteNum.Visible = false;
			// 
			// textBox_Port
			// 
			this.textBox_Port.Location = new System.Drawing.Point(328, 88);
			this.textBox_Port.Name = "textBox_Port";
			this.textBox_Port.Size = new System.Drawing.Size(56, 21);
			this.textBox_Port.TabIndex = 8;
			this.textBox_Port.Text = "";
			// 
			// label_Port
			// 
			this.label_Port.Location = new System.Drawing.Point(288, 88);
			this.label_Port.Name = "label_Port";
			this.label_Port.Size = new System.Drawing.Size(48, 23);
			this.label_Port.TabIndex = 7;
			this.label_Port.Text = "端口：";
			this.label_Port.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// textBox_Site
			// 
			this.textBox_Site.Location = new System.Drawing.Point(96, 88);
			this.textBox_Site.Name = "textBox_Site";
			this.textBox_Site.Size = new System.Drawing.Size(176, 21);
			this.textBox_Site.TabIndex = 6;
			this.textBox_Site.Text = "";
			// 
			// label_Site
			// 
			this.label_Site.Location = new System.Drawing.Point(32, 88);
			this.label_Site.Name = "label_Site";
			this.label_Site.Size = new System.Drawing.Size(72, 23);
			this.label_Site.TabIndex = 5;
			this.label_Site.Text = "站点名称：";
			this.label_Site.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// textBox_VirDir
			// 
			this.textBox_VirDir.Location = new System.Drawing.Point(264, 40);
			this.textBox_VirDir.Name = "textBox_VirDir";
			this.textBox_VirDir.Size = new System.Drawing.Size(120, 21);
			this.textBox_VirDir.TabIndex = 4;
			this.textBox_VirDir.Text = "";
			// 
			// comboBox_Site
			// 
			this.comboBox_Site.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBox_Site.Location = new System.Drawing.Point(32, 40);
			this.comboBox_Site.Name = "comboBox_Site";
			this.comboBox_Site.Size = new System.Drawing.Size(160, 20);
			this.comboBox_Site.TabIndex = 3;
			// 
			// radioButton_NewSite
			// 
			this.radioButton_NewSite.Location = new System.Drawing.Point(16, 64);
			this.radioButton_NewSite.Name = "radioButton_NewSite";
			this.radioButton_NewSite.TabIndex = 1;
			this.radioButton_NewSite.Text = "创建全新站点";
			this.radioButton_NewSite.CheckedChanged += new System.EventHandler(this.radioButton_NewSite_CheckedChanged);
			// 
			// radioButton_VirDir
			// 
			this.radioButton_VirDir.Location = new System.Drawing.Point(16, 16);
			this.radioButton_VirDir.Name = "radioButton_VirDir";
			this.radioButton_VirDir.TabIndex = 0;
			this.radioButton_VirDir.Text = "添加虚拟目录";
			this.radioButton_VirDir.CheckedChanged += new System.EventHandler(this.radioButton_VirDir_CheckedChanged);
			// 
			// label_VirDir
			// 
			this.label_VirDir.Location = new System.Drawing.Point(200, 40);
			this.label_VirDir.Name = "label_VirDir";
			this.label_VirDir.Size = new System.Drawing.Size(72, 23);
			this.label_VirDir.TabIndex = 2;
			this.label_VirDir.Text = "虚拟目录：";
			this.label_VirDir.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// textBox_FilePath
			// 
			this.textBox_FilePath.Location = new System.Drawing.Point(104, 136);
			this.textBox_FilePath.Name = "textBox_FilePath";
			this.textBox_FilePath.Size = new System.Drawing.Size(280, 21);
			this.textBox_FilePath.TabIndex = 7;
			this.textBox_FilePath.Text = "";
			// 
			// textBox_NewPath
			// 
			this.textBox_NewPath.Location = new System.Drawing.Point(32, 184);
			this.textBox_NewPath.Name = "textBox_NewPath";
			this.textBox_NewPath.ReadOnly = true;
			this.textBox_NewPath.Size = new System.Drawing.Size(318, 21);
			this.textBox_NewPath.TabIndex = 5;
			this.textBox_NewPath.Text = "";
			// 
			// checkBox_Copy
			// 
			this.checkBox_Copy.Location = new System.Drawing.Point(16, 160);
			this.checkBox_Copy.Name = "checkBox_Copy";
			this.checkBox_Copy.Size = new System.Drawing.Size(152, 24);
			this.checkBox_Copy.TabIndex = 4;
			this.checkBox_Copy.Text = "拷贝相关文件到新目录";
			this.checkBox_Copy.CheckedChanged += new System.EventHandler(this.checkBox_Copy_CheckedChanged);
			// 
			// label_FilePath
			// 
			this.label_FilePath.Location = new System.Drawing.Point(8, 136);
			this.label_FilePath.Name = "label_FilePath";
			this.label_FilePath.Size = new System.Drawing.Size(96, 23);
			this.label_FilePath.TabIndex = 1;
			this.label_FilePath.Text = "部署文件目录：";
			this.label_FilePath.TextAlign = System.Drawing.ContentAlignment.BottomRight;
			// 
			// button_NewPath
			// 
			this.button_NewPath.Enabled = false;
			this.button_NewPath.Location = new System.Drawing.Point(352, 184);
			this.button_NewPath.Name = "button_NewPath";
			this.button_NewPath.Size = new System.Drawing.Size(32, 20);
			this.button_NewPath.TabIndex = 8;
			this.button_NewPath.Text = "...";
			this.button_NewPath.Click += new System.EventHandler(this.button_NewPath_Click);
			// 
			// SiteForm_Type
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(474, 395);
			this.Controls.Add(this.radioButton_Site);
			this.Controls.Add(this.button_Back);
			this.Controls.Add(this.button_Next);
			this.Controls.Add(this.radioButton_Skip);
			this.Controls.Add(this.panel_Site);
			this.Name = "SiteForm_Type";
			this.stepContent = "可以在现有站点上添加虚拟目录，也可以创建全新站点。";
			this.stepTitle = "选择webSite站点部署方式";
			this.Text = "webSite站点部署设置";
			this.Load += new System.EventHandler(this.SiteForm_Type_Load);
			this.Controls.SetChildIndex(this.button_Close, 0);
			this.Controls.SetChildIndex(this.panel_Site, 0);
			this.Controls.SetChildIndex(this.radioButton_Skip, 0);
			this.Controls.SetChildIndex(this.button_Next, 0);
			this.Controls.SetChildIndex(this.button_Back, 0);
			this.Controls.SetChildIndex(this.radioButton_Site, 0);
			this.panel_Site.ResumeLayout(false);
			this.groupBox_SiteType.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion
	
		#region 

		/// <summary>
		/// True enables the existing-site list and virtual directory box and disables the new-site
		/// name and port; false does the reverse. Setting the two radio buttons raises their
		/// CheckedChanged handlers, which call back here with the same value; this stops because
		/// CheckedChanged fires only when the value actually changes.
		/// </summary>
		private void SetSiteInstallType( bool boolUseVirDir )
		{
			this.radioButton_VirDir.Checked = boolUseVirDir;
			this.comboBox_Site.Enabled = boolUseVirDir;
			this.label_VirDir.Enabled = boolUseVirDir;
			this.textBox_VirDir.Enabled = boolUseVirDir;

			this.radioButton_NewSite.Checked = ! boolUseVirDir;
			this.label_Site.Enabled = ! boolUseVirDir;
			this.textBox_Site.Enabled = ! boolUseVirDir;
			this.label_Port.Enabled = ! boolUseVirDir;
			this.textBox_Port.Enabled = ! boolUseVirDir;
		}


		/// <summary>
		/// 获取站点服务器列表，并遍历IIS 元数据表，获取所有站点的绑定信息，信息写入comboBox_Site 中。
		/// </summary>
		public void SiteBinding()
		{
			// ADSI path to the local W3SVC metabase node; its IIsWebServer children are the sites
			// listed below.
			string strMetaPath = string.Format("IIS://{0}/w3svc", "localhost");
			DirectoryEntry siteEntry = new DirectoryEntry(strMetaPath);
			foreach(DirectoryEntry child in siteEntry.Children)
			{
				// Children of any other schema class are not listed, but they are still disposed
				// below.
				if(child.SchemaClassName == "IIsWebServer")
				{
					// 取出该站点的 IP、端口绑定情况,将端口取出来：如下所示：
					// ":80:" ==> "80"
					string strBinding = child.Properties["ServerBindings"].Value.ToString();
					// Each ":port:" run is collapsed to the bare port; for example ":8080:www"
					// becomes "8080www".
					strBinding = Regex.Replace(strBinding, ":(?<port>\\d+):", "${port}");
					// Display text is the site's ServerComment followed by the port in 【】, such as
					// "Site【80】".
					comboBox_Site.Items.Add(child.Properties["ServerComment"].Value + "【"+strBinding+"】");
					// Added in the same order as comboBox_Site so the two lists stay
					// index-aligned.
					comboBox_SiteNum.Items.Add(child.Name);
				}
				child.Dispose();
			}
			siteEntry.Dispose();
		}
		#endregion
	
		/// <summary>
		/// Fills the controls from the shared StartUp state. Setting checkBox_Copy.Checked raises
		/// checkBox_Copy_CheckedChanged when the value changes, which syncs the new-path box and
		/// button.
		/// </summary>
		private void SiteForm_Type_Load(object sender, System.EventArgs e)
		{
			//判断部署类型
			this.SetSiteInstallType( StartUp.mySiteConfig.boolUseVirDir );
			// This runs after SetSiteInstallType so the skip/deploy choice decides whether the whole
			// panel is enabled, regardless of the type fields.
			this.radioButton_Site.Checked = StartUp.boolInstall_Site;
			// Set directly because the two radio handlers only act when their own button becomes
			// checked, and only if the value changes.
			this.panel_Site.Enabled = StartUp.boolInstall_Site;
			this.radioButton_Skip.Checked = ! StartUp.boolInstall_Site;

			//加载虚拟目录名称
			this.textBox_VirDir.Text = webSetup.Controller.StartUp.mySiteConfig.VirDirConfig.VirDir;

			//加载 站点名称
			this.textBox_Site.Text = webSetup.Controller.StartUp.mySiteConfig.NewSiteConfig.SiteName;
			//加载 站点端口
			this.textBox_Port.Text = webSetup.Controller.StartUp.mySiteConfig.NewSiteConfig.SitePort;
			//加载 WEB文件路径
			this.textBox_FilePath.Text = webSetup.Controller.StartUp.mySiteConfig.FilePath;
			//判断是否需要复制标志
			this.checkBox_Copy.Checked = webSetup.Controller.StartUp.mySiteConfig.boolCopy;
			//加载 WEB文件新路径
			this.textBox_NewPath.Text = webSetup.Controller.StartUp.mySiteConfig.NewFilePath;
		}

		/// <summary>
		/// Both radio buttons sit in groupBox_SiteType, so checking one unchecks the other and both
		/// handlers run, each passing the same resulting mode.
		/// </summary>
		private void radioButton_VirDir_CheckedChanged(object sender, System.EventArgs e)
		{
			this.SetSiteInstallType( this.radioButton_VirDir.Checked );
		}
	

		private void radioButton_NewSite_CheckedChanged(object sender, System.EventArgs e)
		{
			// A checked radioButton_NewSite means a new site, so the flag passed is the negation.
			this.SetSiteInstallType( ! this.radioButton_NewSite.Checked );
		}

		/// <summary>
		/// Only reacts when this button becomes checked. Its unchecking is ignored, because
		/// radioButton_Skip's handler disables the panel in that case.
		/// </summary>
		private void radioButton_Site_CheckedChanged(object sender, System.EventArgs e)
		{
			if( this.radioButton_Site.Checked )
			{
				this.panel_Site.Enabled = true;
			}
		}

		private void radioButton_Skip_CheckedChanged(object sender, System.EventArgs e)
		{
			if( this.radioButton_Skip.Checked )
			{
				this.panel_Site.Enabled = false;
			}
		}

		/// <summary>
		/// When copy is unticked, the new-path box is read-only and its browse button is disabled.
		/// Any text already in the box is kept.
		/// </summary>
		private void checkBox_Copy_CheckedChanged(object sender, System.EventArgs e)
		{
			this.textBox_NewPath.ReadOnly = ! this.checkBox_Copy.Checked;
			this.button_NewPath.Enabled = this.checkBox_Copy.Checked;
		}

		private void button_FilePath_Click(object sender, System.EventArgs e)
		{
			// A cancelled dialog leaves the current path text unchanged.
			if( this.folderBrowserDialog_Path.ShowDialog() == DialogResult.OK )
			{
				this.textBox_FilePath.Text = this.folderBrowserDialog_Path.SelectedPath;
			}
		}

		private void button_NewPath_Click(object sender, System.EventArgs e)
		{
			if( this.folderBrowserDialog_NewPath.ShowDialog() == DialogResult.OK )
			{
				this.textBox_NewPath.Text = this.folderBrowserDialog_NewPath.SelectedPath;
			}
		}


		/// <summary>
		/// Goes back to the SQL file step when SQL install was chosen, otherwise to the SQL
		/// connection step.
		/// </summary>
		private void button_Back_Click(object sender, System.EventArgs e)
		{
			if ( StartUp.boolInstall_Sql )
			{
				StartUp.ExchangeForm( this, StartUp.myForm_SqlFile );
			}
			else
			{
				StartUp.ExchangeForm( this, StartUp.myForm_SqlConn );
			}
		}

		private void button_Next_Click(object sender, System.EventArgs e)
		{
			// Stored before any validation, so the skip or deploy choice is recorded even when a
			// check below fails.
			webSetup.Controller.StartUp.boolInstall_Site = this.radioButton_Site.Checked;
			// Values are saved in stages. FilePath, boolCopy, NewFilePath and boolUseVirDir are
			// written once DirCheck passes, even if VirCheck or NewSiteCheck then fails and the
			// form stays here.
			if( this.radioButton_Site.Checked )
			{
				//检查文件信息
				// On failure a message has already been shown and nothing is saved. The user stays
				// on this step.
				if(DirCheck())
				{
					//部署文件目录
					webSetup.Controller.StartUp.mySiteConfig.FilePath = this.textBox_FilePath.Text.Trim();
					//复制标志
					webSetup.Controller.StartUp.mySiteConfig.boolCopy = this.checkBox_Copy.Checked;
					//部署文件新目录
					webSetup.Controller.StartUp.mySiteConfig.NewFilePath = this.textBox_NewPath.Text.Trim();

					//用虚拟目录
					webSetup.Controller.StartUp.mySiteConfig.boolUseVirDir = this.radioButton_VirDir.Checked;
					//使用虚拟目录
					if ( radioButton_VirDir.Checked )
					{
						//检查虚拟目录信息
						// VirCheck guarantees SelectedIndex is not -1, so indexing
						// comboBox_SiteNum here is in range.
						if ( VirCheck() )
						{
							//选择的站点编号
							webSetup.Controller.StartUp.mySiteConfig.VirDirConfig.SiteNum = this.comboBox_SiteNum.Items[this.comboBox_Site.SelectedIndex].ToString();
							//新的虚拟目录
							webSetup.Controller.StartUp.mySiteConfig.VirDirConfig.VirDir = this.textBox_VirDir.Text.Trim();

							//加载页面
							webSetup.Controller.StartUp.myForm_Ready.LoadConfig();

							//界面跳转
							webSetup.Controller.StartUp.ExchangeForm(this, webSetup.Controller.StartUp.myForm_Ready);
						}
					}
					//使用全新站点
					else
					{
						//检查站点信息
						if(NewSiteCheck())
						{
							//新的站点名称
							webSetup.Controller.StartUp.mySiteConfig.NewSiteConfig.SiteName = this.textBox_Site.Text.Trim();
							//新的站点端口
							webSetup.Controller.StartUp.mySiteConfig.NewSiteConfig.SitePort = this.textBox_Port.Text.Trim();

							//加载页面
							webSetup.Controller.StartUp.myForm_Ready.LoadConfig();
							
							//界面跳转
							webSetup.Controller.StartUp.ExchangeForm(this, webSetup.Controller.StartUp.myForm_Ready);
						}
					}
				}
			}
			else
			{
				//加载页面
				webSetup.Controller.StartUp.myForm_Ready.LoadConfig();

				//界面跳转
				webSetup.Controller.StartUp.ExchangeForm(this, webSetup.Controller.StartUp.myForm_Ready);
			}
		}

		/// <summary>
		/// Checks the source folder first, then the copy target only when the copy box is ticked.
		/// It stops at the first failure with a message and returns false. All text is trimmed, so
		/// "   " counts as empty.
		/// </summary>
		private bool DirCheck()
		{
			//部署文件目录检查
			if (this.textBox_FilePath.Text.Trim() == "")
			{
				MessageBox.Show("请选择部署文件目录。   ", "提示信息",
					MessageBoxButtons.OK, MessageBoxIcon.Information);
				return false;
			}

			// Directory.Exists returns false for a missing path and also for one that cannot be
			// accessed.
			if (!Directory.Exists(this.textBox_FilePath.Text.Trim()))
			{
				MessageBox.Show("部署文件目录【" + this.textBox_FilePath.Text.Trim() + "】不存在。   ", "提示信息",
					MessageBoxButtons.OK, MessageBoxIcon.Information);
				return false;
			}

			//复制部署文件目录检查
			if ( this.checkBox_Copy.Checked )
			{
				//部署文件新目录
				if (this.textBox_NewPath.Text.Trim() == "")
				{
					MessageBox.Show("请选择部署文件的新目录。   ", "提示信息",
						MessageBoxButtons.OK, MessageBoxIcon.Information);
					return false;
				}

				if(!Directory.Exists(this.textBox_NewPath.Text.Trim()))
				{
					MessageBox.Show("部署文件新目录【" + this.textBox_NewPath.Text.Trim() + "】不存在。   ", "提示信息",
						MessageBoxButtons.OK, MessageBoxIcon.Information);
					return false;
				}
			}

			//正确返回真
			return true;
		}

		/// <summary>
		/// Requires an existing site to be selected, then a non-blank virtual directory name, in
		/// that order.
		/// </summary>
		private bool VirCheck()
		{
			//站点检查
			if (this.comboBox_Site.SelectedIndex == -1)
			{
				MessageBox.Show("请选择一个现有站点。   ", "提示信息",
					MessageBoxButtons.OK, MessageBoxIcon.Information);
				return false;
			}
			//虚拟目录检查
			if (this.textBox_VirDir.Text.Trim() == "")
			{
				MessageBox.Show("请填写新建的 虚拟目录名称。   ", "提示信息",
					MessageBoxButtons.OK, MessageBoxIcon.Information);
				return false;
			}

			//正确返回真
			return true;
		}

		/// <summary>
		/// Requires a non-blank site name, then a non-blank port after trimming. Each failure shows
		/// its own message and returns false.
		/// </summary>
		private bool NewSiteCheck()
		{
			//站点名称检查
			if (this.textBox_Site.Text.Trim() == "")
			{
				MessageBox.Show("请填写新建的 站点名称。   ", "提示信息",
					MessageBoxButtons.OK, MessageBoxIcon.Information);
				return false;
			}
			//站点端口检查
			if (this.textBox_Port.Text.Trim() == "")
			{
				MessageBox.Show("请填写新建的 站点端口。   ", "提示信息",
					MessageBoxButtons.OK, MessageBoxIcon.Information);
				return false;
			}

			//正确返回真
			return true;
		}
	}
}
