/*
 * Stores a frame's timestamp and one typed value, where Type selects whether Value reads and
 * writes an integer, a 3D point or a temperature. WriteXml writes the time with milliseconds plus
 * the current value. ReadXml splits the time on its separators, takes the type from a Type
 * attribute or the given default, then reads Value as that type.
 */
using System;
using System.Windows.Media.Media3D;
using System.Globalization;
using System.Xml;
using PeldaRa.Library.Tools;
using System.Windows;

namespace PeldaRa.Document {
    [Serializable()]
    public class FrameInfo {
        #region Values
        public DateTime Time = new DateTime();
        public FrameType Type = FrameType.Number;
        /// <summary>
        /// Only the field matching Type is in use; the others keep their last values when Type
        /// changes.
        /// </summary>
        private int NumberValue = 0;
        private Point3D PositionValue = new Point3D();
        private double TemperatureValue = 0.0;

        /// <summary>
        /// The getter boxes the active field. The setter unboxes to the active type, so assigning a
        /// value of another type throws InvalidCastException. Types other than these three return
        /// null and ignore assignments.
        /// </summary>
        public object Value {
            get {
                switch (this.Type) {
                    case FrameType.Number:
                        return this.NumberValue;
                    case FrameType.Position:
                        return this.PositionValue;
                    case FrameType.Temperature:
                        return this.TemperatureValue;
                    default:
                        return null;
                }
            }
            set {
                switch (this.Type) {
                    case FrameType.Number:
                        this.NumberValue = (int)value;
                        break;
                    case FrameType.Position:
                        this.PositionValue = (Point3D)value;
                        break;
                    case FrameType.Temperature:
                        this.TemperatureValue = (double)value;
                        break;
                }
            }
        }
        #endregion

        public FrameInfo() { }

        #region ToString
        public string ToString() {
            switch (Type) {
                case FrameType.Number:
                    return this.NumberValue.ToString();
                case FrameType.Position:
                    // Coordinates are joined as X;Y;Z and formatted in the current culture.
                    return this.PositionValue.X.ToString()+";"+this.PositionValue.Y.ToString()+";"+this.PositionValue.Z.ToString();
                case FrameType.Temperature:
                    // Shows one decimal and a °C suffix; for example 23.46 becomes 23.5 °C.
                    return this.TemperatureValue.ToString("#0.0") + " °C";
                default:
                    return "";
            }
        }
        #endregion
        #region Serialisierung
        public void WriteXml(XmlTextWriter xmlOut) {
            xmlOut.WriteStartElement("FrameInfo");
            // The invariant G format gives month/day/year hour:minute:second, followed by a dot
            // and the milliseconds. ReadXml splits exactly this layout into seven fields.
            xmlOut.WriteAttributeString("Time", Time.ToString("G", DateTimeFormatInfo.InvariantInfo) + "." + Time.Millisecond.ToString());
            xmlOut.WriteAttributeString("Value", XML.ConvertToString(Value));
            xmlOut.WriteEndElement();
        }
        public void ReadXml(XmlTextReader xmlIn, FrameType frameType = FrameType.Default) {
            // After splitting on space, slash, colon and dot, index 2 is the year, 0 the month, 1
            // the day, then hours, minutes, seconds and milliseconds.
            string[] time = XML.GetAttribute(xmlIn, "Time", "01/01/2000 00:00:00.0").Split(' ', '/', ':', '.');
            Time = new DateTime(int.Parse(time[2]), int.Parse(time[0]), int.Parse(time[1]), int.Parse(time[3]), int.Parse(time[4]), int.Parse(time[5]), int.Parse(time[6]));
            // A Type attribute in the file overrides frameType; the argument is used only when the
            // attribute is missing.
            this.Type = (FrameType)XML.ConvertFromString(typeof(FrameType), XML.GetAttribute(xmlIn, "Type", frameType.ToString()));
            switch (this.Type) {
                case FrameType.Number:
                    this.NumberValue = (int)XML.ConvertFromString(typeof(int), XML.GetAttribute(xmlIn, "Value", 0.ToString()));
                    break;
                case FrameType.Position:
                    this.PositionValue = (Point3D)XML.ConvertFromString(typeof(Point3D), XML.GetAttribute(xmlIn, "Value", new Point3D().ToString()));
                    break;
                case FrameType.Temperature:
                    this.TemperatureValue = (double)XML.ConvertFromString(typeof(double), XML.GetAttribute(xmlIn, "Value", 0.0.ToString()));
                    break;
            }
        }
        #endregion
    }
}
