using Newtonsoft.Json;

namespace PeldaRa.Library.Tools
{
    /// <summary>
    /// Settings and property objects saved as indented JSON text files. Errors are thrown to the caller.
    /// </summary>
    public static class JsonHelpers
    {
        public static T CreateFromJsonFile<T>(string filename)
        {
            return JsonConvert.DeserializeObject<T>(System.IO.File.ReadAllText(filename));
        }

        public static void WriteTextObject(string filename, object obj)
        {
            System.IO.File.WriteAllText(filename, JsonConvert.SerializeObject(obj, Formatting.Indented));
        }
    }
}
