/*
 * Stores plug-in-wide state as XML beside the plug-in assembly: how many detectors were found and
 * on which ports. Global holds the single shared Settings instance that Driver reads and writes.
 * It also passes through the application object and camera settings path from
 * PeldaRa.Library.Global.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using PeldaRa.Library.Tools;

namespace DetectorSpectraHub
{
    public class Settings
    {
        public int numDetectors = 0;
        public List<string> Ports = new List<string>();
    }

    public static class Global
    {
        /// <summary>
        /// LoadSettings replaces this instance as a whole, so references to the old object are not
        /// updated.
        /// </summary>
        public static Settings Settings = new Settings();
        public static PeldaRa.Library.PlugInSystem.IApplication application { get { return PeldaRa.Library.Global.application; } }
        public static string SettingsCamerasPath { get { return PeldaRa.Library.Global.SettingsCamerasPath; } }
        /// <summary>
        /// Load plug-in settings.
        /// </summary>
        public static void LoadSettings()
        {
            // The file name is the assembly path with ".dll" replaced by ".xml", so
            // "…\DetectorSpectraHub.dll" becomes "…\DetectorSpectraHub.xml".
            string filename = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            if (System.IO.File.Exists(filename))
                Settings = XmlSerializationHelper.Deserialize<Settings>(filename);
        }

        /// <summary>
        /// Save plug-in settings.
        /// </summary>
        public static void SaveSettings()
        {
            string filename = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            XmlSerializationHelper.Serialize(filename, Settings);
        }
    }
}
