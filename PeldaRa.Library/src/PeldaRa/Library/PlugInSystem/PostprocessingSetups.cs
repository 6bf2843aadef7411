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
        /// The setups saved in the file (Filename), or none when no file was saved yet or the file
        /// cannot be read.
        /// </summary>
        public static PostprocessingSetups Load(string filename)
        {
            try
            {
                return XmlSerializationHelper.Deserialize<PostprocessingSetups>(filename);
            }
            catch (System.Exception)
            {
                return new PostprocessingSetups();
            }
        }
    }
}
