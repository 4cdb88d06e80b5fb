using System;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using webSetup.Controller;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace webSetup.Tests
{
	/// <summary>
	/// Starts the wizard as Main does, from the folder of the exe, on a fresh copy of the IIS
	/// stand-in's seed metabase, and drives its pages by their control names.
	/// </summary>
	public class Wizard : IDisposable
	{
		public static readonly string BinDir = Path.GetDirectoryName(typeof(Wizard).Assembly.Location);
		public static readonly string DataSource = "127.0.0.1," + Environment.GetEnvironmentVariable("SQLSERVER_PORT");
		public static readonly string Password = Environment.GetEnvironmentVariable("SQLSERVER_PASSWORD") ?? "webSetup";
		public readonly string DataBase = "db" + Guid.NewGuid().ToString("N");
		public readonly string TempDir = Path.Combine(Path.GetTempPath(), "webSetup.Tests." + Guid.NewGuid().ToString("N"));

		public Wizard()
		{
			Directory.CreateDirectory(TempDir);
			File.Copy(Path.Combine(BinDir, "metabase.xml"), Path.Combine(TempDir, "metabase.xml"));
			Environment.SetEnvironmentVariable("IIS_METABASE", Path.Combine(TempDir, "metabase.xml"));
			Environment.CurrentDirectory = BinDir;
			StartUp.boolInstall_Sql = true;
			StartUp.boolInstall_Site = true;
			StartUp.Init(Path.Combine(BinDir, "webSetup.xml")).Show();
		}

		public static T Get<T>(Form form, string name) where T : Control
		{
			return (T)form.Controls.Find(name, true)[0];
		}

		public static void Set(Form form, string name, string text)
		{
			Get<Control>(form, name).Text = text;
		}

		public static void Check(Form form, string name)
		{
			Control c = Get<Control>(form, name);
			if (c is RadioButton)
				((RadioButton)c).Checked = true;
			else
				((CheckBox)c).Checked = true;
		}

		/// <summary>
		/// Clicks where no message box is expected.
		/// </summary>
		public static void Click(Form form, string name)
		{
			Assert.Null(ClickAnswering(form, name, DialogResult.OK));
		}

		/// <summary>
		/// Clicks, and answers the message box that the click raises; gives its text, or null when
		/// none came.
		/// </summary>
		public static string ClickAnswering(Form form, string name, DialogResult answer)
		{
			string text = null;
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 20;
			timer.Tick += delegate
			{
				foreach (Form f in Application.OpenForms)
				{
					if (f.GetType().Name == "MessageBoxForm")
					{
						text = (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
						timer.Stop();
						f.DialogResult = answer;
						return;
					}
				}
			};
			timer.Start();
			Get<Button>(form, name).PerformClick();
			timer.Dispose();
			return text;
		}

		/// <summary>
		/// Pumps this thread's messages until the condition holds.
		/// </summary>
		public static void WaitFor(Func<bool> condition)
		{
			DateTime end = DateTime.Now.AddSeconds(30);
			while (!condition())
			{
				if (DateTime.Now > end)
					throw new TimeoutException();
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		public static Form GoToSqlConn()
		{
			Check(StartUp.myForm_License, "checkBox_OK");
			Click(StartUp.myForm_License, "button_Next");
			return StartUp.myForm_SqlConn;
		}

		/// <summary>
		/// Points the SQL settings at the stand-in that tests/run starts.
		/// </summary>
		public static void UseSqlStandIn()
		{
			StartUp.mySqlConfig.DataSource = DataSource;
			StartUp.mySqlConfig.UserID = "sa";
			StartUp.mySqlConfig.PassWord = Password;
		}

		public void UseScript(string folder, string text)
		{
			string script = Path.Combine(TempDir, "db.sql");
			File.WriteAllText(script, text);
			StartUp.mySqlConfig.boolUseScript = true;
			StartUp.mySqlConfig.SqlScript.SqlScript = script;
			StartUp.mySqlConfig.SqlScript.DataBase = DataBase;
			StartUp.mySqlConfig.SqlScript.DataBasePath = folder;
		}

		public string NewDir(string name)
		{
			return Directory.CreateDirectory(Path.Combine(TempDir, name)).FullName;
		}

		public void Dispose()
		{
			foreach (Form f in new Form[] { StartUp.myForm_License, StartUp.myForm_SqlConn, StartUp.myForm_SqlFile,
				StartUp.myForm_SiteType, StartUp.myForm_Ready, StartUp.myForm_Install })
			{
				f.Dispose();
			}
			Directory.Delete(TempDir, true);
		}
	}
}
