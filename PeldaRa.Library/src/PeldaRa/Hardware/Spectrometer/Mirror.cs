/*
 * Holds one spectrometer mirror's name, motorized state and position, and saves them as attributes
 * of one XML element. Position is cached in a field. Once Initialize has attached a parent that is
 * not in demo mode, reads and writes of Position go through the parent's device, and the mirror is
 * identified from its Name. WriteXml and ReadXml touch only the cached fields, so saving never
 * queries the device and loading never moves the mirror.
 */
using System.Xml;
using System.Xml.Serialization;
using System.ComponentModel;
using PeldaRa.Hardware.Spectrometer;

namespace PeldaRa.Hardware.Spectrometer
{
    /// <summary>
    /// A mirror's settings. Name and State are plain values; Position goes to the device unless the
    /// mirror has no parent or the parent is in demo mode.
    /// </summary>
    [TypeConverter(typeof(MirrorTypeConverter))]
    public class Mirror
    {
        [XmlIgnore]
        private Spectrometer Parent = null;
        [XmlIgnore]
        private string AccessName;

        private string name = "";
        [Description("The name of the mirror")]
        [Category("Mirror")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        private MirrorState state = MirrorState.isFixed;
        [Description("Is the mirror motorized or not")]
        [Category("Mirror")]
        public MirrorState State
        {
            get { return state; }
            set { state = value; }
        }

        private MirrorPosition position = MirrorPosition.notAvailable;
        [XmlIgnore]
        [Browsable(false)]
        [Description("Mirror-Position")]
        [Category("Mirror")]
        public MirrorPosition Position
        {
            get
            {
                // Without a parent, the cached value is returned. Outside demo mode, each read asks
                // the device and overwrites the cached value.
                if (Parent != null && !Parent.DemoMode)
                {
                    // GetMirrorByName turns Name into the device's mirror id, so Name must be set
                    // before Position is used on real hardware.
                    position = Parent.device.GetMirror(GetMirrorByName());
                }
                return position;
            }
            set
            {
                if (Parent != null && !Parent.DemoMode)
                {
                    // The cache changes only when the device reports success; on a false return
                    // the previous position stays and no error is raised.
                    if (Parent.device.SetMirror(GetMirrorByName(), value))
                        position = value;
                }
                else
                {
                    // With no parent, or in demo mode, the value is simply stored and reads back
                    // unchanged.
                    position = value;
                }
            }
        }


        #region Helper functions

        private eMirror GetMirrorByName()
        {
            // Only the exact, case-sensitive name "M1" selects the entrance mirror; every other
            // name, including an empty one, selects the exit mirror.
            if (Name == "M1")
                return eMirror.Entrance;
            else
                return eMirror.Exit;
        }

        #endregion

        public Mirror()
        {
        }

        /// <summary>
        /// Parent stays null here, so Position remains local until Initialize is called.
        /// </summary>
        public Mirror(string name, string accessName)
        {
            Name = name;
            AccessName = accessName;
        }

        public void Initialize(Spectrometer parent, string accessName)
        {
            Parent = parent;
            AccessName = accessName;
        }

        public void WriteXml(XmlTextWriter xmlOut, string groupName)
        {
            xmlOut.WriteStartElement(groupName);
            //Persistent:
            xmlOut.WriteAttributeString("Name", Name);
            xmlOut.WriteAttributeString("State", PeldaRa.Library.Tools.XML.ConvertToString(state));
            // Uses the field rather than the property, so the last cached position is written
            // without reading the device.
            xmlOut.WriteAttributeString("Position", PeldaRa.Library.Tools.XML.ConvertToString(position));
            xmlOut.WriteEndElement();
        }

        public void ReadXml(XmlTextReader xmlIn)
        {
            Name = PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "Name", "");
            state = (MirrorState)PeldaRa.Library.Tools.XML.ConvertFromString(typeof(MirrorState), PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "State", "isFixed"));
            // Setting the field skips the property setter, so a loaded position is not sent to the
            // device; missing attributes fall back to isFixed and notAvailable.
            this.position = (MirrorPosition)PeldaRa.Library.Tools.XML.ConvertFromString(typeof(MirrorPosition), PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "Position", "notAvailable"));
        }
    }
}
