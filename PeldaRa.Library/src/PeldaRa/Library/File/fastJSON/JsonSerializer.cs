/*
 * Declares internal reflection records for the JSON code. myPropInfo holds a member's types, its
 * getter and setter delegates, a writability flag and kind flags. myPropInfoType sorts members
 * into simple values, collections, data sets and tables, custom or unknown.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Collections;
using System.Reflection.Emit;
using System.IO;

namespace PeldaRa.Library.File.fastJSON
{
	#region Internal Definitions
	internal struct myPropInfo
	{
		public Type pt;
		public Type bt;
		public Type changeType;
		public Reflection.GenericSetter setter;
		public Reflection.GenericGetter getter;
		public Type[] GenericTypes;
		public string Name;
		public myPropInfoType Type;
		public bool CanWrite;

		public bool IsClass;
		public bool IsValueType;
		public bool IsGenericType;
		public bool IsStruct;
	}
	internal enum myPropInfoType
	{
		Int,
		Long,
		String,
		Bool,
		DateTime,
		Enum,
		Guid,

		Array,
		ByteArray,
		Dictionary,
		StringKeyDictionary,
		NameValue,
		StringDictionary,
		Hashtable,
		DataSet,
		DataTable,

		Custom,
		Unknown,
	}
	#endregion
}
