/*
 * Runs the TDS3000b driver in HTML mode against an HttpListener on a free loopback port, which
 * answers as the scope. Serve runs on a background thread, records each posted command in order
 * and answers from the replies table. Tests set a reply before the call that sends its query, then
 * check the parsed result or the recorded commands. Dispose closes the listener, which ends Serve.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Tektronix;
using Xunit;

namespace PeldaRa.Tests.DetectorTektronics
{
    /// <summary>
    /// The oscilloscope's HTML protocol (Detector.Tektronics): each command is posted as "COMMAND=..." to
    /// Comm.html and the answer comes back in the page's TEXTAREA. A local web server plays the
    /// instrument. GetWaveform reports errors through the WPF dispatcher, so it can't run here.
    /// </summary>
    public class TDS3000bTests : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly Dictionary<string, string> replies = new Dictionary<string, string>();
        private readonly List<string> commands = new List<string>();
        private readonly string address;

        public TDS3000bTests()
        {
            // Binding to port 0 lets the system pick a free port; the probe is then stopped so the
            // HttpListener can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            address = "127.0.0.1:" + port;
            listener.Prefixes.Add("http://" + address + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
            replies["*IDN?"] = "TEKTRONIX,TDS 3034B,0,CF:91.1CT FV:v3.41";
        }

        private void Serve()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    // Drops the 8-character "COMMAND=" form prefix, so the recorded text and the
                    // replies key are the bare command, e.g. "*IDN?".
                    string command = body.StartsWith("COMMAND=") ? body.Substring(8) : body;
                    lock (commands) commands.Add(command);
                    // Only a command with a stored reply gets the TEXTAREA page the driver reads
                    // its answer from; any other command gets a page without one.
                    string page = replies.TryGetValue(command, out string reply)
                        ? "<html><body><FORM><TEXTAREA NAME=\"name\">" + reply + "</TEXTAREA></FORM></body></html>"
                        : "<html><body>ok</body></html>";
                    byte[] bytes = System.Text.Encoding.ASCII.GetBytes(page);
                    context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
                // listener stopped
            }
        }

        public void Dispose()
        {
            listener.Close();
        }

        private TDS3000b Connect()
        {
            TDS3000b scope = new TDS3000b(address) { useHTML = true };
            Assert.True(scope.OpenConnection());
            return scope;
        }

        [Fact]
        public void OpensOnlyATdsModel()
        {
            Connect();
            // One OpenConnection is expected to send exactly these two commands, in this order.
            Assert.Equal(new[] { "DAT:ENC ASCII", "*IDN?" }, commands);

            replies["*IDN?"] = "OTHER,DPO 9000,0,1";
            Assert.False(new TDS3000b(address) { useHTML = true }.OpenConnection());
        }

        [Fact]
        public void DisplayInfoScalesTheDivisionsToUnitPrefixes()
        {
            replies["WFMP:WFI?"] = "\"Ch1, DC coupling, 1.0E0 V/div, 5.0E-4 s/div, 500 points, Sample mode\"";
            sDisplayInfo info = Connect().GetDisplayInfo();

            Assert.Equal("DC coupling", info.Coupling);
            Assert.Equal("Sample mode", info.Mode);
            Assert.Equal("1 V", info.xResolutionString);
            Assert.Equal(1, info.xRange);
            Assert.Equal("V", info.xResolutionLabel);
            // The fourth field, 5.0E-4 s/div, is expected as 500 µs: 5.0E-4 s is 500 × 10^-6 s, so
            // the range is 500 and the label is µs.
            Assert.Equal("500 µs", info.yResolutionString);
            Assert.Equal(500, info.yRange);
            Assert.Equal("µs", info.yResolutionLabel);
        }

        [Fact]
        public void ChannelIsTheDataSourceKeyword()
        {
            TDS3000b scope = Connect();
            replies["DAT:SOU?"] = "REF2";
            Assert.Equal(eChannel.REF2, scope.Channel);
            replies["DAT:SOU?"] = "CH9";
            // A source keyword with no matching eChannel member is expected to give None.
            Assert.Equal(eChannel.None, scope.Channel);

            scope.Channel = eChannel.CH3;
            Assert.Contains("DAT:SOU CH3", commands);
        }
    }
}
