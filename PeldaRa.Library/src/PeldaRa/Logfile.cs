/*
 * Appends timestamped lines to a text log or deletes it, swallowing every exception; the short
 * overloads use logfile.txt under Library.Global.StartupPath.
 */
using System;
using System.IO;

namespace PeldaRa
{
    public class Logfile
    {
        public static void RemoveFile()
        {
            // Plain concatenation, so StartupPath needs a trailing separator for the file to land
            // inside that folder.
            Remove(Library.Global.StartupPath + "logfile.txt");
        }

        public static void Remove(string filename)
        {
            try
            {
                System.IO.File.Delete(filename);
            }
            catch (Exception)
            {
            }
        }

        public static bool AddString(string text)
        {
            return AddString(Library.Global.StartupPath + "logfile.txt", text);
        }

        public static bool AddString(string filename, string text)
        {
            try
            {
                // AppendAllText creates a missing file; the timestamp uses the current culture's
                // short date and time.
                System.IO.File.AppendAllText(filename, DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString() + " : " + text + "\r\n");
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
