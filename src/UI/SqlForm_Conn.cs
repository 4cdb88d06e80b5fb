/*
 * A wizard step in which the user either enters SQL Server connection settings or chooses to skip
 * database installation. On load it fills its controls from the shared settings in
 * Controller.StartUp. The connection test runs on a worker thread that opens a connection to
 * master and posts the result back to the form's thread. Next writes the choice back to those
 * settings, plus the trimmed server, user and password once they pass validation, and then
 * switches forms; Back switches to myForm_License without saving.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data.SqlClient;

namespace webSetup.UI {
	/// <summary>
	/// 连接到SQL数据服务器的设置窗体(Window Form)
	/// </summary>
	public class SqlForm_Conn : webSetup.Base.FormBase {

		private System.Windows.Forms.Button button_Next;
		private System.Windows.Forms.Panel panel_Conn;
		private System.Windows.Forms.TextBox textBox_PassWord;
		private System.Windows.Forms.Label label_PassWord;
		private System.Windows.Forms.TextBox textBox_UserID;
		private System.Windows.Forms.Label label_UserID;
		private System.Windows.Forms.TextBox textBox_DataSource;
		private System.Windows.Forms.Label label_DataSource;
		private System.Windows.Forms.RadioButton radioButton_Skip;
		private System.Windows.Forms.RadioButton radioButton_SqlConn;
		private System.Windows.Forms.Button button_ConnTest;
		private System.Windows.Forms.Label label_Msg;
		private System.Windows.Forms.Button button_Back;
		/// <summary>
		/// 成员变量 - 必需的设计器变量。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// 构造函数
		/// </summary>
		public SqlForm_Conn() {
			InitializeComponent();
		}

		/// <summary>
		/// 资源清理 - 覆盖基类部分完成的任何资源清理。
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// The designer container is released only on an explicit Dispose, not during
			// finalization.
			if ( disposing ) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows 窗体设计器生成的代码
		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent() {
			this.button_Next = new System.Windows.Forms.Button();
			this.panel_Conn = new System.Windows.Forms.Panel();
			this.button_ConnTest = new System.Windows.Forms.Button();
			this.textBox_PassWord = new System.Windows.Forms.TextBox();
			this.label_PassWord = new System.Windows.Forms.Label();
			this.textBox_UserID = new System.Windows.Forms.TextBox();
			this.label_UserID = new System.Windows.Forms.Label();
			this.textBox_DataSource = new System.Windows.Forms.TextBox();
			this.label_DataSource = new System.Windows.Forms.Label();
			this.label_Msg = new System.Windows.Forms.Label();
			this.radioButton_Skip = new System.Windows.Forms.RadioButton();
			this.radioButton_SqlConn = new System.Windows.Forms.RadioButton();
			this.button_Back = new System.Windows.Forms.Button();
			this.panel_Conn.SuspendLayout();
			this.SuspendLayout();
			// 
			// button_Close
			// 
			this.button_Close.Name = "button_Close";
			// 
			// button_Next
			// 
			this.button_Next.Location = new System.Drawing.Point(290, 352);
			this.button_Next.Name = "button_Next";
			this.button_Next.TabIndex = 17;
			this.button_Next.Text = "下一步";
			this.button_Next.Click += new System.EventHandler(this.button_Next_Click);
			// 
			// panel_Conn
			// 
			this.panel_Conn.Controls.Add(this.button_ConnTest);
			this.panel_Conn.Controls.Add(this.textBox_PassWord);
			this.panel_Conn.Controls.Add(this.label_PassWord);
			this.panel_Conn.Controls.Add(this.textBox_UserID);
			this.panel_Conn.Controls.Add(this.label_UserID);
			this.panel_Conn.Controls.Add(this.textBox_DataSource);
			this.panel_Conn.Controls.Add(this.label_DataSource);
			this.panel_Conn.Location = new System.Drawing.Point(27, 152);
			this.panel_Conn.Name = "panel_Conn";
			this.panel_Conn.Size = new System.Drawing.Size(420, 128);
			this.panel_Conn.TabIndex = 16;
			// 
			// button_ConnTest
			// 
			this.button_ConnTest.Location = new System.Drawing.Point(264, 104);
			this.button_ConnTest.Name = "button_ConnTest";
			this.button_ConnTest.Size = new System.Drawing.Size(100, 23);
			this.button_ConnTest.TabIndex = 6;
			this.button_ConnTest.Text = "测试连接";
			this.button_ConnTest.Click += new System.EventHandler(this.button_ConnTest_Click);
			// 
			// textBox_PassWord
			// 
			this.textBox_PassWord.Location = new System.Drawing.Point(96, 72);
			this.textBox_PassWord.Name = "textBox_PassWord";
			this.textBox_PassWord.PasswordChar = '*';
			this.textBox_PassWord.Size = new System.Drawing.Size(160, 21);
			this.textBox_PassWord.TabIndex = 5;
			this.textBox_PassWord.Text = "";
			// 
			// label_PassWord
			// 
			this.label_PassWord.Location = new System.Drawing.Point(16, 72);
			this.label_PassWord.Name = "label_PassWord";
			this.label_PassWord.Size = new System.Drawing.Size(80, 23);
			this.label_PassWord.TabIndex = 4;
			this.label_PassWord.Text = "登陆密码：";
			this.label_PassWord.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// textBox_UserID
			// 
			this.textBox_UserID.Location = new System.Drawing.Point(96, 40);
			this.textBox_UserID.Name = "textBox_UserID";
			this.textBox_UserID.Size = new System.Drawing.Size(160, 21);
			this.textBox_UserID.TabIndex = 3;
			this.textBox_UserID.Text = "";
			// 
			// label_UserID
			// 
			this.label_UserID.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
			this.label_UserID.Location = new System.Drawing.Point(16, 40);
			this.label_UserID.Name = "label_UserID";
			this.label_UserID.Size = new System.Drawing.Size(80, 23);
			this.label_UserID.TabIndex = 2;
			this.label_UserID.Text = "登陆用户：";
			this.label_UserID.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// textBox_DataSource
			// 
			this.textBox_DataSource.Location = new System.Drawing.Point(96, 8);
			this.textBox_DataSource.Name = "textBox_DataSource";
			this.textBox_DataSource.Size = new System.Drawing.Size(280, 21);
			this.textBox_DataSource.TabIndex = 1;
			this.textBox_DataSource.Text = "";
			// 
			// label_DataSource
			// 
			this.label_DataSource.Location = new System.Drawing.Point(16, 8);
			this.label_DataSource.Name = "label_DataSource";
			this.label_DataSource.Size = new System.Drawing.Size(80, 23);
			this.label_DataSource.TabIndex = 0;
			this.label_DataSource.Text = "服务器名称：";
			this.label_DataSource.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// label_Msg
			// 
			this.label_Msg.ForeColor = System.Drawing.Color.OrangeRed;
			this.label_Msg.Location = new System.Drawing.Point(32, 96);
			this.label_Msg.Name = "label_Msg";
			this.label_Msg.Size = new System.Drawing.Size(408, 24);
			this.label_Msg.TabIndex = 7;
			this.label_Msg.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// radioButton_Skip
			// 
			this.radioButton_Skip.Location = new System.Drawing.Point(27, 288);
			this.radioButton_Skip.Name = "radioButton_Skip";
			this.radioButton_Skip.Size = new System.Drawing.Size(117, 24);
			this.radioButton_Skip.TabIndex = 15;
			this.radioButton_Skip.Text = "跳过数据库安装";
			this.radioButton_Skip.CheckedChanged += new System.EventHandler(this.radioButton_Skip_CheckedChanged);
			// 
			// radioButton_SqlConn
			// 
			this.radioButton_SqlConn.Checked = true;
			this.radioButton_SqlConn.Location = new System.Drawing.Point(27, 120);
			this.radioButton_SqlConn.Name = "radioButton_SqlConn";
			this.radioButton_SqlConn.Size = new System.Drawing.Size(125, 24);
			this.radioButton_SqlConn.TabIndex = 14;
			this.radioButton_SqlConn.TabStop = true;
			this.radioButton_SqlConn.Text = "设置SQL连接参数";
			this.radioButton_SqlConn.CheckedChanged += new System.EventHandler(this.radioButton_SqlConn_CheckedChanged);
			// 
			// button_Back
			// 
			this.button_Back.Location = new System.Drawing.Point(214, 352);
			this.button_Back.Name = "button_Back";
			this.button_Back.TabIndex = 18;
			this.button_Back.Text = "上一步";
			this.button_Back.Click += new System.EventHandler(this.button_Back_Click);
			// 
			// SqlForm_Conn
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(474, 395);
			this.Controls.Add(this.button_Back);
			this.Controls.Add(this.button_Next);
			this.Controls.Add(this.panel_Conn);
			this.Controls.Add(this.radioButton_Skip);
			this.Controls.Add(this.radioButton_SqlConn);
			this.Controls.Add(this.label_Msg);
			this.Name = "SqlForm_Conn";
			this.stepContent = "若无需安装SQL数据库，请选择跳过数据库安装。";
			this.stepTitle = "连接到 SQL Server 数据服务器";
			this.Text = "SQL数据库安装设置";
			this.Load += new System.EventHandler(this.SqlForm_Conn_Load);
			this.Controls.SetChildIndex(this.button_Close, 0);
			this.Controls.SetChildIndex(this.label_Msg, 0);
			this.Controls.SetChildIndex(this.radioButton_SqlConn, 0);
			this.Controls.SetChildIndex(this.radioButton_Skip, 0);
			this.Controls.SetChildIndex(this.panel_Conn, 0);
			this.Controls.SetChildIndex(this.button_Next, 0);
			this.Controls.SetChildIndex(this.button_Back, 0);
			this.panel_Conn.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region SQL连接组件模块

		/// <summary>
		/// 选择设置SQL连接参数
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void radioButton_SqlConn_CheckedChanged(object sender, System.EventArgs e) {
			// CheckedChanged also fires on the radio button being unchecked, so each handler acts
			// only when its own button becomes checked and leaves the panel state to the other
			// handler.
			if (this.radioButton_SqlConn.Checked) {
				this.panel_Conn.Enabled = true;
			}
		}


		/// <summary>
		/// 选择跳过数据库安装
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void radioButton_Skip_CheckedChanged(object sender, System.EventArgs e) {
			if (this.radioButton_Skip.Checked) {
				this.panel_Conn.Enabled = false;
			}
		}


		/// <summary>
		/// 按下按钮（测试连接）事件
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void button_ConnTest_Click(object sender, System.EventArgs e) {
			// Test and navigation are disabled until the worker's callback re-enables them, so the
			// user cannot start a second test or leave the step mid-test.
			this.button_ConnTest.Enabled = false;
			this.button_Next.Enabled = false;
			this.button_Back.Enabled = false;
			this.button_Close.Enabled = false;
			// The test runs on a separate thread so that a slow Open does not freeze the form.
			System.Threading.Thread thConnTest = new System.Threading.Thread(new System.Threading.ThreadStart(this.SqlConn_Check));
			thConnTest.Start();
		}


		/// <summary>
		/// SQL连接测试（多线程调用）
		/// </summary>
		private void SqlConn_Check() {
			SqlConnection mySqlConn = new SqlConnection();
			SqlConnectionStringBuilder connBuilder = new SqlConnectionStringBuilder();
			connBuilder.PacketSize = 4096;
			connBuilder.DataSource = this.textBox_DataSource.Text.Trim();
			connBuilder.UserID = this.textBox_UserID.Text.Trim();
			connBuilder.Password = this.textBox_PassWord.Text.Trim();
			// With this false, the password is not kept in the connection's ConnectionString once
			// it is open.
			connBuilder.PersistSecurityInfo = false;
			// Connecting to master checks only the server and the login, not any database the
			// installer creates later.
			connBuilder.InitialCatalog = "master";
			mySqlConn.ConnectionString = connBuilder.ConnectionString;

			string strMsg;
			try {
				// Any failure, such as an unknown server or a rejected login, lands in the catch,
				// and its message becomes the status text.
				mySqlConn.Open();
				strMsg = "【" + DateTime.Now.ToString() + "】 SQL连接成功";
				mySqlConn.Close();
			}
			catch (Exception ex) {
				strMsg = "【" + DateTime.Now.ToString() + "】 " + ex.Message;
			}
			// Reached on both paths, because the catch handles every exception.
			mySqlConn.Dispose();

			// The result and the buttons are set on the form's own thread.
			this.BeginInvoke(new MethodInvoker(delegate {
				this.label_Msg.Text = strMsg;
				this.button_ConnTest.Enabled = true;
				this.button_Next.Enabled = true;
				this.button_Back.Enabled = true;
				this.button_Close.Enabled = true;
			}));
		}
		#endregion

		/// <summary>
		/// 窗体加载
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void SqlForm_Conn_Load(object sender, System.EventArgs e) {
			// Setting Checked raises no event when the value does not change, so the panel's state
			// is also set directly.
			this.radioButton_SqlConn.Checked = Controller.StartUp.boolInstall_Sql;
			this.panel_Conn.Enabled = Controller.StartUp.boolInstall_Sql;
			this.radioButton_Skip.Checked = !Controller.StartUp.boolInstall_Sql;

			this.textBox_DataSource.Text = Controller.StartUp.mySqlConfig.DataSource;
			this.textBox_UserID.Text = Controller.StartUp.mySqlConfig.UserID;
			this.textBox_PassWord.Text = Controller.StartUp.mySqlConfig.PassWord;
		}


		/// <summary>
		/// 检查是否符合下一步要求
		/// </summary>
		/// <returns></returns>
		private bool ConnCheck() {
			// Fields are checked in order, so only the first blank one is reported; a blank
			// password is also refused.
			if (this.textBox_DataSource.Text.Trim() == "") {
				MessageBox.Show("请填写SQL服务器名称。  ", "提示信息", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return false;
			}
			
			if (this.textBox_UserID.Text.Trim() == "") {
				MessageBox.Show("请填写SQL登陆用户。   ", "提示信息", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return false;
			}

			if (this.textBox_PassWord.Text.Trim() == "") {
				MessageBox.Show("请填写SQL登陆密码。   ", "提示信息", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return false;
			}

			return true;
		}

		/// <summary>
		/// 下一步
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void button_Next_Click(object sender, System.EventArgs e) {
			// The skip/install choice is stored even when validation fails, while the connection
			// settings are stored only after ConnCheck passes.
			Controller.StartUp.boolInstall_Sql = this.radioButton_SqlConn.Checked;

			if (this.radioButton_SqlConn.Checked) {
				if (ConnCheck()) {
					Controller.StartUp.mySqlConfig.DataSource = this.textBox_DataSource.Text.Trim();
					Controller.StartUp.mySqlConfig.UserID = this.textBox_UserID.Text.Trim();
					Controller.StartUp.mySqlConfig.PassWord = this.textBox_PassWord.Text.Trim();

					// The install path continues to myForm_SqlFile, and the skip path continues to
					// myForm_SiteType.
					Controller.StartUp.ExchangeForm(this, Controller.StartUp.myForm_SqlFile);
				}
			}
			else {
				Controller.StartUp.ExchangeForm(this, Controller.StartUp.myForm_SiteType);
			}
		}

		private void button_Back_Click(object sender, System.EventArgs e) {
			Controller.StartUp.ExchangeForm(this, Controller.StartUp.myForm_License);
		}

	}
}
