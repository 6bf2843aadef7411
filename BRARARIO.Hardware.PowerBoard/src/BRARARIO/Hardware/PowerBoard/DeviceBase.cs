/*
 * Talks to one device over one of two paths: when ID begins with "COM" it opens its own serial
 * port at 115200 baud, otherwise every command is wrapped as "dev{ID}[command]{seconds}" and sent
 * through the parent Board. Open must run first; it clears buffers, sends the identity queries and
 * fills Info, Model, Serialnumber and Version, which GetDeviceType then maps to a device type.
 * SendAndReceive pairs SendCommand with ReadLine, and like them it logs failures and returns false
 * or an empty string instead of throwing. Subclasses override Readout and ReadoutLockStatus to add
 * card-specific setup.
 */
using BRARARIO.Hardware.PowerBoard.Classes;
using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;

namespace BRARARIO.Hardware.PowerBoard
{
    public class DeviceBase
    {
        public string ID { get; set; }
        public string Info { get; set; }
        public string Model { get; set; }
        public string Serialnumber { get; set; }
        public string Version { get; set; }
        public eDeviceTypes DeviceType { get; set; }

        /// <summary>
        /// Used only when UseComPort is true; it stays null until Open has seen an ID starting with
        /// "COM".
        /// </summary>
        public SerialPort serialPort;
        /// <summary>
        /// Carries all traffic when UseComPort is false; without it SendCommand returns false and
        /// ReadLine an empty string, while the discard methods just skip it.
        /// </summary>
        public Board parentBoard;

        public bool UseComPort = false;
        /// <summary>
        /// Makes Open return true at once on repeated calls; Close and a failed Open reset it.
        /// </summary>
        public bool isOpen = false;
        /// <summary>
        /// False by default; derived devices set it in ReadoutLockStatus or Readout when the
        /// hardware answers lock queries.
        /// </summary>
        public bool IsLockFeatureAvailable = false;

        public string LastErrorMessage = "";

        public DeviceBase()
        {
        }

        public DeviceBase(Board parent)
        {
            parentBoard = parent;
        }

        public virtual bool Readout()
        {
            return true;
        }

        public virtual void SetParentBoard(Board parent)
        {
            parentBoard = parent;
        }

        public virtual void ReadoutLockStatus()
        {
            IsLockFeatureAvailable = false;
        }

        public bool Open(string id = null)
        {
            try
            {
                if (isOpen) return true;

                // The argument is used only if no ID is set yet; with both null, StartsWith throws
                // and Open returns false through the catch.
                if (string.IsNullOrEmpty(ID)) ID = id;
                if (ID.StartsWith("COM"))
                {
                    UseComPort = true;
                    // All serial settings other than the baud rate keep the SerialPort defaults.
                    serialPort = new SerialPort(ID, 115200);
                    serialPort.Open();
                    if (!serialPort.IsOpen) throw new Exception($"Open communictaion failed for '{id}'");
                    isOpen = true;
                    serialPort.WriteTimeout = 1000;
                    string value = ReadLine(3000);
                }
                else
                {
                    UseComPort = false;
                    isOpen = true;
                }

                if (isOpen)
                {
                    // Dropping stale bytes on both sides keeps the identity answers below aligned
                    // with their own queries.
                    DiscardInBuffer();
                    DiscardOutBuffer();

                    System.Threading.Thread.Sleep(200); // it is important to wait

                    string info2 = SendAndReceive("?"); // obsolete but needed yet
                    // SendAndReceive returns an empty string on timeout or error, so an empty
                    // reply here means the device did not answer.
                    string info = SendAndReceive("?");
                    if(string.IsNullOrEmpty(info))
                        throw new Exception($"Open communictaion failed for '{ID}'");
                    
                    string model = SendAndReceive("?model");
                    string serialnumber = SendAndReceive("?serial");
                    string version = SendAndReceive("?version");

                    // The properties are set only after the queries, so an Open that fails on the
                    // empty info check leaves the earlier identity values in place.
                    Info = info;
                    Model = model;
                    Serialnumber = serialnumber;
                    Version = version;

                    // Virtual; the base version only clears IsLockFeatureAvailable.
                    ReadoutLockStatus();
                }
                return true;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.Device: " + ex.Message);
                // On failure isOpen is reset and a serial port already opened is closed.
                isOpen = false;
                try { if (UseComPort && (serialPort != null)) serialPort.Close(); } catch (Exception) { }
                return false;
            }
        }

