/*
 * Holds a list of setup objects plus separate experiment and calibration objects for file-level
 * information. WriteXml writes only the Objects block with its count, and ReadXml reads one
 * Objects block back into Objects using that count. DocumentFile.Load reads this class's
 * experiment, object and calibration parameters into its Info groups, and SearchObjectByTypeName
 * finds an object by its Type value.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

using PeldaRa.Hardware.Setup;
using PeldaRa.Library.Tools;

namespace PeldaRa.Document {
    public class FileInfo {
        #region Members
        internal DocumentFile docFile = null;
        public List<PeldaRa.Hardware.Setup.Object> Objects = new List<PeldaRa.Hardware.Setup.Object>();
        /// <summary>
        /// These two objects are neither written nor read by this class, so they keep whatever
        /// callers assign.
        /// </summary>
        public PeldaRa.Hardware.Setup.Object ExperimentObject = new PeldaRa.Hardware.Setup.Object();
        public PeldaRa.Hardware.Setup.Object CalibrationObject = new PeldaRa.Hardware.Setup.Object();
        #endregion
        #region WriteXml
        public bool WriteXml(XmlTextWriter xmlOut) {
            try {
                xmlOut.WriteStartElement("FileInfo");

                xmlOut.WriteStartElement("Objects");
                xmlOut.WriteAttributeString("Count", Objects.Count.ToString());
                foreach (PeldaRa.Hardware.Setup.Object obj in Objects) obj.WriteXml(xmlOut);
                xmlOut.WriteEndElement(); // objects

                xmlOut.WriteEndElement(); // FileInfo
                return true;
            } catch (Exception ex) {
                // Errors are swallowed and reported only through the false result.
                string str = ex.Message;
                return false;
            }
        }
        #endregion
        #region ReadXml
        /// <summary>
        /// Steps to the first child element, handles an Objects element there and then stops,
        /// whatever that element's name is. The Count attribute decides how many object elements
        /// are read, and they are appended to the current list rather than replacing it.
        /// </summary>
        public void ReadXml(XmlTextReader xmlIn) {
            int cnt = 0;
            bool readFinished = false;
            XML.MoveToNextElement(xmlIn);
            do {
                switch (xmlIn.Name) {
                    ///////////////////////////////// Objects /////////////////////////////////
                    case "Objects":
                        cnt = (int)XML.ConvertFromString(typeof(int), XML.GetAttribute(xmlIn, "Count", "0"));
                        if (cnt > 0) {
                            for (int i = 0; i < cnt; i++) {
                                XML.MoveToNextElement(xmlIn);   // gehe ins naechste Element
                                PeldaRa.Hardware.Setup.Object obj = new PeldaRa.Hardware.Setup.Object();
                                obj.ReadXml(xmlIn);
                                Objects.Add(obj);
                            }
                            // Leaves the reader on the closing Objects tag so the caller continues
                            // after the block.
                            XML.MoveToEndElement(xmlIn, "Objects");
                        }
                        readFinished = true;
                        break;
                    default:
                        readFinished = true;
                        break;
                }

                if (true == readFinished) break;
            } while (true == XML.MoveToNextElement(xmlIn));
        }
        #endregion
        /// <summary>
        /// Get an object with the given type value from the objects in objects.
        /// If there's no matching object, null is returned.
        /// </summary>
        /// <param name="typeName"> type=xyz value</param>
        /// <returns> an object with matching type or null if none exists</returns>
        public PeldaRa.Hardware.Setup.Object SearchObjectByTypeName(string typeName) {
            // Linear scan in which the first object whose Type value equals typeName wins. The
            // comparison is case-sensitive, and a null typeName never matches.
            foreach (PeldaRa.Hardware.Setup.Object info in this.Objects) {
                string typeValue = info.GetValue("Type");
                if (typeValue != null && typeValue == typeName) {
                    return info;
                }
            }
            return null;
        }
    }
}
