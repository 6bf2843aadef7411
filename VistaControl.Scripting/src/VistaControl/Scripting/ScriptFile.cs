/*
 * A named script with a description, stored as an XML file.
 */
using System;
using VistaControl.Library.File;

namespace VistaControl.Scripting
{
    public class ScriptFile
    {
        #region Properties
        public string Name = "";
        public string Description = "";
        public string Script = "";
        #endregion
        #region Methods

        /// <summary>
        /// Returns null for an empty name, a missing file or any read or parse error.
        /// </summary>
        public static ScriptFile LoadFromFile(string filename)
        {
            try
            {
                return XmlFile.LoadFromFile<ScriptFile>(filename);
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Write errors propagate; otherwise it returns true.
        /// </summary>
        public bool SaveToFile(string filename)
        {
            return XmlFile.SaveToFile<ScriptFile>(filename, this);
        }
        #endregion
    }
}
