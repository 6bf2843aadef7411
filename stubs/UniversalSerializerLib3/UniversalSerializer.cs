// Stand-in for UniversalSerializer: writes the object graph as BSON (Json.NET), keeping shared and circular references.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;

namespace UniversalSerializerLib3
{
    public enum SerializerFormatters
    {
        BinarySerializationFormatter
    }

    public class Parameters
    {
        public Stream Stream { get; set; }
        public SerializerFormatters SerializerFormatter { get; set; }
    }

    public class UniversalSerializer
    {
        private readonly Parameters parameters;

        public UniversalSerializer(Parameters parameters)
        {
            this.parameters = parameters;
        }

        /// <summary>
        /// Writes the graph to Parameters.Stream and leaves the stream open. Objects reached twice are
        /// written once and referenced by id; each object carries its type name so the graph can be
        /// read back into the same types.
        /// </summary>
        public void Serialize(object data)
        {
            JsonSerializer serializer = JsonSerializer.Create(new JsonSerializerSettings
            {
                PreserveReferencesHandling = PreserveReferencesHandling.Objects,
                ReferenceLoopHandling = ReferenceLoopHandling.Serialize,
                TypeNameHandling = TypeNameHandling.Auto
            });
            using (BsonDataWriter writer = new BsonDataWriter(parameters.Stream) { CloseOutput = false })
            {
                serializer.Serialize(writer, data, typeof(object));
            }
        }
    }
}
