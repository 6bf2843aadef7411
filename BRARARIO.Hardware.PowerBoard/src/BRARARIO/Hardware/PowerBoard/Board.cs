using BRARARIO.Hardware.PowerBoard.Devices;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Ports;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;

namespace BRARARIO.Hardware.PowerBoard
{
    /// <summary>
    /// One PowerBoard connection: a board on Ethernet (TCP, lines ending in CR LF; it greets with a
    /// line containing "ok", answers its own queries and passes "dev{ID}[command]{seconds}" on to
    /// the card with that ID), or the pseudo board "USB" whose cards sit on their own serial ports.
    /// </summary>
    public class Board
    {
        /// <summary>
        /// Folder of all settings files (boards, motors, shutters, ...); empty means the working folder.
        /// </summary>
        public static string SettingsPath { get; set; } = "";

        /// <summary>
        /// TCP port of the board, unless its settings name another.
        /// </summary>
        public const int DefaultPort = 5000;

        /// <summary>
        /// Channels switched by the board itself, in the order the laser windows show them.
        /// </summary>
        private static readonly string[] laserIDs = { "laser1", "laser2", "laser3", "laser4", "ips1", "ips2", "ips3" };

        // Latin-1 keeps every byte as one character, so an unset name (0xFF bytes) reads as "ÿÿÿ...".
        private static readonly Encoding encoding = Encoding.GetEncoding(28591);

        private TcpClient client;
        private NetworkStream stream;

        public string Name { get; set; }
        public string IP { get; set; }
        public int Port { get; set; } = DefaultPort;
        public string Model { get; set; }
        public List<DeviceBase> ConnectedDevices { get; set; } = new List<DeviceBase>();
        public List<Laser> Lasers { get; set; } = new List<Laser>();
        public bool IsLockFeatureAvailable { get; set; }

        /// <summary>
        /// Identifies this connection in lock commands: the last byte of the local IP address.
        /// </summary>
        public byte LockByte { get; set; }

        /// <summary>
        /// When set, lines the board sends unasked are passed on as messages when the input is discarded.
        /// </summary>
        public bool HandleEvent { get; set; } = true;

        public event MessageEventHandler OnMessage;
        public event MessageEventHandler OnError;

        /// <summary>
        /// Holds the board's laser channels from its creation; without a connection their calls answer
        /// as the board's other calls do (empty, None, NaN).
        /// </summary>
        public Board()
        {
            foreach (string id in laserIDs)
                Lasers.Add(new Laser(id) { parentBoard = this });
        }

        public void SendMessage(string text)
        {
            OnMessage?.Invoke(new MessageEventArgs(text));
        }

        public void SendErrorMessage(string text)
        {
            Logfile.AddString("PowerBoard.Board: " + text);
            OnError?.Invoke(new MessageEventArgs(text));
        }

