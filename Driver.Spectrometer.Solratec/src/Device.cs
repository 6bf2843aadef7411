/*
 * Drives a serial-port spectrometer through a text command protocol. Each public operation takes
 * lockObject, sends one command ending in a carriage return, and reads characters until the reply
 * ends in "ok" plus CR LF. The two Read overloads carry every exchange: the timeout overload swaps
 * SerialPort.ReadTimeout around the basic one, which strips the echoed command and the trailing
 * "ok" and leaves the payload. Getters parse that payload into numbers or enum states and fall
 * back to -1, NaN, empty text or a default state on failure. Setters report success as a bool and
 * store messages in lastErrorString. Open, including its "who" identity check, must succeed before
 * any command is sent.
 */
using System;
using System.IO.Ports;
using System.Windows;
using System.Collections.Generic;
using PeldaRa.Hardware.Spectrometer;

namespace Driver.Spectrometer.Solratec
{
    /// <summary>
    /// Keeps one SerialPort per instance. Close disposes it and sets it to null, so a later Open
    /// builds a new one for the given port name.
    /// </summary>
    public class Device: ISpectrometer
	{
		#region Variables
		private SerialPort serialPort = null;
		/// <summary>
		/// Milliseconds allowed for the "goto" reply in SetWavelength; every other command passes
		/// its own timeout to Read.
		/// </summary>
		private int readTimeout = 35000;
        /// <summary>
        /// Written by Open, CheckHardware, Read (when throwMessage is true) and the setters' catch
        /// blocks, and never reset, so it holds the most recent failure text.
        /// </summary>
        private string lastErrorString = "";
        /// <summary>
        /// Becomes true only at the end of a successful Open. CheckHardware therefore runs while it
        /// is still false, and DiscardInBuffer skips draining during that check.
        /// </summary>
        private bool isOpen = false;
        /// <summary>
        /// Built by Open from the application base directory and the port name, e.g. spec_COM3.log;
        /// it is null until Open runs.
        /// </summary>
        private string logfilename = null;
        /// <summary>
        /// Every public command method locks on this shared instance, so one command and its reply
        /// finish before another thread writes to the port; Read itself takes no lock.
        /// </summary>
        private string lockObject = ""; //für Multithreading-Aufrufe

        /// <summary>
        /// Holds the port name and drive direction; DriveDirection.Reversed makes both the
        /// wavelength setter and getter negate the value.
        /// </summary>
        private Variables vars = new Variables();
        #endregion

        #region Properties
        /// <summary>
        /// Driver.CreateDevice overwrites this with the driver's own name.
        /// </summary>
        public string DriverName { get; set; } = "Solratec";
        #endregion

        #region constructor
        public Device()
        {

        }
        #endregion

        #region Common
        //Public#####################
        public bool Open(string port) // port=COM1/COM3
        {
            try
            {
                // Assigned before the isOpen check, so a repeated Open on an already open device
                // still switches the log path to the new port name.
                logfilename = AppDomain.CurrentDomain.BaseDirectory + "spec_" + port + ".log";

                
                // A second Open on an already open instance returns true without touching the
                // port, even when a different port name is passed.
                if (isOpen) { return true; }

                
                // Each fresh Open starts a new log for this port; Logfile.Remove swallows any
                // delete error.
                Logfile.Remove(logfilename);
                vars.ComPortSpec = port;


                // The existing SerialPort is reused only if it already targets this port name;
                // otherwise a new one is created with the library's default baud rate and framing.
                if (serialPort == null) serialPort = new SerialPort(vars.ComPortSpec);
                if (serialPort.PortName != vars.ComPortSpec) serialPort = new SerialPort(vars.ComPortSpec);

                if (!serialPort.IsOpen)
                {
                    // An exception here lands in the catch below, which reports failure without
                    // calling Close.
                    serialPort.Open(); //may result into an exeption if it cannot be opened.....
                    serialPort.RtsEnable = false;  //needed for close connection over internet referencing serial ports....
                    serialPort.DtrEnable = false;  //needed for close connection over internet referencing serial ports....;

                    // CheckHardware runs with isOpen still false. A failed identity check closes
                    // and disposes the port, so the instance can be opened again later.
                    if (serialPort.IsOpen && CheckHardware())
                    {
                   
                    }
                    else
                    {
                        Close();
                        lastErrorString = "Spectrometer( " + vars.ComPortSpec +") Open " + vars.ComPortSpec + "=failed";
                        return false;
                    }
                    
                }
                // Also reached when the port was already open before this call, in which case
                // CheckHardware is not run.
                isOpen = true;
                return true;
            }
            catch 
            {
                // Covers exceptions from SerialPort.Open, such as a port name that does not exist
                // or is already in use.
                lastErrorString = "Spectrometer( " + vars.ComPortSpec + ") Open " + vars.ComPortSpec + "=failed";
                return false;
            }
        }

