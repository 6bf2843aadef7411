using BRARARIO.Hardware.PowerBoard.Classes;
using BRARARIO.Hardware.PowerBoard.Devices;
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BRARARIO.Hardware.PowerBoard
{
    /// <summary>
    /// Holds the boards found by the last readout and answers all device lookups from that list;
    /// lookups see nothing until a readout has filled it.
    /// </summary>
    public class Boards
    {
        public List<Board> Connections = new List<Board>();

        /// <summary>
        /// read out power boards: check for ethernet connections
        /// (search in the ip range 192.168.1.10 - 12, unless the boards' settings name others)
        /// and USB for available boards and their devices
        /// </summary>
        /// <returns>list of available power boards</returns>
        public List<Board> ReadoutBoards(bool ethernet = true, bool usb = true)
        {
            // The list is cleared first, so each readout replaces the previous result instead of
            // appending to it.
            Logfile.AddString("---------------- ReadoutBoards ----------------");
            Connections.Clear();
            // USB is read before ethernet, so the "USB" pseudo board, when present, is always the
            // first entry.
            if (usb) ReadoutUSBBoards();
            if (ethernet) ReadoutEthernetBoards();
            return Connections;
        }

        /// <summary>
        /// Collects every device reachable over serial ports under one board named "USB"; that
        /// board is added only if at least one device answered.
        /// </summary>
        public List<Board> ReadoutUSBBoards()
        {
            try
            {
                Board usb = new Board { Name = "USB" };
                List<DeviceBase> devices = usb.ReadoutUSBDevices();
                if (devices != null && devices.Count > 0)
                {
                    usb.ConnectedDevices = devices;
                    Connections.Add(usb);
                }
                return Connections;
            }
            catch (Exception ex)
            {
                // Any failure leaves Connections as it was and is not logged, so a failed USB scan
                // looks the same as no USB devices.
                return Connections;
            }
        }

        public List<Board> ReadoutEthernetBoards()
        {
            try
            {
                for (int i = 0; i <= 2; i++)
                {
                    // "Board1.settings" .. "Board3.settings" in Board.SettingsPath may name
                    // another address and port.
                    Settings settings = Board.LoadSettingsFromFile<Settings>($"Board{i + 1}.settings");
                    string ip = settings?.Connection_IP ?? $"192.168.1.{10 + i}";
                    int port = settings?.Connection_Port > 0 ? settings.Connection_Port : Board.DefaultPort;
                    // The availability check comes before opening so unreachable addresses are
                    // skipped without waiting for the open timeout.
                    if (Board.IsBoardAvailable(ip, port))
                    {
                        Board etherBoard = new Board { Name = $"Board{i + 1}", Port = port };
                        // The board is kept only if the connection opens within 5000 ms; a
                        // reachable address that fails to open is dropped.
                        if (etherBoard.OpenConnection(ip, 5000))
                        {
                            Connections.Add(etherBoard);
                        }
                    }
                }
                return Connections;
            }
            catch (Exception ex)
            {
                // An exception stops the scan, but boards already added in earlier loop passes
                // stay in Connections.
                return Connections;
            }
        }

        /// <summary>
        /// all connected devices of all connected boards
        /// </summary>
        public List<DeviceBase> ConnectedDevices
        {
            // A new list is built on every read, so changing it does not change any board's own
            // device list.
            get
            {
                List<DeviceBase> deviceBases = new List<DeviceBase>();
                foreach (Board board in Connections)
                {
                    deviceBases.AddRange(board.ConnectedDevices);
                }
                return deviceBases;
            }
        }

        /// <summary>
        /// Writes the current Connections as indented JSON, overwriting the file; returns false and
        /// logs the message on any error.
        /// </summary>
        public bool SaveSettingsAsFile(string filename)
        {
            try
            {
                var options = new JsonSerializerOptions { WriteIndented = true };
                string jsonString = JsonSerializer.Serialize(Connections, options);
                File.WriteAllText(filename, jsonString);
                return true;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.Boards.SaveSettingsAsFile(): " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// Reads a JSON list of devices as HardwareControl's File > Save writes it and writes the
        /// motor names and parameters and the output names and types back to the connected devices
        /// with the same ID; returns false and logs the message on any error.
        /// </summary>
        public bool LoadDeviceSettingsFromFile(string filename)
        {
            try
            {
                foreach (JsonElement saved in JsonDocument.Parse(File.ReadAllText(filename)).RootElement.EnumerateArray())
                {
                    DeviceBase device = GetDeviceByID(saved.GetProperty("ID").GetString());
                    if (device is DeviceMotorCard motorCard)
                    {
                        List<Motor> motors = saved.GetProperty("Motors").Deserialize<List<Motor>>();
                        for (int i = 0; i < motors.Count && i < motorCard.Motors.Count; i++)
                        {
                            motorCard.Motors[i].Parameters = motors[i].Parameters;
                            motorCard.Motors[i].SaveParameters();
                            motorCard.Motors[i].SetName(motors[i].Name);
                        }
                    }
                    else if (device is DeviceOutputCard outputCard)
                    {
                        JsonElement outputs = saved.GetProperty("Outputs");
                        for (int i = 0; i < outputs.GetArrayLength() && i < outputCard.Outputs.Count; i++)
                        {
                            outputCard.Outputs[i].SetName(outputs[i].GetProperty("Name").GetString());
                            outputCard.Outputs[i].SetType((eOutputType)outputs[i].GetProperty("Type").GetInt32());
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.Boards.LoadDeviceSettingsFromFile(): " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// all connected motors of all connected boards
        /// </summary>
        public List<Motor> GetMotors()
        {
            try
            {
                List<DeviceMotorCard> devicesMotor = new List<DeviceMotorCard>();
                foreach (Board board in Connections)
                {
                    // The exact type is compared, so a subclass of DeviceMotorCard would not be
                    // matched here.
                    var devices = board.ConnectedDevices.Where(p => p.GetType() == typeof(DeviceMotorCard));
                    foreach (var device in devices)
                    {
                        devicesMotor.Add((DeviceMotorCard)device);
                    }
                }

                List<Motor> motors = new List<Motor>();
                foreach (DeviceMotorCard deviceMotor in devicesMotor)
                {
                    if (deviceMotor != null)
                    {
                        foreach (Motor motor in deviceMotor.Motors)
                        {
                            motors.Add(motor);
                        }
                    }
                }
                return motors;
            }
            catch
            {
                // Any exception while collecting yields an empty list, not a partial one.
                return new List<Motor>();
            }
        }

        /// <summary>
        /// search for all motors of all found boards/devices with the passed name
        /// </summary>
        /// <param name="name">name of the motor to search for</param>
        public List<Motor> GetMotorsByName(string name)
        {
            List<Motor> list = new List<Motor>();
            List<Motor> motors = GetMotors();
            foreach (Motor motor in motors)
            {
                if (motor.Name == name) list.Add(motor);
            }
            return list;
        }

        /// <summary>
        /// search for all motors of all found boards/devices with the passed motortype
        /// </summary>
        /// <param name="type">motortype of the motors to search for</param>
        public List<Motor> GetMotorsByType(MotorType type)
        {
            List<Motor> list = new List<Motor>();
            List<Motor> motors = GetMotors();
            foreach (Motor motor in motors)
            {
                // Each motor's type is read from its parameters on every call.
                if (motor.Parameters.GetMotorType() == type) list.Add(motor);
            }
            return list;
        }

        /// <summary>
        /// search for the motor defined by the complete ID (e.g. "dev21;motor1")
        /// </summary>
        /// <param name="id">the complete ID to search for (e.g. "dev21;motor1")</param>
        /// <returns>found motor or null if not exist</returns>
        public Motor GetMotorByCompleteID(string id)
        {
            try
            {
                // Both ';' and '_' split, so "dev21;motor1" and "dev21_motor1" (the file name
                // form) both parse; any other number of parts returns null.
                string[] strs = id.Split(new char[] { ';', '_' });
                if (strs.Length != 2) return null;
                // "devCOM" is removed before "dev", so "devCOM5" and "dev5" both give 5; anything
                // left that is not a number throws and returns null.
                int deviceID = int.Parse(strs[0].Replace("devCOM", "").Replace("dev", ""));
                int motorIndex = int.Parse(strs[1].Replace("motor", ""));
                // The ID text is one-based while motor indices are zero-based: "motor1" looks up
                // index 0.
                return GetMotor(deviceID, motorIndex - 1);
            }
            catch (Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// try to find the motor with the passed ID and index
        /// </summary>
        /// <param name="deviceID">ID of the motor device</param>
        /// <param name="motorIndex">index of the motor</param>
        /// <returns>found motor or null if not found</returns>
        public Motor GetMotor(int deviceID, int motorIndex)
        {
            string ID = deviceID.ToString();
            List<Motor> motors = GetMotors();
            foreach (Motor motor in motors)
            {
                // "COM" is stripped from the device ID, so a serial device "COM5" matches deviceID
                // 5.
                if (motor.ParentDevice.ID.Replace("COM", string.Empty) == ID)
                    if (motor.ID == motorIndex) return motor;
            }
            return null;
        }

        /// <summary>
        /// all connected mirrors of all connected boards
        /// </summary>
        public List<Mirror> GetMirrors()
        {
            try
            {
                List<DeviceMirrorCard> deviceMirrors = new List<DeviceMirrorCard>();
                foreach (Board board in Connections)
                {
                    var devices = board.ConnectedDevices.Where(p => p.GetType() == typeof(DeviceMirrorCard));
                    foreach (var device in devices)
                    {
                        deviceMirrors.Add((DeviceMirrorCard)device);
                    }
                }

                List<Mirror> mirrors = new List<Mirror>();
                foreach (DeviceMirrorCard deviceMirror in deviceMirrors)
                {
                    if (deviceMirror != null) mirrors.AddRange(deviceMirror.Mirrors);
                }
                return mirrors;
            }
            catch
            {
                return new List<Mirror>();
            }
        }

        /// <summary>
        /// search for the mirror defined by the complete ID (e.g. "dev21;mirror1")
        /// </summary>
        /// <param name="id">the complete ID to search for (e.g. "dev21;mirror1")</param>
        /// <returns>found mirror or null if not exist</returns>
        public Mirror GetMirrorByCompleteID(string id)
        {
            List<Mirror> mirrors = GetMirrors();
            foreach (Mirror mirror in mirrors)
            {
                // Compares against the mirror's own complete ID text, so the match is exact and
                // case-sensitive; unlike motors, "dev21_mirror1" does not match "dev21;mirror1"
                // unless GetCompleteID produces that form.
                if (mirror.GetCompleteID() == id) 
                    return mirror;
            }
            return null;
        }

        /// <summary>
        /// try to find the mirror with the passed ID and index
        /// </summary>
        /// <param name="deviceID">ID of the mirror device</param>
        /// <param name="mirrorIndex">index of the mirror</param>
        /// <returns>found mirror or null if not found</returns>
        public Mirror GetMirror(int deviceID, int mirrorIndex)
        {
            string ID = deviceID.ToString();
            List<Mirror> mirrors = GetMirrors();
            foreach (Mirror mirror in mirrors)
            {
                string id = mirror.GetCompleteID();
                // "COM" is stripped from the device ID before comparing.
                if (mirror.ParentDevice.ID.Replace("COM", string.Empty) == ID)
                    if (mirror.ID == mirrorIndex) return mirror;
            }
            return null;
        }

        /// <summary>
        /// search for the shutter defined by the complete ID (e.g. "dev21;shutter1")
        /// </summary>
        /// <param name="id">the complete ID to search for (e.g. "dev21;shutter1")</param>
        /// <returns>found shutter or null if not exist</returns>
        public Shutter GetShutterByCompleteID(string id)
        {
            // There is no try block here: an ID part that is not a number throws to the caller
            // instead of returning null.
            string[] strs = id.Split(new char[] { ';', '_' });
            if (strs.Length != 2) return null;
            int deviceID = int.Parse(strs[0].Replace("dev", "").Replace("COM", ""));
            int index = int.Parse(strs[1].Replace("shutter", ""));
            // The shutter index is passed on unchanged, so "shutter1" means index 1, unlike the
            // one-based motor IDs.
            return GetShutter(deviceID, index);
        }

        /// <summary>
        /// try to find the shutter with the passed ID and index
        /// </summary>
        /// <param name="deviceID">ID of the shutter device</param>
        /// <param name="index">index of the shutter</param>
        /// <returns>found shutter or null if not found</returns>
        public Shutter GetShutter(int deviceID, int index)
        {
            string ID = deviceID.ToString();
            List<Shutter> shutters = GetShutters();
            foreach (Shutter shutter in shutters)
            {
                // "COM" is stripped from the device ID before comparing.
                if (shutter.ParentDevice.ID.Replace("COM", string.Empty) == ID)
                    if (shutter.ID == index) return shutter;
            }
            return null;
        }

        /// <summary>
        /// all connected shutters of all connected boards
        /// </summary>
        public List<Shutter> GetShutters()
        {
            try
            {
                List<DeviceShutterCard> devicesShutter = new List<DeviceShutterCard>();
                foreach (Board board in Connections)
                {
                    var devices = board.ConnectedDevices.Where(p => p.GetType() == typeof(DeviceShutterCard));
                    foreach (var device in devices)
                    {
                        devicesShutter.Add((DeviceShutterCard)device);
                    }
                }

                List<Shutter> shutters = new List<Shutter>();
                foreach (DeviceShutterCard deviceShutter in devicesShutter)
                {
                    shutters.AddRange(deviceShutter.Shutters);
                }
                return shutters;
            }
            catch (Exception ex)
            {
                return new List<Shutter>();
            }
        }

        /// <summary>
        /// search for the output defined by the complete ID (e.g. "dev20;output2")
        /// </summary>
        /// <param name="id">the complete ID to search for (e.g. "dev20;output2")</param>
        /// <returns>found output or null if not exist</returns>
        public Output GetOutputByCompleteID(string id)
        {
            string[] strs = id.Split(new char[] { ';', '_' });
            if (strs.Length != 2) return null;
            // "dev" is removed before "COM", so "devCOM5" also reduces to 5.
            int deviceID = int.Parse(strs[0].Replace("dev", "").Replace("COM", ""));
            int index = int.Parse(strs[1].Replace("output", ""));
            // The output index is used as written, without the one-based shift applied to motors.
            return GetOutput(deviceID, index);
        }

        /// <summary>
        /// try to find the output with the passed ID and index
        /// </summary>
        /// <param name="deviceID">ID of the output device</param>
        /// <param name="index">index of the output</param>
        /// <returns>found output or null if not found</returns>
        public Output GetOutput(int deviceID, int index)
        {
            string ID = deviceID.ToString();
            List<Output> outputs = GetOutputs();
            foreach (Output output in outputs)
            {
                if (output.ParentDevice.ID.Replace("COM", string.Empty) == ID)
                    if (output.ID == index) return output;
            }
            return null;
        }

        /// <summary>
        /// all connected outputs of all connected boards
        /// </summary>
        public List<Output> GetOutputs()
        {
            try
            {
                List<DeviceOutputCard> devicesOutput = new List<DeviceOutputCard>();
                foreach (Board board in Connections)
                {
                    var devices = board.ConnectedDevices.Where(p => p.GetType() == typeof(DeviceOutputCard));
                    foreach (var device in devices)
                    {
                        devicesOutput.Add((DeviceOutputCard)device);
                    }
                }

                List<Output> outputs = new List<Output>();
                foreach (DeviceOutputCard deviceOutput in devicesOutput)
                {
                    outputs.AddRange(deviceOutput.Outputs);
                }
                return outputs;
            }
            catch (Exception ex)
            {
                return new List<Output>();
            }
        }

        /// <summary>
        /// all connected outputs of all connected boards of the specific output type
        /// </summary>
        /// <returns></returns>
        public List<Output> GetOutputsByType(eOutputType type)
        {
            try
            {
                List<Output> outputs = GetOutputs();
                List<Output> outputs2 = new List<Output>();
                foreach (Output output in outputs)
                {
                    // This calls the output's own GetType returning eOutputType, not the runtime
                    // type of the object.
                    eOutputType ot = output.GetType(); 
                    if(ot == type) outputs2.Add(output);
                }
                return outputs2;
            }
            catch (Exception ex)
            {
                return new List<Output>();
            }
        }

        /// <summary>
        /// search for the laser safety device defined by the complete ID (e.g. "dev20;lasersafety")
        /// </summary>
        /// <param name="id">the complete ID to search for (e.g. "dev20;lasersafety")</param>
        /// <returns>found laser safety device or null if not exist</returns>
        public DeviceLaserSafety GetLaserSafetyByCompleteID(string id)
        {
            string[] strs = id.Split(new char[] { ';', '_' });
            if (strs.Length != 2) return null;
            // Only the device part is used; the text after the separator is checked only for being
            // present.
            int deviceID = int.Parse(strs[0].Replace("dev", "").Replace("COM", ""));
            return GetLaserSafety(deviceID);
        }

        /// <summary>
        /// try to find the laser safety device with the passed ID
        /// </summary>
        /// <param name="deviceID">ID of the laser safety device</param>
        /// <returns>found laser safety device or null if not found</returns>
        public DeviceLaserSafety GetLaserSafety(int deviceID)
        {
            string ID = deviceID.ToString();
            List<DeviceLaserSafety> ls = GetLaserSafetyDevices();
            foreach (DeviceLaserSafety x in ls)
            {
                // Serial IDs such as "COM5" are reduced to their number before comparing; other
                // IDs are compared as text.
                if (x.ID.ToLower().Contains("com"))
                {
                    int v = int.Parse(x.ID.Replace("dev", "").Replace("COM", ""));
                    if (v == deviceID) return x;
                }
                if (x.ID == ID) return x;
            }
            return null;
        }

        /// <summary>
        /// try to find the laser safety device with the passed serialnumber
        /// </summary>
        /// <param name="serialnumber">serialnumber of the laser safety device</param>
        /// <returns>found laser safety device or null if not found</returns>
        public DeviceLaserSafety GetLaserSafety(string serialnumber)
        {
            List<DeviceLaserSafety> ls = GetLaserSafetyDevices();
            foreach (DeviceLaserSafety ld in ls)
            {
                if (ld.Serialnumber == serialnumber) return ld;
            }
            return null;
        }

        /// <summary>
        /// all connected laser safety devices of all connected boards
        /// </summary>
        public List<DeviceLaserSafety> GetLaserSafetyDevices()
        {
            try
            {
                List<DeviceLaserSafety> laser = new List<DeviceLaserSafety>();
                foreach (Board board in Connections)
                {
                    var devices = board.ConnectedDevices.Where(p => p.GetType() == typeof(DeviceLaserSafety));
                    foreach (var device in devices)
                    {
                        laser.Add((DeviceLaserSafety)device);
                    }
                }

                List<DeviceLaserSafety> ls = new List<DeviceLaserSafety>();
                foreach (DeviceLaserSafety l in laser)
                {
                    ls.Add(l);
                }
                return ls;
            }
            catch (Exception ex)
            {
                // Unlike the other collectors this returns null on failure, and the lookups that
                // iterate over it would then throw.
                return null;
            }
        }

        /// <summary>
        /// Matches on the stored DeviceType property rather than on the runtime class.
        /// </summary>
        public List<DeviceBase> GetDevicesByType(eDeviceTypes type)
        {
            List<DeviceBase> devices = new List<DeviceBase>();
            foreach(var board in Connections)
            {
                foreach(var device in board.ConnectedDevices)
                {
                    if (device.DeviceType == type)
                        devices.Add(device);
                }
            }
            return devices;
        }

        /// <summary>
        /// Returns the first device on any board whose ID matches exactly; returns null if none.
        /// </summary>
        public DeviceBase GetDeviceByID(string id)
        {
            List<DeviceBase> devices = new List<DeviceBase>();
            foreach (var board in Connections)
            {
                foreach (var device in board.ConnectedDevices)
                {
                    if (device.ID == id )
                        return device;
                }
            }
            return null;
        }

    }
}
