/*
 * Gives a filter its identity: a new GUID is assigned when the object is built, and the value is
 * written to and read back from the GUID attribute of a "Filter" XML element.
 */
using System;
using System.Windows;
using System.Windows.Automation;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.Xml;
using PeldaRa.Library;
using PeldaRa.Library.Tools;

namespace PeldaRa.Hardware.Filter
{
    #region Filter

    public class Filter
    {
        #region	Public Member

        public Guid GUID = Guid.Empty;

        #endregion

        #region Public Methods

        public Filter()
        {
            GUID = Guid.NewGuid();
        }

        #region XML

        public void WriteXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("Filter");

            xmlOut.WriteAttributeString("GUID", GUID.ToString());
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// An empty or missing GUID attribute creates a fresh GUID rather than keeping the current
        /// one. A non-empty value that is not GUID text makes the Guid constructor throw.
        /// </summary>
        public void ReadXml(XmlTextReader xmlIn)
        {
            string id = XML.GetAttribute(xmlIn, "GUID", "");
            if (id == "")
                GUID = Guid.NewGuid();
            else
                GUID = new Guid(id);
        }

        #endregion

        #endregion
    }

    #endregion
}
