using System.IO;
using System.Reflection;

namespace VistaControl.Library
{
    /// <summary>
    /// Reads text resources embedded in an assembly.
    /// </summary>
    public static class ResourceReader
    {
        /// <summary>The resource as text, or null when the assembly holds no resource of that name.</summary>
        public static string ReadEmbededResource(Assembly assembly, string name)
        {
            using (Stream stream = assembly.GetManifestResourceStream(name))
            {
                if (stream == null) return null;
                using (StreamReader reader = new StreamReader(stream))
                    return reader.ReadToEnd();
            }
        }
    }

    /// <summary>
    /// The embedded resources of an assembly; constructing it reads none of them.
    /// </summary>
    public class EmbeddedResources
    {
        public EmbeddedResources(Assembly assembly)
        {
        }
    }
}
