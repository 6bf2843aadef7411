/*
 * Bundles Name and lcName with a GenericGetter delegate that maps an object to a value.
 */
using System.IO;
using System.Xml.Serialization;
using System.Reflection.Emit;

namespace PeldaRa.Library.File.fastJSON
{
	#region Definitions
	struct Getters
	{
		public string Name;
		public string lcName;
		public Reflection.GenericGetter Getter;
	}
	#endregion
}
