using System.IO;
using System.Xml.Serialization;

namespace PeldaRa.Library.Tools
{
    /// <summary>
    /// Saves and loads settings objects with the XmlSerializer, to a file or a string.
    /// Errors of the file methods (missing file, bad XML) are thrown to the caller.
    /// </summary>
    public static class XmlSerializationHelper
    {
        public static void Serialize<T>(string filename, T obj)
        {
            using (StreamWriter writer = new StreamWriter(filename))
                new XmlSerializer(typeof(T)).Serialize(writer, obj);
        }

        public static T Deserialize<T>(string filename)
        {
            using (StreamReader reader = new StreamReader(filename))
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }

        public static string SerializeToString<T>(T obj)
        {
            using (StringWriter writer = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, obj);
                return writer.ToString();
            }
        }

        /// <summary>
        /// An empty string or XML of another type gives default(T), which the callers replace
        /// with their default settings.
        /// </summary>
        public static T DeserializeFromString<T>(string xml)
        {
            try
            {
                using (StringReader reader = new StringReader(xml))
                    return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
            catch (System.InvalidOperationException)
            {
                return default(T);
            }
        }
    }
}
