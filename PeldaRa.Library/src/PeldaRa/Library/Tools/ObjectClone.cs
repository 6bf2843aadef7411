/*
 * Deep-copies any value by a serialization round trip: BinaryFormatter through a memory stream
 * first, then, if that throws (for instance on a type not marked serializable), a BSON round trip
 * through Json.NET. Null input, or failure of both attempts, gives default(T).
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace PeldaRa.Library.Tools
{
	public static class ObjectClone
	{
		public static T Clone<T>(this T source)
		{
			if (source == null)
				return default(T);

			try
			{
				IFormatter formatter = new BinaryFormatter();
				Stream stream = new MemoryStream();
				using (stream)
				{
					formatter.Serialize(stream, source);
					stream.Seek(0, SeekOrigin.Begin);
					return (T)formatter.Deserialize(stream);
				}
			}
			catch { }

			try
			{
				MemoryStream ms = new MemoryStream();
				JsonSerializer serializer = new JsonSerializer();

				BsonWriter writer = new BsonWriter(ms);
				serializer.Serialize(writer, source);
				ms.Seek(0, SeekOrigin.Begin);

				BsonReader deserializeReader = new BsonReader(ms);
				return serializer.Deserialize<T>(deserializeReader);
			}
			catch { }

			return default(T);
		}
	}
}
