/*
 * Keeps one shared Settings instance and loads or saves it as XML beside the running assembly;
 * loading replaces the instance.
 */
using System.Xml.Serialization;
using PeldaRa.Library.Tools;

namespace PowerBoard;

public static class Global
{
    public static Settings Settings = new();

    public static void LoadSettings()
    {
        var filename = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".exe", ".xml");
        // A missing file keeps the current defaults, and a file that fails to parse resets them.
        if (System.IO.File.Exists(filename))
        {
            try
            {
                Settings = XmlSerializationHelper.Deserialize<Settings>(filename);
            }
            catch
            {
                Settings = new Settings();
            }
        }
    }

    public static void SaveSettings()
    {
        var filename = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".exe", ".xml");
        XmlSerializationHelper.Serialize(filename, Settings);
    }
}
