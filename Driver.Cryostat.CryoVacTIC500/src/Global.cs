/*
 * Holds the plugin-wide settings and loads or saves them as XML in the host's plugin settings
 * folder. The file is named after this assembly, with ".dll" replaced by ".xml", e.g. "X.dll"
 * becomes "X.xml".
 */
using System;
using System.Collections.Generic;

using System.Xml.Serialization;
using System.IO;
using System.Reflection;

using PeldaRa.Library.Tools;

namespace Cryostat
{
    public static class Global
    {
        public static Settings Settings = new Settings();
        public static string GetAssemblyName()
        {
            string path = Assembly.GetExecutingAssembly().Location;
            FileInfo fi = new FileInfo(path);
            return fi.Name;
        }

        public static void LoadSettings()
        {
            try
            {
                string path = PeldaRa.Library.Global.SettingsPluginsPath + GetAssemblyName().Replace(".dll", ".xml");
                // A missing file keeps the current settings; a failed load resets the saved
                // controller list to empty.
                if (System.IO.File.Exists(path))
                    Settings = XmlSerializationHelper.Deserialize<Settings>(path);

            }
            catch
            {
                Settings.Cryostats = new List<CryostatSettings>();
            }
        }

        public static void SaveSettings()
        {
            try
            {
                string path = PeldaRa.Library.Global.SettingsPluginsPath + GetAssemblyName().Replace(".dll", ".xml");
                // Write errors are swallowed, so a failed save goes unreported.
                XmlSerializationHelper.Serialize(path, Settings);

            }
            catch { }
        }
    }
}
