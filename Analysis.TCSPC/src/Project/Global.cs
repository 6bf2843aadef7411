/*
 * Keeps one static Settings instance for the plug-in. It loads and saves that instance as XML
 * beside the executing assembly.
 */
using System;
using System.IO;
using System.Windows;
using System.Reflection;
using System.Windows.Controls;

using PeldaRa.Document;
using System.Windows.Threading;
using PeldaRa.Library;
using Tools = PeldaRa.Library.Tools;

namespace Project
{
    public static class Global
    {
        #region LoadSettings

        public static void LoadSettings()
        {
            // The path comes from replacing ".dll" with ".xml", so Analysis.TCSPC.dll becomes
            // Analysis.TCSPC.xml. Every ".dll" in the path is replaced.
            string file = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            // If no file exists, the default-constructed Settings stays in place.
            if (File.Exists(file)) Settings = Tools.XmlSerializationHelper.Deserialize<Settings>(file);
        }

        #endregion

        #region SaveSettings

        public static void SaveSettings()
        {
            string file = Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            // Writes the current Settings to the same derived path.
            Tools.XmlSerializationHelper.Serialize<Settings>(file, Settings);
        }

        #endregion

        #region Public fields

        /// <summary>
        /// The settings of the project
        /// </summary>
        public static Settings Settings = new Settings();

        #endregion
    }
}
