/*
 * Shows the last wizard step before installing: a read-only summary of the shared settings held on
 * StartUp, with a button that starts the install. LoadConfig rebuilds the summary from
 * StartUp.boolInstall_Sql, StartUp.boolInstall_Site, mySqlConfig and mySiteConfig. Each section
 * shows the fields for the mode that was chosen, or "已跳过" when that part is turned off. The
 * settings are read only when LoadConfig runs, so it must be called again after they change. Back
 * returns to the site-type form. Install first switches to the install form and then calls
 * DoInstall on it.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using webSetup.Controller;

namespace webSetup.UI
{
	/// <summary>
	/// 开始安装窗体
	/// </summary>
	public class ReadyForm : webSetup.Base.FormBase
	{
		private System.Windows.Forms.Button		button_Back;
		private System.Windows.Forms.Button		button_Next;
		private System.Windows.Forms.TextBox	textBox_Config;
		private System.Windows.Forms.Label		label_Config;

		/// <summary>
		/// 必需的设计器变量
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region 窗体部分
		public ReadyForm()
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
				if( disposing )
				{
					if (components != null) 
					{
						components.Dispose();
					}
				}
				base.Dispose( disposing );
			}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器
		/// 修改此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			button_Back = new System.Windows.Forms.Button();
			button_Next = new System.Windows.Forms.Button();
			textBox_Config = new System.Windows.Forms.TextBox();
			label_Config = new System.Windows.Forms.Label();
			SuspendLayout();
			// 
			// button_Close
			// 
			this.button_Close.Name = "button_Close";
			// 
			// button_Back
			// 
			this.button_Back.Location = new System.Drawing.Point(214, 352);
			this.button_Back.Name = "button_Back";
			this.button_Back.TabIndex = 16;
			this.button_Back.Text = "上一步";
			this.button_Back.Click += new System.EventHandler(this.button_Back_Click);
			// 
			// button_Next
			// 
			this.button_Next.Location = new System.Drawing.Point(290, 352);
			this.button_Next.Name = "button_Next";
			this.button_Next.TabIndex = 15;
			this.button_Next.Text = "安  装";
			this.button_Next.Click += new System.EventHandler(this.button_Next_Click);
			// 
			// textBox_Config
			// 
			this.textBox_Config.AcceptsReturn = true;
			this.textBox_Config.AcceptsTab = true;
			this.textBox_Config.Location = new System.Drawing.Point(22, 120);
			this.textBox_Config.Multiline = true;
			this.textBox_Config.Name = "textBox_Config";
			this.textBox_Config.ReadOnly = true;
			this.textBox_Config.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBox_Config.Size = new System.Drawing.Size(430, 208);
			this.textBox_Config.TabIndex = 20;
			this.textBox_Config.Text = "";
			this.textBox_Config.WordWrap = false;
			// 
			// label_Config
			// 
			this.label_Config.Location = new System.Drawing.Point(16, 96);
			this.label_Config.Name = "label_Config";
			this.label_Config.Size = new System.Drawing.Size(160, 23);
			this.label_Config.TabIndex = 21;
			this.label_Config.Text = "◆ 相关部署参数概览";
			this.label_Config.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// ReadyForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(474, 395);
			this.Controls.Add(this.label_Config);
			this.Controls.Add(this.textBox_Config);
			this.Controls.Add(this.button_Back);
			this.Controls.Add(this.button_Next);
			this.Name = "ReadyForm";
			this.stepContent = "现在可以部署站点了，也可以返回上一步重新设置部署参数。";
			this.stepTitle = "相关参数设置完毕";
			this.Text = "相关参数设置完毕";
			this.Load += new System.EventHandler(this.ReadyForm_Load);
			this.Controls.SetChildIndex(this.button_Close, 0);
			this.Controls.SetChildIndex(this.button_Next, 0);
			this.Controls.SetChildIndex(this.button_Back, 0);
			this.Controls.SetChildIndex(this.textBox_Config, 0);
			this.Controls.SetChildIndex(this.label_Config, 0);
			ResumeLayout(false);
		}
		#endregion
		#endregion 窗体部分

		#region 功能方法
		/// <summary>
		/// 加载配置信息
		/// </summary>
		public void LoadConfig()
		{
			// The text is cleared first so that calling this again, for example after going back
			// and changing settings, replaces the old summary instead of adding to it.
			textBox_Config.Text = "";
			// The layout is a section header, then detail lines indented by three spaces with each
			// value in 【】 brackets, and a blank line between the SQL section and the site section.
			textBox_Config.Text += " ◇ SQL Server数据库安装" + "\r\n";
			if (StartUp.boolInstall_Sql)
			{
				// boolUseScript decides which sub-config is shown. Script mode reads SqlScript
				// (script file and database path). Attach mode reads SqlAppend (mdf and ldf
				// files).
				if (StartUp.mySqlConfig.boolUseScript)
				{
					textBox_Config.Text += "   以 执行SQL脚本 的方式安装到【" + StartUp.mySqlConfig.DataSource + "】上" + "\r\n";
					textBox_Config.Text += "   登陆用户【" + StartUp.mySqlConfig.UserID + "】，数据库名【" + StartUp.mySqlConfig.SqlScript.DataBase + "】" + "\r\n";
					textBox_Config.Text += "   SQL脚本文件【" + StartUp.mySqlConfig.SqlScript.SqlScript + "】" + "\r\n";
					textBox_Config.Text += "   数据库存放路径【" + StartUp.mySqlConfig.SqlScript.DataBasePath + "】" + "\r\n";
				}
				else
				{
					textBox_Config.Text += "   以 附加数据库 的方式安装到【" + StartUp.mySqlConfig.DataSource + "】上" + "\r\n";
					textBox_Config.Text += "   登陆用户【" + StartUp.mySqlConfig.UserID + "】，数据库名【" + StartUp.mySqlConfig.SqlAppend.DataBase + "】" + "\r\n";
					textBox_Config.Text += "   SQL数据文件【" + StartUp.mySqlConfig.SqlAppend.SqlMdf + "】" + "\r\n";
					textBox_Config.Text += "   SQL事务日志【" + StartUp.mySqlConfig.SqlAppend.SqlLdf + "】" + "\r\n";
					// The target directory line appears only when the attach settings ask for the
					// files to be copied.
					if (StartUp.mySqlConfig.SqlAppend.boolCopy)
					{
						textBox_Config.Text += "   拷贝到新目录【" + StartUp.mySqlConfig.SqlAppend.NewDataBasePath + "】" + "\r\n";
					}
				}
			}
			else
			{
				textBox_Config.Text += "   已跳过" + "\r\n";
			}
			textBox_Config.Text += "\r\n";

			textBox_Config.Text += " ◇ webSite站点部署" + "\r\n";
			if (StartUp.boolInstall_Site)
			{
				// Virtual-directory mode shows VirDirConfig.VirDir, and new-site mode shows the
				// site name and port. The file path line and the optional copy line are the same
				// in both branches.
				if (StartUp.mySiteConfig.boolUseVirDir)
				{
					textBox_Config.Text += "   创建虚拟目录【" + StartUp.mySiteConfig.VirDirConfig.VirDir + "】" + "\r\n";
					textBox_Config.Text += "   文件目录【" + StartUp.mySiteConfig.FilePath + "】" + "\r\n";
					if (StartUp.mySiteConfig.boolCopy)
					{
						textBox_Config.Text += "   拷贝到新目录【" + StartUp.mySiteConfig.NewFilePath + "】" + "\r\n";
					}
				}
				else
				{
					textBox_Config.Text += "   创建全新站点【" + StartUp.mySiteConfig.NewSiteConfig.SiteName + "】，使用端口【" + StartUp.mySiteConfig.NewSiteConfig.SitePort + "】" + "\r\n";
					textBox_Config.Text += "   文件目录【" + StartUp.mySiteConfig.FilePath + "】" + "\r\n";
					if (StartUp.mySiteConfig.boolCopy)
					{
						textBox_Config.Text += "   拷贝到新目录【" + StartUp.mySiteConfig.NewFilePath + "】" + "\r\n";
					}
				}
			}
			else
			{
				// When both the SQL part and the site part are skipped, the install button is
				// disabled just below.
				textBox_Config.Text += "   已跳过" + "\r\n";
			}

			//已无配置文件需要更改的情况下，不能执行安装步骤
			button_Next.Enabled = StartUp.boolInstall_Sql || StartUp.boolInstall_Site;
		}
		#endregion

		#region 控制按钮事件
		/// <summary>
		/// Goes back to the site-type form. The SQL settings are not shown again here.
		/// </summary>
		private void button_Back_Click(object sender, System.EventArgs e)
		{
			//切换到上一页
			StartUp.ExchangeForm(this,StartUp.myForm_SiteType);
		}

		/// <summary>
		/// The install form is shown before DoInstall is called on it, so that form is on screen
		/// when the install starts.
		/// </summary>
		private void button_Next_Click(object sender, System.EventArgs e)
		{
			//切换到下一页
			StartUp.ExchangeForm(this,StartUp.myForm_Install);

			//执行安装操作
			StartUp.myForm_Install.DoInstall();
		}
		#endregion

		private void ReadyForm_Load(object sender, System.EventArgs e)
		{
		}
	}
}
