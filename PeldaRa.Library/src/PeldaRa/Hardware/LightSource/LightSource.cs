/*
 * Describes one configured light source and drives it over a serial line. The configuration fields
 * are written to and restored from a "LightSource" XML element. Static lookups search
 * Global.Hardware.LightSources by name or GUID and can pick a wavelength out of a display name.
 * For control, Open lazily creates the one port object that fits Type and leaves it open.
 * SwitchOn, SwitchOff and GetStatus each call Open first and then speak that device's line
 * protocol. GetStatus packs the reply into a small bitmask, and IsLaserOn reads that mask as on or
 * off.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using PeldaRa.Document;
using PeldaRa.Library;
using PeldaRa.Library.IO.ArduinoPort;
using PeldaRa.Library.IO.SerialPort;
using PortArduino = PeldaRa.Library.IO.ArduinoPort.Port;
using PortSerial = PeldaRa.Library.IO.SerialPort.Port;
using Newtonsoft.Json;
using Global = PeldaRa.Library.Global;
using PeldaRa.Library.Tools;

namespace PeldaRa.Hardware.LightSource
{
    #region LightSource

    public class LightSource
    {
        #region Static Member


        /// <summary>
        /// This lookup table is shared by every instance and is read only by
        /// GetColorFromWavelength. The colour entries are passed to ColorFilter together with the
        /// constructor's second argument.
        /// </summary>
        private static ColorFilter filter = new ColorFilter(
            new System.Windows.Media.Color[] 
            {
                System.Windows.Media.Color.FromRgb(0, 0, 0),
                System.Windows.Media.Color.FromRgb(0, 0, 0),
                System.Windows.Media.Color.FromRgb(0, 0, 0),
                System.Windows.Media.Color.FromRgb(120, 0, 175),
                System.Windows.Media.Color.FromRgb(120, 0, 175),
                System.Windows.Media.Color.FromRgb(120, 0, 175),
                System.Windows.Media.Color.FromRgb(151, 1, 255),
                System.Windows.Media.Color.FromRgb(0, 123, 247),
                System.Windows.Media.Color.FromRgb(70, 225, 071),
                System.Windows.Media.Color.FromRgb(255, 208, 001),
                System.Windows.Media.Color.FromRgb(254, 077, 001),
                System.Windows.Media.Color.FromRgb(208, 015, 000),
                System.Windows.Media.Color.FromRgb(155, 037, 037),
                System.Windows.Media.Color.FromRgb(220, 181, 182),
                System.Windows.Media.Color.FromRgb(255, 255, 255),
                System.Windows.Media.Color.FromRgb(255, 255, 255),
                System.Windows.Media.Color.FromRgb(255, 255, 255)
            }, 1064);

        #endregion

        #region	Public Member

        /// <summary>
        /// A new GUID is set in the constructor and replaced by ReadXml. ByID compares against this
        /// field.
        /// </summary>
        public Guid GUID = Guid.Empty;
        public string Name = "";
        public string Serialnumber = "";
        /// <summary>
        /// When true, WavelengthByName ignores any wavelength in parentheses and returns the first
        /// entry of Wavelengths.
        /// </summary>
        public bool FixedWavelength = true;
        public bool CanChange = false;
        /// <summary>
        /// WriteXml saves these as Value_0, Value_1, ... attributes on a child element. ReadXml
        /// appends to this list and does not replace it.
        /// </summary>
        public List<double> Wavelengths = new List<double>();
        public Type Type = PeldaRa.Hardware.LightSource.Type.Laser;
        /// <summary>
        /// This is passed unchanged as the port name to whichever port constructor Open picks for
        /// Type.
        /// </summary>
        public string ConnectionString = "None";
        public bool IsMirrorPositionValid = false;
        public Point MirrorsAlignmentPositionTop = new Point();
        public Point MirrorsAlignmentPositionBottom = new Point();
        /// <summary>
        /// This starts as ten zeros. ReadXml restores ten zeros when the saved attribute parses to
        /// an empty array.
        /// </summary>
        public double[] LaserPower = new double[10];

        /// <summary>
        /// The three port fields are alternatives. Open fills only the one its Type case uses, and
        /// Close releases and nulls all of them. JsonIgnore keeps live port objects out of JSON
        /// serialization.
        /// </summary>
        [JsonIgnore]
        public SerialPort serialPort = null;
        [JsonIgnore]
        public PortSerial port = null;
        [JsonIgnore]
        public PortArduino aPort = null;

        #endregion

        #region Private Member

        /// <summary>
        /// IsLaserOn returns this stored value only when Open fails.
        /// </summary>
        private bool isLaserOn = false;

        #endregion

        #region Public Methods

        public LightSource()
        {
            GUID = Guid.NewGuid();
        }

        #region XML

        /// <summary>
        /// Writes all scalar settings as attributes, then a nested "Wavelengths" element before
        /// closing "LightSource". For example, Wavelengths [488, 561] gives Count="2" plus Value_0
        /// and Value_1. ReadXml expects that child element to come right after the attributes.
        /// </summary>
        public void WriteXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("LightSource");

            xmlOut.WriteAttributeString("GUID", GUID.ToString());
            xmlOut.WriteAttributeString("Name", Name);
            xmlOut.WriteAttributeString("Serialnumber", Serialnumber);
            xmlOut.WriteAttributeString("FixedWavelength", XML.ConvertToString(FixedWavelength));
            xmlOut.WriteAttributeString("CanChange", XML.ConvertToString(CanChange));
            xmlOut.WriteAttributeString("Type", XML.ConvertToString(Type));
            xmlOut.WriteAttributeString("ConnectionString", ConnectionString);
            xmlOut.WriteAttributeString("IsMirrorPositionValid", XML.ConvertToString(IsMirrorPositionValid));
            xmlOut.WriteAttributeString("MirrorsAlignmentPositionTop", XML.ConvertToString(MirrorsAlignmentPositionTop));
            xmlOut.WriteAttributeString("MirrorsAlignmentPositionBottom", XML.ConvertToString(MirrorsAlignmentPositionBottom));
            xmlOut.WriteAttributeString("LaserPower", XML.DoubleArrayToString(LaserPower));

            xmlOut.WriteStartElement("Wavelengths");
            xmlOut.WriteAttributeString("Count", Wavelengths.Count.ToString());
            for (int i = 0; i < Wavelengths.Count; i++)
            {
                xmlOut.WriteAttributeString("Value_" + i.ToString(), XML.ConvertToString(Wavelengths[i]));
            }
            xmlOut.WriteEndElement();

            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// The reader must be positioned on the "LightSource" element. Each missing attribute falls
        /// back to a default that matches the field's initial value, so older or partial files
        /// still load.
        /// </summary>
        public void ReadXml(XmlTextReader xmlIn)
        {
            string id = XML.GetAttribute(xmlIn, "GUID", "");
            if (id == "")
                GUID = Guid.NewGuid();
            else
                GUID = new Guid(id);
            Name = XML.GetAttribute(xmlIn, "Name", "");
            Serialnumber = XML.GetAttribute(xmlIn, "Serialnumber", "");
            FixedWavelength = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, "FixedWavelength", "True"));
            CanChange = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, "CanChange", "False"));
            // The text is converted back to the Type enum. The fallback "Laser" matches the
            // field's default.
            Type = (Type)XML.ConvertFromString(typeof(Type), XML.GetAttribute(xmlIn, "Type", "Laser"));
            ConnectionString = XML.GetAttribute(xmlIn, "ConnectionString", "None");
            IsMirrorPositionValid = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, "IsMirrorPositionValid", "False"));
            MirrorsAlignmentPositionTop = (Point)XML.ConvertFromString(typeof(Point), XML.GetAttribute(xmlIn, "MirrorsAlignmentPositionTop", XML.ConvertToString(new Point())));
            MirrorsAlignmentPositionBottom = (Point)XML.ConvertFromString(typeof(Point), XML.GetAttribute(xmlIn, "MirrorsAlignmentPositionBottom", XML.ConvertToString(new Point())));

            // DoubleArrayFromString parses the saved list. The empty-array check below keeps the
            // array length at ten when nothing usable was stored.
            string resultGains = XML.GetAttribute(xmlIn, "LaserPower", "0");
            LaserPower = PeldaRa.Library.Tools.XML.DoubleArrayFromString(resultGains);
            if (LaserPower.Length == 0)
                LaserPower = new double[10];

            // Moves from the parent's attributes to the next element. If that element is not
            // "Wavelengths", the list is left untouched.
            PeldaRa.Library.Tools.XML.MoveToNextElement(xmlIn);
            if (xmlIn.Name == "Wavelengths")
            {
                // The saved Count drives the loop. A missing Value_i attribute reads as 0, so for
                // example Count="3" with only Value_0 present adds that value followed by two
                // zeros.
                int count = (int)XML.ConvertFromString(typeof(int), XML.GetAttribute(xmlIn, "Count", "0"));
                if (count > 0)
                {
                    for (int i = 0; i < count; i++)
                    {
                        double value = XML.StringToDouble(XML.GetAttribute(xmlIn, "Value_" + i.ToString(), "0"));
                        Wavelengths.Add(value);
                    }
                }
            }
        }

        #endregion

        #region Static Methods


        #region By...

        /// <summary>
        /// Returns null when Global.application is null. Each source in list order is first checked
        /// for an exact name match. If the query contains "(", the text before the first
        /// parenthesis is trimmed of trailing spaces and compared as well. For example, "Laser A
        /// (488)" splits into "Laser A ", "488" and "", and so matches a source named "Laser A".
        /// </summary>
        public static LightSource ByName(string name)
        {
            if (Global.application == null)
                return null;

            foreach (LightSource lightSource in Global.Hardware.LightSources)
            {
                if (lightSource.Name == name)
                    return lightSource;
                if (name.Contains("("))
                {
                    string[] parse = name.Split('(', ')');
                    if (parse.Length == 0)
                        return null;
                    string lname = parse[0].TrimEnd(' ');
                    if (lightSource.Name == lname)
                    {
                        return lightSource;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// The string must be GUID text. The Guid constructor throws on an empty or malformed
        /// string, and this overload does not catch that.
        /// </summary>
        public static LightSource ByID(string id)
        {
            return ByID(new Guid(id));
        }

        public static LightSource ByID(Guid id)
        {
            foreach (LightSource lightSource in Global.Hardware.LightSources)
            {
                if (lightSource.GUID == id)
                    return lightSource;
            }
            return null;
        }

        /// <summary>
        /// Resolves the source with ByName and returns null if none is found. For a
        /// fixed-wavelength source, or a name without parentheses, it returns the first stored
        /// wavelength or 0 when the list is empty. Otherwise the text inside the parentheses is
        /// parsed and must equal a stored entry. For example, "Laser A (561)" with [488, 561]
        /// returns 561, while "(560)" returns null.
        /// </summary>
        public static double? WavelengthByName(string name)
        {
            LightSource lightSource = ByName(name);
            if (lightSource != null)
            {
                string[] parse = name.Split('(', ')');
                if (lightSource.FixedWavelength || parse.Length < 2)
                {
                    if (lightSource.Wavelengths.Count > 0)
                        return lightSource.Wavelengths[0];
                    else
                        return 0;
                }
                else
                {
                    // The parsed value is compared with == against each stored double, so only an
                    // exact match succeeds.
                    double wavelength = XML.StringToDouble(parse[1]);
                    foreach (double wvl in lightSource.Wavelengths)
                    {
                        if (wvl == wavelength)
                            return wvl;
                    }
                }
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Calculates a general color for a given/known wavelength in nm
        /// </summary>
        /// <param name="wavelength"></param>
        /// <returns></returns>
        public static System.Windows.Media.Color GetColorFromWavelength(double wavelength)
        {
            // The wavelength is truncated to an int index and clamped to the table bounds. For
            // example, 532.7 uses entry 532 if the table is that long, a negative value uses entry
            // 0, and anything past the end uses the last entry.
            int count = filter.LookupTable.Length;
            int index = (int)wavelength;

            if (index < 0)
                index = 0;
            if (index >= count)
                index = count - 1;

            return filter.LookupTable[index];
        }

        #endregion

        #region Open/Close

        /// <summary>
        /// Returns true at once if any of the three ports is already open, whatever Type is.
        /// Otherwise it builds and initialises the port for the current Type. Types without a case
        /// return false.
        /// </summary>
        public bool Open()
        {
            if (port != null && port.IsOpen)
                return true;
            if (aPort != null && aPort.IsOpen)
                return true;
            if (serialPort != null && serialPort.IsOpen)
                return true;

            string tmp;

            switch (Type)
            {
                // This case uses 115200 baud, 8N1, a 1 s read timeout and CR line endings. It
                // sends "?" and requires a reply containing "ok". Between the two, it queries
                // "@cobas?" and sends "@cobas 0" when the reply contains "1". A missing "ok" or
                // any exception closes the port and returns false.
                case Type.Cobolt: // Cobolt
                    try
                    {
                        serialPort = new System.IO.Ports.SerialPort(ConnectionString, 115200, System.IO.Ports.Parity.None, 8, System.IO.Ports.StopBits.One);
                        serialPort.ReadTimeout = 1000;
                        serialPort.NewLine = "\r";
                        serialPort.Open();
                        if (serialPort.IsOpen)
                        {
                            // Is laser ready
                            serialPort.WriteLine("?");
                            string response = serialPort.ReadLine();

                            // Cobas get/set
                            serialPort.WriteLine("@cobas?");
                            string value = serialPort.ReadLine();
                            if (value.Contains("1"))
                                serialPort.WriteLine("@cobas 0");

                            if (response.ToLower().Contains("ok"))
                                return true;
                        }
                        // Closing here nulls the port, so the next Open starts from scratch
                        // instead of seeing a half-initialised open port and returning true.
                        Close();
                        return false;
                    }
                    catch (Exception exc)
                    {
                        Close();
                        return false;
                    }

                // This case uses 57600 baud and CR line endings. It sends "ECHO ON" and "VERSION"
                // and reads and discards two lines after each. The replies are not checked, so the
                // result is only whether the port opened.
                case Type.StarBright: // StarBright
                    port = new PortSerial(ConnectionString, 57600, PeldaRa.Library.IO.SerialPort.Parity.None, 8, PeldaRa.Library.IO.SerialPort.StopBits.One, 1000);
                    port.NewLine = "\r";
                    port.Open();
                    if (port.IsOpen)
                    {
                        port.WriteLine(@"ECHO ON");
                        string discard = port.ReadLine();
                        discard = port.ReadLine();
                        port.WriteLine("VERSION");
                        discard = port.ReadLine();
                        discard = port.ReadLine();
                    }
                    tmp = port.ReadLine();
                    return port.IsOpen;

                // This case uses 19200 baud and CRLF line endings. It sends "E=0" and "?LT",
                // reading and discarding two lines after each. As above, success depends only on
                // the port being open.
                case Type.Sapphire: // Sapphire
                    port = new PortSerial(ConnectionString, 19200, PeldaRa.Library.IO.SerialPort.Parity.None, 8, PeldaRa.Library.IO.SerialPort.StopBits.One, 1000);
                    port.NewLine = "\r\n";
                    port.Open();
                    if (port.IsOpen)
                    {
                        port.WriteLine(@"E=0");
                        string discard = port.ReadLine();
                        discard = port.ReadLine();
                        port.WriteLine("?LT");
                        discard = port.ReadLine();
                        discard = port.ReadLine();
                    }
                    tmp = port.ReadLine();
                    return port.IsOpen;

                // This case uses 9600 baud and CRLF line endings. It sends the space-padded status
                // query "S?" and reads one reply line without checking it.
                case Type.omicron_cwa_l: // Omicron cwa laser
                    port = new PortSerial(ConnectionString, 9600, PeldaRa.Library.IO.SerialPort.Parity.None, 8, PeldaRa.Library.IO.SerialPort.StopBits.One, 1000);
                    port.NewLine = "\r\n";
                    port.Open();
                    if (port.IsOpen)
                    {
                        port.WriteLine("S?            ");
                        string value = port.ReadLine();
                    }
                    return port.IsOpen;
            }
            return false;
        }

        /// <summary>
        /// Releases every port field, not just the one Type uses, and sets each to null so that the
        /// next Open rebuilds a port.
        /// </summary>
        public void Close()
        {
            if (port != null)
            {
                if (port.IsOpen)
                    port.Close();
                port = null;
            }
            if (aPort != null)
            {
                if (aPort.IsOpen)
                    aPort.Close();
                aPort = null;
            }
            if (serialPort != null)
            {
                if (serialPort.IsOpen)
                    serialPort.Close();
                serialPort = null;
            }
        }

        #endregion

        #region Switch

        /// <summary>
        /// Calls Open first, which opens the port if needed and leaves it open afterwards. Any
        /// exception, such as a read failure, is caught and reported as false.
        /// </summary>
        public bool SwitchOn()
        {
            string value = "";
            try
            {
                if (Open())
                {
                    switch (Type)
                    {
                        // Sends "l1", then queries "l?". The result is true only when the reply
                        // contains "1".
                        case Type.Cobolt: // Cobolt
                            serialPort.WriteLine("l1");   // Laser ON command
                            serialPort.WriteLine("l?");
                            value = serialPort.ReadLine();
                            if (value.Contains("1"))
                                return true;
                            else
                                return false;

                        // Sends "ON" then "STATUS". Only the second line read is checked, and it
                        // must contain "ON".
                        case Type.StarBright: // StarBright
                            port.WriteLine("ON");
                            port.WriteLine("STATUS");
                            value = port.ReadLine();
                            value = port.ReadLine();
                            if (value.Contains("ON"))
                                return true;
                            else
                                return false;

                        // Sends "L=1" and discards two reply lines. The result is true unless a
                        // read throws.
                        case Type.Sapphire: // Sapphire
                            port.WriteLine("L=1");
                            value = port.ReadLine();
                            value = port.ReadLine();
                            return true;

                        // Queries status first and discards that reply, then sends "LON". The
                        // result is true when the reply contains "ok" in any case. Otherwise it
                        // breaks out of the switch to the false return.
                        case Type.omicron_cwa_l: // Omicron CWA laser
                            port.WriteLine("S?            ");
                            value = port.ReadLine();
                            port.WriteLine("LON           ");
                            value = port.ReadLine();
                            if (value.ToLower().Contains("ok"))
                                return true;
                            break;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Mirrors SwitchOn with each device's off command, including the same Open-first step and
        /// the same false result on exceptions.
        /// </summary>
        public bool SwitchOff()
        {
            string value = "";
            try
            {
                if (Open())
                {
                    switch (Type)
                    {

                        // Sends "l0", then "l?". Success needs a "0" in the reply.
                        case Type.Cobolt: // Cobolt
                            serialPort.WriteLine("l0");   // Laser OFF command
                            serialPort.WriteLine("l?");
                            value = serialPort.ReadLine();
                            if (value.Contains("0"))
                                return true;
                            else
                                return false;

                        // Sends "OFF" then "STATUS". The second line read must contain "OFF".
                        case Type.StarBright: // StarBright
                            port.WriteLine("OFF");
                            port.WriteLine("STATUS");
                            value = port.ReadLine();
                            value = port.ReadLine();
                            if (value.Contains("OFF"))
                                return true;
                            else
                                return false;

                        // Sends "L=0" and discards two reply lines. The result is true unless a
                        // read throws.
                        case Type.Sapphire: // Sapphire
                            port.WriteLine("L=0");
                            value = port.ReadLine();
                            value = port.ReadLine();
                            return true;

                        // This off command is padded differently from the other commands in this
                        // case. The result is true when the reply contains "ok" in any case.
                        case Type.omicron_cwa_l: // Omicron cwa laser
                            port.WriteLine("LF   ");
                            value = port.ReadLine();
                            if (value.ToLower().Contains("ok"))
                                return true;
                            break;
                    }
                }
                return false;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region Status

        /// <summary>
        /// Returns a bitmask built from the device's status reply. IsLaserOn treats bits 0x02 and
        /// 0x04 as on. The result is 0 when Open fails, the Type has no case, the reply is not
        /// recognised, or any exception is thrown.
        /// </summary>
        public int GetStatus()
        {
            string value = "";
            int status = 0;
            try
            {
                if (Open())
                {
                    switch (Type)
                    {
                        // Sends "leds?" and strips CR from the reply. The rest must parse as an
                        // integer, or int.Parse throws and the catch returns 0. Only the low four
                        // bits are kept: a reply of "21" gives 21 & 0x0f = 5.
                        case Type.Cobolt: // Cobolt
                            serialPort.WriteLine("leds?");
                            value = serialPort.ReadLine();
                            value = value.Replace("\r", "");
                            int virt = int.Parse(value);
                            status = virt & 0x0f;
                            return status;
                        // Starts from 0x01. The input buffer is discarded first so that a leftover
                        // line is not taken as the answer. In the second line read, "ON" or "LOCK"
                        // sets 0x02, and "LOCK" also sets 0x06. So "LOCK" gives 0x07, "ON" gives
                        // 0x03, and anything else stays 0x01.
                        case Type.StarBright: // StarBright
                            status = 0x01;  // temperature ready
                            port.DiscardInBuffer();
                            port.WriteLine("LC STATUS");
                            value = port.ReadLine();
                            value = port.ReadLine();
                            if (value.Contains("LOCK") || value.Contains("ON"))
                                status |= 0x02;
                            if (value.Contains("LOCK"))
                                status |= 0x06;
                            return status;

                        // Sends "?STA" and parses the second line read as the device state. States
                        // 1 to 6 map to the masks below. Any other number, or text that does not
                        // parse, breaks out and yields 0.
                        case Type.Sapphire: // Sapphire
                            port.WriteLine("?STA");
                            value = port.ReadLine();
                            value = port.ReadLine();
                            if (int.TryParse(value, out status))
                            {
                                switch (status)
                                {
                                    case 1:
                                        return 0x01; // WarmingUp
                                    case 2:
                                        return 0x03; // On
                                    case 3:
                                        return 0x01; // WarmingUpNCP
                                    case 4:
                                        return 0x03; // ON_NCP
                                    case 5:
                                        return 0x07; // On_TP
                                    case 6:
                                        return 0x08; // ON_TECFail
                                }
                            }
                            break;

                        // Sends "S?" and checks the lower-cased reply for "s0", "s1" and "s2" in
                        // that order, returning 0x08, 0x01 or 0x07. The first match wins.
                        case Type.omicron_cwa_l: // Omicron cwa laser
                            port.WriteLine("S?            ");
                            value = port.ReadLine().ToLower();
                            if (value.Contains("s0"))
                            {
                                return 0x08;
                            }
                            else if (value.Contains("s1"))
                            {
                                return 0x01;
                            }
                            else if (value.Contains("s2"))
                            {
                                return 0x07;
                            }

                            break;
                    }
                }
                return 0;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Reading this property talks to the hardware: it calls Open and then GetStatus. It
        /// returns true when bit 0x02 or 0x04 is set, so 0x03 and 0x07 mean on, while 0x01 and 0x08
        /// mean off. JsonIgnore keeps JSON serialization from calling this getter.
        /// </summary>
        [JsonIgnore]
        public bool IsLaserOn
        {
            get
            {
                if (Open())
                {
                    int status = GetStatus();
                    if ((status & 0x06) != 0)
                        return true;
                    else
                        return false;
                }
                else
                    return isLaserOn;
            }
        }

        #endregion
        #endregion
    }

    #endregion
}
