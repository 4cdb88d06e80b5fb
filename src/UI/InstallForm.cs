/*
 * Shows the deployment step: DoInstall starts the SQL and site installers, each on its own thread,
 * or logs that a part is skipped. Their messages come back through PostMsg, are marshaled onto the
 * form's thread, appended to the log with a time stamp, and set that part's finished flag. Finish
 * enables the close button and switches the form to its completed state only when both flags are
 * true.
 */
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using webSetup.Base;
using webSetup.Install;
using System.Threading;

namespace webSetup.UI
{
	/// <summary>
	/// InstallForm 安装界面。
	/// </summary>
	public class InstallForm : FormBase
	{
		/// <summary>
		/// 上一步按钮
		/// </summary>
		private System.Windows.Forms.Button button_Back;
		private System.Windows.Forms.TextBox textBox_Log;

		/// <summary>
		/// Finished flags for the two parts; a skipped part sets its flag at once.
		/// </summary>
		bool boolFinishSql = false;
		bool boolFinishSite = false;

		private System.ComponentModel.IContainer components = null;


		public InstallForm()
		{
			InitializeComponent();
		}

		/// <summary>
		/// 资源清理
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.button_Back = new System.Windows.Forms.Button();
			this.textBox_Log = new System.Windows.Forms.TextBox();
			this.SuspendLayout();
			// 
			// button_Close
			// 
			this.button_Close.Enabled = false;
			this.button_Close.Name = "button_Close";
			this.button_Close.Text = "关  闭";
			// 
			// button_Back
			// 
			this.button_Back.Location = new System.Drawing.Point(280, 352);
			this.button_Back.Name = "button_Back";
			this.button_Back.TabIndex = 17;
			this.button_Back.Text = "上一步";
			this.button_Back.Visible = false;
			this.button_Back.Click += new System.EventHandler(this.button_Back_Click);
			// 
			// textBox_Log
			// 
			this.textBox_Log.AcceptsReturn = true;
			this.textBox_Log.AcceptsTab = true;
			this.textBox_Log.Location = new System.Drawing.Point(16, 104);
			this.textBox_Log.Multiline = true;
			this.textBox_Log.Name = "textBox_Log";
			this.textBox_Log.ReadOnly = true;
			this.textBox_Log.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.textBox_Log.Size = new System.Drawing.Size(430, 208);
			this.textBox_Log.TabIndex = 21;
			this.textBox_Log.Text = "";
			this.textBox_Log.WordWrap = false;
			// 
			// InstallForm
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(474, 395);
			this.Controls.Add(this.textBox_Log);
			this.Controls.Add(this.button_Back);
			this.FormType = webSetup.Base.FormTypeList.On;
			this.Name = "InstallForm";
			this.stepContent = "正按照您的配置部署程序，请稍候...";
			this.stepTitle = "部署程序正在执行中";
			this.Text = "正在安装";
			this.Controls.SetChildIndex(this.button_Close, 0);
			this.Controls.SetChildIndex(this.button_Back, 0);
			this.Controls.SetChildIndex(this.textBox_Log, 0);
			this.ResumeLayout(false);

		}
		#endregion
		#region 随事件一起产生的方法变化了
 
		/// <summary>
		/// 上一步
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void button_Back_Click(object sender, System.EventArgs e)
		{
			// Hands this form and myForm_Ready to StartUp.ExchangeForm; the button is hidden by
			// InitializeComponent.
			webSetup.Controller.StartUp.ExchangeForm(this ,webSetup.Controller.StartUp.myForm_Ready);
		}

		private void SqlInstall()
		{
			if(webSetup.Controller.StartUp.boolInstall_Sql)
			{
				webSetup.Install.SqlInstall _sql = new webSetup.Install.SqlInstall();
				_sql.PostMsg += new PostMsgEventHandler(SqlInstall_PostMsg);
				Thread myThread = new Thread(new ThreadStart (_sql.Install));
				myThread.Start();
			}
			else
			{
				// Uses = rather than +=, as this is the first log line after DoInstall cleared the
				// box.
				textBox_Log.Text = "Sql数据库安装已经跳过 \r\n\r\n";
				boolFinishSql = true;
			}
		}
		private void SqlInstall_PostMsg(string Msg,bool Finish)
		{
			// Called on the installer's thread; the log and the buttons are changed on the form's
			// own thread.
			if(this.InvokeRequired)
			{
				this.Invoke(new PostMsgEventHandler(SqlInstall_PostMsg), new object[] { Msg, Finish });
				return;
			}
			textBox_Log.Text += "Sql：【" + System.DateTime.Now.ToString("HH:mm:ss") + "】" + Msg + "\r\n\r\n";
			// The flag follows each message, so it turns true only with the installer's final
			// message.
			boolFinishSql = Finish;
			this.Finish();
		}

		private void SiteInstall()
		{
			if(webSetup.Controller.StartUp.boolInstall_Site)
			{
				webSetup.Install.SiteInstall _site = new webSetup.Install.SiteInstall();
				_site.PostMsg += new PostMsgEventHandler(SiteInstall_PostMsg);
				
				Thread myThread = new Thread(new ThreadStart (_site.Install));
				myThread.Start();
			}
			else
			{
				// Appends, so the SQL lines written before it stay.
				textBox_Log.Text += "webSite站点部署已经跳过 \r\n\r\n";
				boolFinishSite = true;
			}
		}
		private void SiteInstall_PostMsg(string Msg,bool Finish)
		{
			if(this.InvokeRequired)
			{
				this.Invoke(new PostMsgEventHandler(SiteInstall_PostMsg), new object[] { Msg, Finish });
				return;
			}
			textBox_Log.Text += "Site：【" + System.DateTime.Now.ToString("HH:mm:ss") + "】" + Msg + "\r\n\r\n";
			boolFinishSite = Finish;
			this.Finish();
		}

		private void Finish()
		{
			// Checked after every message: with one part still running the close button stays
			// disabled; e.g. SQL skipped and site's final message received makes both true.
			if(boolFinishSql && boolFinishSite)
			{
				button_Close.Enabled = true;
				this.Text = "完成";
				stepTitle = "部署完成";
				stepContent = "部署程序执行完毕，以下是具体执行结果。";
				FormType = FormTypeList.After;
			}
			else
				button_Close.Enabled = false;
		}


		#endregion

		/// <summary>
		/// 开始安装
		/// </summary>
		public void DoInstall()
		{
			// The SQL part is started before the site part, but both installers then run at the
			// same time on separate threads, so their log lines can interleave.
			textBox_Log.Text = "";//清空
			//数据库的安装
			SqlInstall();

			//站点的安装
			SiteInstall();
		}
	}
}
