/*
 * Loads and saves the list of stage settings as XML in a file named after this assembly. The list
 * lives in a static field shared by the driver and the panels.
 */
using System;
using System.Collections.Generic;
using PeldaRa.Library.Tools;
using PeldaRa.Library;
using System.IO;
using System.CodeDom;

namespace Cryostat
{
    public static class Global
    {
        public static Settings Settings = new Settings();
        public static string GetAssemblyName()
        {
            var path = System.Reflection.Assembly.GetExecutingAssembly().Location;
            FileInfo file = new FileInfo(path);
            return file.Name;
        }

        public static void LoadSettings()
        {
            try
            {
                // The path swaps the .dll extension for .xml, so an assembly A.dll keeps its
                // settings in A.xml. A missing file leaves the current settings in place, and a
                // read failure empties the list.
                string path = PeldaRa.Library.Global.SettingsPluginsPath + GetAssemblyName().Replace(".dll", ".xml");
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
            // A write failure is swallowed with no report.
            try
            {
                string path = PeldaRa.Library.Global.SettingsPluginsPath + GetAssemblyName().Replace(".dll", ".xml");
                XmlSerializationHelper.Serialize(path, Settings);
            }
            catch { }
        }
    }

    public class Settings
    {
        public List<CryostatSettings> Cryostats = new List<CryostatSettings>();
    }
}
