using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using HtmlAgilityPack;
using System.Net;

namespace Tektronix
{
    public class WebClientEx : WebClient
{
    public int Timeout { get; set; }

    /// <summary>
    /// Copies the Timeout property, in milliseconds, onto every request this client creates.
    /// </summary>
    protected override WebRequest GetWebRequest(Uri address)
    {
        var request = base.GetWebRequest(address);
        request.Timeout = Timeout;
        return request;
    }
}

    public class TDS3000b
    {
        bool status;
        string URI;
        /// <summary>
        /// Holds the TEXTAREA elements found in the most recent HTTP reply.
        /// </summary>
        List<HtmlAgilityPack.HtmlNode> nodes;
        public bool useHTML = false;
        internal Detector.Client client = new Detector.Client();
        /// <summary>
        /// Milliseconds to wait between starting acquisition and reading the curve in GetWaveform.
        /// </summary>
        public int TimingDelay = 0;

        public TDS3000b()
        {
        }
        public TDS3000b(string ip)
        {
            IPAddress = ip;
        }

        #region ConnectionMethods

        /// <summary>
        /// URI must be assigned before any command, since both HTTP send paths post to it. The link
        /// counts as open only if the identification model field contains "TDS".
        /// </summary>
        bool OpenConnectionHTML()
        {
            URI = "http://" + IPAddress + "/Comm.html";

            SendCommand("DAT:ENC ASCII");
            string inf = GetHardwareInfo();
            if (inf.Contains("TDS")) return true;
            else return false;
        }
        void CloseConnectionHTML()
        {
            try
            {
            }
            catch (Exception)
            {
            }
        }
        bool SendCommandHTML(string command)
        {
            using (var webClient = new WebClientEx
            {
                Timeout = 10000,
                Encoding = System.Text.Encoding.Default
            })
            {
                string postData = "COMMAND=" + command;
                string receivedData = webClient.UploadString(URI, postData);
                return true;
            }
        }
        /// <summary>
        /// Makes up to five attempts, stopping at the first non-empty reply and waiting 2 s after
        /// each empty one. With 10 s request timeouts a dead link can block for about a minute and
        /// then returns "".
        /// </summary>
        string SendCommandWithResultHTML(string command)
        {
            string retVal = null;
            for (int n = 0; n < 5; n++)
            {
                retVal = SendCommandWithResultHTML1(command);
                if (!string.IsNullOrEmpty(retVal)) break;
                Wait(2000);
            }
            return retVal;
        }
        /// <summary>
        /// Posts COMMAND=&lt;command&gt; and expects the reply inside exactly one TEXTAREA element.
        /// Zero or several TEXTAREAs, or any exception, give "" so the caller can retry.
        /// </summary>
        string SendCommandWithResultHTML1(string command)
        {
            string retVal;
            using (var webClient = new WebClientEx
            {
                Timeout = 10000,
                Encoding = System.Text.Encoding.Default
            })
            {

                try
                {
                    string postData = "COMMAND=" + command;
                    retVal = webClient.UploadString(URI, postData);
                    HtmlAgilityPack.HtmlDocument doc = new HtmlDocument();
                    doc.LoadHtml(retVal);
                    IEnumerable<HtmlAgilityPack.HtmlNode> query = doc.DocumentNode.Descendants("TEXTAREA");
                    nodes = query.ToList();
                    if (nodes.Count == 1) return nodes[0].InnerHtml;
                    return "";
                }
                catch
                {
                    return "";
                }
            }
        }

