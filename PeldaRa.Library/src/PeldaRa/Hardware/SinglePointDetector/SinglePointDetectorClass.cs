/*
 * Holds one single point detector's GUID, name and serial number, and writes them as attributes of
 * a SinglePointDetector XML element or reads them back from the reader's current element.
 */
using System;
using System.Xml;

using PeldaRa.Library.Tools;

namespace PeldaRa.Hardware.SinglePointDetector
{
    /// <summary>
    /// A single point detector (photomultiplier, photodiode) of the configuration, saved in the
    /// "SinglePointDetectors" section of the hardware file.
    /// </summary>
    public class SinglePointDetector
    {
        public Guid GUID = Guid.NewGuid();
        public string Name = "";
        public string Serialnumber = "";

        public void WriteXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("SinglePointDetector");
            xmlOut.WriteAttributeString("GUID", GUID.ToString());
            xmlOut.WriteAttributeString("Name", Name);
            xmlOut.WriteAttributeString("Serialnumber", Serialnumber);
            xmlOut.WriteEndElement();
        }

        public void ReadXml(XmlTextReader xmlIn)
        {
            string guid = XML.GetAttribute(xmlIn, "GUID", "");
            // A missing GUID attribute (default "") gets a fresh GUID instead of failing; a
            // non-empty malformed value makes the Guid constructor throw a FormatException.
            GUID = guid == "" ? Guid.NewGuid() : new Guid(guid);
            Name = XML.GetAttribute(xmlIn, "Name", "");
            Serialnumber = XML.GetAttribute(xmlIn, "Serialnumber", "");
        }
    }
}