        public bool Close()
        {
            isOpen = false;
            try
            {
                if (UseComPort && (serialPort != null)) serialPort.Close();
                return true;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.Device: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// On the COM path the timeout argument is ignored; on the board path it is sent, in whole
        /// seconds, inside the command frame.
        /// </summary>
        public bool SendCommand(string command, int milliSecondsTimeout = 1000)
        {
            try
            {
                if (UseComPort)
                {
                    serialPort.WriteLine(command);
                }
                else
                {
                    // Example: ID "21", command "?state" and timeout 1000 give "dev21[?state]1";
                    // integer division turns 1500 into 1 and 500 into 0.
                    Logfile.AddString("SendCommand: " + $"dev{ID}[{command}]{milliSecondsTimeout / 1000}");
                    parentBoard.SendLine($"dev{ID}[{command}]{milliSecondsTimeout / 1000}");
                }
                return true;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.Device: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Returns an empty string on timeout or any error, so callers cannot tell a timeout from
        /// an empty reply.
        /// </summary>
        public string ReadLine(int milliSecondsTimeout = 1000)
        {
            try
            {
                string answer = "";
                if (UseComPort)
                {
                    serialPort.ReadTimeout = milliSecondsTimeout;
                    // Leading DEL characters (code 127) and trailing CR and LF are removed, so a
                    // raw line of DEL, "ok", CR becomes "ok".
                    answer = serialPort.ReadLine().TrimStart((char)127).TrimEnd(new char[] { '\r', '\n' });
                    Logfile.AddString("ReadLine: " + answer);
                }
                else
                {                                        
                    answer = parentBoard.ReceiveLine(milliSecondsTimeout).TrimStart((char)127).TrimEnd(new char[] {'\r', '\n'});
                    // The board path can deliver NUL padding, which is removed here.
                    answer = answer.Replace("\0", "");
                    Logfile.AddString("ReadLine: " + answer);
                }
                return answer;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.Device: " + ex.Message);
                return "";
            }
        }

        /// <summary>
        /// milliSecondsWaitTime applies only to the board path, where it adds a pause between
        /// sending and reading.
        /// </summary>
        public string SendAndReceive(string command, int milliSecondsTimeout = 1000, int milliSecondsWaitTime = 0)
        {
            string answer = "";
            try
            {
                if (UseComPort)
                {
                    // The read timeout is set before sending; the COM path then reads with the
                    // same timeout through ReadLine.
                    serialPort.ReadTimeout = milliSecondsTimeout; 
                    if (SendCommand(command, 1000))
                    {
                        return ReadLine(milliSecondsTimeout);
                    }
                    else
                        throw new Exception("SendAndReceive with command '" + command + "' failed");
                }
                else
                {
                    // Clearing both buffers first keeps a late reply to an earlier command from
                    // being read as this command's answer.
                    DiscardOutBuffer();
                    DiscardInBuffer();
                    // A null command is sent as an empty one.
                    SendCommand(command ?? "", milliSecondsTimeout);
                    if (milliSecondsWaitTime > 0)
                        Thread.Sleep(milliSecondsWaitTime);
                    answer = ReadLine(milliSecondsTimeout);
                    answer = answer.Replace("\0", "");
                    return answer;
                }
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.Device: " + ex.Message);
                return "";
            }
        }

        public void DiscardInBuffer()
        {
            // On the COM path serialPort must already exist, so this needs a prior Open; on the
            // board path a missing parent is skipped.
            if (UseComPort)
            {
                serialPort.DiscardInBuffer();
            }
            else
            {
                if (parentBoard!= null)
                  parentBoard.DiscardInBuffer();
            }
        }

        public void DiscardOutBuffer()
        {
            if (UseComPort)
            {
                serialPort.DiscardOutBuffer();
            }
            else
            {
                if (parentBoard != null)
                    parentBoard.DiscardOutBuffer();
            }
        }

        /// <summary>
        /// Checks run in this order and the first match wins; Model is compared case-insensitively
        /// and Version by substring, so Model "MotorCard" with Version "6.2" gives MotorControl,
        /// while with "5.0" it falls through to None.
        /// </summary>
        public eDeviceTypes GetDeviceType()
        {
            try
            {
                // A null Model or Version throws here or in the checks below and yields None
                // through the catch.
                string model = Model.ToLower();
                string version = Version;

                if (model.Contains("motor") && version.Contains("6."))
                {
                    return eDeviceTypes.MotorControl;
                }

                if (model.Contains("mirror") && version.Contains("6."))
                {
                    return eDeviceTypes.MirrorControl;
                }
                if (model.Contains("lasersafety") && version.Contains("1."))
                {
                    return eDeviceTypes.LaserSafety;
                }

                if (model.Contains("shutter") && (version.Contains("1.") || version.Contains("2.")))
                {
                    return eDeviceTypes.ShutterControl;
                }

                if (model.Contains("powerboard"))
                {
                    return eDeviceTypes.PowerBoard;
                }

                if (model.Contains("relais"))
                {
                    return eDeviceTypes.OutputControl;
                }

                return eDeviceTypes.None;

            }
            catch (Exception ex)
            {
                return eDeviceTypes.None;
            }
        }
    }
}
