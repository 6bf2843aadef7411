using System.Collections.Generic;
using PeldaRa.Library.Tools;

namespace PeldaRa.Library.PlugInSystem
{
    /// <summary>
    /// The user's post-processing setups, kept in PostprocessingSetups.xml in the settings folder.
    /// </summary>
    public class PostprocessingSetups : List<PostprocessingSetup>
    {
        public static string Filename
        {
            get { return Global.SettingsPath + "PostprocessingSetups.xml"; }
        }

        public static void Save(PostprocessingSetups setups)
        {
            XmlSerializationHelper.Serialize(Filename, setups);
        }

        /// <summary>
        /// The saved setups, or none when no file was saved yet.
        /// </summary>
        public static PostprocessingSetups Load()
        {
            if (!System.IO.File.Exists(Filename)) return new PostprocessingSetups();
            return XmlSerializationHelper.Deserialize<PostprocessingSetups>(Filename);
        }
    }
}
