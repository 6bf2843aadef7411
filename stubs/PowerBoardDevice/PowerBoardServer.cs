// Stand-in for a PowerBoard on Ethernet: a loopback TCP server keeping the state of the board, its lasers and its cards.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;

namespace PowerBoardDevice
{
    /// <summary>
    /// Lines end with CR LF; every command gets one answer line. The board greets with "ok",
    /// answers its own queries and passes "dev{ID}[command]{seconds}" on to the card with that ID.
    /// </summary>
    public class PowerBoardServer : IDisposable
    {
        private static readonly Encoding encoding = Encoding.GetEncoding(28591);
        private readonly TcpListener listener;
        private readonly Locks locks = new Locks();

        public List<Card> Cards { get; } = new List<Card>
        {
            new LaserSafetyCard("20"),
            new MotorCard("21", "rotarystage", "linearstage"),
            new ShutterCard("22"),
            new OutputCard("23"),
            new MirrorCard("24"),
        };

        public Dictionary<string, Laser> Lasers { get; } = new[] { "laser1", "laser2", "laser3", "laser4", "ips1", "ips2", "ips3" }
            .ToDictionary(id => id, id => new Laser());

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public PowerBoardServer(int port = 0)
        {
            // The laser-safety card's lock is the board's: "lock N" at the board is what "dev20[lock?]" reads.
            Cards[0].Locks = locks;
            listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public void Dispose() => listener.Stop();

        /// <summary>
        /// Serves each connection on a thread of its own, so that open connections hold no thread of the pool.
        /// </summary>
        private void Accept()
        {
            while (true)
            {
                TcpClient client;
                try { client = listener.AcceptTcpClient(); }
                catch (Exception) { return; }
                new Thread(() => Serve(client)) { IsBackground = true }.Start();
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            using (StreamReader reader = new StreamReader(client.GetStream(), encoding))
            using (StreamWriter writer = new StreamWriter(client.GetStream(), encoding) { NewLine = "\r\n", AutoFlush = true })
            {
                try
                {
                    writer.WriteLine("PowerBoard ok");
                    for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
                        lock (this) writer.WriteLine(Answer(line.Trim()));
                }
                catch (IOException) { }
            }
        }

        public string Answer(string command)
        {
            Match dev = Regex.Match(command, @"^dev([^\[]+)\[(.*)\](\d*)$");
            if (dev.Success)
                return Cards.FirstOrDefault(c => c.ID == dev.Groups[1].Value)?.Answer(dev.Groups[2].Value) ?? "error: no device";

            Match laser = Regex.Match(command, @"^((?:laser|ips)\d) (.*)$");
            if (laser.Success && Lasers.TryGetValue(laser.Groups[1].Value, out Laser l))
                return l.Answer(laser.Groups[1].Value, laser.Groups[2].Value);

            switch (command)
            {
                case "?": return "PowerBoard V4";
                case "?model": return "PowerBoard";
                case "?serial": return "PB-0001";
                case "?version": return "4.0";
                case "?devices": return string.Join(";", Cards.Select(c => c.ID));
                case "?temperature": return "23.5";
                case "?humidity": return "40.0";
                case "save lasernames": return "ok";
            }
            return locks.Answer(command) ?? "error: unknown command";
        }
    }

    /// <summary>
    /// One switched laser channel; operating minutes grow while it is on.
    /// </summary>
    public class Laser
    {
        public string Name { get; set; } = "";
        public bool On { get; set; }
        private double minutes;
        private DateTime onSince;

        private double Minutes => minutes + (On ? (DateTime.Now - onSince).TotalMinutes : 0);

        public string Answer(string id, string command)
        {
            if (command == "?name") return Name;
            if (command.StartsWith("name=")) { Name = command.Substring(5); return "ok"; }
            if (command == "?state") return On ? "on" : "off";
            if (command == "on" && !On) { On = true; onSince = DateTime.Now; }
            if (command == "off" && On) { minutes = Minutes; On = false; }
            if (command == "on" || command == "off") return "ok";
            if (command == "?time") return $"{id} time = {Minutes.ToString("0.0", System.Globalization.CultureInfo.InvariantCulture)}";
            if (command == "reset") { minutes = 0; onSince = DateTime.Now; return "ok"; }
            return "error: unknown command";
        }
    }

    /// <summary>
    /// Locks of the board and its channels: "[channel.]lock N", "[channel.]unlock N", "[channel.]lock?" ("N ok", 0 = free).
    /// </summary>
    public class Locks
    {
        private readonly Dictionary<string, int> owners = new Dictionary<string, int>();

        public string Answer(string command)
        {
            Match m = Regex.Match(command, @"^(?:(\S+)\.)?(lock|unlock)(?: (\d+)|\?)$");
            if (!m.Success) return null;
            string channel = m.Groups[1].Value;
            owners.TryGetValue(channel, out int owner);
            if (!m.Groups[3].Success) return $"{owner} ok";
            int id = int.Parse(m.Groups[3].Value);
            if (owner != 0 && owner != id) return "failed";
            owners[channel] = m.Groups[2].Value == "lock" ? id : 0;
            return "ok";
        }
    }
}
