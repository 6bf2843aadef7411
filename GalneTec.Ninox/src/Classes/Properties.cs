/*
 * Holds per-device properties (a serial number and a chip size) and reads or writes them as JSON
 * through JsonHelpers. Loading returns null on any failure, including a missing file. In that case
 * an existing file is renamed with a .backup suffix, and a failed rename is silently ignored.
 */
using System;
using System.Windows;
using PeldaRa.Library.Tools;

namespace GalneTec.Ninox.Classes
{
    [Serializable]
    public class Properties
    {
        public static Properties LoadFromFile(string filename)
        {
            try
            {
                // A missing file is routed into the catch block, so it yields null just like a
                // parse error.
                if (!System.IO.File.Exists(filename))
                    throw new Exception();

                Properties pr = JsonHelpers.CreateFromJsonFile<Properties>(filename);
                return pr;
            }
            catch (Exception exc)
            {
                try { if (System.IO.File.Exists(filename)) System.IO.File.Move(filename, filename + @".backup"); }
                catch { }

                return null;
            }
        }
        public bool SaveToFile(string filename)
        {
            try
            {
                // Returns false instead of throwing when serialization or the write fails.
                JsonHelpers.WriteTextObject(filename, this);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public string SerialNumber = "";
        public Size ChipSize = new Size();
    }
}
