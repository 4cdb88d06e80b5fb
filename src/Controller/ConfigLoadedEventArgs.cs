namespace webSetup.Controller
{
	/// <summary>
	/// Callback invoked with the settings once configuration has been loaded.
	/// </summary>
	public delegate void ConfigLoadedEventHandler(ConfigLoadedEventArgs e);
}
