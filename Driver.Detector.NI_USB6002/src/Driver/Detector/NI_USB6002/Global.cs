/*
 * Holds one static Settings object shared across the driver, stored as XML beside the assembly
 * under its name with .dll replaced by .xml.
 */
using System.IO;
using System.Reflection;
using System.Windows;
using PeldaRa.Library.Tools;
using File = System.IO.File;

namespace Driver.Detector.NI_USB6002
{
	public static class Global
	{
		#region Members

		public static Settings Settings = new Settings();

		#endregion

		#region Settings
		public static void LoadSettings()
		{
			string settingsPath = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
			// Without a file, the current Settings, which are the defaults at first, are kept.
			if (File.Exists(settingsPath))
				Global.Settings = XmlSerializationHelper.Deserialize<Settings>(settingsPath);
		}

		public static void SaveSettings()
		{
      string settingsPath = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
			XmlSerializationHelper.Serialize(settingsPath, Global.Settings);
		}
    #endregion
  }
}
