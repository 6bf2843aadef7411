using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using VistaControl.Remoting.TCP;
using Xunit;

namespace PeldaRa.Tests.Remoting
{
    /// <summary>
    /// The text command server of the application's RemotingIP and the AFM plug-in, with a client
    /// on 127.0.0.1. (The WCF Server needs the .NET Framework's ServiceHost, which does not run on
    /// .NET 10, so it has no test here.)
    /// </summary>
    public class TcpServerTests : IDisposable
    {
        private readonly int port;
        private readonly TcpServer server;
        private TcpClient client;

        public TcpServerTests()
        {
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            server = new TcpServer(port);
        }

        public void Dispose()
        {
            client?.Close();
            server.StopListening();
        }

        private StreamReader Connect(out Stream stream)
        {
            client = new TcpClient();
            client.Connect(IPAddress.Loopback, port);
            client.ReceiveTimeout = 5000;
            stream = client.GetStream();
            return new StreamReader(stream, Encoding.UTF8);
        }

        private static void Send(Stream stream, string text)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }

        [Fact]
        public void CommandFromClientReachesHandlerAndReplyReachesClient()
        {
            string received = null;
            server.OnClientConnected += e => server.SendLine(e.Client, "VistaControl TCP/IP Server - ok");
            server.OnDataReceived += e =>
            {
                received = e.Message;
                server.SendLine(e.Client, e.Message.ToLower() + " - ok");
            };
            server.StartListening();

            StreamReader reader = Connect(out Stream stream);
            Assert.Equal("VistaControl TCP/IP Server - ok", reader.ReadLine());
            // the command arrives in two pieces and ends with CR LF
            Send(stream, "get Detector.Exposure");
            System.Threading.Thread.Sleep(100);
            Send(stream, "Time\r\n");

            Assert.Equal("get detector.exposuretime - ok", reader.ReadLine());
            Assert.Equal("get Detector.ExposureTime", received);
        }

        [Fact]
        public void HandlerReadsFollowingLinesOfTheSameClient()
        {
            // the AFM plug-in's SetPointList: the command line announces the points, the handler
            // reads them itself, even when they came in the same packet as the command
            string points = null;
            server.OnDataReceived += e =>
            {
                string[] parts = e.Message.Split(' ');
                if (parts[1] != "SetPointList")
                {
                    server.SendLine(e.Client, parts[0] + " next");
                    return;
                }
                for (int i = 0; i < int.Parse(parts[2]); i++)
                    points += server.ReceiveLine(e.Client, 10000) + ";";
                server.SendLine(e.Client, parts[0] + " OK plist");
            };
            server.StartListening();

            StreamReader reader = Connect(out Stream stream);
            Send(stream, "7 SetPointList 2\n1.5 2\n3 4.5\n8 Logout\n");

            Assert.Equal("7 OK plist", reader.ReadLine());
            Assert.Equal("1.5 2;3 4.5;", points);
            Assert.Equal("8 next", reader.ReadLine());
        }

        [Fact]
        public void StartListeningThrowsWhenThePortIsInUse()
        {
            server.StartListening();
            TcpServer second = new TcpServer(port);
            Assert.ThrowsAny<SocketException>(() => second.StartListening());
        }
    }
}
