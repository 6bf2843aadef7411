/*
 * Keeps one shared Settings instance for the whole plugin and stores it as XML. Load and save
 * build the same path, so they address one file; loading keeps the current instance when that file
 * does not exist.
 */
using System;
using System.Reflection;
using System.IO;
using PeldaRa.Library.Tools;

namespace MotorizedStage.PI
{
    public static class Global
    {
        /// <summary>
        /// The plugin settings
        /// </summary>
        public static Settings Settings = new Settings();
        /// <summary>
        /// Gets the file name of the executing assembly
        /// </summary>
        /// <returns></returns>
        public static string GetAssemblyName()
        {
            string fileOrDirectory = Assembly.GetExecutingAssembly().Location;
            FileInfo fi = new FileInfo(fileOrDirectory);
            return fi.Name;
        }


        public static void LoadSettings()
        {
            // For an assembly file X.dll this yields the plugin settings folder path followed by
            // X.xml.
            string settingsFile = PeldaRa.Library.Global.SettingsPluginsPath + GetAssemblyName().Replace(".dll", ".xml");
            if (System.IO.File.Exists(settingsFile))
                Settings = PeldaRa.Library.Tools.XmlSerializationHelper.Deserialize<Settings>(settingsFile);
        }

        public static void SaveSettings()
        {
            string settingsFile = PeldaRa.Library.Global.SettingsPluginsPath + GetAssemblyName().Replace(".dll", ".xml");

            // Overwrites the file with the current instance.
            PeldaRa.Library.Tools.XmlSerializationHelper.Serialize<Settings>(settingsFile, Settings);

        }
    }
}
