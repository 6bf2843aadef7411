using System;
using System.IO;
using System.Reflection;
using System.Xml.Serialization;
using PeldaRa.Library.Tools;

namespace PeldaRa.PlugIns.Acquisition.AFM
{
    /// <summary>
    /// Global class with static members. 
    /// </summary>
    public static class Global
    {
        /// <summary>
        /// Load the XML File that contains the settings of the plugin.
        /// </summary>
        public static void LoadSettings()
		{
			// The settings file sits beside the plugin assembly, e.g. Plugin.dll gives Plugin.xml.
			String path = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            // If the file is missing, the current Settings are kept.
            if (File.Exists(path))
            {
                try
                {
                    Global.Settings = XmlSerializationHelper.Deserialize<Settings>(path);
                }
                catch
                {
                    // An unreadable file falls back to default settings.
                    Global.Settings = new Settings(); 
                }
            }
        }

        /// <summary>
        /// Saves the settings of the plugin to an XML file.
        /// </summary>
        public static void SaveSettings()
		{
			String path = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            // Writes to the same path that LoadSettings reads.
            XmlSerializationHelper.Serialize<Settings>(path, Global.Settings);
        }

        /// <summary>
        /// Static varianbles of the global class
        /// </summary>
        public static Settings Settings = new Settings();     
    }
}
