/*
 * Drives an alignment board through the Port connection: four flip mirrors switched between
 * positions 0 and 1, a shutter opened, closed and queried by text commands, and seven motors held
 * in the motors list. Mirror commands pass through CheckInvertPosition both when writing and when
 * reading, so a mirror flagged as inverted is driven and reported in the caller's logical
 * position. WriteXml and ReadXml persist the connection settings, the four inversion flags and the
 * seven motors. Both walk the motors by index 0 to 6, so that order must match the order in which
 * the constructor adds them.
 */
using System;
using System.Xml;

using PeldaRa.Library.Tools;

namespace PeldaRa.Hardware.ArduinoHardware
{
    /// <summary>
    /// Mirror indices 0 to 3 used by SetMirror and GetPosition map to Mirror1_Inverted to
    /// Mirror4_Inverted. The shutter commands talk to the same Port directly and do not go through
    /// the motor at index 6.
    /// </summary>
    public class AlignmentControl : MotorControl
    {
        /// <summary>
        /// When true, the logical position of mirror index 0 is the opposite of the device's,
        /// because CheckInvertPosition flips 0 and 1 on both writes and reads. Mirror2 to Mirror4
        /// do the same for indices 1 to 3.
        /// </summary>
        public bool Mirror1_Inverted = false;
        public bool Mirror2_Inverted = false;
        public bool Mirror3_Inverted = false;
        public bool Mirror4_Inverted = false;

        /// <summary>
        /// In this class only CloseShutter writes this flag, always setting it to false, and
        /// WriteXml does not save it.
        /// </summary>
        public bool shutterOpenedFromTools = false;

        public AlignmentControl()
        {
            // Initialize all mirror motors with default values
            // and enter it into the motor list
            motors.Clear();
            // The number passed to each Motor equals its list index, and WriteXml and ReadXml
            // address motors by that index, so the add order must stay 0 to 6.
            motors.Add(new Motor(this, 0)); // y (FlipMirror-Input-Motor)
            motors.Add(new Motor(this, 1)); // x (FlipMirror-Input-Motor)
            motors.Add(new Motor(this, 2)); // y (FlipMirror-Output-Motor)
            motors.Add(new Motor(this, 3)); // x (FlipMirror-Output-Motor)
            motors.Add(new Motor(this, 4)); // x/y (Flip component Motor)
            motors.Add(new Motor(this, 5)); // x (Foucault)
            // Only the last motor gets a type here; ReadXml sets it back to Shutter if loaded
            // settings mark it Disabled.
            motors.Add(new Motor(this, 6) { Type = eMotorType.Shutter }); // Shutter (linear motor to open and close shutter)
        }

        // WriteXml: Save settings to xml file
        public override void WriteXml(XmlTextWriter xmlOut)
        {
            // Everything below nests inside this one element: first the attributes, then whatever
            // each motor's WriteXml emits.
            xmlOut.WriteStartElement("ArduinoHardware");

            xmlOut.WriteAttributeString("GUID", GUID.ToString());
            xmlOut.WriteAttributeString("Model", Model);
            xmlOut.WriteAttributeString("ComPort", ComPort);
            xmlOut.WriteAttributeString("BaudRate", BaudRate.ToString());
            xmlOut.WriteAttributeString("Serialnumber", Serialnumber);
            xmlOut.WriteAttributeString("Version", Version);
            // Booleans are written with ToString, giving "True" or "False", which matches the text
            // ReadXml uses as its default.
            xmlOut.WriteAttributeString("Mirror1_Inverted", Mirror1_Inverted.ToString());
            xmlOut.WriteAttributeString("Mirror2_Inverted", Mirror2_Inverted.ToString());
            xmlOut.WriteAttributeString("Mirror3_Inverted", Mirror3_Inverted.ToString());
            xmlOut.WriteAttributeString("Mirror4_Inverted", Mirror4_Inverted.ToString());

            // Written by index in the same order ReadXml reads them, so the two methods must
            // change together.
            motors[0].WriteXml(xmlOut);
            motors[1].WriteXml(xmlOut);
            motors[2].WriteXml(xmlOut);
            motors[3].WriteXml(xmlOut);
            motors[4].WriteXml(xmlOut);
            motors[5].WriteXml(xmlOut);
            motors[6].WriteXml(xmlOut);

            xmlOut.WriteEndElement();
        }

