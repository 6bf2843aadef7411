using PeldaRa.Library.Tools;
using System;
using System.Linq;

namespace PeldaRa.PlugIns.Acquisition.AFM
{
    public static class Global
    {
        /// <summary>
        /// Setting of the PeldaRa plugin.
        /// </summary>
        public static Settings Settings = new Settings();

        /// <summary>
        /// Load the settings from file.
        /// </summary>
        public static void LoadSettings()
        {
            //Load settings from file
            string settingsFile = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll",".xml");
            // The file sits beside the plugin assembly with .dll swapped for .xml, so AFM.dll
            // gives AFM.xml. When the file is absent, the current settings stay as they are.
            if (System.IO.File.Exists(settingsFile))
            {
                try
                {
                    Settings = XmlSerializationHelper.Deserialize<Settings>(settingsFile);
                }
                catch
                {
                    // Any read failure falls back to defaults, so a damaged file cannot stop
                    // loading.
                    Settings = new Settings();
                }
            }
        }

        /// <summary>
        /// Save the settings to file.
        /// </summary>
        public static void SaveSettings()
        {
            //Save settings to file
            string settingsFile = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll",".xml");
            XmlSerializationHelper.Serialize<Settings>(settingsFile, Settings);
        }
    }
}
