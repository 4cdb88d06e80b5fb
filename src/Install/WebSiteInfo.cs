/*
 * Fixed description of a site to create, exposing the binding string built from IP, port and host
 * header, plus the site comment and home folder.
 */
namespace webSetup.Install
{
	/// <summary>
	/// 新建站点的信息
	/// </summary>
	public class WebSiteInfo
	{
		string _HostIP;
		string _Port;
		string _HostHeader;
		string _CommentOfWebSite;
		string _WebPath;

		public WebSiteInfo(string strHostIP, string strPort, string strHostHeader, string strCommentOfWebSite, string strWebPath)
		{
			_HostIP = strHostIP;
			_Port = strPort;
			_HostHeader = strHostHeader;
			_CommentOfWebSite = strCommentOfWebSite;
			_WebPath = strWebPath;
		}

		/// <summary>
		/// 绑定字符串 "IP:端口:主机头"，如 ":8080:"
		/// </summary>
		public string BindString
		{
			// An empty IP or host header leaves its slot empty: IP "", port "8081" and header ""
			// give ":8081:".
			get { return _HostIP + ":" + _Port + ":" + _HostHeader; }
		}

		/// <summary>
		/// 站点说明
		/// </summary>
		public string CommentOfWebSite
		{
			get { return _CommentOfWebSite; }
		}

		/// <summary>
		/// 站点主目录
		/// </summary>
		public string WebPath
		{
			get { return _WebPath; }
		}
	}
}
