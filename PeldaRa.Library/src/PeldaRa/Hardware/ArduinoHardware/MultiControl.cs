using System;
using System.Threading;
using System.Xml;
using PeldaRa.Library.Tools;
using static PeldaRa.Library.Global;
using System.Windows;

using System.Windows.Controls;
using PeldaRa.Library.IO.ArduinoPort;
using PeldaRa.Controls;



namespace PeldaRa.Hardware.ArduinoHardware
    {
    public class MultiControl : MotorControl
        {

        /// <summary>
        /// Indicates whether a mirror is insalled inverted or not
        /// </summary>
        public bool Mirror1_Inverted = false;

        /// <summary>
        /// Indicates whether a mirror is insalled inverted or not
        /// </summary>
        public bool Mirror2_Inverted = false;

        /// <summary>
        /// Indicates whether a mirror is insalled inverted or not
        /// </summary>
        public bool Mirror3_Inverted = false;

        /// <summary>
        /// Indicates whether a mirror is insalled inverted or not
        /// </summary>
        public bool Mirror4_Inverted = false;

        /// <summary>
        /// Indicates whether shutter was opened from Tools (such as Laser Search). This is used to close the shutter when Tool is off.
        /// </summary>
        public bool shutterOpenedFromTools = false;

        /// <summary>
        /// Constructor
        /// </summary>
        public MultiControl()
            {
            // Index 6 is always the shutter; GetMotorByHardwareID maps the id "Shutter" or "6" to
            // this slot, so the order must stay fixed.
            motors.Clear();
            motors.Add(new Motor(this, 0));
            motors.Add(new Motor(this, 1));
            motors.Add(new Motor(this, 2));
            motors.Add(new Motor(this, 3));
            motors.Add(new Motor(this, 4));
            motors.Add(new Motor(this, 5));
            motors.Add(new Motor(this, 6) { Type = eMotorType.Shutter });
            }

        /// <summary>
        /// Write hardware to a xml file
        /// </summary>
        /// <param name="xmlOut"></param>
        public override void WriteXml(XmlTextWriter xmlOut)
            {
            xmlOut.WriteStartElement("ArduinoHardware");
            xmlOut.WriteAttributeString("GUID", this.GUID.ToString());
            xmlOut.WriteAttributeString("Model", this.Model);
            xmlOut.WriteAttributeString("ComPort",this.ComPort);
            xmlOut.WriteAttributeString("BaudRate",this.BaudRate.ToString());
            xmlOut.WriteAttributeString("Serialnumber",this.Serialnumber);
            xmlOut.WriteAttributeString("Version", this.Version);
            // The inversion flags go on the controller element itself, so ReadXml reads them
            // before the motor entries.
            xmlOut.WriteAttributeString("Mirror1_Inverted", this.Mirror1_Inverted.ToString());
            xmlOut.WriteAttributeString("Mirror2_Inverted", this.Mirror2_Inverted.ToString());
            xmlOut.WriteAttributeString("Mirror3_Inverted", this.Mirror3_Inverted.ToString());
            xmlOut.WriteAttributeString("Mirror4_Inverted", this.Mirror4_Inverted.ToString());


            this.motors[0].WriteXml(xmlOut); // Mirror 1
            this.motors[1].WriteXml(xmlOut); // Mirror 2
            this.motors[2].WriteXml(xmlOut); // Mirror 3
            this.motors[3].WriteXml(xmlOut); // Mirror 4
            this.motors[4].WriteXml(xmlOut); // Axial
            this.motors[5].WriteXml(xmlOut); // Side
            this.motors[6].WriteXml(xmlOut); // Shutter


            xmlOut.WriteEndElement();
            }

        /// <summary>
        /// Read hardware from a xml file
        /// </summary>
        /// <param name="xmlIn"></param>
        public override void ReadXml(XmlTextReader xmlIn)
            {
            base.ReadXml(xmlIn);

            // A missing attribute falls back to "False", so settings files without these flags
            // load as not inverted.
            this.Mirror1_Inverted = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, "Mirror1_Inverted", "False"));
            this.Mirror2_Inverted = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, "Mirror2_Inverted", "False"));
            this.Mirror3_Inverted = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, "Mirror3_Inverted", "False"));
            this.Mirror4_Inverted = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, "Mirror4_Inverted", "False"));

            this.motors[0].ReadXml(xmlIn); // Mirror 1
            this.motors[1].ReadXml(xmlIn); // Mirror 2
            this.motors[2].ReadXml(xmlIn); // Mirror 3
            this.motors[3].ReadXml(xmlIn); // Mirror 4
            this.motors[4].ReadXml(xmlIn); // Axial
            this.motors[5].ReadXml(xmlIn); // Side
            this.motors[6].ReadXml(xmlIn); // Shutter

            // A shutter slot stored as Disabled is forced back to Shutter, so index 6 always stays
            // usable as the shutter.
            if (this.motors[6].Type == eMotorType.Disabled)
                this.motors[6].Type = eMotorType.Shutter;
            }

        /// <summary>
        /// Sets mirror (0,1,2,3)
        /// </summary>
        /// <param name="mirror"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public bool SetMirror(int mirror, int position)
            {
            // Connects lazily, so callers may set a mirror without opening the port first.
            if (this.Port == null || !this.Port.IsOpen)
                this.Open();

            // Skips the write when the mirror is already in place; any read failure returns -1,
            // which never equals a valid position, so the command is sent.
            if (this.GetPosition(mirror) == position)
                return true;

            if (this.Port.IsOpen)
                {
                // Callers count mirrors from 0, the firmware counts from 1; CheckInvertPosition is
                // still given the 0-based index.
                mirror++;
                this.Port.WriteLine("mirror" + mirror.ToString() + ".position " + this.CheckInvertPosition(mirror - 1, position));
                // A short pause gives the controller time to answer before the reply is read up to
                // "ok".
                Thread.Sleep(50);
                string result = this.Port.ReadToOk(false);

                if (result.Contains("ok"))
                    return true;
                }
            return false;

            }

        /// <summary>
        /// Gets the position of a mirror (0,1,2,3)
        /// </summary>
        /// <param name="mirror"></param>
        /// <returns></returns>
        public int GetPosition(int mirror)
            {
            if (Port == null || !Port.IsOpen)
                Open();

            if (this.Port.IsOpen)
                {
                mirror++;
                // The reply is expected to look like "mirror1.position = 1 ok"; the text after
                // "=", without "ok" and spaces, is parsed as the raw position.
                string result = this.Port.Command("mirror" + mirror.ToString() + ".position ?", "\r\n", 1000, 50);

                if(!result.Contains("="))
                    return -1;

                string[] cmds = result.Split(new char[] { '=' });
                if (cmds.Length < 2)
                    return -1;

                // Inversion is applied on read as well as on write, so callers always see logical
                // positions. int.Parse throws if the reply after "=" is not a number.
                int ret = this.CheckInvertPosition(mirror - 1, int.Parse(cmds[1].Replace("ok", "").Replace(" ","")));

                return ret;
                }
            else
                return -1;
            }

        /// <summary>
        /// Open the shutter (if not already open)
        /// </summary>
        /// <returns></returns>
        public bool OpenShutter()
            {
            if (Port == null || !Port.IsOpen)
                Open();

            if (this.Port.IsOpen)
                {
                // Queries the state first, so a shutter that is already open is not commanded
                // again.
                if (this.IsShutterOpen)
                    return true;

                string result = this.Port.Command("shutter.open", "\r\n", 1000, 50);
                if (result.Contains("ok"))
                    return true;
                else
                    return false;
                }
            else
                return false;
            }

        /// <summary>
        /// Closes the shutter (if not already closed)
        /// </summary>
        /// <returns></returns>
        public bool CloseShutter()
            {
            // The tool flag is cleared before any port check, so it is reset even when closing
            // fails.
            shutterOpenedFromTools = false;

            // Like OpenShutter, this opens the port when there is no port object or it is closed.
            if(Port == null || !Port.IsOpen)
                Open();

            if (this.Port.IsOpen)
                {
                string result = this.Port.Command("shutter.close", "\r\n", 1000, 50);
                if (result.Contains("ok"))
                    return true;
                else
                    return false;
                }
            else
                return false;
            }

        /// <summary>
        /// Get the state of the shutter (open or closed).
        /// Returns false if port is not open.
        /// </summary>
        public bool IsShutterOpen
            {
            get
                {
                if (Port == null)
                    Open();

                if (this.Port.IsOpen)
                    {
                    string result = this.Port.Command("shutter.state", "\r\n", 1000, 50);
                    // Any reply containing "open" counts as open; every other reply, including a
                    // timeout, counts as closed.
                    if (result.Contains("open"))
                        return true;
                    else
                        return false;
                    }
                else
                    return false;
                }
            }

        /// <summary>
        /// Checks for invert mirror and inverts number if necessary.
        /// </summary>
        /// <param name="mirror"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        private int CheckInvertPosition(int mirror, int position)
            {
            // Positions are treated as binary: XOR with 1 swaps 0 and 1 on inverted mirrors, e.g.
            // 1 becomes 0. Indexes outside 0 to 3 pass through unchanged.
            switch (mirror)
                {
                case 0: if (Mirror1_Inverted)
                        position ^= 1;
                    break;

                case 1:
                    if (Mirror2_Inverted)
                        position ^= 1;
                    break;

                case 2:
                    if (Mirror3_Inverted)
                        position ^= 1;
                    break;

                case 3:
                    if (Mirror4_Inverted)
                        position ^= 1;
                    break;
                }

            return position;
            }
        }
    }
