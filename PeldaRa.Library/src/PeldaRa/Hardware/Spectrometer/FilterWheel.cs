using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using Newtonsoft.Json;
using PeldaRa.Library.Tools;

namespace PeldaRa.Hardware.Spectrometer
{
    [TypeConverter(typeof(FilterWheelTypeConverter))]
    public class FilterWheel
    {
        #region Properties

        /// <summary>
        /// Gets or sets the name
        /// </summary>
        [Category("Filter-Wheel"), Description("The name of the Filter-Wheel")]
        public string Name
        { get { return name; } set { name = value; } }

        /// <summary>
        /// Gets or sets the disabled or available state
        /// </summary>
        [Category("Filter-Wheel"), Description("disabled or available")]
        public FilterWheelState State
        { get { return state; } set { state = value; } }

        /// <summary>
        /// Gets or sets the filter wheel position
        /// </summary>
        [XmlIgnore]
        [Browsable(false), Category("Filter Wheel"), Description("Filter-Wheel Position")]
        public int Position
        {
            get
            {
                // Only an available wheel is touched; a disabled one returns the cached value
                // without using Parent, so this works before Initialize.
                if (State == FilterWheelState.available)
                {
                    if (!Parent.DemoMode)
                    {
                        // Outside demo mode every read asks the instrument and refreshes the
                        // cached value.
                        position = Parent.device.GetFilter();
                    }
                }
                return position;
            }
            set
            {
                if (State == FilterWheelState.available)
                {
                    if (!Parent.DemoMode)
                    {
                        // The cache changes only when the device reports success, so a failed move
                        // keeps the last known position. Writes to a disabled wheel are ignored.
                        if (Parent.device.SetFilter(value))
                            position = value;
                    }
                    else
                    {
                        position = value;
                    }
                }
            }
        }
        #endregion

        public string GetCommandString(int position)
        {
            return position.ToString() + " filter";
        }


        [JsonIgnore]
        private Spectrometer Parent = null;

        private string name = "";
        private FilterWheelState state = FilterWheelState.disabled;
        private int position = 0;
        /// <summary>
        /// Gets or sets the list of strings associated with the list of filters
        /// </summary>
        public string[] FilterStrings = new string[] { "#1", "#2", "#3", "#4", "#5", "#6" };

        public FilterWheel()
        {
        }

        /// <summary>
        /// Attaches the filter wheel to its parent spectrometer
        /// </summary>
        public void Initialize(Spectrometer parent)
        {
            Parent = parent;
        }

        /// <summary>
        /// Sends a home command to the filter wheel
        /// </summary>
        public void Home()
        {
            // Requires Initialize first. In demo mode homing does nothing, and in either mode the
            // cached position is left unchanged.
            if (!Parent.DemoMode)
            {
                Parent.device.FilterHome();
            }
        }

        #region Xml Support
        /// <summary>
        ///  Function to write current filter wheel Setup to the XML document being generated.
        /// </summary>
        public void WriteXml(XmlTextWriter xmlOut, string groupName)
        {
            xmlOut.WriteStartElement(groupName);
            xmlOut.WriteAttributeString("Name", name);
            xmlOut.WriteAttributeString("State", XML.ConvertToString(state));
            // Writes the cached field rather than Position, so saving never queries the
            // instrument.
            xmlOut.WriteAttributeString("Position", XML.ConvertToString(position));
            xmlOut.WriteAttributeString("FilterStrings", XML.StringArrayToString(FilterStrings));
            xmlOut.WriteEndElement();
        }

        /// <summary>
        ///  Function to parse the XML document for previously generated Setup Values.
        /// </summary>
        public void ReadXml(XmlTextReader xmlIn)
        {
            Name = XML.GetAttribute(xmlIn, "Name", "");
            state = (FilterWheelState)XML.ConvertFromString(typeof(FilterWheelState), XML.GetAttribute(xmlIn, "State", "disabled"));
            // Restores only the cached value; the wheel itself is not moved.
            position = (int)XML.ConvertFromString(typeof(int), XML.GetAttribute(xmlIn, "Position", "0"));
            FilterStrings = XML.StringArrayFromString(XML.GetAttribute(xmlIn, "FilterStrings", "6|#1|#2|#3|#4|#5|#6"));
            // A stored -1 is loaded as position 1.
            if (position == -1)
                position = 1;
        }
        #endregion
    }
}
