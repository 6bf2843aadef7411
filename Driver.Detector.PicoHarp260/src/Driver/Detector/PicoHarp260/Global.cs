using System;
using System.IO;
using File = System.IO.File;
using System.Linq;
using System.Reflection;
using PeldaRa.Library;
using PeldaRa.Library.Tools;

namespace Driver.Detector.PicoHarp260
{
	/// <summary>
	/// Holds the settings for this driver.
	/// </summary>
	public static class Global
	{
		/// <summary>The settings for this driver.</summary>
		public static Settings Settings = new Settings();
		public static PeldaRa.Library.PlugInSystem.IApplication application { get { return PeldaRa.Library.Global.application; } }
		public static string SettingsCamerasPath { get { return PeldaRa.Library.Global.SettingsCamerasPath; } }
		public static string StartupPath { get { return PeldaRa.Library.Global.StartupPath; } }

		/// <summary>
		/// Loads the driver settings (saved as an xml file) into the the "Settings" member variable.
		/// </summary>
		public static void LoadSettings(String filename)
		{
            // The file name is appended directly, so the settings path must already end with a
            // separator.
            string filepath = PeldaRa.Library.Global.SettingsCamerasPath + filename;
            // A missing file leaves the current Settings unchanged.
            if (File.Exists(filepath))
                Settings = XmlSerializationHelper.Deserialize<Settings>(filepath);
		}

		/// <summary>
		/// Loads the driver settings (saved as an xml file) into the the "Settings" member variable.
		/// </summary>
		public static void LoadSettings()
		{
			// The settings file sits next to the plug-in assembly with the same name, e.g.
			// Driver.dll becomes Driver.xml.
			string settingsFilePath = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
			if (File.Exists(settingsFilePath))
				Settings = XmlSerializationHelper.Deserialize<Settings>(settingsFilePath);
		}

		/// <summary>
		/// Saves the drivers settings from the "Settings" member variable to an xml file.
		/// </summary>
		public static void SaveSettings(String filename)
		{
            string filepath = PeldaRa.Library.Global.SettingsCamerasPath + filename;
			// Overwrites any existing file at this path.
			XmlSerializationHelper.Serialize(filepath, Settings);
		}

		/// <summary>
		/// Saves the drivers settings from the "Settings" member variable to an xml file.
		/// </summary>
		public static void SaveSettings()
		{
			string settingsFilePath = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
			XmlSerializationHelper.Serialize(settingsFilePath, Settings);
		}
	}
}