        /// <summary>
        /// True when the board at this address accepts a TCP connection within a short time.
        /// </summary>
        public static bool IsBoardAvailable(string ip, int port = DefaultPort)
        {
            try
            {
                using (TcpClient probe = new TcpClient())
                    return probe.ConnectAsync(ip, port).Wait(1000) && probe.Connected;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Connects to the board at ip on Port, waits up to milliSecondsTimeout for its greeting,
        /// then reads its model, lock feature and cards.
        /// </summary>
        public bool OpenConnection(string ip, int milliSecondsTimeout)
        {
            try
            {
                client?.Close();
                IP = ip;
                client = new TcpClient();
                if (!client.ConnectAsync(ip, Port).Wait(milliSecondsTimeout))
                    throw new Exception($"no connection to {ip}:{Port}");
                stream = client.GetStream();
                if (!ReceiveLine(milliSecondsTimeout).ToLower().Contains("ok"))
                    throw new Exception($"no greeting from {ip}");

                LockByte = ((IPEndPoint)client.Client.LocalEndPoint).Address.MapToIPv4().GetAddressBytes()[3];
                Model = SendAndReceive("?model");
                IsLockFeatureAvailable = SendAndReceive("lock?").ToLower().Contains("ok");

                ConnectedDevices = new List<DeviceBase>();
                foreach (string id in SendAndReceive("?devices").Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    DeviceBase device = new DeviceBase(this);
                    if (device.Open(id.Trim())) ConnectedDevices.Add(CreateDevice(device));
                }
                return true;
            }
            catch (Exception ex)
            {
                SendErrorMessage("OpenConnection: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Opens every serial port and keeps the ones a card answers on.
        /// </summary>
        public List<DeviceBase> ReadoutUSBDevices()
        {
            List<DeviceBase> devices = new List<DeviceBase>();
            foreach (string port in SerialPort.GetPortNames())
            {
                DeviceBase device = new DeviceBase(this);
                if (device.Open(port)) devices.Add(CreateDevice(device));
                else device.Close();
            }
            return devices;
        }

        /// <summary>
        /// Turns an opened card into the class of its type and reads it out.
        /// </summary>
        private static DeviceBase CreateDevice(DeviceBase device)
        {
            switch (device.GetDeviceType())
            {
                case eDeviceTypes.MotorControl:
                    DeviceMotorCard motorCard = new DeviceMotorCard(device);
                    motorCard.Readout();
                    return motorCard;
                case eDeviceTypes.MirrorControl:
                    return new DeviceMirrorCard(device);
                case eDeviceTypes.LaserSafety:
                    return new DeviceLaserSafety(device);
                case eDeviceTypes.ShutterControl:
                    DeviceShutterCard shutterCard = new DeviceShutterCard(device);
                    shutterCard.Readout();
                    return shutterCard;
                case eDeviceTypes.OutputControl:
                    return new DeviceOutputCard(device);
                default:
                    device.DeviceType = device.GetDeviceType();
                    return device;
            }
        }

        public bool SendLine(string text)
        {
            try
            {
                byte[] bytes = encoding.GetBytes(text + "\r\n");
                stream.Write(bytes, 0, bytes.Length);
                return true;
            }
            catch (Exception ex)
            {
                SendErrorMessage("SendLine: " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// One line without its CR LF; empty when nothing complete arrives in time.
        /// </summary>
        public string ReceiveLine(int milliSecondsTimeout = 1000)
        {
            try
            {
                stream.ReadTimeout = milliSecondsTimeout;
                List<byte> line = new List<byte>();
                for (int b = stream.ReadByte(); b != '\n'; b = stream.ReadByte())
                {
                    if (b < 0) throw new IOException("connection closed by the board");
                    line.Add((byte)b);
                }
                return encoding.GetString(line.ToArray()).TrimEnd('\r');
            }
            catch (Exception ex)
            {
                SendErrorMessage("ReceiveLine: " + ex.Message);
                return "";
            }
        }

        public string SendAndReceive(string command, int milliSecondsTimeout = 1000)
        {
            DiscardInBuffer();
            return SendLine(command) ? ReceiveLine(milliSecondsTimeout) : "";
        }

        public void DiscardInBuffer()
        {
            if (stream == null) return;
            StringBuilder discarded = new StringBuilder();
            byte[] buffer = new byte[1024];
            while (stream.DataAvailable)
                discarded.Append(encoding.GetString(buffer, 0, stream.Read(buffer, 0, buffer.Length)));
            if (HandleEvent && discarded.ToString().Trim().Length > 0) SendMessage(discarded.ToString().Trim());
        }

        /// <summary>
        /// Writes go out at once over TCP, so nothing waits to be discarded.
        /// </summary>
        public void DiscardOutBuffer()
        {
        }

        public double GetTemperature()
        {
            return ReadDouble("?temperature");
        }

        public double GetHumidity()
        {
            return ReadDouble("?humidity");
        }

        /// <summary>
        /// NaN when the answer is no number.
        /// </summary>
        private double ReadDouble(string query)
        {
            return double.TryParse(SendAndReceive(query), NumberStyles.Float, CultureInfo.InvariantCulture, out double value) ? value : double.NaN;
        }

        public List<DeviceBase> GetDevicesByType(eDeviceTypes type)
        {
            return new Boards { Connections = { this } }.GetDevicesByType(type);
        }

        public List<Output> GetOutputsByType(eOutputType type)
        {
            return new Boards { Connections = { this } }.GetOutputsByType(type);
        }

        public List<Motor> GetMotorsByName(string name)
        {
            return new Boards { Connections = { this } }.GetMotorsByName(name);
        }

        /// <summary>
        /// Writes settings as JSON to SettingsPath + filename.
        /// </summary>
        public static bool WriteSettingsToFile<T>(string filename, T settings)
        {
            try
            {
                if (!string.IsNullOrEmpty(SettingsPath)) Directory.CreateDirectory(SettingsPath);
                File.WriteAllText(Path.Combine(SettingsPath, filename), JsonSerializer.Serialize(settings, new JsonSerializerOptions { WriteIndented = true }));
                return true;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.Board.WriteSettingsToFile(): " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Reads settings written by WriteSettingsToFile; null when the file is missing or unreadable.
        /// </summary>
        public static T LoadSettingsFromFile<T>(string filename) where T : class
        {
            try
            {
                string file = Path.Combine(SettingsPath, filename);
                return File.Exists(file) ? JsonSerializer.Deserialize<T>(File.ReadAllText(file)) : null;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.Board.LoadSettingsFromFile(): " + ex.Message);
                return null;
            }
        }
    }
}
