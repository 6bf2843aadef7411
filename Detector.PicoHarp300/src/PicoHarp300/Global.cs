/*
 * Keeps one process-wide Settings instance for the plug-in and persists it as XML next to the
 * plug-in assembly. It also forwards application and path lookups to the host library's Global.
 */
using System;
using System.Reflection;
using PeldaRa.Library.Tools;

namespace Detector.PicoHarp300
{
    public static class Global
    {
        public static Settings Settings = new Settings();

        public static PeldaRa.Library.PlugInSystem.IApplication application { get { return PeldaRa.Library.Global.application; } }
        public static string StartupPath { get { return PeldaRa.Library.Global.StartupPath; } }
        public static string SettingsCamerasPath { get { return PeldaRa.Library.Global.SettingsCamerasPath; } }

        public static void LoadSettings()
        {
            // Derives the file name from the assembly path with .dll replaced by .xml, e.g.
            // Detector.PicoHarp300.dll becomes Detector.PicoHarp300.xml; if that file is absent,
            // the current Settings object stays unchanged.
            string SettingsFile = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            if (System.IO.File.Exists(SettingsFile))
            {
                Settings = XmlSerializationHelper.Deserialize<Settings>(SettingsFile);
            }
        }

        public static void SaveSettings()
        {
            string SettingsFile = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            XmlSerializationHelper.Serialize(SettingsFile, Settings);
        }
    }

    public class Settings
    {
        public Settings()
        {

        }
    }
}
