using System;
using System.ComponentModel;
using System.Reflection;
using System.Runtime.InteropServices;

namespace PeldaRa.Controls.General.Classes
{
    /// <summary>
    /// Helper class
    /// </summary>
    public class Enumerations
    {
        /// <summary>
        /// returns the description attribute of an enum value or its name
        /// </summary>
        /// <param name="value">the enum value</param>
        /// <returns>the description or the name</returns>
        public static string GetEnumDescription(Enum value)
        {
            // Combined flag values or undefined numbers have no matching field, so the name or
            // number text is returned.
            FieldInfo fi = value.GetType().GetField(value.ToString());
            if (fi == null) return value.ToString();
            // Only the first description is used; inherited attributes are not searched.
            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes != null && attributes.Length > 0)
                return attributes[0].Description;
            else
                return value.ToString();
        }

        /// <param name="value">the object</param>
        /// <returns>returns if the attribute comvisible is true or false</returns>
        public static bool GetEnumComVisibleAttribute(Enum value)
        {
            // Values with no matching field count as visible, the same as fields without the
            // attribute.
            FieldInfo fi = value.GetType().GetField(value.ToString());
            if (fi == null) return true;
            // The attribute is read from the enum field itself, not from its type or assembly.
            ComVisibleAttribute[] attributes = (ComVisibleAttribute[])fi.GetCustomAttributes(typeof(ComVisibleAttribute), false);
            if (attributes != null && attributes.Length > 0)
                return attributes[0].Value;
            else
                return true;
        }
    }
}
