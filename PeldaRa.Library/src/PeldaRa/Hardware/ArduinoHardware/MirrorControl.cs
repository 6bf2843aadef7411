/*
 * Drives a serial mirror controller: it finds the device by probing each serial port with the
 * inherited Open, then sets and reads mirror positions with commands whose form is chosen from the
 * Version string read at open. Every position passes through CheckInvertPosition both on the way
 * out and on the way back, so a mirror flagged as inverted has its low bit flipped in both
 * directions and callers see the uninverted value. SetMirrors moves mirrors 0 to 3 in order,
 * either inline or on a BackgroundWorker whose runs are serialized by workerLock. The inversion
 * flags are persisted in XML, and mirrors 4 to 11 are included only when Version contains "2.".
 */
using System;
using System.Threading;
using System.Xml;
using PeldaRa.Library.Tools;
using static PeldaRa.Library.Global;
using System.Windows;

using System.Windows.Controls;
using PeldaRa.Library.IO.ArduinoPort;
using PeldaRa.Controls;
using System.ComponentModel;


namespace PeldaRa.Hardware.ArduinoHardware
    {
    /// <summary>
    /// Inherits the port, identity fields and probing from ArduinoHardware; the twelve
    /// MirrorN_Inverted flags are indexed by the zero-based mirror number used throughout this
    /// class.
    /// </summary>
    public class MirrorControl : ArduinoHardware
        {

        /// <summary>
        /// Indicates whether a mirror is insalled inverted or not
        /// </summary>
        public bool Mirror0_Inverted = false;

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
        /// Indicates whether a mirror is insalled inverted or not
        /// </summary>
        public bool Mirror5_Inverted = false;

        /// <summary>
        /// Indicates whether a mirror is insalled inverted or not
        /// </summary>
        public bool Mirror6_Inverted = false;

        /// <summary>
        /// Indicates whether a mirror is insalled inverted or not
        /// </summary>
        public bool Mirror7_Inverted = false;

        /// <summary>
        /// Indicates whether a mirror is insalled inverted or not
        /// </summary>
        public bool Mirror8_Inverted = false;

        /// <summary>
        /// Indicates whether a mirror is insalled inverted or not
        /// </summary>
        public bool Mirror9_Inverted = false;

        /// <summary>
        /// Indicates whether a mirror is insalled inverted or not
        /// </summary>
        public bool Mirror10_Inverted = false;

        /// <summary>
        /// Indicates whether a mirror is insalled inverted or not
        /// </summary>
        public bool Mirror11_Inverted = false;

        /// <summary>
        /// Holds the most recently started worker; each threaded SetMirrors call replaces it with a
        /// new one.
        /// </summary>
        BackgroundWorker worker = null;

        /// <summary>
        /// Held for a whole four-mirror sequence in Worker, so two background runs send their
        /// commands one after the other instead of interleaving on the port.
        /// </summary>
        private readonly object workerLock = new object();

        /// <summary>
        /// Carries the four target positions as the single argument that RunWorkerAsync accepts; it
        /// is boxed there and unboxed in Worker.
        /// </summary>
        struct WorkerData
            {
            public int pos0;
            public int pos1;
            public int pos2;
            public int pos3;
            public WorkerData(int p0, int p1, int p2, int p3)
                {
                pos0 = p0; pos1 = p1; pos2 = p2; pos3 = p3;
                }
            }

        /// <summary>
        /// Constructor
        /// </summary>
        public MirrorControl()
            {
            }

        /// <summary>
        /// Write hardware to a xml file
        /// </summary>
        /// <param name="xmlOut"></param>
        public override void WriteXml(XmlTextWriter xmlOut)
            {
            // Writes the same element name and identity attributes as the base class, but BaudRate
            // is not among them here, so ReadXml falls back to the base default of 115200.
            xmlOut.WriteStartElement("ArduinoHardware");
            xmlOut.WriteAttributeString("GUID", this.GUID.ToString());
            xmlOut.WriteAttributeString("Model", this.Model);
            xmlOut.WriteAttributeString("ComPort", this.ComPort);
            xmlOut.WriteAttributeString("Serialnumber", this.Serialnumber);
            xmlOut.WriteAttributeString("Version", this.Version);

            xmlOut.WriteAttributeString("Mirror0_Inverted", this.Mirror0_Inverted.ToString());
            xmlOut.WriteAttributeString("Mirror1_Inverted", this.Mirror1_Inverted.ToString());
            xmlOut.WriteAttributeString("Mirror2_Inverted", this.Mirror2_Inverted.ToString());
            xmlOut.WriteAttributeString("Mirror3_Inverted", this.Mirror3_Inverted.ToString());

            // Mirrors 4 to 11 are written only when Version contains "2.", for example "2.1"; a
            // version such as "1.3" stores only the first four flags.
            if (this.Version.Contains("2."))
                {
                xmlOut.WriteAttributeString("Mirror4_Inverted", this.Mirror4_Inverted.ToString());
                xmlOut.WriteAttributeString("Mirror5_Inverted", this.Mirror5_Inverted.ToString());
                xmlOut.WriteAttributeString("Mirror6_Inverted", this.Mirror6_Inverted.ToString());
                xmlOut.WriteAttributeString("Mirror7_Inverted", this.Mirror7_Inverted.ToString());
                xmlOut.WriteAttributeString("Mirror8_Inverted", this.Mirror8_Inverted.ToString());
                xmlOut.WriteAttributeString("Mirror9_Inverted", this.Mirror9_Inverted.ToString());
                xmlOut.WriteAttributeString("Mirror10_Inverted", this.Mirror10_Inverted.ToString());
                xmlOut.WriteAttributeString("Mirror11_Inverted", this.Mirror11_Inverted.ToString());
                }

            xmlOut.WriteEndElement();
            }

        /// <summary>
        /// Read hardware from a xml file
        /// </summary>
        /// <param name="xmlIn"></param>
        public override void ReadXml(XmlTextReader xmlIn)
            {
            // The base read runs first so that Version is already loaded when the "2." test below
            // decides whether flags 4 to 11 are read; a missing flag attribute defaults to False.
            base.ReadXml(xmlIn);
            this.Mirror0_Inverted = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, "Mirror0_Inverted", "False"));
            this.Mirror1_Inverted = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, "Mirror1_Inverted", "False"));
            this.Mirror2_Inverted = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, "Mirror2_Inverted", "False"));
            this.Mirror3_Inverted = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, "Mirror3_Inverted", "False"));

            if (this.Version.Contains("2."))
                {
                this.Mirror4_Inverted = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, "Mirror4_Inverted", "False"));
                this.Mirror5_Inverted = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, "Mirror5_Inverted", "False"));
                this.Mirror6_Inverted = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, "Mirror6_Inverted", "False"));
                this.Mirror7_Inverted = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, "Mirror7_Inverted", "False"));
                this.Mirror8_Inverted = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, "Mirror8_Inverted", "False"));
                this.Mirror9_Inverted = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, "Mirror9_Inverted", "False"));
                this.Mirror10_Inverted = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, "Mirror10_Inverted", "False"));
                this.Mirror11_Inverted = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, "Mirror11_Inverted", "False"));
                }
            }

        /// <summary>
        /// Search for an attached mirror controller
        /// Returns true if found
        /// </summary>
        /// <returns></returns>
        public bool SearchMirrorControl()
            {
            // Tries each port name the system reports, in the order returned. The inherited
            // Open(string) checks the baud rate and succeeds only on a port whose "?" reply
            // contains "GARVARIO" and "Control", after trying the stored BaudRate, then 115200,
            // then 19200.
            string[] ports = System.IO.Ports.SerialPort.GetPortNames();
            foreach (string p in ports)
                {
                if (this.Open(p))
                    {
                    // Only the first responding port is remembered; the search stops there and
                    // leaves that port open.
                    this.ComPort = p;
                    return true;
                    }
                }
            return false;
            }

        /// <summary>
        /// Sets mirror (0,1,2,3)
        /// </summary>
        /// <param name="mirror"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        public bool SetMirror(int mirror, int position)
            {
            // Skips the write when the mirror already reads back at the target. GetPosition
            // returns -1 for a closed port or an unusable reply, which matches only a target of
            // -1, so in that case the command path runs.
            if (this.GetPosition(mirror) == position)
                return true;

            if (this.Port.IsOpen)
                {
                // Three command dialects are chosen from Version. A version containing "2." but
                // neither "5." nor "6." uses "mirrorN.position P" with a one-based N. A version
                // containing "5." or "6." uses "mN P", also one-based. Anything else uses "mN P"
                // with a zero-based N. For example, "2.5" contains "5." and so takes the second
                // form.
                if (this.Version.Contains("2.") && !this.Version.Contains("5.") && !this.Version.Contains("6.")) // version with ok answer strings
                    {
                    // Example: mirror 0 at position 1 with Mirror0_Inverted set sends
                    // "mirror1.position 0".
                    this.Port.WriteLine("mirror" + (mirror+1).ToString() + ".position " + this.CheckInvertPosition(mirror, position));
                    Thread.Sleep(50);
                    // Every dialect waits 50 ms and then reads up to the ok answer; success is
                    // reported only when the reply contains "ok".
                    string result = this.Port.ReadToOk(false);

                    if (result.Contains("ok"))
                        return true;
                    }
                else if (this.Version.Contains("5.") || this.Version.Contains("6.")) // version with only 1 LF
                    {
                    string cmd = string.Format("m{0} {1}", mirror + 1, this.CheckInvertPosition(mirror, position));
                    this.Port.WriteLine(cmd);
                    Thread.Sleep(50);
                    string result = this.Port.ReadToOk(false);

                    if (result.Contains("ok"))
                        return true;
                    }
                else // version without ok answer strings
                    {
                    // This dialect numbers mirrors from zero, so mirror 0 sends "m0 P" where the
                    // other dialects send "m1 P".
                    string cmd = string.Format("m{0} {1}", mirror, this.CheckInvertPosition(mirror, position));
                    this.Port.WriteLine(cmd);
                    Thread.Sleep(50);
                    string result = this.Port.ReadToOk(false);

                    if (result.Contains("ok"))
                        return true;
                    }
                }
            return false;
            }

        /// <summary>
        /// Sets the positions of mirrors 0 to 3, optionally in a background thread
        /// </summary>
        /// <param name="pos0"></param>
        /// <param name="pos1"></param>
        /// <param name="pos2"></param>
        /// <param name="pos3"></param>
        /// <param name="useThread"></param>
        /// <returns></returns>
        public bool SetMirrors(int pos0, int pos1, int pos2, int pos3, bool useThread)
            {
            // With useThread set, the method returns true as soon as the worker starts, before any
            // mirror moves; failures inside Worker are not passed back.
            if (useThread)
                {
                worker = new BackgroundWorker();
                worker.WorkerReportsProgress = false;
                worker.WorkerSupportsCancellation = false;
                worker.DoWork += Worker;
                WorkerData d = new WorkerData(pos0, pos1, pos2, pos3);
                worker.RunWorkerAsync(d);
                }
            else
                {
                // Mirrors are set in order 0 to 3, and the first failure stops the sequence,
                // leaving the later mirrors unchanged.
                if (!this.SetMirror(0, pos0))
                    return false;
                if (!this.SetMirror(1, pos1))
                    return false;
                if (!this.SetMirror(2, pos2))
                    return false;
                if (!this.SetMirror(3, pos3))
                    return false;
                }
            return true;
            }


        /// <summary>
        /// Gets the position of a mirror (0,1,2,3)
        /// </summary>
        /// <param name="mirror"></param>
        /// <returns></returns>
        public int GetPosition(int mirror)
            {
            // Returns -1 when the port is closed or the reply lacks "="; the dialect choice
            // follows the same Version tests as SetMirror.
            if (this.Port.IsOpen)
                {
                if (this.Version.Contains("2.") && !this.Version.Contains("5.") && !this.Version.Contains("6.")) // version with ok answer strings
                    {
                    string result = this.Port.Command("mirror" + (mirror + 1).ToString() + ".position ?", "\r\n", 1000, 50);

                    if (!result.Contains("="))
                        return -1;

                    // The value is the text after the first '='. For example, the reply
                    // "mirror1.position = 1 ok" yields " 1 ok", which is stripped of "ok" and
                    // spaces to give "1".
                    string[] cmds = result.Split(new char[] { '=' });
                    if (cmds.Length < 2)
                        return -1;

                    // The raw firmware value goes through CheckInvertPosition, reversing what
                    // SetMirror applied, so an inverted mirror that reads 0 is reported as 1.
                    int ret = this.CheckInvertPosition(mirror, int.Parse(cmds[1].Replace("ok", "").Replace(" ", "")));
                    return ret;
                    }
                else if (this.Version.Contains("5.") || this.Version.Contains("6.")) // version with only 1 LF
                    {
                    string result = this.Port.Command(string.Format("m{0} ?", (mirror + 1)), "\r\n", 1000, 50);
                    if (!result.Contains("="))
                        return -1;

                    string[] cmds = result.Split(new char[] { '=' });
                    if (cmds.Length < 2)
                        return -1;

                    // Here the text after '=' is parsed as it stands, without removing "ok" or
                    // spaces.
                    int ret = this.CheckInvertPosition(mirror, int.Parse(cmds[1]));
                    return ret;

                    }
                else // version without ok answer strings
                    {
                    // The zero-based dialect queries with "?mN" instead of "mN ?".
                    string result = this.Port.Command("?m" + mirror.ToString(), "\r\n", 1000, 50);
                    if (!result.Contains("="))
                        return -1;

                    string[] cmds = result.Split(new char[] { '=' });
                    if (cmds.Length < 2)
                        return -1;

                    int ret = this.CheckInvertPosition(mirror, int.Parse(cmds[1]));
                    return ret;

                    }
                }
            else
                return -1;
            }

        /// <summary>
        /// Checks for invert mirror and inverts number if necessary.
        /// </summary>
        /// <param name="mirror"></param>
        /// <param name="position"></param>
        /// <returns></returns>
        private int CheckInvertPosition(int mirror, int position)
            {
            // XOR with 1 flips only the lowest bit: 0 becomes 1 and 1 becomes 0, while 2 would
            // become 3. Applying it twice restores the value, which is why the same method serves
            // both writing and reading. Mirror numbers outside 0 to 11 pass through unchanged.
            switch (mirror)
                {
                case 0:
                    if (this.Mirror0_Inverted)
                        position ^= 1;
                    break;

                case 1:
                    if (this.Mirror1_Inverted)
                        position ^= 1;
                    break;

                case 2:
                    if (this.Mirror2_Inverted)
                        position ^= 1;
                    break;

                case 3:
                    if (this.Mirror3_Inverted)
                        position ^= 1;
                    break;
                case 4:
                    if (this.Mirror4_Inverted)
                        position ^= 1;
                    break;
                case 5:
                    if (this.Mirror5_Inverted)
                        position ^= 1;
                    break;
                case 6:
                    if (this.Mirror6_Inverted)
                        position ^= 1;
                    break;
                case 7:
                    if (this.Mirror7_Inverted)
                        position ^= 1;
                    break;
                case 8:
                    if (this.Mirror8_Inverted)
                        position ^= 1;
                    break;
                case 9:
                    if (this.Mirror9_Inverted)
                        position ^= 1;
                    break;
                case 10:
                    if (this.Mirror10_Inverted)
                        position ^= 1;
                    break;
                case 11:
                    if (this.Mirror11_Inverted)
                        position ^= 1;
                    break;
                }
            return position;
            }

        /// <summary>
        /// Thread to set all mirrors
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Worker(object sender, DoWorkEventArgs e)
            {
            // Unboxes the positions packed by SetMirrors; the sequence under the lock stops at the
            // first failed move, just like the inline path.
            WorkerData d = (WorkerData)e.Argument;
            lock (workerLock)
                {
                if (!this.SetMirror(0, d.pos0))
                    return;
                if (!this.SetMirror(1, d.pos1))
                    return;
                if (!this.SetMirror(2, d.pos2))
                    return;
                if (!this.SetMirror(3, d.pos3))
                    return;
                }
            }
        }





    }
