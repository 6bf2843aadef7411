/*
 * Describes one microscope: an ID, a name, links to a stage and an imaging camera, four optional
 * Raman box parts, and ten objectives with the index of the active one. WriteXml writes everything
 * as attributes of a Microscope element, followed by a nested Objectives element. ReadXml reads
 * the same attributes back and then the nested objectives, so the attribute names in the two
 * methods must match. The static ByID overloads find a microscope by GUID in the library's global
 * hardware list.
 */
using System;
using PeldaRa.Library.Tools;

namespace PeldaRa.Hardware.Microscope
{
    public class Microscope
    {
        public Guid GUID = Guid.Empty;
        public string StageID = "";
        public string Name = "Microscope"; 
        /// <summary>
        /// Fixed at ten slots, each filled by the constructor; ReadXml writes loaded objectives
        /// into these slots by position.
        /// </summary>
        public Objective[] Objectives = new Objective[10];
        /// <summary>
        /// Position in Objectives, written and read back as a plain integer with no range check in
        /// this class.
        /// </summary>
        public int ActiveObjectiveIndex = 0;

        public bool RamanBoxAvailable = false;
        public MicroscopeRamanBoxItem RamanBoxLinearStage = new MicroscopeRamanBoxItem();
        public MicroscopeRamanBoxItem RamanBoxFilterWheel = new MicroscopeRamanBoxItem();
        public MicroscopeRamanBoxItem RamanBoxBeamSplitter = new MicroscopeRamanBoxItem();
        public MicroscopeRamanBoxItem RamanBoxNotchFilter = new MicroscopeRamanBoxItem();

        public string ImagingCameraID = "";


