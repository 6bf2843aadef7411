//------------------------------------------------------------------------ 
// PeldaRaLinkamT96
//
// Driver for Linkam Stages
//------------------------------------------------------------------------ 
using System;
using System.Collections.Generic;
using System.Reflection;
using System.IO;
using PeldaRa.Library;
using PeldaRa.Library.Tools;
using PeldaRa.Hardware.Cryostat;
using PeldaRa.Document;
using PeldaRa.Library.PlugInSystem;
namespace Cryostat
{
    /// <summary>
    /// Process-wide store for the plugin's settings; LoadSettings may replace the Settings
    /// instance, so read Global.Settings each time instead of keeping a reference.
    /// </summary>
    public static class Global
    {
        public static Settings Settings = new Settings();


        /// <summary>
        /// Returns only the file name of this assembly, for example X.dll for a path ending in
        /// X.dll; the settings file name is derived from it.
        /// </summary>
        public static string GetAssemblyName()
        {
            string codeBase = Assembly.GetExecutingAssembly().Location;
            System.IO.FileInfo fi = new System.IO.FileInfo(codeBase);

            return fi.Name;
        }

        public static void LoadSettings()
        {
            try
            {
                // The path is joined without a separator, so SettingsPluginsPath must already end
                // with one; Replace swaps every ".dll" in the name for ".xml".
                string file = PeldaRa.Library.Global.SettingsPluginsPath + GetAssemblyName().Replace(".dll", ".xml");

                // A missing file keeps the current Settings, and a failed read keeps the object
                // but empties its stage list.
                if (System.IO.File.Exists(file))
                    Settings = XmlSerializationHelper.Deserialize<Settings>(file);

            }
            catch
            {
                Settings.Cryostats = new List<CryostatSettings>();
            }


        }

        /// <summary>
        /// Writes to the same path that LoadSettings reads; any failure is swallowed, so the caller
        /// gets no sign that a change was not saved.
        /// </summary>
        public static void SaveSettings()
        {
            try
            {
                string file = PeldaRa.Library.Global.SettingsPluginsPath + GetAssemblyName().Replace(".dll", ".xml");


                XmlSerializationHelper.Serialize<Settings>(file, Settings);


            }
            catch
            {

            }


        }
    }

    /// <summary>
    /// Root object of the XML file, holding one entry for each known stage.
    /// </summary>
    public class Settings
    {
        public List<CryostatSettings> Cryostats = new List<CryostatSettings>();


    }
}
