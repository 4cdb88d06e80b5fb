namespace webSetup.Controller
{
	/// <summary>
	/// Callback invoked with the settings once configuration has been loaded.
	/// </summary>
	public delegate void ConfigLoadedEventHandler(ConfigLoadedEventArgs e);

	/// <summary>
	/// The settings read from the configuration file.
	/// </summary>
	public class ConfigLoadedEventArgs : System.EventArgs
	{
		public Struct.UIConfig			UIConfig;
		public Struct.SqlServerConfig	SqlServerConfig;
		public Struct.WebSiteConfig		WebSiteConfig;
	}
}
