/*
 * Loads and saves a configuration's setups as XML. Load clears the list, then reads each "Setup"
 * element through Setup.ReadXml. A missing file or any exception leaves the list empty and returns
 * false. Save writes a "Setups" root with a Count attribute and each setup's WriteXml output. The
 * constructor stores the filename before loading, so Filename is set even when loading fails.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

using PeldaRa.Library.Tools;

namespace PeldaRa.Hardware.Setup
{
    /// <summary>
    /// The ".setups" file: all setups of a configuration, one "Setup" element each inside
    /// "Setups". A missing or unreadable file gives an empty list.
    /// </summary>
    public class SetupFile
    {
        public List<Setup> Setups = new List<Setup>();
        public string Filename = "";

        public SetupFile(string filename)
        {
            Filename = filename;
            Load(filename);
        }

        public Setup ByName(string name)
        {
            // Returns the first setup whose Name matches exactly, or null when none does; later
            // duplicates are never found.
            return Setups.FirstOrDefault(s => s.Name == name);
        }

        /// <summary>Replaces the setups by those in the file; false (and no setups) when it is missing or damaged.</summary>
        public bool Load(string filename)
        {
            Setups.Clear();
            if (!System.IO.File.Exists(filename)) return false;
            try
            {
                using (XmlTextReader xmlIn = new XmlTextReader(filename))
                {
                    while (XML.MoveToNextElement(xmlIn))
                    {
                        // Other elements, including the Setups root, are skipped.
                        if (xmlIn.Name != "Setup") continue;
                        Setup setup = new Setup();
                        setup.ReadXml(xmlIn);
                        Setups.Add(setup);
                    }
                }
                return true;
            }
            catch (System.Exception)
            {
                // A partly read list is discarded, so callers never see a half-loaded result.
                Setups.Clear();
                return false;
            }
        }

        public bool Save(string filename)
        {
            try
            {
                using (XmlTextWriter xmlOut = new XmlTextWriter(filename, Encoding.UTF8))
                {
                    xmlOut.Formatting = Formatting.Indented;
                    xmlOut.WriteStartDocument();
                    xmlOut.WriteStartElement("Setups");
                    // Load ignores this Count and reads every Setup element it finds.
                    xmlOut.WriteAttributeString("Count", Setups.Count.ToString());
                    foreach (Setup setup in Setups) setup.WriteXml(xmlOut);
                    xmlOut.WriteEndElement();
                    xmlOut.WriteEndDocument();
                }
                // Filename changes only after the writer has been disposed without an exception.
                Filename = filename;
                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }
    }
}
