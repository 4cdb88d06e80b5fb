/*
 * Runs one step of a setup wizard where the user picks how the SQL Server database is set up: run
 * a SQL script to create a new database, or attach existing data and log files. On load the
 * controls are filled from the shared StartUp.mySqlConfig. Both radio buttons go through
 * SetSqlInstallType, which enables one settings panel and disables the other. The Next button
 * stores the chosen mode and checks the active panel with ScriptCheck or AppendCheck. If the
 * checks pass, it writes the trimmed values back into mySqlConfig and switches to
 * StartUp.myForm_SiteType; Back switches to StartUp.myForm_SqlConn.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.IO;
using webSetup.Base;
using webSetup.Controller;

namespace webSetup.UI
{
	/// <summary>
	/// SQL数据库安装设置界面
	/// </summary>
	public class SqlForm_File : FormBase
	{
		/// <summary>  使用SQL脚本创建数据库   </summary>
		private System.Windows.Forms.RadioButton radioButton_Script;
		/// <summary>  使用SQL脚本创建数据库对应的设置面板   </summary>
		private System.Windows.Forms.Panel panel_Script;
		/// <summary>  数据库存放路径静态标签   </summary>
		private System.Windows.Forms.Label label_ScriptPath;
		/// <summary>  打开脚本文件对话框   </summary>
		private System.Windows.Forms.OpenFileDialog openFileDialog_ScriptFile;
		/// <summary>  数据库存放路径   </summary>
		private System.Windows.Forms.TextBox textBox_ScriptPath;
		/// <summary>  选择路径对话框   </summary>
		private System.Windows.Forms.FolderBrowserDialog folderBrowserDialog_Path;
		/// <summary>  附加现有数据库对应的设置面板   </summary>
		private System.Windows.Forms.Panel panel_Append;
		/// <summary>  数据文件地址静态标签   </summary>
		private System.Windows.Forms.Label label_AppendMDF;
		/// <summary>  事务日志地址静态标签   </summary>
		private System.Windows.Forms.Label label_AppendLDF;
		/// <summary>  附加数据库名静态标签   </summary>
		private System.Windows.Forms.Label label_AppendDBName;
		/// <summary>  新的数据存放路径   </summary>
		private System.Windows.Forms.TextBox textBox_NewPath;
		/// <summary>  下一步按钮   </summary>
		private System.Windows.Forms.Button button_Next;
		/// <summary>  上一步按钮   </summary>
		private System.Windows.Forms.Button button_Back;
		/// <summary>  创建数据库脚本地址   </summary>
		private System.Windows.Forms.TextBox textBox_Script;
		/// <summary>  设置创建数据库脚本地址按钮   </summary>
		private System.Windows.Forms.Button button_Script;
		/// <summary>  脚本地址静态标签   </summary>
		private System.Windows.Forms.Label label_Script;
		/// <summary>  创建数据库名称   </summary>
		private System.Windows.Forms.TextBox textBox_ScriptDataBase;
		/// <summary>  创建数据库名称静态标签   </summary>
		private System.Windows.Forms.Label label_ScriptDataBase;
		/// <summary>  设置数据库存放路径按钮   </summary>
		private System.Windows.Forms.Button button_ScriptPath;
		/// <summary>  附加数据文件地址   </summary>
		private System.Windows.Forms.TextBox textBox_AppendMDF;
		/// <summary>  附加事务日志地址   </summary>
		private System.Windows.Forms.TextBox textBox_AppendLDF;
		/// <summary>  附加数据库名   </summary>
		private System.Windows.Forms.TextBox textBox_AppendDataBase;
		/// <summary>  拷贝附加相关文件   </summary>
		private System.Windows.Forms.CheckBox checkBox_Copy;
		/// <summary>  设置数据文件地址按钮   </summary>
		private System.Windows.Forms.Button button_AppendMDF;
		/// <summary>  设置事务日志地址按钮   </summary>
		private System.Windows.Forms.Button button_AppendLDF;
		/// <summary>  打开MDF文件对话框   </summary>
		private System.Windows.Forms.OpenFileDialog openFileDialog_MdfFile;
		/// <summary>  打开LDF文件对话框   </summary>
		private System.Windows.Forms.OpenFileDialog openFileDialog_LdfFile;
		/// <summary>  设置新存放路径   </summary>
		private System.Windows.Forms.Button button_NewPath;
		/// <summary>  附加现有数据库   </summary>
		private System.Windows.Forms.RadioButton radioButton_Append;

		/// <summary>  必需的设计器变量。    </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// InitializeComponent also hooks the Load event, so the saved defaults are filled in
		/// later, when the form loads, not here.
		/// </summary>
		public SqlForm_File()
		{
			// Windows 窗体设计器支持所必需的
			InitializeComponent();
		}

		/// <summary>  清理所有正在使用的资源。    </summary>
		protected override void Dispose( bool disposing )
		{
			// Designer components are released only on explicit disposal; on the finalizer path
			// (disposing false) only the base class cleans up.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			// The base form's disposal runs whether or not disposing is true.
			base.Dispose( disposing );
		}
		#region Windows 窗体设计器生成的代码

		/// <summary>
		/// 设计器支持所需的方法 - 不要使用代码编辑器修改
		/// 此方法的内容。
		/// </summary>
		private void InitializeComponent()
		{
			this.radioButton_Script = new System.Windows.Forms.RadioButton();
			this.radioButton_Append = new System.Windows.Forms.RadioButton();
			this.panel_Script = new System.Windows.Forms.Panel();
			this.button_ScriptPath = new System.Windows.Forms.Button();
			this.textBox_ScriptPath = new System.Windows.Forms.TextBox();
			this.textBox_ScriptDataBase = new System.Windows.Forms.TextBox();
			this.textBox_Script = new System.Windows.Forms.TextBox();
			this.button_Script = new System.Windows.Forms.Button();
			this.label_ScriptPath = new System.Windows.Forms.Label();
			this.label_ScriptDataBase = new System.Windows.Forms.Label();
			this.label_Script = new System.Windows.Forms.Label();
			this.openFileDialog_ScriptFile = new System.Windows.Forms.OpenFileDialog();
			this.folderBrowserDialog_Path = new System.Windows.Forms.FolderBrowserDialog();
			this.panel_Append = new System.Windows.Forms.Panel();
			this.button_AppendMDF = new System.Windows.Forms.Button();
			this.textBox_AppendMDF = new System.Windows.Forms.TextBox();
			this.textBox_NewPath = new System.Windows.Forms.TextBox();
			this.checkBox_Copy = new System.Windows.Forms.CheckBox();
			this.label_AppendDBName = new System.Windows.Forms.Label();
			this.label_AppendLDF = new System.Windows.Forms.Label();
			this.label_AppendMDF = new System.Windows.Forms.Label();
			this.textBox_AppendLDF = new System.Windows.Forms.TextBox();
			this.textBox_AppendDataBase = new System.Windows.Forms.TextBox();
			this.button_AppendLDF = new System.Windows.Forms.Button();
			this.button_NewPath = new System.Windows.Forms.Button();
			this.button_Next = new System.Windows.Forms.Button();
			this.button_Back = new System.Windows.Forms.Button();
			this.openFileDialog_MdfFile = new System.Windows.Forms.OpenFileDialog();
			this.openFileDialog_LdfFile = new System.Windows.Forms.OpenFileDialog();
			this.panel_Script.SuspendLayout();
			this.panel_Append.SuspendLayout();
			this.SuspendLayout();
			// 
			// button_Close
			// 
			this.button_Close.Name = "button_Close";
			// 
			// radioButton_Script
			// 
			this.radioButton_Script.Location = new System.Drawing.Point(24, 96);
			this.radioButton_Script.Name = "radioButton_Script";
			this.radioButton_Script.Size = new System.Drawing.Size(168, 24);
			this.radioButton_Script.TabIndex = 2;
			this.radioButton_Script.Text = "执行SQL脚本创建新数据库";
			this.radioButton_Script.CheckedChanged += new System.EventHandler(this.radioButton_Script_CheckedChanged);
			// 
			// radioButton_Append
			// 
			this.radioButton_Append.Checked = true;
			this.radioButton_Append.Location = new System.Drawing.Point(24, 192);
			this.radioButton_Append.Name = "radioButton_Append";
			this.radioButton_Append.Size = new System.Drawing.Size(112, 24);
			this.radioButton_Append.TabIndex = 3;
			this.radioButton_Append.TabStop = true;
			this.radioButton_Append.Text = "附加现有数据库";
			this.radioButton_Append.CheckedChanged += new System.EventHandler(this.radioButton_Append_CheckedChanged);
			// 
			// panel_Script
			// 
			this.panel_Script.Controls.Add(this.button_ScriptPath);
			this.panel_Script.Controls.Add(this.textBox_ScriptPath);
			this.panel_Script.Controls.Add(this.textBox_ScriptDataBase);
			this.panel_Script.Controls.Add(this.textBox_Script);
			this.panel_Script.Controls.Add(this.button_Script);
			this.panel_Script.Controls.Add(this.label_ScriptPath);
			this.panel_Script.Controls.Add(this.label_ScriptDataBase);
			this.panel_Script.Controls.Add(this.label_Script);
			this.panel_Script.Location = new System.Drawing.Point(32, 112);
			this.panel_Script.Name = "panel_Script";
			this.panel_Script.Size = new System.Drawing.Size(420, 80);
			this.panel_Script.TabIndex = 4;
			// 
			// button_ScriptPath
			// 
			this.button_ScriptPath.Location = new System.Drawing.Point(376, 56);
			this.button_ScriptPath.Name = "button_ScriptPath";
			this.button_ScriptPath.Size = new System.Drawing.Size(32, 20);
			this.button_ScriptPath.TabIndex = 7;
			this.button_ScriptPath.Text = "...";
			this.button_ScriptPath.Click += new System.EventHandler(this.button_ScriptPath_Click);
			// 
			// textBox_ScriptPath
			// 
			this.textBox_ScriptPath.Location = new System.Drawing.Point(115, 56);
			this.textBox_ScriptPath.Name = "textBox_ScriptPath";
			this.textBox_ScriptPath.Size = new System.Drawing.Size(260, 21);
			this.textBox_ScriptPath.TabIndex = 6;
			this.textBox_ScriptPath.Text = "";
			// 
			// textBox_ScriptDataBase
			// 
			this.textBox_ScriptDataBase.Location = new System.Drawing.Point(115, 32);
			this.textBox_ScriptDataBase.Name = "textBox_ScriptDataBase";
			this.textBox_ScriptDataBase.Size = new System.Drawing.Size(150, 21);
			this.textBox_ScriptDataBase.TabIndex = 5;
			this.textBox_ScriptDataBase.Text = "";
			// 
			// textBox_Script
			// 
			this.textBox_Script.Location = new System.Drawing.Point(115, 8);
			this.textBox_Script.Name = "textBox_Script";
			this.textBox_Script.Size = new System.Drawing.Size(260, 21);
			this.textBox_Script.TabIndex = 4;
			this.textBox_Script.Text = "";
			// 
			// button_Script
			// 
			this.button_Script.Location = new System.Drawing.Point(376, 8);
			this.button_Script.Name = "button_Script";
			this.button_Script.Size = new System.Drawing.Size(32, 20);
			this.button_Script.TabIndex = 3;
			this.button_Script.Text = "...";
			this.button_Script.Click += new System.EventHandler(this.button_Script_Click);
			// 
			// label_ScriptPath
			// 
			this.label_ScriptPath.Location = new System.Drawing.Point(8, 56);
			this.label_ScriptPath.Name = "label_ScriptPath";
			this.label_ScriptPath.Size = new System.Drawing.Size(110, 23);
			this.label_ScriptPath.TabIndex = 2;
			this.label_ScriptPath.Text = "数据库存放路径：";
			this.label_ScriptPath.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label_ScriptDataBase
			// 
			this.label_ScriptDataBase.Location = new System.Drawing.Point(8, 32);
			this.label_ScriptDataBase.Name = "label_ScriptDataBase";
			this.label_ScriptDataBase.Size = new System.Drawing.Size(110, 23);
			this.label_ScriptDataBase.TabIndex = 1;
			this.label_ScriptDataBase.Text = "新建数据库名称：";
			this.label_ScriptDataBase.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label_Script
			// 
			this.label_Script.Location = new System.Drawing.Point(8, 8);
			this.label_Script.Name = "label_Script";
			this.label_Script.Size = new System.Drawing.Size(110, 23);
			this.label_Script.TabIndex = 0;
			this.label_Script.Text = "SQL脚本文件地址：";
			this.label_Script.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// openFileDialog_ScriptFile
			// 
			this.openFileDialog_ScriptFile.Filter = "SQL脚本文件|*.Sql";
			this.openFileDialog_ScriptFile.Title = "选择执行创建新数据库操作的SQL脚本文件";
			// 
			// folderBrowserDialog_Path
			// 
			this.folderBrowserDialog_Path.Description = "选择数据库文件存放路径";
			// 
			// panel_Append
			// 
			this.panel_Append.Controls.Add(this.button_AppendMDF);
			this.panel_Append.Controls.Add(this.textBox_AppendMDF);
			this.panel_Append.Controls.Add(this.textBox_NewPath);
			this.panel_Append.Controls.Add(this.checkBox_Copy);
			this.panel_Append.Controls.Add(this.label_AppendDBName);
			this.panel_Append.Controls.Add(this.label_AppendLDF);
			this.panel_Append.Controls.Add(this.label_AppendMDF);
			this.panel_Append.Controls.Add(this.textBox_AppendLDF);
			this.panel_Append.Controls.Add(this.textBox_AppendDataBase);
			this.panel_Append.Controls.Add(this.button_AppendLDF);
			this.panel_Append.Controls.Add(this.button_NewPath);
			this.panel_Append.Location = new System.Drawing.Point(32, 208);
			this.panel_Append.Name = "panel_Append";
			this.panel_Append.Size = new System.Drawing.Size(420, 128);
			this.panel_Append.TabIndex = 5;
			// 
			// button_AppendMDF
			// 
			this.button_AppendMDF.Location = new System.Drawing.Point(376, 8);
			this.button_AppendMDF.Name = "button_AppendMDF";
			this.button_AppendMDF.Size = new System.Drawing.Size(32, 20);
			this.button_AppendMDF.TabIndex = 6;
			this.button_AppendMDF.Text = "...";
			this.button_AppendMDF.Click += new System.EventHandler(this.button_AppendMDF_Click);
			// 
			// textBox_AppendMDF
			// 
			this.textBox_AppendMDF.Location = new System.Drawing.Point(112, 8);
			this.textBox_AppendMDF.Name = "textBox_AppendMDF";
			this.textBox_AppendMDF.Size = new System.Drawing.Size(264, 21);
			this.textBox_AppendMDF.TabIndex = 5;
			this.textBox_AppendMDF.Text = "";
			// 
			// textBox_NewPath
			// 
			this.textBox_NewPath.Location = new System.Drawing.Point(64, 104);
			this.textBox_NewPath.Name = "textBox_NewPath";
			this.textBox_NewPath.ReadOnly = true;
			this.textBox_NewPath.Size = new System.Drawing.Size(300, 21);
			this.textBox_NewPath.TabIndex = 4;
			this.textBox_NewPath.Text = "";
			// 
			// checkBox_Copy
			// 
			this.checkBox_Copy.Location = new System.Drawing.Point(32, 80);
			this.checkBox_Copy.Name = "checkBox_Copy";
			this.checkBox_Copy.Size = new System.Drawing.Size(152, 24);
			this.checkBox_Copy.TabIndex = 3;
			this.checkBox_Copy.Text = "拷贝相关文件到新目录";
			this.checkBox_Copy.CheckedChanged += new System.EventHandler(this.checkBox_Copy_CheckedChanged);
			// 
			// label_AppendDBName
			// 
			this.label_AppendDBName.Location = new System.Drawing.Point(8, 56);
			this.label_AppendDBName.Name = "label_AppendDBName";
			this.label_AppendDBName.TabIndex = 2;
			this.label_AppendDBName.Text = "附加数据库名：";
			this.label_AppendDBName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label_AppendLDF
			// 
			this.label_AppendLDF.Location = new System.Drawing.Point(8, 32);
			this.label_AppendLDF.Name = "label_AppendLDF";
			this.label_AppendLDF.TabIndex = 1;
			this.label_AppendLDF.Text = "事务日志地址：";
			this.label_AppendLDF.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label_AppendMDF
			// 
			this.label_AppendMDF.Location = new System.Drawing.Point(8, 8);
			this.label_AppendMDF.Name = "label_AppendMDF";
			this.label_AppendMDF.TabIndex = 0;
			this.label_AppendMDF.Text = "数据文件地址：";
			this.label_AppendMDF.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// textBox_AppendLDF
			// 
			this.textBox_AppendLDF.Location = new System.Drawing.Point(112, 32);
			this.textBox_AppendLDF.Name = "textBox_AppendLDF";
			this.textBox_AppendLDF.Size = new System.Drawing.Size(264, 21);
			this.textBox_AppendLDF.TabIndex = 5;
			this.textBox_AppendLDF.Text = "";
			// 
			// textBox_AppendDataBase
			// 
			this.textBox_AppendDataBase.Location = new System.Drawing.Point(112, 56);
			this.textBox_AppendDataBase.Name = "textBox_AppendDataBase";
			this.textBox_AppendDataBase.Size = new System.Drawing.Size(152, 21);
			this.textBox_AppendDataBase.TabIndex = 5;
			this.textBox_AppendDataBase.Text = "";
			// 
			// button_AppendLDF
			// 
			this.button_AppendLDF.Location = new System.Drawing.Point(376, 32);
			this.button_AppendLDF.Name = "button_AppendLDF";
			this.button_AppendLDF.Size = new System.Drawing.Size(32, 20);
			this.button_AppendLDF.TabIndex = 6;
			this.button_AppendLDF.Text = "...";
			this.button_AppendLDF.Click += new System.EventHandler(this.button_AppendLDF_Click);
			// 
			// button_NewPath
			// 
			this.button_NewPath.Enabled = false;
			this.button_NewPath.Location = new System.Drawing.Point(368, 104);
			this.button_NewPath.Name = "button_NewPath";
			this.button_NewPath.Size = new System.Drawing.Size(32, 20);
			this.button_NewPath.TabIndex = 6;
			this.button_NewPath.Text = "...";
			this.button_NewPath.Click += new System.EventHandler(this.button_NewPath_Click);
			// 
			// button_Next
			// 
			this.button_Next.Location = new System.Drawing.Point(290, 352);
			this.button_Next.Name = "button_Next";
			this.button_Next.TabIndex = 10;
			this.button_Next.Text = "下一步";
			this.button_Next.Click += new System.EventHandler(this.button_Next_Click);
			// 
			// button_Back
			// 
			this.button_Back.Location = new System.Drawing.Point(214, 352);
			this.button_Back.Name = "button_Back";
			this.button_Back.TabIndex = 12;
			this.button_Back.Text = "上一步";
			this.button_Back.Click += new System.EventHandler(this.button_Back_Click);
			// 
			// openFileDialog_MdfFile
			// 
			this.openFileDialog_MdfFile.Filter = "SQL数据文件|*.Mdf";
			this.openFileDialog_MdfFile.Title = "选择SQL数据库数据文件";
			// 
			// openFileDialog_LdfFile
			// 
			this.openFileDialog_LdfFile.Filter = "SQL事务日志|*.Ldf";
			this.openFileDialog_LdfFile.Title = "选择SQL数据库事务日志";
			// 
			// SqlForm_File
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(6, 14);
			this.ClientSize = new System.Drawing.Size(474, 395);
			this.Controls.Add(this.button_Back);
			this.Controls.Add(this.button_Next);
			this.Controls.Add(this.radioButton_Append);
			this.Controls.Add(this.panel_Append);
			this.Controls.Add(this.radioButton_Script);
			this.Controls.Add(this.panel_Script);
			this.Name = "SqlForm_File";
			this.stepContent = "执行SQL脚本创建新数据库，或者附加现有数据库。";
			this.stepTitle = "SQL Server 数据库文件设置";
			this.Text = "SQL数据库安装设置";
			this.Load += new System.EventHandler(this.SqlForm_File_Load);
			this.Controls.SetChildIndex(this.button_Close, 0);
			this.Controls.SetChildIndex(this.panel_Script, 0);
			this.Controls.SetChildIndex(this.radioButton_Script, 0);
			this.Controls.SetChildIndex(this.panel_Append, 0);
			this.Controls.SetChildIndex(this.radioButton_Append, 0);
			this.Controls.SetChildIndex(this.button_Next, 0);
			this.Controls.SetChildIndex(this.button_Back, 0);
			this.panel_Script.ResumeLayout(false);
			this.panel_Append.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		#endregion

		#region 执行SQL脚本创建新数据库

		/// <summary>
		/// 设置选中的SQL脚本
		/// </summary>
		private void button_Script_Click(object sender, System.EventArgs e)
		{
			// If the dialog is cancelled, the script path already in the box stays as it was.
			if(this.openFileDialog_ScriptFile.ShowDialog() == DialogResult.OK)
			{
				textBox_Script.Text = this.openFileDialog_ScriptFile.FileName;
			}
		}
		/// <summary>
		/// 设置新建数据库文件存放路径
		/// </summary>
		private void button_ScriptPath_Click(object sender, System.EventArgs e)
		{
			// The same folder dialog instance also serves button_NewPath_Click, so its
			// SelectedPath carries over between the two panels.
			if(this.folderBrowserDialog_Path.ShowDialog() == DialogResult.OK)
			{
				textBox_ScriptPath.Text = folderBrowserDialog_Path.SelectedPath;
			}
		}

		#endregion 

		#region 附加现有数据库

		/// <summary>
		/// 设置附加数据库MDF文件路径
		/// </summary>
		private void button_AppendMDF_Click(object sender, System.EventArgs e)
		{
			if(this.openFileDialog_MdfFile.ShowDialog() == DialogResult.OK)
			{
				textBox_AppendMDF.Text = openFileDialog_MdfFile.FileName;
			}
		}
		/// <summary>
		/// 设置附加数据库LDF文件路径
		/// </summary>
		private void button_AppendLDF_Click(object sender, System.EventArgs e)
		{
			if(this.openFileDialog_LdfFile.ShowDialog() == DialogResult.OK)
			{
				textBox_AppendLDF.Text = openFileDialog_LdfFile.FileName;
			}
		}
		/// <summary>
		/// 是否同时复制附加的数据文件与事务日志
		/// </summary>
		private void checkBox_Copy_CheckedChanged(object sender, System.EventArgs e)
		{
			// Unchecking copy makes the new-path box read-only and disables its browse button;
			// checking reverses both. The designer defaults (read-only, disabled) match the
			// unchecked state.
			textBox_NewPath.ReadOnly = !checkBox_Copy.Checked;
			button_NewPath.Enabled = checkBox_Copy.Checked;
		}
		/// <summary>
		/// 重新设置新的数据存放路径
		/// </summary>
		private void button_NewPath_Click(object sender, System.EventArgs e)
		{
			if(this.folderBrowserDialog_Path.ShowDialog() == DialogResult.OK)
			{
				textBox_NewPath.Text = folderBrowserDialog_Path.SelectedPath;
			}
		}

		#endregion

		/// <summary>
		/// 使用SQL脚本创建数据库
		/// </summary>
		private void radioButton_Script_CheckedChanged(object sender, System.EventArgs e)
		{
			// Both radio handlers call SetSqlInstallType with the value "script mode on", so
			// whichever radio raises the event, the result is the same. SetSqlInstallType sets
			// both radios' Checked again; this stops recursing because setting Checked to its
			// current value raises no event.
			this.SetSqlInstallType(radioButton_Script.Checked);
		}
		/// <summary>
		/// 附加现有数据库
		/// </summary>
		private void radioButton_Append_CheckedChanged(object sender, System.EventArgs e)
		{
			// Passes the inverse here: Append checked gives false, which means attach mode.
			this.SetSqlInstallType(!radioButton_Append.Checked);
		}

		/// <summary>
		/// SQL脚本创建检测
		/// </summary>
		private bool ScriptCheck()
		{
			// The checks run in a fixed order: name, script path, script exists, folder, folder
			// exists. The first failure shows one message and returns false, so the user sees one
			// problem at a time. Each check uses the trimmed text, which is the same value
			// button_Next_Click saves.
			if(textBox_ScriptDataBase.Text.Trim() == "")
			{
				MessageBox.Show("请填写新建数据库名称。   ","提示信息",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}
			if(textBox_Script.Text.Trim() == "")
			{
				MessageBox.Show("请选择要执行的SQL脚本文件。   ","提示信息",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}
			// File.Exists returns false rather than throwing for a path that is malformed or
			// cannot be reached, so those cases also end here.
			if(!File.Exists(textBox_Script.Text.Trim()))
			{
				MessageBox.Show("SQL脚本文件【" + textBox_Script.Text.Trim() + "】不存在。   ","提示信息",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}
			if(textBox_ScriptPath.Text.Trim() == "")
			{
				MessageBox.Show("请选择数据库存放路径。   ","提示信息",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}
			// Directory.Exists likewise returns false, without throwing, for a malformed folder
			// path.
			if(!Directory.Exists(textBox_ScriptPath.Text.Trim()))
			{
				MessageBox.Show("数据库存放路径【" + textBox_ScriptPath.Text.Trim() + "】不存在。   ","提示信息",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}
			return true;
		}
		/// <summary>
		/// 附加数据文件检测
		/// </summary>
		private bool AppendCheck()
		{
			// Same order as ScriptCheck: name, then the MDF file, then the LDF file, then the copy
			// target. The first failure stops the check with one message.
			if(textBox_AppendDataBase.Text.Trim() == "")
			{
				MessageBox.Show("请填写附加数据库名称。   ","提示信息",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}
			//MDF
			if(textBox_AppendMDF.Text.Trim() == "")
			{
				MessageBox.Show("请选择要附加的SQL数据文件。   ","提示信息",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}
			if(!File.Exists(textBox_AppendMDF.Text.Trim()))
			{
				MessageBox.Show("SQL数据文件【" + textBox_AppendMDF.Text.Trim() + "】不存在。   ","提示信息",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}
			//LDF
			if(textBox_AppendLDF.Text.Trim() == "")
			{
				MessageBox.Show("请选择要附加的SQL事务日志。   ","提示信息",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}
			if(!File.Exists(textBox_AppendLDF.Text.Trim()))
			{
				MessageBox.Show("SQL事务日志【" + textBox_AppendLDF.Text.Trim() + "】不存在。   ","提示信息",MessageBoxButtons.OK,MessageBoxIcon.Information);
				return false;
			}
			//新路径验证
			if(checkBox_Copy.Checked) 
			{
				if(textBox_NewPath.Text.Trim() == "")
				{
					MessageBox.Show("请选择附加数据库存放的新路径。   ","提示信息",MessageBoxButtons.OK,MessageBoxIcon.Information);
					return false;
				}
				if(!Directory.Exists(textBox_NewPath.Text.Trim()))
				{
					MessageBox.Show("附加数据库存放的新路径【" + textBox_NewPath.Text.Trim() + "】不存在。   ","提示信息",MessageBoxButtons.OK,MessageBoxIcon.Information);
					return false;
				}
			}
			return true;
		}
		/// <summary>
		/// 设置SQL安装方式
		/// </summary>
		private void SetSqlInstallType(bool boolUseScript)
		{
			// Sets both radios and both panels from one flag, so exactly one panel is enabled. For
			// example, true enables the script panel and disables the attach panel.
			radioButton_Script.Checked = boolUseScript;
			panel_Script.Enabled = boolUseScript;
			radioButton_Append.Checked = !boolUseScript;
			panel_Append.Enabled = !boolUseScript;
		}
		/// <summary>
		/// 加载默认值
		/// </summary>
		private void SqlForm_File_Load(object sender, System.EventArgs e)
		{
			//安装方式
			this.SetSqlInstallType(StartUp.mySqlConfig.boolUseScript);
			//SQL脚本
			this.textBox_Script.Text = StartUp.mySqlConfig.SqlScript.SqlScript;
			// Config values are assigned directly; a null string shows as an empty box, because
			// TextBox.Text turns null into an empty string.
			this.textBox_ScriptDataBase.Text = StartUp.mySqlConfig.SqlScript.DataBase;
			this.textBox_ScriptPath.Text = StartUp.mySqlConfig.SqlScript.DataBasePath;
			//附加现有数据文件
			this.textBox_AppendMDF.Text = StartUp.mySqlConfig.SqlAppend.SqlMdf;
			this.textBox_AppendLDF.Text = StartUp.mySqlConfig.SqlAppend.SqlLdf;
			this.textBox_AppendDataBase.Text = StartUp.mySqlConfig.SqlAppend.DataBase;
			// Loading a saved true here raises checkBox_Copy_CheckedChanged, which unlocks the
			// new-path box and button to match the flag.
			this.checkBox_Copy.Checked = StartUp.mySqlConfig.SqlAppend.boolCopy;
			this.textBox_NewPath.Text = StartUp.mySqlConfig.SqlAppend.NewDataBasePath;
		}
		/// <summary>
		/// 返回到上一步
		/// </summary>
		private void button_Back_Click(object sender, System.EventArgs e)
		{
			// Nothing from this form is written to StartUp.mySqlConfig before the switch back.
			StartUp.ExchangeForm(this,StartUp.myForm_SqlConn);
		}
		/// <summary>
		/// 转到下一步
		/// </summary>
		private void button_Next_Click(object sender, System.EventArgs e)
		{
			// The mode is stored before validation. So even when a check fails, boolUseScript
			// already reflects the radio choice. Example: script mode with an empty database name
			// shows a message and leaves boolUseScript true, while the SqlScript fields keep their
			// old values.
			StartUp.mySqlConfig.boolUseScript = this.radioButton_Script.Checked;
			if(radioButton_Script.Checked)
			{
				if(this.ScriptCheck())
				{
					//缓存数据
					StartUp.mySqlConfig.SqlScript.SqlScript = textBox_Script.Text.Trim();
					StartUp.mySqlConfig.SqlScript.DataBase = textBox_ScriptDataBase.Text.Trim();
					StartUp.mySqlConfig.SqlScript.DataBasePath = textBox_ScriptPath.Text.Trim();
					// The form switches only after all three script values are cached, so the next
					// step reads the updated config.
					StartUp.ExchangeForm(this,StartUp.myForm_SiteType);
				}
			}
			else
			{
				if(this.AppendCheck())
				{
					//缓存数据
					StartUp.mySqlConfig.SqlAppend.SqlMdf = textBox_AppendMDF.Text.Trim();
					StartUp.mySqlConfig.SqlAppend.SqlLdf = textBox_AppendLDF.Text.Trim();
					StartUp.mySqlConfig.SqlAppend.DataBase = textBox_AppendDataBase.Text.Trim();
					StartUp.mySqlConfig.SqlAppend.boolCopy = checkBox_Copy.Checked;
					// The new path is saved even when copying is off; boolCopy, saved just before
					// it, tells later steps whether to use it.
					StartUp.mySqlConfig.SqlAppend.NewDataBasePath = textBox_NewPath.Text.Trim();
					StartUp.ExchangeForm(this,StartUp.myForm_SiteType);
				}
			}
		}
	}
}
