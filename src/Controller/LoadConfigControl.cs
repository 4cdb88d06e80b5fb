/*
 * Deserializes the settings file, under a webSetup root, into one ConfigLoadedEventArgs and passes
 * it to ConfigLoaded. A missing or malformed file throws before the event fires, and with no
 * subscriber the result is dropped.
 */
using System.IO;
using System.Xml.Serialization;

namespace webSetup.Controller
{
	/// <summary>
	/// 读取配置文件（XML，元素名与配置结构的字段名相同），通过 ConfigLoaded 交出。
	/// </summary>
	public class LoadConfigControl
	{
		public event ConfigLoadedEventHandler ConfigLoaded;

		/// <summary>
		/// 读取配置；缺少的元素对应字段保持为空
		/// </summary>
		public void Load(string strConfigFile)
		{
			XmlSerializer xs = new XmlSerializer(typeof(ConfigLoadedEventArgs), new XmlRootAttribute("webSetup"));
			ConfigLoadedEventArgs e;
			using (StreamReader sr = new StreamReader(strConfigFile))
			{
				e = (ConfigLoadedEventArgs)xs.Deserialize(sr);
			}
			if (ConfigLoaded != null)
			{
				ConfigLoaded(e);
			}
		}
	}
}