        //Schließt einen COM-Port 
        public bool Close() 
        {
            //1. Schließe Port
            try
            {
                // Returns false when there is nothing to close, e.g. after an earlier Close or
                // before the first Open.
                if (this.serialPort == null) return false;

                if (this.serialPort.IsOpen) this.serialPort.Close();
                // Disposing the port and setting it to null forces Open to construct a fresh
                // SerialPort next time.
                this.serialPort.Dispose();
                this.serialPort = null;
                this.isOpen = false;
                return true;
            }
            catch
            {
                return false;
            }
        }

        public bool IsOpen()
        {
            return this.isOpen;
        }
        
        public string GetLastErrorAsString()
        {
            return lastErrorString;
        }

        /// <summary>
        /// Sends "who" with a 200 ms timeout and accepts any non-empty reply except one containing
        /// "spectra-hub". On failure the exception message, e.g. "no instrument", goes to
        /// lastErrorString and the method returns false.
        /// </summary>
        public bool CheckHardware()
        {
            try
            {
                lock (lockObject)
                {
                    //Manchmal liefer nachfrage einen Fehler aus, deswegen doppelt nachfragen, dann läuft es ;-)!!!
                    string result = "";
                    Read("who", out result, 200, false);
                    if (string.IsNullOrEmpty(result)) Read("who", out result, 200, false); //erneut abfragen, wenn nicht sinnvolle Antwort kommt (zufälliges Event)
                    if (string.IsNullOrEmpty(result)) throw new Exception("no instrument");
                    // A reply containing "spectra-hub" in any letter case is rejected in the same
                    // way as an empty one.
                    if (result.ToLower().Contains("spectra-hub")) throw new Exception("no instrument");
                }
                return true;
            }
            catch (Exception e)
            {
                lastErrorString = e.Message;
                return false;
            }
            
        }
        #endregion

        #region Com-Routines
        //Leert den Empfangsbuffer des COM-Ports
        private void DiscardInBuffer()
        {
            // Draining is skipped until Open has set isOpen, so stale input is not drained during
            // Open's identity check.
            if (!this.isOpen) return;


            // Reads byte by byte until BytesToRead is zero; any bytes that arrive after the loop
            // ends stay in the buffer.
            while (serialPort.BytesToRead > 0)
            {
                var x = serialPort.ReadByte();
            }

        }
        //sends a command over serial port, waits for incomming data und returns with the answer from receiver
        //1. send
        //2. wait for the content "ok" to arrive.
        //Command: Send com command to spectrometer
        //Result: answer from spectrometer
        public bool Read(string command, out string result, bool throwMessage=true)
        {
            // Uses whatever ReadTimeout the port currently has; the timeout overload sets it
            // beforehand. On success it returns true with the payload in result; on failure it
            // returns false with result empty and the failure logged.
            try
            {
                
                // Thrown instead of returned, so the catch below logs it and, when throwMessage is
                // true, records it.
                if (serialPort == null || !serialPort.IsOpen) throw new Exception("COM-Port '" + vars.ComPortSpec + "' not available");
                DiscardInBuffer();
                serialPort.DiscardOutBuffer();

                //1.--->Send command: Write return ".... to presdet the end of the command
                serialPort.Write(command + "\r");
                Logfile.AddString(logfilename, "Write: " + command);
                //2.---> read from port with timeout
                string s = ReadToOk();
                // Only reached when ReadToOk found "ok" CR LF. A timeout in SerialPort.ReadChar
                // throws straight into the catch below.
                Logfile.AddString(logfilename, "Read: " + s);
                //3 --- analyse result
                if (s != "")
                {
                    s = s.Trim();
                    // Worked example: command "?nm" with raw reply "?nm 500.000 nm ok\r\n" trims
                    // to "?nm 500.000 nm ok". Removing the echoed command gives "500.000 nm ok",
                    // and cutting the final "ok" leaves "500.000 nm". The echo is only removed
                    // when the reply starts with the exact command text.
                    if (s.StartsWith(command)) s = s.Substring(command.Length).Trim();
                    if (s.EndsWith("ok"))
                    {
                        s = s.Substring(0, s.Length - 2).Trim();
                        result = s;
                    }
                    else
                    {
                        throw new Exception();
                    }
                }
                else
                {
                    throw new Exception();
                }

                return true;
            }
            catch (Exception e)
            {
                Logfile.AddString(logfilename, "Command: " + command + " (" + e.Message + ")");
                if (throwMessage)
                {
                    // Only the command text is recorded here; the exception detail goes to the log
                    // file.
                    lastErrorString = "Spectrometer(" + vars.ComPortSpec + ") Failure Command:" + command;
                }
                // The out parameter must be assigned, so callers get an empty string on every
                // failure.
                result = "";
                return false;
            }
           
        }

