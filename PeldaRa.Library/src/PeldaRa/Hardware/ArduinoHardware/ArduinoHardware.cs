using System;
using System.Collections.Generic;
using System.Drawing.Design;
using PeldaRa.Library.IO.ArduinoPort;
using System.Xml;
using PeldaRa.Library.Tools;
using System.IO.Ports;
using System.Threading;
using static PeldaRa.Library.Global;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Media.Effects;
using Newtonsoft.Json;
using PeldaRa.Controls.General;
using System.Windows.Documents;
using MathNet.Numerics.Statistics;

namespace PeldaRa.Hardware.ArduinoHardware
    {
    /// <summary>
    /// Base class for the serial controllers. Version, Serialnumber and Model are filled by a
    /// successful baud-rate check in Open, or read back from the settings XML.
    /// </summary>
    public class ArduinoHardware
        {
        /// <summary>
        /// Get the version after calling open
        /// </summary>
        public string Version { get; set; }

        /// <summary>
        /// Get the serial number after calling open
        /// </summary>
        public string Serialnumber { get; set; }

        /// <summary>
        /// Get the model after calling open
        /// </summary>
        public string Model { get; set; }

        /// <summary>
        /// Saved persitent
        /// </summary>
        public Guid GUID = Guid.Empty;

        /// <summary>
        /// Saved persitent
        /// </summary>
        public string ComPort = "";

        /// <summary>
        /// Baud rate
        /// </summary>
        public int BaudRate = 115200;

        /// <summary>
        /// Hardware port interface
        /// </summary>
        [JsonIgnoreAttribute]
        public Port Port = null;

        /// <summary>
        /// Constructor
        /// </summary>
        public ArduinoHardware()
            {
            // Every new instance gets a fresh GUID; ReadXml replaces it with the stored one so
            // that ByID keeps working across sessions.
            GUID = Guid.NewGuid();
            }

        /// <summary>
        /// Write hardware to a xml file
        /// </summary>
        /// <param name="xmlOut"></param>
        public virtual void WriteXml(XmlTextWriter xmlOut)
            {
            xmlOut.WriteStartElement("ArduinoHardware");
            xmlOut.WriteAttributeString("GUID", this.GUID.ToString());
            xmlOut.WriteAttributeString("Model", this.Model);
            xmlOut.WriteAttributeString("ComPort", this.ComPort);
            xmlOut.WriteAttributeString("BaudRate", this.BaudRate.ToString());
            xmlOut.WriteAttributeString("Serialnumber", this.Serialnumber);
            xmlOut.WriteAttributeString("Version", this.Version);
            xmlOut.WriteEndElement();
            }

        /// <summary>
        /// Read hardware from a xml file
        /// </summary>
        /// <param name="xmlIn"></param>
        public virtual void ReadXml(XmlTextReader xmlIn)
            {
            string g = XML.GetAttribute(xmlIn, "GUID", "");
            // Entries saved without a GUID get a new one, so ByID can still find them, although
            // the id changes on every load until the file is saved again.
            if (g == "")
                GUID = Guid.NewGuid();
            else
                GUID = new Guid(g);
            Model = XML.GetAttribute(xmlIn, "Model", "");
            ComPort = XML.GetAttribute(xmlIn, "ComPort", "");
            // A missing BaudRate falls back to 115200, which is also the first rate Open tries
            // after the stored one.
            BaudRate = (int)XML.ConvertFromString(typeof(int), XML.GetAttribute(xmlIn, "BaudRate", "115200"));
            Serialnumber = XML.GetAttribute(xmlIn, "Serialnumber", "");
            Version = XML.GetAttribute(xmlIn, "Version", "");
            }

        /// <summary>
        /// Opens the COM port (after open version, model, serial number as available)
        /// </summary>
        /// <returns>True if port could be opened</returns>
        public bool Open()
            {
            // Returns early when already connected, so filter wheels are homed only when a
            // connection is actually made.
            if (this.Port != null && this.Port.IsOpen)
                return true;

            bool success = this.Open(this.ComPort);
            if (PeldaRa.Library.Global.application.ApplicationSettings.Settings.General.MoveFilterWheelsAtStartup)
                {
                if (success && this is MotorControl)
                    {
                    MotorControl mc = this as MotorControl;
                    foreach (Motor m in mc.motors)
                        {
                        // Homing runs only for filter wheel motors, and only when the startup
                        // setting is enabled and the port opened.
                        if (m.Type == eMotorType.FilterWheel || m.Type == eMotorType.FilterWheel3)
                            {
                            // Home filter wheel at startup
                            int? pos = m.ReadPosition();
                            if (pos != null && pos >= 0)
                                {
                                // A stored position below 10 means only the home index needs
                                // restoring.
                                if (pos < 10)
                                    m.Home(); // Restore home index
                                else
                                    {
                                    // Any other position is read as two decimal digits: the first
                                    // is the home position and the second is the work position,
                                    // e.g. 37 gives home 3 and work 7.
                                    char[] workPositions = pos.ToString().ToCharArray();
                                    int workPosition = int.Parse(workPositions[1].ToString());
                                    int homePosition = int.Parse(workPositions[0].ToString());
                                    // The wheel is homed and given time to settle before it is
                                    // driven to the stored work position.
                                    m.Home();
                                    Thread.Sleep(200);
                                    m.SetFilterWheelPosition(workPosition, homePosition);
                                    }
                                }
                            }
                        }
                    }
                }
            return success;
            }

        /// <summary>
        /// Opens the COM port with specific baudrate
        /// </summary>
        /// <returns>True if port could be opened</returns>
        public bool Open(string comPort, bool checkBaudRate = true)
            {
            // Checks the Com Port for right baud rate, "Firmware Version" and 'GARVARIO Control"  
            try
                {
                if (this.Port != null && this.Port.IsOpen)
                    return true;
                this.Port = new Port(comPort);
                // These port settings are fixed here; when the baud rate is checked,
                // CheckBaudRateAndOpen overrides BaudRate for each attempt.
                this.Port.BaudRate = 115200;
                this.Port.ReadTimeout = 2000;
                this.Port.WriteTimeout = 1000;
                this.Port.NewLine = "\r";
                Port.DtrEnable = true;
                Port.RtsEnable = true;

                if (checkBaudRate)
                    {
                    // The stored rate is tried first, then 115200, then 19200. The settings are
                    // saved only when a fallback rate succeeds, because the check has then written
                    // the working rate to BaudRate.
                    if (this.CheckBaudRateAndOpen(BaudRate))
                        return true;
                    else if (this.CheckBaudRateAndOpen(115200))
                        {
                        PeldaRa.Hardware.Hardware.SaveHardware(); // save
                        return true;
                        }
                    else if (this.CheckBaudRateAndOpen(19200))
                        {
                        PeldaRa.Hardware.Hardware.SaveHardware();
                        return true;
                        }
                    }
                else
                    {
                    // Without the check, the port is opened as is; Version, Model and Serialnumber
                    // are not read.
                    this.Port.Open();
                    if (this.Port.IsOpen)
                        {
                        return true;
                        }
                    }

                return false;
                }
            catch (Exception ex)
                {
                // Any exception is shown to the user in a message box and reported as a failed
                // open.
                string s = ex.Message;
                MessageBox.Show(s);
                return false;
                }
            }

        /// <summary>
        /// Checks the right baudrate for the port.
        /// </summary>
        /// <param name="baudrate">Baud Rate</param>
        /// <returns>True of Baudrate is correct</returns>
        private bool CheckBaudRateAndOpen(int baudrate)
            {
            try
                {
                this.Port.BaudRate = baudrate;
                Port.Open();

                if (this.Port.IsOpen)
                    {
                    // Stale bytes are drained before the first query so that the reply is not
                    // mixed with earlier output.
                    this.DiscardInBuffer();
                    this.DiscardInBuffer();

                    // The first "?" reply is discarded; only the second reply, with a longer
                    // timeout, is tested for the controller banner.
                    string s = this.Port.Command("?", "\r", 1000, 0);

                    this.DiscardInBuffer();
                    s = this.Port.Command("?", "\r", 2000, 0);

                    // The port counts as a controller only when the reply contains both words;
                    // otherwise it is closed so the next baud rate can be tried on the same Port
                    // object.
                    if (s.Contains("GARVARIO") && s.Contains("Control"))
                        {
                        this.Port.ReadTimeout = 2000;

                        this.Version = this.Port.Command("?version", "\r", 1000, 0);
                        this.Serialnumber = this.Port.Command("?serial", "\r", 1000, 0);
                        this.DiscardInBuffer();
                        this.Model = this.Port.Command("?model", "\r", 1000, 0);
                        this.DiscardInBuffer();
                        // BaudRate is updated only after the identity check passes, so a failed
                        // attempt never overwrites the stored rate.
                        this.BaudRate = baudrate;

                        return true;
                        }

                    this.Close();
                    }
                }
            catch
                {
                // Open or I/O errors at this rate close the port and are reported as false, so
                // the caller moves on to the next rate.
                this.Close();
                }
            return false;
            }

        /// <summary>
        /// Close the hardware interface
        /// </summary>
        public void Close()
            {
            if (this.Port != null)
                {
                this.Port.Close();
                }
            // The pause gives the serial driver time to release the port before it is reopened,
            // for example on the next baud-rate attempt.
            Thread.Sleep(100);
            }

        /// <summary>
        /// Read and discard all bytes waiting in the Port stream buffers.
        /// </summary>
        public void DiscardInBuffer()
            {
            if (this.Port != null && this.Port.IsOpen)
                {
                // Drains only the bytes already received; data arriving after the loop stays in
                // the buffer.
                while (this.Port.BytesToRead > 0)
                    this.Port.ReadByte();
                }
            }


        /// <summary>
        /// Gets all connected Motor Controls 
        /// </summary>
        /// <returns></returns>
        public static List<MotorControl> GetMotorControls()
            {
            List<MotorControl> mcs = new List<MotorControl>();
            foreach (object o in PeldaRa.Library.Global.Hardware.ArduinoHardware)
                {
                // MotorControlV5 is tested first, but both branches add the same object, so every
                // MotorControl is returned.
                if (o is MotorControlV5)
                    mcs.Add((MotorControlV5)o);
                else if (o is MotorControl)
                    mcs.Add((MotorControl)o);
                }
            return mcs;
            }

        /// <summary>
        /// Gets the motor for a given ID or null if it doesn't exist.
        /// </summary>
        /// <returns></returns>
        public static Motor GetMotorByHardwareID(string id)
            {
            // Hardware ids have the form "serial;motor", for example "1234;2" or "1234;Shutter";
            // any other number of parts returns null.
            string[] parts = id.Split(new char[] { ';' });
            if (parts.Length != 2)
                return null;

            foreach (MotorControl mc in MotorControl.GetMotorControls())
                {
                if (mc.Serialnumber == parts[0])
                    {
                    // The shutter is matched before parsing, because "Shutter" is not a number and
                    // would make int.Parse throw.
                    if (parts[1] == "Shutter" || parts[1] == "6")
                        return mc.motors[6];
                    else if (int.Parse(parts[1]) > mc.motors.Count)
                        return null;
                    else
                        {
                        switch (parts[1])
                            {
                            case "0":
                                return mc.motors[0];
                            case "1":
                                return mc.motors[1];
                            case "2":
                                return mc.motors[2];
                            case "3":
                                return mc.motors[3];
                            case "4":
                                return mc.motors[4];
                            case "5":
                                return mc.motors[5];
                            }
                        }
                    }
                }

            return null;
            }

        /// <summary>
        /// Gets all connected motors by type 
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public static List<Motor> GetMotorsByType(eMotorType type)
            {
            List<Motor> checkMotors = new List<Motor>();
            foreach (MotorControl mcheck in MotorControl.GetMotorControls())
                {
                foreach (Motor m in mcheck.motors)
                    {
                    if (m.Type == type)
                        checkMotors.Add(m);
                    }
                }
            return checkMotors;
            }

        /// <summary>
        /// Gets all connected Mirror Controls 
        /// </summary>
        /// <returns></returns>
        public static List<MirrorControl> GetMirrorControls()
            {
            List<MirrorControl> mcs = new List<MirrorControl>();
            foreach (object o in PeldaRa.Library.Global.Hardware.ArduinoHardware)
                {
                if (o is MirrorControl)
                    mcs.Add((MirrorControl)o);
                }
            return mcs;
            }

        /// <summary>
        /// Gets the Mirror Control for a given ID or null if it doesn't exist.
        /// </summary>
        /// <returns></returns>
        public static MirrorControl GetMirrorControlByHardwareID(string id)
            {
            string[] parts = id.Split(new char[] { ';' });
            if (parts.Length != 2)
                return null;

            foreach (MirrorControl mc in MirrorControl.GetMirrorControls())
                {
                if (mc.Serialnumber == parts[0])
                    {
                    return mc;
                    }
                }

            return null;
            }

        /// <summary>
        /// Gets all connected Multi Controls 
        /// </summary>
        /// <returns></returns>
        public static List<MultiControl> GetMultiControls()
            {
            List<MultiControl> mcs = new List<MultiControl>();
            foreach (object o in PeldaRa.Library.Global.Hardware.ArduinoHardware)
                {
                if (o is MultiControl)
                    mcs.Add((MultiControl)o);
                }
            return mcs;
            }


        /// <summary>
        /// Gets the Multi Control for a given ID or null if it doesn't exist.
        /// </summary>
        /// <returns></returns>
        public static MultiControl GetMultiControlByHardwareID(string id)
            {
            string[] parts = id.Split(new char[] { ';' });
            if (parts.Length != 2)
                return null;

            foreach (MultiControl mc in MultiControl.GetMultiControls())
                {
                if (mc.Serialnumber == parts[0])
                    {
                    return mc;
                    }
                }

            return null;
            }

        /// <summary>
        /// Gets the first connected Alignment Control or null if it doesn't exist.
        /// </summary>
        /// <returns></returns>
        public static AlignmentControl GetAlignmentControl()
            {
            // Returns the first match in list order; the list itself is never used.
            List<AlignmentControl> mcs = new List<AlignmentControl>();
            foreach (object o in PeldaRa.Library.Global.Hardware.ArduinoHardware)
                {
                if (o is AlignmentControl)
                    return (AlignmentControl)o;
                }
            return null;
            }

        /// <summary>
        /// Gets a hardware object given it's ID string.
        /// </summary>
        /// <returns></returns>
        public static ArduinoHardware ByID(string id)
            {
            // Throws if the string is not a valid GUID.
            return ByID(new Guid(id));
            }

        /// <summary>
        /// Gets a hardware object given it's Guid.
        /// </summary>
        /// <returns></returns>
        public static ArduinoHardware ByID(Guid id)
            {
            foreach (ArduinoHardware ah in PeldaRa.Library.Global.Hardware.ArduinoHardware)
                {
                if (ah.GUID == id) return ah;
                }
            return null;
            }
        }
    }
