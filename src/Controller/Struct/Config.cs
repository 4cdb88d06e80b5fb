/*
 * Plain value-type records for setup settings: SQL Server details, website location and UI files.
 * Groups nest by value, so copying an outer struct copies its inner groups too, and any string
 * left unset stays null.
 */
namespace webSetup.Controller.Struct
{
	public struct SqlServerConfig
	{
		public string DataSource;
		public string UserID;
		public string PassWord;
		/// <summary>
		/// Both SqlScript and SqlAppend always exist; this flag does not empty either one.
		/// </summary>
		public bool boolUseScript;
        public SqlScriptConfig SqlScript;
        public SqlAppendConfig SqlAppend;
	}
    public struct SqlScriptConfig
    {
        public string SqlScript;
        public string DataBase;
        public string DataBasePath;
    }
    public struct SqlAppendConfig
    {
        public string SqlMdf;
        public string SqlLdf;
        public string DataBase;
        public bool boolCopy;
        public string NewDataBasePath;
    }
    public struct WebSiteConfig
    {
        public string FilePath;
        public bool boolCopy;
        public string NewFilePath;
        /// <summary>
        /// Likewise, VirDirConfig and NewSiteConfig are both present whatever this flag holds.
        /// </summary>
        public bool boolUseVirDir;
        public WebVirDirConfig VirDirConfig;
        public WebNewSiteConfig NewSiteConfig;
    }
    public struct UIConfig
    {
        public string BackGroundPic;
        public string LicenseTXT;
    }
    public struct WebVirDirConfig
    {
        public string SiteNum;
        public string VirDir;
    }
    public struct WebNewSiteConfig
    {
        public string SiteName;
        /// <summary>
        /// Kept as text; nothing here parses it into a number.
        /// </summary>
        public string SitePort;
    }
}
