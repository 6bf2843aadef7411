/*
 * Returns the text of an enum value's first DescriptionAttribute, falling back to the value's name
 * from ToString when the field has none.
 */
using System;
using System.Reflection;
using System.ComponentModel;

namespace PeldaRa.Library.Tools
{
	public class Enumerations
	{
		public static string GetEnumDescription(Enum value)
		{
			FieldInfo fi = value.GetType().GetField(value.ToString());

			DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

			if (attributes != null && attributes.Length > 0)
				return attributes[0].Description;
			else
				return value.ToString();
		}
	}
}