        // ReadXml: Load settings from xml file
        public override void ReadXml(XmlTextReader xmlIn)
        {
            // Call base method
            base.ReadXml(xmlIn);

            // Read values
            Mirror1_Inverted = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, "Mirror1_Inverted", "False"));
            // As with Mirror1 just above, a missing attribute falls back to "False", so an older
            // file without these attributes loads with no mirror inverted.
            Mirror2_Inverted = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, "Mirror2_Inverted", "False"));
            Mirror3_Inverted = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, "Mirror3_Inverted", "False"));
            Mirror4_Inverted = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, "Mirror4_Inverted", "False"));

            // Each motor reads from the same reader in index order 0 to 6, mirroring WriteXml.
            motors[0].ReadXml(xmlIn);
            motors[1].ReadXml(xmlIn);
            motors[2].ReadXml(xmlIn);
            motors[3].ReadXml(xmlIn);
            motors[4].ReadXml(xmlIn);
            motors[5].ReadXml(xmlIn);
            motors[6].ReadXml(xmlIn);
            if (motors[6].Type == eMotorType.Disabled) motors[6].Type = eMotorType.Shutter; // overwrite disabled shutter with default values set in controller
        }

        // SetMirror: Sets the position of the supported mirrors
        // 0: Laser Input mirror y, 1: Laser Input x, 2: Detector output mirror y, 3: Detector output x (see documentaion of linecontroller)
        // position: 0 or 1
        public bool SetMirror(int mirror, int position)
        {
            // The current state is read first, and nothing is sent if it already matches.
            // GetPosition already applies inversion, so the comparison is between logical
            // positions. With the port closed GetPosition gives -1, which never equals 0 or 1, so
            // the code moves on and returns false.
            if (GetPosition(mirror) == position)
                return true;

            if (Port.IsOpen)
            {
                // Device mirrors are numbered from 1: index 0 becomes "mirror1", and mirror - 1
                // restores the zero-based index for the inversion lookup. Example: mirror 2 with
                // Mirror3_Inverted and position 1 sends "mirror3.position 0".
                mirror = mirror + 1;
                Port.WriteLine("mirror" + mirror + ".position " + CheckInvertPosition(mirror - 1, position));
                // Waits 50 ms before ReadToOk collects the reply. Only a reply containing "ok"
                // counts as success; anything else falls through to false.
                System.Threading.Thread.Sleep(50);
                string result = Port.ReadToOk(false);
                if (result.Contains("ok"))
                    return true;
            }
            return false;
        }

        // GetPosition: Returns position of mirror
        // 0: Laser Input mirror y, 1: Laser Input x, 2: Detector output mirror y, 3: Detector output x (see documentaion of linecontroller)
        public int GetPosition(int mirror)
        {
            // Returns -1 when the port is closed or when the reply has no '=', so callers such as
            // SetMirror receive -1 for an unknown position.
            if (Port.IsOpen)
            {
                mirror = mirror + 1;
                string result = Port.Command("mirror" + mirror + ".position ?", "\r\n", 1000, 50);
                if (!result.Contains("=")) return -1;
                string[] ErgSplit = result.Split('=');
                if (ErgSplit.Length < 2) return -1;
                // The piece after the first '=' has "ok" and spaces removed, is parsed, and is
                // then passed through the same inversion used for writes. Example: a reply like
                // "mirror1.position=0 ok" with Mirror1_Inverted gives 1. Text that still is not a
                // number makes int.Parse throw.
                int res = CheckInvertPosition(mirror - 1, int.Parse(ErgSplit[1].Replace("ok", "").Replace(" ", "")));
                return res;
            }
            else
                return -1;
        }

        // Open shutter
        public bool OpenShutter()
        {
            // Opens the connection only when Port has not been created yet. An existing port that
            // is closed is not reopened here, unlike in CloseShutter, and the method then returns
            // false.
            if (Port == null) Open();

            if (Port.IsOpen)
            {
                // Queries the state first and returns true without sending "shutter.open" if the
                // shutter already reads as open.
                if (IsShutterOpen) return true;
                string result = Port.Command("shutter.open", "\r\n", 1000, 50);
                if (result.Contains("ok")) return true;
                else return false;
            }
            else return false;
        }

        // Close shutter
        public bool CloseShutter()
        {
            // Cleared before any port check, so the flag is false after every close attempt,
            // whether or not the close succeeds.
            shutterOpenedFromTools = false;

            // Also reopens a port that exists but is closed, so the close command can still be
            // sent.
            if (Port == null || !Port.IsOpen) Open();

            if (Port.IsOpen)
            {
                string result = Port.Command("shutter.close", "\r\n", 1000, 50);
                if (result.Contains("ok")) return true;
                else return false;
            }
            else return false;
        }

        // Return is shutter is open
        public bool IsShutterOpen
        {
            get
            {
                if (Port == null) Open();

                if (Port.IsOpen)
                {
                    // The shutter counts as open only if the reply text contains "open". A closed
                    // port or any other reply reads as not open. Reading this property may open
                    // the port as a side effect.
                    string result = Port.Command("shutter.state", "\r\n", 1000, 50);
                    if (result.Contains("open")) return true;
                    else return false;
                }
                else return false;
            }
        }

        // CheckInvertPosition
        private int CheckInvertPosition(int mirror, int position)
        {
            // Flips bit 0 for inverted mirrors: 1 ^ 1 = 0 and 0 ^ 1 = 1. Applying the flip twice
            // returns the input, which is why one method serves both SetMirror and GetPosition.
            // Indices outside 0 to 3 pass through unchanged.
            switch (mirror)
            {
                case 0: if (Mirror1_Inverted) position ^= 1; break;
                case 1: if (Mirror2_Inverted) position ^= 1; break;
                case 2: if (Mirror3_Inverted) position ^= 1; break;
                case 3: if (Mirror4_Inverted) position ^= 1; break;
            }

            return position;
        }
    }
}
