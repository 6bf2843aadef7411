/*
 * Reads attributes from an enum value's field by reflection. GetEnumDescription returns the
 * DescriptionAttribute text, or the value's name when the attribute is absent.
 * GetEnumComVisibleAttribute returns the ComVisibleAttribute flag, or true when that attribute is
 * absent.
 */
using System;
using System.Reflection;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace PeldaRa.Library
{
    public class Enumerations
    {
        public static string GetEnumDescription(Enum value)
        {
            // The field is found through the value's name, so only a value equal to one named
            // member finds a field.
            FieldInfo fi = value.GetType().GetField(value.ToString());

            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attributes != null && attributes.Length > 0) return attributes[0].Description; else return value.ToString();
        }

        public static bool GetEnumComVisibleAttribute(Enum value)
        {
            FieldInfo fi = value.GetType().GetField(value.ToString());

            ComVisibleAttribute[] attributes = (ComVisibleAttribute[])fi.GetCustomAttributes(typeof(ComVisibleAttribute), false);

            if (attributes != null && attributes.Length > 0) return attributes[0].Value; else return true;
        }
    }
}
