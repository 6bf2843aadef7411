/*
 * Pairs a wavelength with an offset value for a grating and saves or restores the pair as
 * attributes of one Offset XML element.
 */
using System.ComponentModel;
using PeldaRa.Library.Tools;
using System.Xml;

namespace PeldaRa.Hardware.Spectrometer
{
    public class Offset
    {
        [Description("Wavelength of the offset")]
        [Category("Offset")]
        public double Wavelength
        {
            get
            {
                return wavelength;
            }
            set
            {
                wavelength = value;
            }
        }

        /// <summary>
        /// Writes three decimals for each number: wavelength 532.1 with value 0.25 gives
        /// "532.100;0.250".
        /// </summary>
        public override string ToString()
        {
            return wavelength.ToString("#0.000") + ";" + Value.ToString("#0.000");
        }

        double wavelength = 0.0;        
        /// <summary>
        /// This is a public field, so only Wavelength carries the property-grid attributes.
        /// </summary>
        public double Value = 0.0;

        public Offset()
        {
        }

        public void WriteXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("Offset");
            xmlOut.WriteAttributeString("Wavelength", XML.ConvertToString(Wavelength));
            xmlOut.WriteAttributeString("Value", XML.ConvertToString(Value));
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Reads the current element's attributes without moving the reader; Grating.ReadXml moves
        /// to each Offset element before calling this.
        /// </summary>
        public void ReadXml(XmlTextReader xmlIn)
        {
            Wavelength = XML.StringToDouble(XML.GetAttribute(xmlIn, "Wavelength", "0"));
            Value = XML.StringToDouble(XML.GetAttribute(xmlIn, "Value", "0"));
        }
    }
}
