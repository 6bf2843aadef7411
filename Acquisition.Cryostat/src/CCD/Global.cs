/*
 * Keeps the plug-in settings in one shared static instance, which is read from and written to an
 * XML file next to the plug-in assembly.
 */
using System.IO;
using System.Reflection;
using PeldaRa.Library.Tools;
using File = System.IO.File;

namespace PeldaRa.PlugIns.Acquisition.CCD
{
    public static class Global
    {
        public static Settings Settings = new Settings();

        public static void LoadSettings()
        {
            // A missing file keeps the current settings, and a file that fails to parse resets
            // them to defaults.
            string settingsPath = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            if (File.Exists(settingsPath))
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
