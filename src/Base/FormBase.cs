/*
 * Base form for the wizard pages: a header picture carrying a bold title label and a description
 * label, plus a cancel button. The constructor reads StartUp.myUIConfig, so the settings must be
 * loaded before any page is created. If the picture file is missing, the header stays plain white.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using webSetup.Controller;

namespace webSetup.Base
{
	/// <summary>
	/// 安装向导各步骤窗体的基类：顶部图片、步骤标题与说明、关闭按钮。
	/// </summary>
	public class FormBase : System.Windows.Forms.Form
	{
		private System.Windows.Forms.PictureBox	pictureBox_Head;
		private System.Windows.Forms.Label		label_Title;
		private System.Windows.Forms.Label		label_Content;
		/// <summary>
		/// 关闭按钮
		/// </summary>
		protected System.Windows.Forms.Button	button_Close;

		/// <summary>
		/// 窗体所处阶段：安装前、安装中、安装后
		/// </summary>
		public FormTypeList FormType = FormTypeList.Before;

		public FormBase()
		{
			InitializeComponent();
			//加载顶部图片
			if (File.Exists(StartUp.myUIConfig.BackGroundPic))
			{
				this.pictureBox_Head.Image = Image.FromFile(StartUp.myUIConfig.BackGroundPic);
			}
		}

		#region Windows 窗体设计器生成的代码
		private void InitializeComponent()
		{
			this.pictureBox_Head = new System.Windows.Forms.PictureBox();
			this.label_Title = new System.Windows.Forms.Label();
			this.label_Content = new System.Windows.Forms.Label();
			this.button_Close = new System.Windows.Forms.Button();
			this.pictureBox_Head.SuspendLayout();
			this.SuspendLayout();
			// 
			// pictureBox_Head
			// 
			this.pictureBox_Head.BackColor = System.Drawing.Color.White;
			this.pictureBox_Head.Controls.Add(this.label_Title);
			this.pictureBox_Head.Controls.Add(this.label_Content);
			this.pictureBox_Head.Location = new System.Drawing.Point(0, 0);
			this.pictureBox_Head.Name = "pictureBox_Head";
			this.pictureBox_Head.Size = new System.Drawing.Size(474, 90);
			this.pictureBox_Head.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
			this.pictureBox_Head.TabStop = false;
			// 
			// label_Title
			// 
			this.label_Title.BackColor = System.Drawing.Color.Transparent;
			this.label_Title.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont, System.Drawing.FontStyle.Bold);
			this.label_Title.Location = new System.Drawing.Point(16, 14);
			this.label_Title.Name = "label_Title";
			this.label_Title.Size = new System.Drawing.Size(440, 24);
			// 
			// label_Content
			// 
			this.label_Content.BackColor = System.Drawing.Color.Transparent;
			this.label_Content.Location = new System.Drawing.Point(32, 42);
			this.label_Content.Name = "label_Content";
			this.label_Content.Size = new System.Drawing.Size(420, 40);
			// 
			// button_Close
			// 
			this.button_Close.Location = new System.Drawing.Point(376, 352);
			this.button_Close.Name = "button_Close";
			this.button_Close.TabIndex = 99;
			this.button_Close.Text = "取  消";
			this.button_Close.Click += new System.EventHandler(this.button_Close_Click);
			// 
			// FormBase
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(474, 395);
			this.ControlBox = false;
			this.Controls.Add(this.button_Close);
			this.Controls.Add(this.pictureBox_Head);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.Name = "FormBase";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.pictureBox_Head.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// 步骤标题
		/// </summary>
		public string stepTitle
		{
			get { return this.label_Title.Text; }
			set { this.label_Title.Text = value; }
		}

		/// <summary>
		/// 步骤说明
		/// </summary>
		public string stepContent
		{
			get { return this.label_Content.Text; }
			set { this.label_Content.Text = value; }
		}

		/// <summary>
		/// 关闭：结束整个程序，安装开始前先询问
		/// </summary>
		private void button_Close_Click(object sender, System.EventArgs e)
		{
			// Only in the Before stage does cancel ask first, and a No answer keeps the page open.
			// In any other stage, or after Yes, Application.Exit is called at once.
			if (FormType == FormTypeList.Before
				&& MessageBox.Show("确定要退出安装程序吗？   ", "提示信息", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
			{
				return;
			}
			Application.Exit();
		}
	}
}
