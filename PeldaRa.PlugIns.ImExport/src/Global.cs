using PeldaRa.Library.Tools;

namespace PeldaRa.PlugIns.ImExport
{
    public static class Global
    {
        public static Settings Settings = new Settings();

        public static void LoadSettings()
        {
            // The settings file sits beside the plug-in with the same name; without it the defaults stay.
            // An unreadable file falls back to defaults.
            var name = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            if (System.IO.File.Exists(name))
            {
                try
                {
                    Settings = XmlSerializationHelper.Deserialize<Settings>(name);
                }
                catch
                {
                    Settings = new Settings();
                }
            }
        }

        public static void SaveSettings()
        {
            var name = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            XmlSerializationHelper.Serialize<Settings>(name, Settings);
        }
    }
}
