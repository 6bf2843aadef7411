using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Xml;

namespace PeldaRa.Library.Tools
{
    /// <summary>
    /// Culture-independent helpers for reading and writing settings and documents as XML.
    /// Numbers use the invariant culture, the parts of a point are separated by ';' and lists
    /// by '|', with the element count first ("2|1.5|2.5").
    /// </summary>
    public static class XML
    {
        static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        /// <summary>
        /// Value of the attribute on the current node, or defaultValue when it is missing.
        /// </summary>
        public static string GetAttribute(XmlReader xmlIn, string name, string defaultValue)
        {
            string value = xmlIn.GetAttribute(name);
            return value ?? defaultValue;
        }

        /// <summary>
        /// Reads to the next start element; false at the end of the document.
        /// </summary>
        public static bool MoveToNextElement(XmlReader xmlIn)
        {
            while (xmlIn.Read())
                if (xmlIn.NodeType == XmlNodeType.Element) return true;
            return false;
        }

        /// <summary>
        /// Reads to the end element of the given name. An empty element of that name is its own end.
        /// </summary>
        public static bool MoveToEndElement(XmlReader xmlIn, string name)
        {
            if (xmlIn.NodeType == XmlNodeType.Element && xmlIn.IsEmptyElement && xmlIn.Name == name) return true;
            while (xmlIn.Read())
                if (xmlIn.NodeType == XmlNodeType.EndElement && xmlIn.Name == name) return true;
            return false;
        }

        #region Numbers

        /// <summary>
        /// Parses with the invariant culture; a decimal comma is read as a point, surrounding blanks are ignored.
        /// </summary>
        public static double StringToDouble(string value)
        {
            return double.Parse(value.Trim().Replace(',', '.'), NumberStyles.Float, Invariant);
        }

        public static string DoubleToString(double value)
        {
            return DoubleToString(value, "R", false);
        }

        /// <summary>
        /// Round-trip text of the value; useCurrentCulture false gives the invariant form that StringToDouble reads back.
        /// </summary>
        public static string DoubleToString(double value, bool useCurrentCulture)
        {
            return DoubleToString(value, "R", useCurrentCulture);
        }

        public static string DoubleToString(double value, string format, bool useCurrentCulture)
        {
            return value.ToString(format, useCurrentCulture ? CultureInfo.CurrentCulture : Invariant);
        }

        #endregion

        #region Objects

        /// <summary>
        /// Invariant text of a value: enums by name, numbers round-trip, points and rectangles as "x;y" and "x;y;w;h".
        /// </summary>
        public static string ConvertToString(object value)
        {
            if (value == null) return "";
            if (value is Enum) return value.ToString();
            if (value is double) return DoubleToString((double)value);
            if (value is float) return ((float)value).ToString("R", Invariant);
            if (value is IFormattable) return ((IFormattable)value).ToString(null, Invariant).Replace(',', ';');
            return value.ToString();
        }

        /// <summary>
        /// Reverse of <see cref="ConvertToString"/>; enum names are matched without case. Throws on text that does not fit the type.
        /// </summary>
        public static object ConvertFromString(Type type, string value)
        {
            if (type == typeof(string)) return value;
            if (type.IsEnum) return Enum.Parse(type, value.Trim(), true);
            if (type == typeof(double)) return StringToDouble(value);
            if (type == typeof(float)) return (float)StringToDouble(value);
            if (type.IsPrimitive || type == typeof(decimal) || type == typeof(DateTime))
                return Convert.ChangeType(value.Trim(), type, Invariant);
            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(value.Replace(';', ','));
        }

        #endregion

        #region Points

        public static string PointToString(Point point)
        {
            return DoubleToString(point.X) + ";" + DoubleToString(point.Y);
        }

        static Point PointFromString(string value)
        {
            string[] parts = value.Split(';');
            return new Point(StringToDouble(parts[0]), StringToDouble(parts[1]));
        }

        /// <summary>
        /// "x;y;z", a trailing ';' is allowed.
        /// </summary>
        public static Point3D Point3DFromString(string value)
        {
            string[] parts = value.Split(';');
            return new Point3D(StringToDouble(parts[0]), StringToDouble(parts[1]), StringToDouble(parts[2]));
        }

        public static string PointListToString(List<Point> points)
        {
            List<string> items = new List<string>();
            foreach (Point p in points) items.Add(PointToString(p));
            return ListToString(items);
        }

        public static List<Point> PointListFromString(string value)
        {
            List<Point> points = new List<Point>();
            foreach (string item in ListFromString(value)) points.Add(PointFromString(item));
            return points;
        }

        #endregion

        #region Arrays

        public static string StringArrayToString(string[] values)
        {
            return ListToString(values);
        }

        public static string[] StringArrayFromString(string value)
        {
            return ListFromString(value).ToArray();
        }

        public static string DoubleArrayToString(double[] values)
        {
            return ListToString(Array.ConvertAll(values, DoubleToString));
        }

        /// <summary>
        /// "v1|v2|...", without the leading count.
        /// </summary>
        public static string DoubleArrayToStringWithoutLengthInformation(double[] values)
        {
            return string.Join("|", Array.ConvertAll(values, DoubleToString));
        }

        public static double[] DoubleArrayFromString(string value)
        {
            return ListFromString(value).ConvertAll(StringToDouble).ToArray();
        }

        public static string FloatArrayToString(float[] values)
        {
            return ListToString(Array.ConvertAll(values, v => v.ToString("R", Invariant)));
        }

        public static float[] FloatArrayFromString(string value)
        {
            return ListFromString(value).ConvertAll(s => (float)StringToDouble(s)).ToArray();
        }

        /// <summary>
        /// Reads the text of the current element as count values: Ascii holds numbers separated by ';' or blanks,
        /// Hex and Binary hold 4-byte floats as hex digits or base64.
        /// </summary>
        public static double[] ReadStringArrayToFloat(XmlReader xmlIn, EncodingType encoding, int count)
        {
            string text = xmlIn.ReadString();
            double[] result = new double[count];
            if (encoding == EncodingType.Ascii)
            {
                string[] parts = text.Split(new char[] { ';', ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < count && i < parts.Length; i++) result[i] = StringToDouble(parts[i]);
                return result;
            }
            byte[] bytes;
            if (encoding == EncodingType.Binary)
                bytes = Convert.FromBase64String(text.Trim());
            else
            {
                text = text.Trim();
                bytes = new byte[text.Length / 2];
                for (int i = 0; i < bytes.Length; i++) bytes[i] = Convert.ToByte(text.Substring(i * 2, 2), 16);
            }
            for (int i = 0; i < count && (i + 1) * 4 <= bytes.Length; i++) result[i] = BitConverter.ToSingle(bytes, i * 4);
            return result;
        }

        static string ListToString(IList<string> items)
        {
            return items.Count.ToString(Invariant) + (items.Count > 0 ? "|" + string.Join("|", items) : "");
        }

        /// <summary>
        /// Items of "count|item|item..."; "0" or an empty text gives none.
        /// </summary>
        static List<string> ListFromString(string value)
        {
            List<string> items = new List<string>();
            if (string.IsNullOrEmpty(value)) return items;
            string[] parts = value.Split('|');
            int count = int.Parse(parts[0], Invariant);
            for (int i = 1; i <= count && i < parts.Length; i++) items.Add(parts[i]);
            return items;
        }

        #endregion
    }
}
