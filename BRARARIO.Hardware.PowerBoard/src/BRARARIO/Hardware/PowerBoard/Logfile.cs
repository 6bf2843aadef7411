/*
 * Appends timestamped text lines to a log file beside the executing assembly, named by replacing
 * ".dll" with ".logfile", and deletes that file on request; file errors are swallowed.
 */
using System;
using System.Reflection;
using System.IO;

namespace BRARARIO.Hardware.PowerBoard
{
    public class Logfile
    {
        public static void RemoveFile()
        {
            Remove(Assembly.GetExecutingAssembly().Location.Replace(".dll", ".logfile"));
        }

        public static void Remove(string filename)
        {
            try
            {
                File.Delete(filename);
            }
            catch (Exception ex)
            {
            }
        }

        public static bool AddString(string text)
        {
            return AddString(Assembly.GetExecutingAssembly().Location.Replace(".dll", ".logfile"), text);
        }

        public static bool AddString(string filename, string text)
        {
            try
            {
                // Each line holds the local short date and time in the current culture, " : ", the
                // text and CRLF; false means the append failed.
                File.AppendAllText(filename, DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString() + " : " + text + "\r\n");
                return true;
            }
            catch (Exception x)
            {
                return false;
            }
        }
    }
}