        /// <summary>
        /// Every new instance gets a fresh GUID, which ReadXml replaces with the stored one when
        /// that attribute is present.
        /// </summary>
        public Microscope()
        {
            GUID = Guid.NewGuid();
            for (int i = 0; i < 10; i++)
            {
                Objectives[i] = new Objective();
            }
        }
        public void WriteXml(System.Xml.XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("Microscope");
            xmlOut.WriteAttributeString("GUID", GUID.ToString());
            xmlOut.WriteAttributeString("Name", Name);
            xmlOut.WriteAttributeString("StageID", StageID);
            xmlOut.WriteAttributeString("ImagingCameraID", ImagingCameraID);
            xmlOut.WriteAttributeString("RamanBoxAvailable", PeldaRa.Library.Tools.XML.ConvertToString(RamanBoxAvailable));
            xmlOut.WriteAttributeString("RamanBoxLinearStage.Available", PeldaRa.Library.Tools.XML.ConvertToString(RamanBoxLinearStage.Available));
            xmlOut.WriteAttributeString("RamanBoxLinearStage.ConnectedHarwareID", RamanBoxLinearStage.ConnectedHarwareID);
            xmlOut.WriteAttributeString("RamanBoxFilterWheel.Available", PeldaRa.Library.Tools.XML.ConvertToString(RamanBoxFilterWheel.Available));
            xmlOut.WriteAttributeString("RamanBoxFilterWheel.ConnectedHarwareID", RamanBoxFilterWheel.ConnectedHarwareID);
            xmlOut.WriteAttributeString("RamanBoxBeamSplitter.Available", PeldaRa.Library.Tools.XML.ConvertToString(RamanBoxBeamSplitter.Available));
            xmlOut.WriteAttributeString("RamanBoxBeamSplitter.ConnectedHarwareID", RamanBoxBeamSplitter.ConnectedHarwareID);
            xmlOut.WriteAttributeString("RamanBoxNotchFilter.Available", PeldaRa.Library.Tools.XML.ConvertToString(RamanBoxNotchFilter.Available));
            xmlOut.WriteAttributeString("RamanBoxNotchFilter.ConnectedHarwareID", RamanBoxNotchFilter.ConnectedHarwareID);
            xmlOut.WriteAttributeString("ActiveObjectiveIndex", PeldaRa.Library.Tools.XML.ConvertToString(ActiveObjectiveIndex));
            xmlOut.WriteStartElement("Objectives");
            // Count is the array length, so a null slot is written as a default Objective to keep
            // the number of child elements equal to Count for the reader.
            if (Objectives == null || Objectives.Length == 0)
                xmlOut.WriteAttributeString("Count", "0");
            else
            {
                xmlOut.WriteAttributeString("Count", Objectives.Length.ToString());
                for (int i = 0; i < Objectives.Length; i++)
                {
                    Objective obj = Objectives[i];
                    if (obj == null) obj = new Objective();
                    obj.WriteXml(xmlOut);
                }
            }
            xmlOut.WriteEndElement();
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Expects the reader to be on the Microscope element. Missing attributes fall back to the
        /// defaults given here. A GUID attribute that is present but not a valid GUID throws from
        /// the Guid constructor.
        /// </summary>
        public void ReadXml(System.Xml.XmlTextReader xmlIn)
        {
            string sGUID = PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "GUID", "");
            if (sGUID == "") GUID = Guid.NewGuid(); else GUID = new Guid(sGUID);
            StageID = PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "StageID", "");
            ImagingCameraID = PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "ImagingCameraID", "");
            Name = PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "Name", "Microscope");
            RamanBoxAvailable = (bool)PeldaRa.Library.Tools.XML.ConvertFromString(typeof(bool), PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "RamanBoxAvailable", "False"));
            RamanBoxLinearStage.Available = (bool)PeldaRa.Library.Tools.XML.ConvertFromString(typeof(bool), PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "RamanBoxLinearStage.Available", "False"));
            RamanBoxLinearStage.ConnectedHarwareID = PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "RamanBoxLinearStage.ConnectedHarwareID", "");
            RamanBoxFilterWheel.Available = (bool)PeldaRa.Library.Tools.XML.ConvertFromString(typeof(bool), PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "RamanBoxFilterWheel.Available", "False"));
            RamanBoxFilterWheel.ConnectedHarwareID = PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "RamanBoxFilterWheel.ConnectedHarwareID", "");
            RamanBoxBeamSplitter.Available = (bool)PeldaRa.Library.Tools.XML.ConvertFromString(typeof(bool), PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "RamanBoxBeamSplitter.Available", "False"));
            RamanBoxBeamSplitter.ConnectedHarwareID = PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "RamanBoxBeamSplitter.ConnectedHarwareID", "");
            RamanBoxNotchFilter.Available = (bool)PeldaRa.Library.Tools.XML.ConvertFromString(typeof(bool), PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "RamanBoxNotchFilter.Available", "False"));
            RamanBoxNotchFilter.ConnectedHarwareID = PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "RamanBoxNotchFilter.ConnectedHarwareID", "");

            ActiveObjectiveIndex = (int)PeldaRa.Library.Tools.XML.ConvertFromString(typeof(int), PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "ActiveObjectiveIndex", "0"));

            // When an ObjectiveMagnifications attribute is present, the nested objectives are not
            // read and Objectives keeps its current contents.
            string temp = PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "ObjectiveMagnifications", "");
            if (temp == "")
            {
                // newer format
                if (PeldaRa.Library.Tools.XML.MoveToNextElement(xmlIn))
                {
                    if (xmlIn.Name == "Objectives")
                    {
                        int count = (int)PeldaRa.Library.Tools.XML.ConvertFromString(typeof(int), PeldaRa.Library.Tools.XML.GetAttribute(xmlIn, "Count", "0"));
                        // Each objective is read into slot i, so a Count above ten throws once it
                        // passes the end of the array. Slots beyond Count keep their previous
                        // objects: with Count 3, slots 0 to 2 are replaced and slots 3 to 9 are
                        // unchanged.
                        if (count > 0)
                        {
                            for (int i = 0; i < count; i++)
                            {
                                XML.MoveToNextElement(xmlIn);
                                Objective obj = new Objective();
                                obj.ReadXml(xmlIn);
                                Objectives[i] = obj;
                            }
                            // Moves the reader past the Objectives element; this step is skipped
                            // when Count is 0.
                            XML.MoveToEndElement(xmlIn, "Objectives");
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Accepts a bare GUID, or text of the form "guid;other" with exactly two parts, in which
        /// case the part before the semicolon is used. Any failure, including a null or unparsable
        /// id, is caught and returns null.
        /// </summary>
        public static Microscope ByID(string id)
        {
            try
            {
                if (id.Contains(";"))
                {
                    string[] param = id.Split(';');
                    if (param.Length == 2)
                        id = param[0];
                }

                return ByID(new Guid(id));
            }
            catch { }
            return null;
        }
        /// <summary>
        /// Linear search of the global microscope list; returns the first instance with an equal
        /// GUID, or null.
        /// </summary>
        public static Microscope ByID(Guid id)
        {
            foreach (Microscope microscope in PeldaRa.Library.Global.Hardware.Microscopes)
            {
                if (microscope.GUID == id)
                    return microscope;
            }
            return null;
        }
    }
    /// <summary>
    /// One Raman box part: whether it is present and the ID of the hardware it is connected to,
    /// both written as attributes by Microscope.WriteXml.
    /// </summary>
    public class MicroscopeRamanBoxItem
    {
        public bool Available = false;
        public string ConnectedHarwareID = "";
    }
}
