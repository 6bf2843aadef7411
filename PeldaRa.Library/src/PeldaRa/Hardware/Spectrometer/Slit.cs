/*
 * Models one spectrometer entrance or exit slit, whose position is either forwarded to the
 * parent's device or, with no parent or in demo mode, kept only in a cached field. Initialize
 * supplies the parent and the access name, and GetSlitByName turns that name into the device slit
 * used by Position and Home. Name, state, maximum width and cached position are saved and restored
 * by the hand-written WriteXml and ReadXml as attributes of one element.
 */
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using PeldaRa.Library;

namespace PeldaRa.Hardware.Spectrometer
{
    /// <summary>
    /// Klasse um die ein- und Austrittsspalte darzustellen
    /// </summary>
    [TypeConverter(typeof(SlitTypeConverter))]
    public class Slit
    {
        [XmlIgnore]
        public Spectrometer Parent = null;
        /// <summary>
        /// Set only by Initialize; it is both the keyword in GetCommandString and the key
        /// GetSlitByName switches on.
        /// </summary>
        [XmlIgnore]
        private string AccessName = "";

        private string name = "";
        [Description("The name of the slit")]
        [Category("Slit")]
        public string Name { get { return name; } set { name = value; } }

        private SlitState state = SlitState.disabled;
        [Description("Is the slit motorized or not")]
        [Category("Slit")]
        public SlitState State { get { return state; } set { state = value; } }

        // Position in Micrometern !!!
        /// <summary>
        /// Position des Spaltes in Microns
        /// </summary>
        private int position = 0;
        [XmlIgnore]
        [Browsable(false)]
        [Description("Slit-Position in microns")]
        [Category("Slit")]
        public int Position
        {
            get
            {
                // With a parent outside demo mode every read queries the device and leaves the
                // cached position untouched; otherwise the cached position is returned.
                if (Parent != null && !Parent.DemoMode)
                    return Parent.device.GetSlit(GetSlitByName());
                else
                    return position;
            }
            set
            {
                if (Parent != null && !Parent.DemoMode)
                {
                    // The cache is updated only when SetSlit reports success, so a refused move
                    // leaves the last good position in place.
                    if (Parent.device.SetSlit(GetSlitByName(), value))
                        position = value;
                }
                else
                {
                    position = value;
                    // The demo message uses Parent.portSpec, so it is shown only when a parent
                    // exists and the user is at Developer level.
                    if (Parent != null && Global.application.UserLevel == PeldaRa.Library.PlugInSystem.UserLevels.Developer)
                        Global.application.UserInterface.AddMessage("pack://application:,,,/PeldaRa.Resources;component/Images/Devices/Spectrometer.png", "Demo: Spectrometer Slit (" + Parent.portSpec + ", " + Name + ") moved to position: " + position.ToString("#0.000"), null, null);
                }
            }
        }

        /// <summary>
        /// The parameter shadows the field, so the cached position is not used; for example
        /// AccessName "front-exit-slit" and 250 give "front-exit-slit 250 microns".
        /// </summary>
        public string GetCommandString(int position)
        {
            return AccessName + " " + position.ToString() + " microns";
        }

        private int maxWidth = 12000;
        [Description("Maximum Slit-Width you can set")]
        [Category("Slit")]
        public int MaxWidth { get { return maxWidth; } set { maxWidth = value; } }

        public Slit()
        {
        }

        public Slit(string Name)
        {
            name = Name;
        }

        public void Initialize(Spectrometer parent, string accessName)
        {
            Parent = parent;
            AccessName = accessName;
        }        

        public bool Home()
        {
            try
            {
                // In demo mode homing is treated as done without touching the device.
                if (!Parent.DemoMode)
                {
                    return Parent.device.SlitHome(GetSlitByName());
                }
                return true;
            }
            catch
            { return false; }
        }

        private eSlit GetSlitByName()
        {
            switch (AccessName)
            {
                case "side-ent-slit":
                    return eSlit.SideEntrance;
                // The default label shares the front-entrance case, so an empty or unknown access
                // name maps to FrontEntrance.
                default:
                case "front-ent-slit":
                    return eSlit.FrontEntrance;
                case "front-exit-slit":
                    return eSlit.FrontExit;
                case "side-exit-slit":
                    return eSlit.SideExit;
            }
        }

        #region XML

        public void WriteXml(XmlTextWriter xmlOut, string groupName)
        {
            xmlOut.WriteStartElement(groupName);
            xmlOut.WriteAttributeString("Name", name);
            xmlOut.WriteAttributeString("State", PeldaRa.Library.Tools.XML.ConvertToString(state));
            xmlOut.WriteAttributeString("MaxWidth", PeldaRa.Library.Tools.XML.ConvertToString(maxWidth));
            // The field is written rather than the property, so saving never queries the device;
            // in device mode it holds the last successfully set value.
            xmlOut.WriteAttributeString("Position", PeldaRa.Library.Tools.XML.ConvertToString(position));            
            xmlOut.WriteEndElement();
        }

        public void ReadXml(XmlTextReader xmlIn)
        {
            name = PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "Name", "");
            // Missing attributes fall back to the same values as the field initializers: disabled,
            // 12000 and 0.
            state = (SlitState)PeldaRa.Library.Tools.XML.ConvertFromString(typeof(SlitState) , PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "State", "disabled"));
            maxWidth = (int)PeldaRa.Library.Tools.XML.ConvertFromString(typeof(int), PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "MaxWidth", "12000"));
            position = (int)PeldaRa.Library.Tools.XML.ConvertFromString(typeof(int), PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "Position", "0"));
        }

        #endregion
    }
}
