/*
 * Keeps one process-wide Settings object and stores it as XML next to the executing assembly.
 * LoadSettings leaves the defaults in place when no such file exists, and SaveSettings writes the
 * current object back.
 */
using System.Reflection;
using PeldaRa.Library.Tools;

namespace Detector
{
    public static class Global
    {
        public static Settings Settings = new Settings();
        public static string SettingsCamerasPath { get { return PeldaRa.Library.Global.SettingsCamerasPath; } }

        public static void LoadSettings()
        {
            // The XML path comes from swapping ".dll" for ".xml" in the assembly location, so
            // Detector.dll pairs with Detector.xml.
            var file = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            if (System.IO.File.Exists(file))
                Settings = XmlSerializationHelper.Deserialize<Settings>(file);
        }

        public static void SaveSettings()
        {
            var file = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            XmlSerializationHelper.Serialize(file, Settings);
        }
    }
}
