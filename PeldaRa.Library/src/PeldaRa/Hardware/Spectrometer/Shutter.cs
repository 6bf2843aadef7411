/*
 * Holds a spectrometer shutter's name, availability, position and the options for when it should
 * be closed, and saves them as attributes of one XML element. How Position behaves depends on the
 * parent passed to Initialize. Outside demo mode, reads come from the device and writes go to it.
 * In demo mode the field acts as the stored position. With no parent, reads return the field and
 * writes are dropped. The closing options are plain public fields that this class only stores,
 * writes and reads back.
 */
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using PeldaRa.Hardware.ArduinoHardware;
using PeldaRa.Library.Math;
using PeldaRa.Library.Tools;

namespace PeldaRa.Hardware.Spectrometer
{
    [TypeConverter(typeof(ShutterTypeConverter))]
    public class Shutter
    {
        private Spectrometer Parent = null;

        private string name = "";
        [Description("The name of the Filter-Wheel")]
        [Category("Filter-Wheel")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Starts as disabled, which is also the ReadXml default when the State attribute is
        /// missing.
        /// </summary>
        private ShutterState state = ShutterState.disabled;
        [Description("disabled or available")]
        [Category("Shutter")]
        public ShutterState State
        {
            get { return state; }
            set { state = value; }
        }


        /// <summary>
        /// Has no initializer, so it holds the enum's default member until a read, a demo-mode
        /// write or ReadXml sets it.
        /// </summary>
        private ShutterPosition position;
        [XmlIgnore]
        [Browsable(false)]
        [Description("Shutter Status")]
        [Category("Shutter")]
        public ShutterPosition Position
        {
            get
            {
                if (Parent != null)
                {
                    if (!Parent.DemoMode)
                    {
                        // Each device read replaces the cached value, and that value is what
                        // WriteXml later saves.
                        position = Parent.device.GetShutter();
                    }
                }
                return position;
            }
            set
            {
                // With no parent the setter does nothing, so a value set before Initialize is
                // lost.
                if (Parent != null)
                {
                    if (!Parent.DemoMode)
                    {
                        // The field is not updated here and catches up only on the next read of
                        // Position. A WriteXml call before that read saves the previous value.
                        Parent.device.SetShutter(value);
                    }
                    else
                    {
                        position = value;
                    }
                }
            }
        }

        /// <summary>
        /// Shutter itself never acts on these closing options. When attributes are missing, ReadXml
        /// defaults all three booleans to true and the crossing value to 0 nanometers.
        /// </summary>
        public eShutterMode ShutterMode = eShutterMode.OpenForExperiment;
        public bool ShutterClosedForFilterwheel = true;
        public bool ShutterClosedForSetupChange = true;
        public bool ShutterClosedForLaserCrossing = true;
        public double ShutterClosedForLaserCrossingValue = 0;
        public Unit ShutterClosedForLaserCrossingUnit = Unit.Nanometer;

        public Shutter()
        {
        }

        public void Initialize(Spectrometer parent)
        {
            // Without this call Position never reaches the device and ignores writes.
            Parent = parent;
        }

        public void WriteXml(XmlTextWriter xmlOut, string groupName)
        {
            xmlOut.WriteStartElement(groupName);
            //Parameter-Block
            xmlOut.WriteAttributeString("Name", Name);
            xmlOut.WriteAttributeString("State", Library.Tools.XML.ConvertToString(state));
            // Writes the cached field rather than the property, so saving does not read the
            // device.
            xmlOut.WriteAttributeString("Position", Library.Tools.XML.ConvertToString(position));
            xmlOut.WriteAttributeString("ShutterMode", Library.Tools.XML.ConvertToString(ShutterMode));
            xmlOut.WriteAttributeString("ShutterClosedForFilterwheel", Library.Tools.XML.ConvertToString(ShutterClosedForFilterwheel));
            xmlOut.WriteAttributeString("ShutterClosedForSetupChange", Library.Tools.XML.ConvertToString(ShutterClosedForSetupChange));
            xmlOut.WriteAttributeString("ShutterClosedForLaserCrossing", Library.Tools.XML.ConvertToString(ShutterClosedForLaserCrossing));
            xmlOut.WriteAttributeString("ShutterClosedForLaserCrossingValue", Library.Tools.XML.ConvertToString(ShutterClosedForLaserCrossingValue));
            xmlOut.WriteAttributeString("ShutterClosedForLaserCrossingUnit", Library.Tools.XML.ConvertToString(ShutterClosedForLaserCrossingUnit));
            xmlOut.WriteEndElement();
        }

        public void ReadXml(XmlTextReader xmlIn)
        {
            Name = Library.Tools.XML.GetAttribute(xmlIn, "Name", "");
            state = (ShutterState)Library.Tools.XML.ConvertFromString(typeof(ShutterState), Library.Tools.XML.GetAttribute(xmlIn, "State", "disabled"));
            // Loading sets the field directly and never moves the hardware shutter; a missing
            // Position defaults to open.
            position = (ShutterPosition)Library.Tools.XML.ConvertFromString(typeof(ShutterPosition), Library.Tools.XML.GetAttribute(xmlIn, "Position", "open"));
            ShutterMode = (eShutterMode)Library.Tools.XML.ConvertFromString(typeof(eShutterMode), Library.Tools.XML.GetAttribute(xmlIn, "ShutterMode", "OpenForExperiment"));
            ShutterClosedForFilterwheel = (bool)Library.Tools.XML.ConvertFromString(typeof(bool), Library.Tools.XML.GetAttribute(xmlIn, "ShutterClosedForFilterwheel", "True"));
            ShutterClosedForSetupChange = (bool)Library.Tools.XML.ConvertFromString(typeof(bool), Library.Tools.XML.GetAttribute(xmlIn, "ShutterClosedForSetupChange", "True"));
            ShutterClosedForLaserCrossing = (bool)Library.Tools.XML.ConvertFromString(typeof(bool), Library.Tools.XML.GetAttribute(xmlIn, "ShutterClosedForLaserCrossing", "True"));
            ShutterClosedForLaserCrossingValue = Library.Tools.XML.StringToDouble(Library.Tools.XML.GetAttribute(xmlIn, "ShutterClosedForLaserCrossingValue", "0"));
            // The default string comes from Unit.Nanometer.ToString(), which matches the field's
            // declared default of Unit.Nanometer.
            ShutterClosedForLaserCrossingUnit = (Unit)Library.Tools.XML.ConvertFromString(typeof(Unit), Library.Tools.XML.GetAttribute(xmlIn, "ShutterClosedForLaserCrossingUnit", Unit.Nanometer.ToString()));
        }
    }
}
