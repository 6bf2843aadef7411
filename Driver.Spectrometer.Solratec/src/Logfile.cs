using System;
using System.IO;

namespace Driver.Spectrometer.Solratec
{
    public class Logfile
    {
        /// <summary>
        /// Entfernt das logfile.txt im aktuellen Verzeichnis
        /// </summary>
        public static void RemoveFile()
        {
            Remove(AppDomain.CurrentDomain.BaseDirectory + "logfile.txt");
        }

        /// <summary>
        /// Entfernt ein Logfile
        /// </summary>
        /// <param name="filename"></param>
        public static void Remove(string filename)
        {
            try
            {
                File.Delete(filename);
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Fügt einen Text mit Datum und Uhrzeit in das logfile.log im aktuellen Verzeichnis hinzu
        /// </summary>
        /// <param name="text"></param>
        public static bool AddString(string text)
        {
            string filename = AppDomain.CurrentDomain.BaseDirectory + "logfile.log";
            return AddString(filename,text);
        }

        /// <summary>
        /// Fügt einen Text mit Datum und Uhrzeit in einem Logfile hinzu
        /// </summary>
        /// <param name="filename">Filename des Logfiles</param>
        /// <param name="text"></param>
        public static bool AddString(string filename, string text)
        {
            try
            {
            // The time stamp only goes to minutes in the current culture. Write errors are
            // swallowed and reported as false, so logging never breaks a command.
            File.AppendAllText(filename, DateTime.Now.ToShortDateString() + " " + DateTime.Now.ToShortTimeString() + " : " + text + "\r\n");
            return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
