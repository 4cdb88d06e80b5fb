/*
 * Shows the license-terms step of the setup wizard and keeps the user from moving on until they
 * tick the checkbox that confirms they have read the terms. LoadLicenseTXT fills the read-only
 * text box from the file path in StartUp.myUIConfig.LicenseTXT. If that path is not set or the
 * file is missing, it shows a message instead. This form never calls LoadLicenseTXT itself. Once
 * the box is ticked, Next hands control to StartUp.ExchangeForm, which moves to the shared
 * SQL-connection form.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using webSetup.Controller;

namespace webSetup.UI
{
	/// <summary>
	/// 授权文件显示窗体
	/// </summary>
	public class LicenseForm : webSetup.Base.FormBase
	{
		/// <summary>
		/// The designer creates this button disabled, and only checkbox_OK_CheckedChanged turns it
		/// on.
		/// </summary>
		private System.Windows.Forms.Button			button_Next;
		private System.Windows.Forms.TextBox		textBox_License;
		private System.Windows.Forms.CheckBox		checkBox_OK;

		/// <summary>
		/// 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components = null;
	
		#region 窗体部分
		public LicenseForm()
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
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			button_Next = new System.Windows.Forms.Button();
			textBox_License = new System.Windows.Forms.TextBox();
			checkBox_OK = new System.Windows.Forms.CheckBox();
			SuspendLayout();
			// 
			// button_Close
			// 
			this.button_Close.Name = "button_Close";
			// 
			// button_Next
			// 
			this.button_Next.Enabled = false;
			this.button_Next.Location = new System.Drawing.Point(290, 352);
			this.button_Next.Name = "button_Next";
			this.button_Next.TabIndex = 18;
			this.button_Next.Text = "下一步";
			this.button_Next.Click += new System.EventHandler(this.button_Next_Click);
			// 
			// textBox_License
			// 
			this.textBox_License.AcceptsReturn = true;
			this.textBox_License.AcceptsTab = true;
			this.textBox_License.Location = new System.Drawing.Point(24, 104);
			this.textBox_License.Multiline = true;
			this.textBox_License.Name = "textBox_License";
			this.textBox_License.ReadOnly = true;
			this.textBox_License.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.textBox_License.Size = new System.Drawing.Size(430, 200);
			this.textBox_License.TabIndex = 19;
			this.textBox_License.Text = "";
			// 
			// checkBox_OK
			// 
			this.checkBox_OK.Location = new System.Drawing.Point(24, 312);
			this.checkBox_OK.Name = "checkBox_OK";
			this.checkBox_OK.Size = new System.Drawing.Size(176, 24);
			this.checkBox_OK.TabIndex = 20;
			this.checkBox_OK.Text = "使用条款和说明阅读完毕";
			this.checkBox_OK.CheckedChanged += new System.EventHandler(this.checkBox_OK_CheckedChanged);
			// 
			// LicenseForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(474, 395);
			this.Controls.Add(this.checkBox_OK);
			this.Controls.Add(this.textBox_License);
			this.Controls.Add(this.button_Next);
			this.Name = "LicenseForm";
			this.stepContent = "请仔细阅读使用条款和说明，确认无误后执行下一步。";
			this.stepTitle = "欢迎使用webSetup部署站点";
			this.Text = "欢迎使用webSetup部署站点";
			this.Load += new System.EventHandler(this.LicenseForm_Load);
			this.Controls.SetChildIndex(this.button_Close, 0);
			this.Controls.SetChildIndex(this.button_Next, 0);
			this.Controls.SetChildIndex(this.textBox_License, 0);
			this.Controls.SetChildIndex(this.checkBox_OK, 0);
			ResumeLayout(false);
		}
		#endregion
		#endregion 窗体部分

		#region 控制按钮事件
		/// <summary>
		/// 切换到下一窗口
		/// </summary>
		private void button_Next_Click(object sender, System.EventArgs e)
		{
			StartUp.ExchangeForm(this,StartUp.myForm_SqlConn);
		}

		/// <summary>
		/// 使用条款和说明阅读完毕
		/// </summary>
		private void checkBox_OK_CheckedChanged(object sender, System.EventArgs e)
		{
			// Next always matches the checkbox, so unticking the box disables Next again.
			this.button_Next.Enabled = this.checkBox_OK.Checked;
		}
		#endregion

		#region 功能函数
		/// <summary>
		/// 加载使用条款和说明信息
		/// </summary>
		public void LoadLicenseTXT()
		{
			// Neither an unset path nor an empty path reaches the file system; both fall through
			// to the "not configured" message below.
			if (StartUp.myUIConfig.LicenseTXT!="" && StartUp.myUIConfig.LicenseTXT!=null)
			{
				if (File.Exists(StartUp.myUIConfig.LicenseTXT))
				{
					FileStream fs = new FileStream(StartUp.myUIConfig.LicenseTXT, FileMode.Open, FileAccess.Read);
					// The file is decoded as GB2312, so a license saved in another encoding may
					// show garbled characters.
					StreamReader sr = new StreamReader(fs, System.Text.Encoding.GetEncoding("GB2312"));
					sr.BaseStream.Seek(0, SeekOrigin.Begin);
					this.textBox_License.Text = "";
					string strLine = sr.ReadLine();
					while (strLine != null)
					{
						// Lines are joined again with CRLF so the multiline TextBox shows line
						// breaks whatever the file used; for example, "a\nb" becomes "a\r\nb\r\n",
						// ending with a trailing break.
						this.textBox_License.Text += strLine + "\r\n";
						strLine = sr.ReadLine(); 
					}
					// Closing the StreamReader also closes the FileStream under it.
					sr.Close();
				}
				else
				{
					this.textBox_License.Text = "读取出错：在路径【" + StartUp.myUIConfig.LicenseTXT + "】中没发现文件。";
				}
			}
			else
			{
				this.textBox_License.Text = "没有配置授权说明文件路径。";
			}
		}
		#endregion

		private void LicenseForm_Load(object sender, System.EventArgs e)
		{
			this.Activate();
		}
	}
}
