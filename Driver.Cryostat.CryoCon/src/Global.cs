/*
 * Holds the plugin's settings as one static object and reads or writes it as XML in the plugins
 * settings folder. The file is named after the executing assembly with ".dll" replaced by ".xml",
 * so X.dll maps to X.xml.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Cryostat.CryoCon
{
    public static class Global
    {
        /// <summary>
        /// LoadSettings replaces this object as a whole, and every save path first rebuilds its
        /// Cryostats list from the driver's controllers.
        /// </summary>
        public static Settings Settings = new Settings();

        /// <summary>
        /// Get current DLL name
        /// </summary>
        /// <returns></returns>
        public static string GetAssemblyName()
        {
            string file = System.Reflection.Assembly.GetExecutingAssembly().Location;
            FileInfo nfo = new FileInfo(file);
            return nfo.Name;
        }

        /// <summary>
        /// Lädt die aktuellen Einstellungen für die Cryostaten
        /// </summary>
        public static void LoadSettings()
        {
            try
            {
                // A missing file leaves the current object untouched; a failed read keeps the
                // object but empties its controller list.
                string settingsfile = PeldaRa.Library.Global.SettingsPluginsPath + GetAssemblyName().Replace(".dll", ".xml");
                if (File.Exists(settingsfile))
                    Settings = PeldaRa.Library.Tools.XmlSerializationHelper.Deserialize<Settings>(settingsfile);

            }
            catch
            {
                Settings.Cryostats = new List<CryostatSettings>();
            }
        }

        /// <summary>
        /// Speichert die aktuellen Einstellungen für die Cryostaten
        /// </summary>
        public static void SaveSettings()
        {
            try
            {
                string settingsfile = PeldaRa.Library.Global.SettingsPluginsPath + GetAssemblyName().Replace(".dll", ".xml");
                // Errors while writing are swallowed, so callers get no signal when nothing was
                // written.
                PeldaRa.Library.Tools.XmlSerializationHelper.Serialize<Settings>(settingsfile, Settings);
            }
            catch { }
        }

    }
}
