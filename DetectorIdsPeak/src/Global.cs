/*
 * Gives the plugin one static place for its Settings object, its active Driver and shortcuts to
 * host paths and hardware. Settings are loaded from and saved to XML files next to the plugin
 * assembly. Both load methods replace the same Settings field.
 */
using System;
using PeldaRa.Library.Tools;
using System.Windows;

namespace DetectorIdsPeak
{
    public static class Global
    {
        public static Settings Settings = new Settings();

        public static Driver Driver = null;

        public static string SettingsCamerasPath { get { return PeldaRa.Library.Global.SettingsCamerasPath; } }
        public static PeldaRa.Hardware.Hardware Hardware { get { return PeldaRa.Library.Global.Hardware; } }

        public static void LoadProperties()
        {
            // The path comes from the assembly location by swapping ".dll" for ".properties", so
            // "X.dll" becomes "X.properties". Every ".dll" in the path is replaced, not just the
            // extension.
            string path = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", ".properties");

            // Unlike LoadSettings, there is no catch here, so a file that fails to deserialize
            // throws to the caller.
            if (System.IO.File.Exists(path))
                Settings = XmlSerializationHelper.Deserialize<Settings>(path);
        }

        public static void SaveProperties()
        {
            string path = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", ".properties");
            XmlSerializationHelper.Serialize(path, Settings);
        }

        public static void LoadSettings()
        {
            try
            {
                string path = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", ".settings");

                if (System.IO.File.Exists(path))
                    Settings = XmlSerializationHelper.Deserialize<Settings>(path);
            }
            catch (Exception)
            {
                // A failed read falls back to a fresh default Settings instead of throwing.
                Settings = new Settings();
            }
        }
        public static void SaveSettings()
        {
            string path = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", ".settings");
            XmlSerializationHelper.Serialize(path, Settings);
        }
    }
}
