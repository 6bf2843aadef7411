using System;
using System.Xml.Serialization;
using System.IO;
using File = System.IO.File;
using System.Windows;
using System.Reflection;

using PeldaRa.Library.Tools;

namespace Detector.Tektronics
{
    /// <summary>
    /// The global settings setting class
    /// To load or save the settings to a XML file
    /// </summary>
    public static class Global
    {
        #region Global Settings
        /// <summary>
        /// One shared instance for the whole plug-in, replaced on each successful load.
        /// </summary>
        public static Settings Settings = new Settings();
 
        /// <summary>
        /// Loads the settings.
        /// </summary>
        public static void LoadSettings()
        {
            // File name is the DLL path with ".xml" instead of ".dll", e.g. "X.dll" becomes
            // "X.xml"; a missing file keeps the current values.
            string filename = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            if (File.Exists(filename))
                Settings = XmlSerializationHelper.Deserialize<Settings>(filename);
        }

        /// <summary>
        /// Saves the settings.
        /// </summary>
        public static void SaveSettings()
        {
            // Writes to the same path LoadSettings reads, overwriting it.
            string filename = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            XmlSerializationHelper.Serialize<Settings>(filename, Settings);
        }
        #endregion

    }
}