        /// <summary>
        /// Runs the basic Read with SerialPort.ReadTimeout temporarily set to timeout milliseconds
        /// and restores the previous value on both success and failure; for example, GetWavelength
        /// passes 200 and SetGrating 80000. A null port returns false without setting
        /// lastErrorString.
        /// </summary>
        public bool Read(string command, out string result, int timeout, bool throwMessage=true)
        {
            if (serialPort == null)
            {
                result = "";
                return false;
            }

            DiscardInBuffer();
            serialPort.DiscardOutBuffer();

            // Saved so that a long timeout for one command does not carry over into the next
            // exchange.
            int x = serialPort.ReadTimeout;
            try
            {
                serialPort.ReadTimeout = timeout;
                // A false result from the inner Read is turned into an exception, so both outcomes
                // share the restore-and-clear path in the catch.
                if (!Read(command, out result, throwMessage)) throw new Exception();
                serialPort.ReadTimeout = x;
                return true;
            }
            catch (Exception e)
            {
                Logfile.AddString(logfilename, "Command: " + command + " (" + e.Message + ")");
                serialPort.ReadTimeout = x;
                result = "";
                return false;
            }
            


        }

        //searches answer text from serial port.....
        private string ReadTo(string text)
        {
            // Besides a match, the only exit is the TimeoutException from ReadChar, raised when no
            // character arrives within ReadTimeout; each character received restarts that wait.
            string antwort = "";
            //1. read to ....
            do
            {

                int y = serialPort.ReadChar(); // löst bei Timeout eine Exception aus
                // ReadChar returns a character decoded with the port's Encoding as an int, and the
                // cast turns it back into a char.
                antwort += (char)y;
            } while (!antwort.EndsWith(text));

            return antwort;
        }

        public string ReadToOk()
        {
            // The terminator is "ok" followed by CR LF, so an "ok" inside the payload without a
            // following line end does not stop reading.
            string result = ReadTo("ok" + '\r' + '\n');
            return result;
        }

        /// <summary>
        /// Sends "SCAN-UP" or "SCAN-DOWN" with the port's current timeout; any other enum value
        /// sends nothing. It returns true unless an exception escapes the lock block.
        /// </summary>
        public bool SetBacklashCompensation(PeldaRa.Hardware.Spectrometer.BacklashEnum backlashDirection)
        {
            try
            {
                lock (lockObject)
                {
                    string result;
                    switch (backlashDirection)
                    {
                        case PeldaRa.Hardware.Spectrometer.BacklashEnum.ScanUp:
                            Read("SCAN-UP", out result, true);
                            break;
                        case PeldaRa.Hardware.Spectrometer.BacklashEnum.ScanDown:
                            Read("SCAN-DOWN", out result, true);
                            break;
                    }
                }
            }
            catch (Exception)
            {
                return false;
            }
            return true;
        }
        #endregion

        #region general Infos for device
        /// <summary>
        /// Returns the payload of "model" after the echo and "ok" are stripped. On any failure it
        /// returns an empty string, and Read has already recorded the failure in lastErrorString.
        /// </summary>
        public string GetModel()
        {
             try
			{
				lock (lockObject)
                {
					string result = "";
					if (!Read("model",out result,true)) throw new Exception("readout failure");
                    return result;
				}
			}
			catch (Exception)
			{
              
                return "";
			}

        }
        /// <summary>
        /// Follows the same pattern as GetModel, using the "serial" command; a failure yields an
        /// empty string.
        /// </summary>
        public string GetSerialNumber()
        {
             try
			{
				lock (lockObject)
                {
					string result = "";
					if (!Read("serial", out result, true)) throw new Exception("readout failure");
                    return result;
				}
			}
			catch (Exception)
			{
                return "";
			}

        }
        
