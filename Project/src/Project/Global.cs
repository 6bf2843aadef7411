/*
 * Holds process-wide state: the Settings object, stored as XML at the executing assembly's
 * location with ".dll" replaced by ".xml", and the shared Control that the settings UI acts on.
 */
namespace Project
{
    using System.IO;
    using PeldaRa.Library.Tools;

    public static class Global
    {
        /// <summary>
        /// Import/ Export Settings
        /// </summary>
        public static Settings Settings = new Settings();

        public static Control MultiVariantControl = null;

        public static void LoadSettings()
        {
            var fn = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            // Without the file, the default-constructed Settings stays in place.
            if (System.IO.File.Exists(fn))
                Settings = XmlSerializationHelper.Deserialize<Settings>(fn);
        }

        public static void SaveSettings()
        {
            var fn = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            XmlSerializationHelper.Serialize<Settings>(fn, Settings);
        }
    }
}