        /// <summary>
        /// Connects to the proxy on localhost port 9001, then opens the instrument by its
        /// VISA-style resource string "TCPIP::&lt;ip&gt;::INSTR". Any failed step returns false.
        /// </summary>
        bool OpenConnectionTekVISA()
        {
            if (useHTML == false)
            {
                if (client.Connect(this, "localhost", 9001, "TekVisa") == true)
                {
                    if (client.pipeProxy.Open("TCPIP::" + IPAddress + "::INSTR") == true)
                    {
                        SendCommandTekVISA("DAT:ENC ASCII");
                        return true;
                    }
                }
            }
            return false;
        }
        void CloseConnectionTekVISA()
        {
            try
            {
                client.pipeProxy.Close();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Failures are reported on the UI thread through the dispatcher, because this may run off
        /// that thread, and then turn into false.
        /// </summary>
        bool SendCommandTekVISA(string command)
        {
            bool retVal;
            try
            {
                retVal = client.pipeProxy.SendCommand(command);
            }
            catch (Exception ex)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {

                    PeldaRa.Library.Global.application.UserInterface.AddErrorMessage("TekVisa SendCommand() failed: " + command, ex.Message, "TekVisa");
                });
                retVal = false;
            }
            return retVal;
        }
        /// <summary>
        /// An exception becomes the text "ERROR Command: &lt;command&gt;" rather than a throw.
        /// Callers that parse replies then fall through to their default, so Resolution yields None
        /// and GetHardwareInfo yields "".
        /// </summary>
        string SendCommandWithResultTekVISA(string command)
        {
            string retVal;
            try
            {
                retVal = client.pipeProxy.SendCommandWithResult(command);
                return retVal;
            }
            catch (Exception ex)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    PeldaRa.Library.Global.application.UserInterface.AddErrorMessage("TekVisa SendCommandWithResult() failed: " + command, ex.Message, "TekVisa");
                });
                retVal = "ERROR Command: " + command;
            }
            return retVal;
        }
        bool SendCommand(string command)
        {
            if (useHTML) return SendCommandHTML(command);
            else return SendCommandTekVISA(command);
        }
        string SendCommandWithResult(string command)
        {
            if (useHTML) return SendCommandWithResultHTML(command);
            return SendCommandWithResultTekVISA(command);
        }
        #endregion

        string iPAddress = "0.0.0.0";
        public string IPAddress
        {
            get { return iPAddress; }
            set { iPAddress = value; }
        }

        /// <summary>
        /// In simulator mode the cached value is returned. Otherwise the record length is queried,
        /// and only the exact replies "500" and "10000" map to a value; anything else is None.
        /// </summary>
        public eResolution Resolution
        {
            get
            {
                if (iPAddress == "0.0.0.0") return resolution;

                string res = SendCommandWithResult("HOR:RECORDL?");
                if (res == "500") return eResolution.x500;
                else if (res == "10000") return eResolution.x10000;
                else return eResolution.None;
            }
            // The value is always cached, but commands are sent only for x500 and x10000. The
            // record length and the waveform point count are set together so that CURVe? returns
            // the full record.
            set
            {
                resolution = value;
                switch (value)
                {
                    case eResolution.x500: SendCommand("HOR:RECORDL 500"); SendCommand("WFMPre:NR_Pt 500"); break;
                    case eResolution.x10000: SendCommand("HOR:RECORDL 10000"); SendCommand("WFMPre:NR_Pt 10000"); break;
                }
            }
        }

        public eChannel Channel
        {
            get
            {
                // The reply is lower-cased before matching, so "CH1" and "ch1" both give CH1;
                // unknown sources give None.
                string s = SendCommandWithResult("DAT:SOU?").ToLower();
                if (s == "ch1") return eChannel.CH1;
                else if (s == "ch2") return eChannel.CH2;
                else if (s == "ch3") return eChannel.CH3;
                else if (s == "ch4") return eChannel.CH4;
                else if (s == "math") return eChannel.MATH;
                else if (s == "ref1") return eChannel.REF1;
                else if (s == "ref2") return eChannel.REF2;
                else if (s == "ref3") return eChannel.REF3;
                else if (s == "ref4") return eChannel.REF4;
                else return eChannel.None;
            }
            set
            {
                // Sends the enum member name, for example "DAT:SOU CH1".
                SendCommand("DAT:SOU " + value.ToString());
            }
        }

        public bool OpenConnection()
        {
            if (useHTML) return OpenConnectionHTML();
            else return OpenConnectionTekVISA();
        }
        public void CloseConnection()
        {
            if (useHTML) CloseConnectionHTML();
            else CloseConnectionTekVISA();
        }

        /// <summary>
        /// Phase of the simulated sine, advanced on each simulated capture.
        /// </summary>
        double startValue = (double)0;
        public double[] GetWaveform()
        {
            double[] d = null;
            
            // Frontpanel Simulator
            if (iPAddress == "0.0.0.0")
            {
                // With Resolution None no array is made and null is returned.
                switch (Resolution)
                {
                    case eResolution.x500: d = new double[500]; break;
                    case eResolution.x10000: d = new double[10000]; break;
                }
                if (d != null)
                {
                    for (int n = 0; n < d.Length; n++)
                    {
                        // Samples swing between 10000 and 30000 around 20000, with 10 samples per
                        // radian.
                        d[n] = 20000 + Math.Sin(startValue + n / 10d) * 10000;
                    }
                    // Shifting the phase by 0.1 makes successive simulated captures drift like a
                    // live trace.
                    startValue += 0.1;
                }
                return d;
            }

            // External device
            try
            {
                SendCommand("ACQUIRE:STATE RUN");
                Wait(TimingDelay);
                // The curve arrives as comma-separated ASCII because both connection paths set
                // DAT:ENC ASCII. Fields that fail to parse stay 0.
                string[] s = SendCommandWithResult("CURVe?").Split(',');
                // Split always yields at least one element, so an empty reply gives a one-element
                // array holding 0.
                int len = s.Length;

                double value;
                if (len > 0)
                {
                    d = new double[len];
                    for (int n = 0; n < len; n++)
                    {
                        if (double.TryParse(s[n], out value)) d[n] = value;
                    }
                    return d;
                }
            }
            catch (Exception ex)
            {
                // Errors are shown in a message box on the UI thread, and the capture returns
                // null.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    System.Windows.MessageBox.Show(ex.Message);
                });
                return null;
            }
            return d;
        }

        /// <summary>
        /// Returns null if anything throws, including when the instrument reply lacks six fields,
        /// because xResolutionString is then null and the Split below fails.
        /// </summary>
        public sDisplayInfo GetDisplayInfo()
        {
            string d;
            int range;
            string[] s;
            sDisplayInfo retVal = new sDisplayInfo();

            try
            {
                if (iPAddress == "0.0.0.0")
                {
                    retVal.Coupling = "DC coupling";
                    retVal.Mode = "Average mode";
                    retVal.xResolutionString = "5 V";
                    retVal.yResolutionString = "200 µs";
                    // Fixed sample reply with the instrument's field layout: source, coupling,
                    // vertical scale, horizontal scale, point count, mode.
                    d = "Ch1, DC coupling, 1.0E0 V/div, 2.0E-7 s/div, 10000 points, Sample mode";
                    d = d.Replace("\"", "");
                    s = d.Split(',');
                    retVal.yResolutionString = GetDisplayInfoResolutionString(s[3]);
                }
                else
                {
                    d = SendCommandWithResult("WFMP:WFI?");
                    d = d.Replace("\"", "");
                    s = d.Split(',');
                    // After quotes are removed, field 2 (volts per division) feeds the x strings
                    // and field 3 (seconds per division) feeds the y strings.
                    if (s.Length == 6)
                    {
                        retVal.Coupling = s[1].TrimStart(' ');
                        retVal.Mode = s[5].TrimStart(' ');
                        retVal.xResolutionString = GetDisplayInfoResolutionString(s[2]);
                        retVal.yResolutionString = GetDisplayInfoResolutionString(s[3]);
                    }
                }

                // A range is set only when the scaled number is a whole integer; for example "5 V"
                // gives xRange 5 and label "V", while a fractional value leaves range 0 and the
                // label null.
                s = retVal.xResolutionString.Split(' ');
                if (s.Length == 2 && int.TryParse(s[0], out range))
                {
                    retVal.xResolutionLabel = s[1];
                    retVal.xRange = range;
                }
                s = retVal.yResolutionString.Split(' ');
                if (s.Length == 2 && int.TryParse(s[0], out range))
                {
                    retVal.yResolutionLabel = s[1];
                    retVal.yRange = range;
                }
            }
            catch (Exception)
            {
                return null;
            }
            return retVal;
        }
        /// <summary>
        /// Turns a field such as " 1.0E0 V/div" into a value and unit: it trims the leading space,
        /// parses "1.0E0" to 1, keeps "V" from "V/div", and returns "1 V".
        /// </summary>
        string GetDisplayInfoResolutionString(string s)
        {
            // Reads the current culture's decimal separator from how 1.1 is formatted, so the
            // instrument's '.' can be swapped for it before double.Parse.
            char c = (1.1).ToString().ToCharArray()[1];
            string[] sSplit = s.TrimStart(new char[] { ' ' }).Split(new char[] { ' ' });
            double d = double.Parse(sSplit[0].Replace('.', c));
            string units = sSplit[1].Split('/')[0];
            // Values below 1 are multiplied by 1000 up to three times, adding the m, µ or n prefix
            // for each step; values of 1 or more keep the bare unit.
            if (d < 1)
            {
                d *= 1000;
                if (d < 1)
                {
                    d *= 1000;
                    if (d < 1)
                    {
                        d *= 1000;
                        units = "n" + units;
                    }
                    else units = "µ" + units;
                }
                else units = "m" + units;
            }
            return d.ToString() + " " + units;
        }

        eResolution resolution = eResolution.None;

        /// <summary>
        /// Returns the second comma-separated field of the *IDN? reply, the model field, when more
        /// than two fields come back; otherwise "".
        /// </summary>
        public string GetHardwareInfo()
        {
            string info = SendCommandWithResult("*IDN?");
            string[] s = info.Split(',');
            if (s.Length > 2) return s[1];
            return "";
        }

        /// <summary>
        /// Returns the text of a DescriptionAttribute on the enum member, or the member name when
        /// there is none.
        /// </summary>
        public static string GetEnumDescription(Enum value)
        {
            FieldInfo fi = value.GetType().GetField(value.ToString());
            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
            if (attributes != null && attributes.Length != 0) return attributes[0].Description;
            return value.ToString();
        }
        /// <summary>
        /// Spins until the deadline while pumping the application's events, so the UI stays
        /// responsive while the caller is blocked for the full time.
        /// </summary>
        public void Wait(int milliseconds)
        {
            DateTime limit = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < limit) PeldaRa.Library.Global.application.DoEvents(false);
        }
    }

    /// <summary>
    /// Display settings parsed by GetDisplayInfo; the ranges stay 0 and the labels stay null when
    /// the scale strings do not parse.
    /// </summary>
    public class sDisplayInfo
    {
        public string Coupling;
        public string xResolutionString;
        public double xRange;
        public string xResolutionLabel;
        public string yResolutionString;
        public double yRange;
        public string yResolutionLabel;
        public string Mode;
    }
}
