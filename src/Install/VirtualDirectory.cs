/*
 * Holds the IIS settings of one virtual directory as public fields, with a Hashtable type that
 * collects them by name. The one-argument constructor fills defaults for a directory about to be
 * created: read access, NTLM, a default-document list and flag 1, with every other bool left
 * false. The parameterless constructor leaves every field at its default, including flag 0.
 */
using System.Collections;

namespace webSetup.Install
{
	/// <summary>
	/// IIS虚拟目录的属性
	/// </summary>
	public class VirtualDirectory
	{
		public string Name;
		public string Path;
		public string AppFriendlyName;
		public bool AccessRead;
		public bool AccessExecute;
		public bool AccessWrite;
		public bool AccessScript;
		public bool AccessSSL;
		public string AnonymousUserName;
		public string AnonymousUserPass;
		public bool AuthBasic;
		public bool AuthNTLM;
		public bool ContentIndexed;
		public bool EnableDefaultDoc;
		public bool EnableDirBrowsing;
		public string DefaultDoc;
		/// <summary>
		/// 1：新建的虚拟目录；0：从IIS读出的虚拟目录
		/// </summary>
		public int flag;

		public VirtualDirectory()
		{
		}

		/// <summary>
		/// 新建虚拟目录，使用默认属性
		/// </summary>
		public VirtualDirectory(string strName)
		{
			Name = strName;
			Path = "";
			AppFriendlyName = strName;
			AccessRead = true;
			AnonymousUserName = "";
			AnonymousUserPass = "";
			AuthNTLM = true;
			EnableDefaultDoc = true;
			DefaultDoc = "Default.htm,Default.asp,index.htm,Default.aspx";
			flag = 1;
		}
	}

	/// <summary>
	/// 以名称为键的虚拟目录集合
	/// </summary>
	public class VirtualDirectories : Hashtable
	{
	}
}
