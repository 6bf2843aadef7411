/*
 * Holds the plugin's shared settings and loads or saves them as XML beside the assembly, with
 * ".dll" in the path swapped for ".xml".
 */
using System;
using System.Reflection;
using System.IO;
using PeldaRa.Library;
using System.Windows.Controls;
using PeldaRa.Library.Tools;
using File = System.IO.File;


namespace MotorizedStage
{
	public static class Global
	{
        /// <summary>
        /// Starts as a default instance, so readers get usable settings before LoadSettings runs or
        /// when no file exists.
        /// </summary>
        public static Settings Settings = new Settings();
        public static PeldaRa.Library.PlugInSystem.IApplication application => PeldaRa.Library.Global.application;

        // GUI Control
        public static object ControlStage = null;

        #region IO

        public static void LoadSettings()
        {
            try
            {
                string filename = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
                // A missing file leaves the current Settings unchanged rather than resetting them.
                if (File.Exists(filename))
                    Settings = PeldaRa.Library.Tools.XmlSerializationHelper.Deserialize<Settings>(filename);
            }
            catch (Exception ex)
            {
                // The error goes to a ".logfile" next to the assembly, and Settings is reset to
                // defaults.
                PeldaRa.Logfile.AddString(Assembly.GetExecutingAssembly().Location.Replace(".dll", ".logfile"), "Tango64.LoadSettings error: " + ex.Message);
                Settings = new Settings();
            }
        }

        public static void SaveSettings()
        {
            string filename = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            PeldaRa.Library.Tools.XmlSerializationHelper.Serialize<Settings>(filename, Settings);
        }

        #endregion
    }
}
