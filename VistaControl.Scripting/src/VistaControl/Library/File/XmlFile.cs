/*
 * Reads and writes objects as XML files with XmlSerializer. Each call opens its own reader or
 * writer on the path, does one Deserialize or Serialize, then closes it. The load methods return
 * null or default(T) for an empty name or a missing file instead of throwing. Any other failure,
 * such as malformed XML, propagates to the caller, which is why RecentFiles and ScriptFile wrap
 * these calls in try/catch.
 */
using System;
using System.IO;
using System.Xml.Serialization;

namespace VistaControl.Library.File
{
    public class XmlFile
    {
        public static object LoadFromFile(string filename, Type type)
        {
            if (string.IsNullOrEmpty(filename)) return null;
            if(!System.IO.File.Exists(filename)) return null; 
            XmlSerializer ser = new XmlSerializer(type);

            // Read the XML File
            TextReader tr = new StreamReader(filename);
            var obj = ser.Deserialize(tr);
            tr.Close();
            return obj;
        }

        public static T LoadFromFile<T>(string filename)
        {
            if (string.IsNullOrEmpty(filename)) return default(T);
            if (!System.IO.File.Exists(filename)) return default(T);
                XmlSerializer ser = new XmlSerializer(typeof(T));

            // Read the XML File
            TextReader tr = new StreamReader(filename);
            T obj = (T)ser.Deserialize(tr);
            tr.Close();
            return obj;
        }

        /// <summary>
        /// StreamWriter creates the file or overwrites an existing one, and the method returns true
        /// whenever it returns at all, because errors throw instead.
        /// </summary>
        public static bool SaveToFile(string filename, object obj, Type type)
        {
            XmlSerializer ser = new XmlSerializer(type);
            TextWriter txtWriter = new StreamWriter(filename);
            ser.Serialize(txtWriter, obj);
            txtWriter.Close();
            return true;
        }

        public static bool SaveToFile<T>(string filename, object obj)
        {
            XmlSerializer ser = new XmlSerializer(typeof(T));
            TextWriter txtWriter = new StreamWriter(filename);
            ser.Serialize(txtWriter, obj);
            txtWriter.Close();
            return true;
        }
    }
}
