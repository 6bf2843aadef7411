/*
 * Holds one process-wide Settings instance and loads or saves it as XML. The file sits beside the
 * executing assembly, and its path is made by replacing ".dll" with ".xml".
 */
using System;
using System.IO;
using PeldaRa.Library.Tools;

namespace Project
{
    public static class Global
    {
        public static Settings Settings = new Settings();
        public static void LoadSettings()
        {

            var name= System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll",".xml");
            // If no saved file exists, the defaults built when the field was initialized stay in
            // use.
            if (System.IO.File.Exists(name))
                Settings = XmlSerializationHelper.Deserialize<Settings>(name);
        }
        public static void SaveSettings()
        {
            var name= System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll",".xml");
            XmlSerializationHelper.Serialize<Settings>(name, Settings);
        }

    }
}
