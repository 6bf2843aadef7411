using System;
using System.Linq;
using System.Xml;
using PeldaRa.Library;
using PeldaRa.Library.Tools;

namespace PeldaRa.Hardware
{
    /// <summary>
    /// A class containing some additional parameter which are not yet needed for the operating.
    /// This is not a dirver.
    /// </summary>
    public class Additional
    {
        /// <summary>
        /// Unique ids
        /// </summary>
        public Guid GUID = Guid.Empty;

        /// <summary>
        /// Manufacturer of the additional hardware.
        /// </summary>
        public string Manufacturer { get; set; }

        /// <summary>
        /// Type of the additional.
        /// </summary>
        public string Type { get; set; }

        /// <summary>
        /// Communication port.
        /// </summary>
        public string CommunicationPort { get; set; }

        /// <summary>
        /// Model of the additional.
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// Serialnumber of the additional.
        /// </summary>
        public string Serialnumber { get; set; }

        /// <summary>
        /// Constructor.
        /// </summary>
        public Additional()
        {
            // Every new instance gets a fresh id, so records created in code never share one.
            GUID = Guid.NewGuid();
        }

        /// <summary>
        /// Write current config of this additional to the given xml stream.
        /// </summary>
        /// <param name="xmlOut">the xml stream to write to.</param>
        public void WriteXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("Additional");
            xmlOut.WriteAttributeString("GUID", GUID.ToString());
            xmlOut.WriteAttributeString("Manufacturer", Manufacturer);
            xmlOut.WriteAttributeString("Type", Type);
            xmlOut.WriteAttributeString("CommunicationPort", CommunicationPort);
            xmlOut.WriteAttributeString("Model", Model);
            xmlOut.WriteAttributeString("Serialnumber", Serialnumber);
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Read the configuration for this additional from the given xml stream.
        /// </summary>
        /// <param name="xmlIn">The stream to read from.</param>
        public void ReadXml(XmlTextReader xmlIn)
        {
            string atGUID = XML.GetAttribute(xmlIn, "GUID", "");
            // A missing or empty GUID attribute yields a new id, so files without ids still load
            // and each record stays addressable; a malformed value throws in the Guid constructor.
            if (atGUID == "") GUID = Guid.NewGuid(); else GUID = new Guid(atGUID);
            Manufacturer = XML.GetAttribute(xmlIn, "Manufacturer", "");
            Type = XML.GetAttribute(xmlIn, "Type", "");
            CommunicationPort = XML.GetAttribute(xmlIn, "CommunicationPort", "");
            Model = XML.GetAttribute(xmlIn, "Model", "");
            Serialnumber = XML.GetAttribute(xmlIn, "Serialnumber", "");
        }

        /// <summary>
        /// Get an additional by using its id.
        /// </summary>
        /// <param name="id">the id.</param>
        /// <returns>An additional or null.</returns>
        public static Additional ByID(string id)
        {
            // Throws on a string that is not a valid Guid instead of returning null.
            return ByID(new Guid(id));
        }

        /// <summary>
        /// Get an additional by using its id.
        /// </summary>
        /// <param name="id">the id.</param>
        /// <returns>An additional or null.</returns>
        public static Additional ByID(Guid id)
        {
            // Linear search over Global.Hardware.Additionals; the first match wins if ids repeat.
            foreach (Additional hw in Global.Hardware.Additionals)
            {
                if (hw.GUID == id) return hw;
            }
            return null;
        }
    }
}
