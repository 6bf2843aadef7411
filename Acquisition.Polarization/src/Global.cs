/*
 * Holds the plug-in's shared Settings and reads or writes them as XML beside the executing
 * assembly. LoadSettings keeps the current object when no file exists and falls back to defaults
 * when the file can't be read.
 */
using System.Reflection;
using PeldaRa.Library.Tools;

namespace PeldaRa.PlugIns.Acquisition.Polarization
{
    public static class Global
    {
        public static Settings Settings = new Settings();

        public static void LoadSettings()
        {
            // Every ".dll" in the path becomes ".xml", e.g. Polarization.dll gives
            // Polarization.xml.
            string settingsPath = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            if (System.IO.File.Exists(settingsPath))
            {
                try
                {
                    Settings = XmlSerializationHelper.Deserialize<Settings>(settingsPath);
                }
                catch
                {
                    Settings = new Settings();
                }
            }
        }

        public static void SaveSettings()
        {
            string settingsPath = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            XmlSerializationHelper.Serialize<Settings>(settingsPath, Settings);
        }
    }
}