        /// <summary>
        /// Reads the "mono-eestatus" report with a 4000 ms timeout and pulls labelled values from
        /// it. The ref arguments are overwritten in order, so a parse failure partway through
        /// leaves the earlier ones updated and returns false.
        /// </summary>
        public bool GetGeneralInfo(ref double focallength, ref double inclusionAngle, ref double inclusionAngleAdditive, ref double detectorAngle)
        {
            try
            {
                
                lock (lockObject)
                {
                    string result = "";
                    if (!Read("mono-eestatus", out result,4000, true)) throw new Exception("readout failure");
                    // int.Parse accepts the leading space left after the label, so a value of "
                    // 320" becomes 320; a missing label gives the default -1.
                    focallength = int.Parse(SearchValue(result,"focal length","-1"));
                    // DecimalCharReplace turns either separator into the current culture's one, so
                    // double.Parse, which uses the current culture, can read it.
                    inclusionAngle = double.Parse(DecimalCharReplace(SearchValue(result, "half angle", "0.0")));
                    // Example: a half angle of 4.5 gives 27.0.
                    inclusionAngleAdditive = inclusionAngle * 6;
                    detectorAngle = double.Parse(DecimalCharReplace(SearchValue(result, "detector angle", "0.0")));
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the text between the end of the label and the next carriage return; searching
        /// "half angle" in "...half angle 4.5\r..." gives " 4.5". No match, a match at index 0, a
        /// missing carriage return or an empty value all give defaultString.
        /// </summary>
        private string SearchValue(string text,string search, string defaultString)
        {
            string result = defaultString;
            int x = text.IndexOf(search);
            if (x > 0)
            {
                x += search.Length;
                int y = text.IndexOf("\r", x);
                if (y > x) result = text.Substring(x, y - x); else result = defaultString;
            }
            else
            {
                result = defaultString;
            }
            return result;
        }
        #endregion
        
        #region wavelength
        /// <summary>
        /// Queries "?nm" with a 200 ms timeout and returns the position in nm, negated when the
        /// drive direction is reversed. A failed read or unparsable text gives NaN.
        /// </summary>
        public double GetWavelength()
        {
            try
            {
                lock (lockObject)
                {
                    double result = 0;
                    string s = "";
                    DiscardInBuffer();
                    
                    if (Read("?nm", out s, 200, true))
                    {
                        if (s.ToLower().EndsWith("nm")) s = s.Replace("nm", "").Trim();
                        // Umstellung von InvariantCulture auf CurrentCulture
                        s = DecimalCharReplace(s);
                        result = Convert.ToDouble(s);
                        // This mirrors SetWavelength, which negates before sending, so a set
                        // followed by a get returns the caller's own sign.
                        if (vars.DriveDirection == DriveDirection.Reversed) result *= -1;
                    }
                    else
                    {
                        result = Double.NaN;
                    }
                    
                    return result;
                }
            }
            catch (Exception)
            {
              
                    return Double.NaN;           
            }
        }

        /// <summary>
        /// Runs inside lockObject and returns true even when "goto" fails or times out
        /// (readTimeout, 35000 ms). Only an exception thrown before the Read gives false.
        /// </summary>
        public bool SetWavelength(double value)
        {
            try
            {
                lock (lockObject)
                {
                    double result = 0;
                    if (vars.DriveDirection == DriveDirection.Reversed) value *= -1; //set drivedirecion reversed...!!!!
                    DiscardInBuffer();
                    string s;
                    // Always three decimals with a dot, whatever the culture: 532.1 becomes
                    // "532.100", and in reversed mode the command is "-532.100 goto".
                    string p = value.ToString("#0.000").Replace(",", ".");
                    if (Read(p + " goto", out s, readTimeout,true)) result = value;
                    return true; //should use result, but works not......!!!
                }
            }
            catch (Exception e)
            {
                lastErrorString = e.Message;
                return false;
            }
        }
        #endregion

        #region grating
        /// <summary>
        /// Takes the first space-separated token of the "?grating" reply and subtracts one, so a
        /// reply starting "2 " returns 1. A failed read or parse returns -1.
        /// </summary>
        public int GetGrating()
        {
            try
            {
                lock (lockObject)
                {
                    string s = "";
                    DiscardInBuffer();
                    if (Read("?grating", out s, true))
                    {
                        var x = int.Parse(s.Split(' ')[0], System.Globalization.NumberStyles.Integer);
                        return x - 1;//solratec starts at 1; list starts at 0
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            catch (Exception)
            {
              
                     return -1;           
            }
        }
         
        /// <summary>
        /// Adds one to turn the zero-based index back into the device's numbering, so 0 sends "1
        /// grating"; the reply may take up to 80 s.
        /// </summary>
        public bool SetGrating(int position)
        {

            try
            {
                lock (lockObject)
                {
                    DiscardInBuffer();
                    string result = "";
                    if (Read((position + 1).ToString() + " grating", out result, 80000, true)) return true;
                    return false;

                }
            }
            catch (Exception e)
            {
                lastErrorString = e.Message;
                return false;
            }
        }

        /// <summary>
        /// Parses the "?gratings" listing into strings made of groove text, blaze text and turret
        /// number joined by separator. An exception anywhere returns an empty list.
        /// </summary>
        public List<string> GetGratingsAsString(char separator)
        {
            try
            {
                lock (lockObject)
                {
                    List<string> result = new List<string>();
                    int x = 0;
                    string text = "";
                    if (!Read("?gratings", out text, 2000, true)) throw new Exception("readout failure");
                    // Empty lines are dropped, so x counts only non-empty lines of the listing.
                    string[] r = text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

                    for (x = 0; x < r.Length; x++)
                    {
                        // Each line loses its first two characters before trimming; a line shorter
                        // than that throws, and the catch then returns an empty list.
                        r[x] = r[x].Substring(2);
                        r[x] = r[x].Trim();
                        // Shrinking r to length x ends the loop, so no line after the first "Not
                        // Installed" is read.
                        if (r[x] == "Not Installed") Array.Resize<string>(ref r, x);
                        else
                        {
                            if (r[x].ToLower().Contains("mirror"))
                            {
                                // A mirror entry is replaced by fixed text so that it splits on
                                // "BLZ=" like a grating, giving the blaze "Mirror".
                                r[x] = "1200 g / mm BLZ= Mirror";
                            }
                            string[] s = r[x].Split(new string[] { "BLZ=" }, StringSplitOptions.RemoveEmptyEntries);
                            if (s.Length == 2)
                            {
                                // The turret is x / 3 + 1 with integer division, so indexes 0 to 2
                                // give 1 and 3 to 5 give 2. With separator ';', "1200 g / mm BLZ=
                                // 500 nm" at index 4 gives "1200 g / mm;500 nm;2".
                                result.Add(s[0].Trim() + separator + s[1].Trim() + separator + ((x / 3) + 1).ToString());
                            }

                        }
                    }

                    return result;
                }
            }
            catch (Exception)
            {
                return new List<string>();
            }
        }

        /// <summary>
        /// Combines two reports. "mono-eestatus" supplies the options field that selects the range
        /// formula, then "?gratings" is parsed as in GetGratingsAsString into GratingInfo entries.
        /// Any exception returns an empty list.
        /// </summary>
        public List<GratingInfo> GetGratingsInfo()
        {
            try
            {
                lock (lockObject)
                {
                    List<GratingInfo> result = new List<GratingInfo>();
                    int x = 0;
                    //options from eestatus-report
                    
                    string text = "";
                    bool isInserted = false;
                    if (!Read("mono-eestatus", out text, 4000, true)) throw new Exception("readout failure");
                    // Spaces are removed from the options value and only its last character is
                    // tested. A missing label yields the default, whose last character is '0', so
                    // isInserted stays false.
                    string s = SearchValue(text, "options", "0000000").Replace(" ","");
                    var ar = s.ToCharArray();
                    if (ar[ar.Length - 1] == '5')
                    {
                        isInserted = true;
                    }
                    if (!Read("?gratings", out text, 2000, true)) throw new Exception("readout failure");
                    string[] r = text.Split(new string[] { "\r\n" }, StringSplitOptions.RemoveEmptyEntries);

                    for (x = 0; x < r.Length; x++)
                    {
                        r[x] = r[x].Substring(2);
                        r[x] = r[x].Trim();
                        if (r[x] == "Not Installed") Array.Resize<string>(ref r, x);
                        else
                        {
                             if (r[x].ToLower().Contains("mirror"))
                             {
                                r[x] = "1200 g / mm BLZ= Mirror";
                             }
                            string[] a = r[x].Split(new string[] { "BLZ=" }, StringSplitOptions.RemoveEmptyEntries);
                            if (a.Length == 2)
                            {
                                //Bestehende Grätings auf Solratec können wie folgend minimale/maximale Wellenlänge bekommen
                                // max = 1800000 / grooves (ohne Insert: 1680000 / grooves)
                                // min = max * -1

                                string[] b = a[0].Split(new string[]{" "}, StringSplitOptions.RemoveEmptyEntries);
                                // Worked example: "1200 g / mm" gives b[0] = "1200", so max is
                                // 1800000 / 1200 = 1500 with the insert and 1680000 / 1200 = 1400
                                // without, and min is its negative. Integer division drops any
                                // remainder before the value becomes double, and a non-numeric
                                // first token leaves both limits at 0.
                                double max = 0;
                                try
                                {
                                    if (isInserted) max = 1800000 / int.Parse(b[0]);
                                    else max = 1680000 / int.Parse(b[0]);
                                }
                                catch (Exception) { max = 0; }
                                double min = max * -1;
                                
                                // GrooveDensity keeps the untrimmed text before "BLZ=", while
                                // Blaze is trimmed; Turret follows the same x / 3 + 1 rule.
                                result.Add(new GratingInfo() { GrooveDensity = a[0], Blaze = a[1].Trim(), Turret = ((x / 3)) + 1, Minimum = (float)min, Maximum = (float)max });
                            }

                        }
                    }
                    return result;
                }
            }
            catch (Exception)
            {
                return new List<GratingInfo>();
            }
        }

        #endregion

        #region turret
        /// <summary>
        /// Reads "?turret" with the port's current timeout and parses the first token of the reply.
        /// </summary>
        public int GetTurret()
        {
            try
            {
                lock (lockObject)
                {
                    string s = "";
                    DiscardInBuffer();
                    if (Read("?turret", out s, true))
                    {
                        var x = int.Parse(s.Split(' ')[0], System.Globalization.NumberStyles.Integer);
                        // Like GetGrating, the device number minus 1 is returned here, while
                        // SetTurret adds 1 to its argument.
                        return x - 1;
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            catch (Exception)
            {
              
                     return -1;
            }
        }
        /// <summary>
        /// Sends position + 1 followed by "turret", so 1 sends "2 turret", and waits up to 60 s for
        /// "ok".
        /// </summary>
        public bool SetTurret(int position)
        {

            try
            {
                lock (lockObject)
                {
                    DiscardInBuffer();
                    string result = "";
                    if (Read((position + 1).ToString()+ " turret", out result, 60000, true)) return true;
                    return false;

                }
            }
            catch (Exception e)
            {
              
                lastErrorString = e.Message;
                return false;
            }
        }
        #endregion

        #region mirror
        /// <summary>
        /// Maps the mirror to its command prefix; any other enum value gives an empty prefix.
        /// </summary>
        private string GetNameFromMirror(eMirror mirror)
        {
            string s = "";
            switch (mirror)
            {
                case eMirror.Entrance:
                    s = "ent-mirror";
                    break;
                case eMirror.Exit:
                    s = "exit-mirror";
                    break;
            }
            return s;
        }
        /// <summary>
        /// Asks "?mirror" for the chosen mirror with a 200 ms timeout. A reply ending in "front" or
        /// "side", in any letter case, means motorised; any other reply, or a failed read, reports
        /// the mirror as fixed.
        /// </summary>
        public MirrorState GetMirrorType(eMirror mirror)
        {
            try
            {
                lock (lockObject)
                {
                    string cmd = "";
                    if (mirror == eMirror.Entrance) cmd = "ent-mirror ?mirror"; else cmd = "exit-mirror ?mirror";
                    string text = "";
                    if (!Read(cmd, out text, 200, true)) throw new Exception("readout failure");
                    if (text.EndsWith("front", true, null) || text.EndsWith("side", true, null))
                    {
                        return MirrorState.isMotorized;
                    }
                    return MirrorState.isFixed;
                }
            }
            catch (Exception)
            {
                return MirrorState.isFixed;
            }
        }
		public MirrorPosition GetMirror(eMirror mirror)
		{
			try
			{
				lock (lockObject)
                {
					string cmd = GetNameFromMirror(mirror);
					string sResponse = "";
					DiscardInBuffer();
					if (Read(cmd + " ?mirror", out sResponse, true))
                    { 
					    var m = MirrorPosition.notAvailable;
					    if (sResponse.ToLower().Contains("front")) m = MirrorPosition.Front;
					    // Checked after "front", so a reply containing both words gives Side; a
					    // reply with neither gives notAvailable.
					    if (sResponse.ToLower().Contains("side")) m = MirrorPosition.Side;
					    return m;
					}
					return MirrorPosition.notAvailable;

				}
            }
            catch (Exception)
            {
               return MirrorPosition.notAvailable;
            }
        }
        /// <summary>
        /// Builds a command such as "exit-mirror side" and allows 5000 ms for the reply. Positions
        /// other than Front and Side return false without sending anything.
        /// </summary>
        public bool SetMirror(eMirror mirror, MirrorPosition position)
        {
            try
            {
                lock (lockObject)
                {

                    string cmd = GetNameFromMirror(mirror);
                    switch (position)
                    {
                        case MirrorPosition.Front:
                            cmd += " front";
                            break;
                        case MirrorPosition.Side:
                            cmd += " side";
                            break;
                        default:
                            //Error......
                            return false;
                    }
                    DiscardInBuffer();
                    string result = "";
                    if (Read(cmd, out result,5000, true)) return true;
                    return false;

                }
			}
			catch (Exception e)
            {
                lastErrorString = e.Message;
                return false;
            }
        }
        #endregion

        #region slit
        /// <summary>
        /// Maps each slit to its command prefix, e.g. FrontExit to "front-exit-slit"; any other
        /// value gives an empty prefix.
        /// </summary>
        private string GetNameFromSlit(eSlit slit)
        {
            string s = "";
            switch (slit)
            {
                case eSlit.SideEntrance:
                    s = "side-ent-slit";
                    break;
                case eSlit.FrontEntrance:
                    s = "front-ent-slit";
                    break;
                case eSlit.SideExit:
                    s = "side-exit-slit";
                    break;
                case eSlit.FrontExit:
                    s = "front-exit-slit";
                    break;
            }
            return s;
        }

        /// <summary>
        /// A "?microns" reply containing "no motor" means None; any other reply counts as
        /// Adjustable, while a failed 200 ms read also returns None.
        /// </summary>
        public SlitType GetSlitType(eSlit slit)
        {
            try
            {
                lock (lockObject)
                {
                    string cmd = GetNameFromSlit(slit);
                    string text = "";
                    if (!Read(cmd + " ?microns", out text, 200, true)) throw new Exception("readout failure");
                    if (text.ToLower().IndexOf("no motor") >= 0)
                    {
                        return SlitType.None;
                    }
                    return SlitType.Adjustable;
                }
            }
            catch (Exception)
            {
                return SlitType.None;
            }
        }

        /// <summary>
        /// The limit is 12000 for every slit, whatever the argument.
        /// </summary>
        public int GetSlitMaxValue(eSlit slit)
        {
            return 12000;
        }
        
        /// <summary>
        /// Sends "shome" for the slit and allows up to 35 s for the reply. It returns true once the
        /// command has been answered or has timed out; only an exception escaping the lock gives
        /// false.
        /// </summary>
        public bool SlitHome(eSlit slit)
        {
            try
            {
                lock (lockObject)
                {
                    string cmd = GetNameFromSlit(slit);
                    string text = "";
                    if (!Read(cmd + " shome", out text, 35000, true))
                    {
                    }
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Returns the first token of the "?microns" reply as an integer, so "250 microns" gives
        /// 250. A failed read or a non-numeric first token returns -1.
        /// </summary>
        public int GetSlit(eSlit slit)
        {
        
            try
            {
                lock (lockObject)
                {
                    string cmd = GetNameFromSlit(slit);
                    string s = "";
                    DiscardInBuffer();
                    if (Read(cmd + " ?microns", out s, true))
                    {
                        return int.Parse(s.Split(' ')[0], System.Globalization.NumberStyles.Integer);
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }
        /// <summary>
        /// Sends a command such as "front-ent-slit 250 microns" and waits up to 35 s for "ok".
        /// </summary>
        public bool SetSlit(eSlit slit, int position)
        {

            try
            {
                lock (lockObject)
                {
                    DiscardInBuffer();
                    string cmd = GetNameFromSlit(slit);
                    string result = "";
                    if (Read(cmd+ " "+ position.ToString() + " microns", out result,35000, true)) return true;
                    return false;

                }
            }
            catch (Exception e)
            {

                lastErrorString = e.Message;
                return false;
            }
        }
        #endregion

        #region filter
        /// <summary>
        /// Probes "?filter" with a 200 ms timeout: a "no motor" reply or any failure reports 0
        /// positions, and any other reply reports 6.
        /// </summary>
        public int GetFilterPositions()
        {
            try
            {
                lock (lockObject)
                {
                    string result = "";
                    if (!Read("?filter", out result, 200, true)) throw new Exception("readout failure");
                    if (result.ToLower().IndexOf("no motor") >= 0)
                    {
                        return 0; //0 = no filters present, 5/6 = how ,many filters can be added...!!!!
                    }
                    return 6;
                }
            }
            catch (Exception)
            {
                return 0;
            }
            
        }

        /// <summary>
        /// Sends "fhome" with a 5000 ms timeout; both branches return true, so only an exception
        /// escaping the lock yields false.
        /// </summary>
        public bool FilterHome()
        {
            try
            {
                lock (lockObject)
                {
                    string result = "";
                    if (Read("fhome", out result, 5000, true)) { return true; }
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Parses the leading integer of the "?filter" reply; a failed read or a non-numeric first
        /// token returns -1.
        /// </summary>
        public int GetFilter()
        {
        
            try
            {
                lock (lockObject)
                {
                    string result = "";
                    DiscardInBuffer();
                    if (Read("?filter", out result, true))
                    {
                        return int.Parse(result.Split(' ')[0], System.Globalization.NumberStyles.Integer);
                    }
                    else
                    {
                        return -1;
                    }
                }
            }
            catch (Exception)
            {
                return -1;
            }
        }

        /// <summary>
        /// Sends the position unchanged, unlike SetGrating and SetTurret, which add one; 3 sends "3
        /// filter".
        /// </summary>
        public bool SetFilter(int position)
        {

            try
            {
                lock (lockObject)
                {
                    DiscardInBuffer();
                    string result = "";
                    if (Read(position.ToString() + " filter", out result, 35000, true)) return true;
                    return false;
                }
            }
            catch (Exception e)
            {
                lastErrorString = e.Message;
                return false;
            }
        }
        #endregion

        #region shutter
        /// <summary>
        /// Defaults to Close; only a reply containing "open" reports Open, and a failed 200 ms read
        /// also reports Close.
        /// </summary>
        public ShutterPosition GetShutter()
        {
            try
            {
                lock (lockObject)
                {
                    ShutterPosition pos; 
                    string result = "";
                    if (Read("?shutter", out result, 200, true))
                    {
                        pos = ShutterPosition.Close;
                        if (result.ToLower().Contains("closed")) pos = ShutterPosition.Close;
                        if (result.ToLower().Contains("open")) pos = ShutterPosition.Open;
                    }
                    else
                    {
                        pos = ShutterPosition.Close;
                    }
                    return pos;
                }
            }
            catch (Exception)
            {
                return ShutterPosition.Close;
            }
        }

        /// <summary>
        /// Sends "shutter open" or "shutter close" with a 2000 ms timeout and returns Read's result
        /// directly.
        /// </summary>
        public bool SetShutter(ShutterPosition position)
        {
            try
            {
                lock (lockObject)
                {
                    DiscardInBuffer();
                    string result = "";
                    return Read((GetShutterCommandString(position)), out result, 2000, true);
                }

            }
            catch (Exception e)
            {
                lastErrorString = e.Message;
                return false;

            }
        }

        /// <summary>
        /// Values other than Open and Close map to an empty command.
        /// </summary>
        private string GetShutterCommandString(ShutterPosition position)
        {
            switch (position)
            {
                case ShutterPosition.Open:
                    return "shutter open";
                case ShutterPosition.Close:
                    return "shutter close";
            }

            return "";
        }
        #endregion

        #region calibrate
        /// <summary>
        /// Returns null for every input; this driver computes no calibration.
        /// </summary>
        public double[] GetCalibration(int numberPixels, double pixelWidth)
        {
            return null;
        }

        #endregion

        #region general functions...
        /// <summary>
        /// Formats 0.1 in the current culture and takes the character after the leading 0, e.g. "."
        /// for en-US or "," for de-DE.
        /// </summary>
        public string DecimalChar()
        {
            return 0.1.ToString().Substring(1, 1);
        }
        /// <summary>
        /// Converts the other separator into the current one, so "4.5" becomes "4,5" under a comma
        /// culture.
        /// </summary>
        public string DecimalCharReplace(string text)
        {
            if (DecimalChar() == ".") return text.Replace(",", ".");
            else return text.Replace(".", ",");
        }
        /// <summary>
        /// Uses the same constant as the no-insert case in GetGratingsInfo, but with floating-point
        /// division: 1200 grooves per mm gives 1680000 / 1200 = 1400 nm.
        /// </summary>
        public double GetGratingMaxPosition(double GrooveDensityValue)
        {
            //value in nm
            double value = 1680000 / GrooveDensityValue;
            return value;
        }
        #endregion 
    }
}
