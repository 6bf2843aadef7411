/*
 * Drives the PowerBoard library against a PowerBoardServer on the loopback address and checks both
 * what the library reports and the card state the server ends up holding. The constructor picks a
 * port with no listener, writes one settings file per board into a fresh temp folder, points
 * Board.SettingsPath at it and reads out boards over Ethernet only, so each test starts from a
 * `boards` collection already connected to Board1. xUnit builds a new instance for every test, so
 * each test gets its own server, folder and readout, and Dispose stops the server and removes the
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using BRARARIO.Hardware.PowerBoard;
using BRARARIO.Hardware.PowerBoard.Devices;
using PowerBoardDevice;
using Motor = BRARARIO.Hardware.PowerBoard.Devices.Motor;
using Xunit;

namespace PeldaRa.Tests.PowerBoard
{
    /// <summary>
    /// The library against the stand-in board on 127.0.0.1: Board1's settings point at it,
    /// Board2's and Board3's at a port where nothing listens.
    /// </summary>
    public class PowerBoardTests : IDisposable
    {
        /// <summary>
        /// Several tests cast server.Cards[1], [2] and [3] to motor, shutter and output cards; that
        /// holds because ReadoutFindsTheBoardAndItsCards checks the devices arrive in the same
        /// order as these cards.
        /// </summary>
        private readonly PowerBoardServer server = new PowerBoardServer();
        /// <summary>
        /// The "N" format gives 32 hex digits without hyphens, so each test instance gets its own
        /// folder and never reads settings another test wrote.
        /// </summary>
        private readonly string settingsPath = Path.Combine(Path.GetTempPath(), "powerboard-" + Guid.NewGuid().ToString("N"));
        private readonly Boards boards = new Boards();
        private readonly int closedPort;

        public PowerBoardTests()
        {
            // Binding to port 0 lets the OS choose a free port; stopping the listener straight
            // away leaves that port with nothing listening, so a connection to it fails.
            TcpListener unused = new TcpListener(IPAddress.Loopback, 0);
            unused.Start();
            closedPort = ((IPEndPoint)unused.LocalEndpoint).Port;
            unused.Stop();

            Directory.CreateDirectory(settingsPath);
            // Assigned through the type, so the value applies to every Board; it must be set
            // before the settings files are written and before ReadoutBoards, which needs them.
            Board.SettingsPath = settingsPath;
            WriteBoardSettings("Board1", server.Port);
            WriteBoardSettings("Board2", closedPort);
            WriteBoardSettings("Board3", closedPort);
            // Only Board1 points at a listening port, so only Board1 ends up in
            // boards.Connections.
            boards.ReadoutBoards(ethernet: true, usb: false);
        }

        public void Dispose()
        {
            server.Dispose();
            Directory.Delete(settingsPath, true);
        }

        private void WriteBoardSettings(string name, int port)
        {
            File.WriteAllText(Path.Combine(settingsPath, name + ".settings"), $"{{ \"Connection_IP\": \"127.0.0.1\", \"Connection_Port\": {port} }}");
        }

        [Fact]
        public void ReadoutFindsTheBoardAndItsCards()
        {
            // Board2 and Board3 fail to connect to closedPort and are absent from Connections.
            Board board = Assert.Single(boards.Connections);
            Assert.Equal("Board1", board.Name);
            Assert.Equal("127.0.0.1", board.IP);
            Assert.Equal(7, board.Lasers.Count);
            Assert.Equal(new[] { typeof(DeviceLaserSafety), typeof(DeviceMotorCard), typeof(DeviceShutterCard), typeof(DeviceOutputCard), typeof(DeviceMirrorCard) },
                board.ConnectedDevices.Select(d => d.GetType()));
            // Serial numbers must match pairwise in order, which ties each device to the card at
            // the same index in server.Cards.
            Assert.Equal(server.Cards.Select(c => c.Serialnumber), board.ConnectedDevices.Select(d => d.Serialnumber));
            Assert.IsType<MotorRotaryStage>(boards.GetMotorByCompleteID("dev21;motor1"));
            Assert.IsType<MotorLinearStage>(boards.GetMotorByCompleteID("dev21;motor2"));
            Assert.Equal(4, boards.GetShutters().Count);
            Assert.Equal(2, boards.GetMirrors().Count);
        }

        [Fact]
        public void BoardThatCouldNotConnectAnswersItsLasers()
        {
            // As the board screen: the connection fails, then its tiles (the last is IPS 3) read the lasers.
            Board board = new Board { Port = closedPort };
            // With no listener on closedPort, OpenConnection returns false within the 1000 timeout
            // instead of throwing.
            Assert.False(board.OpenConnection("127.0.0.1", 1000));
            // Even after the failed connection the board still holds seven lasers, so index 6 is
            // valid and answers defaults: an empty name, None and NaN hours.
            Assert.Equal("", board.Lasers[6].GetName());
            Assert.Equal(eLaserState.None, board.Lasers[6].GetState());
            Assert.True(double.IsNaN(board.Lasers[6].GetOperationHours()));
        }

        [Fact]
        public void MotorMoveAndShutterSwitchReachTheBoard()
        {
            Motor motor = boards.GetMotorByCompleteID("dev21;motor2");
            Assert.True(motor.Move(250, true));
            // motor2 is Motors[1] on the server: the number in the complete ID is one above the
            // index.
            Assert.Equal(250, ((MotorCard)server.Cards[1]).Motors[1].Position);
            Assert.Equal(250, motor.GetPosition());

            Shutter shutter = boards.GetShutterByCompleteID("dev22;shutter2");
            Assert.True(shutter.SetPosition(eShutterState.Open));
            // shutter2 maps to index 1 of the card's Open array, and only that entry changes.
            Assert.Equal(new[] { false, true, false, false }, ((ShutterCard)server.Cards[2]).Open);
            Assert.Equal(eShutterState.Open, shutter.GetPosition());
        }

        [Fact]
        public void ShutterLockedByAnotherConnectionRefusesTheLock()
        {
            Shutter shutter = boards.GetShutterByCompleteID("dev22;shutter1");
            Assert.True(shutter.ParentDevice.IsLockFeatureAvailable);
            Assert.Equal(eLockResult.OK, shutter.Lock());
            Assert.False(shutter.IsLockedByOtherConnection);
            Assert.Equal(eLockResult.OK, shutter.Unlock());

            // The injected answer reports lock ID 99 for s1;
            // OutputLockedByAnotherConnectionRefusesTheLock shows the bracketed number is read
            // back as the lock ID.
            server.Answer("dev22[s1.lock 99]1");
            Assert.True(shutter.IsLockedByOtherConnection);
            Assert.Equal(eLockResult.Failed, shutter.Lock());
        }

        [Fact]
        public void NdSegmentReadsBackTheSlotItWasSentTo()
        {
            MotorND_Linear nd = new MotorND_Linear(null, 1);
            nd.Settings.Type = MotorND_LinearType.Segments;
            // Filter "0.2" sits one ninth of a turn past filter "0.1" at 0: 4800 / 9 = 533.3 steps, so the motor is sent to 533.
            Assert.Equal(0.2, nd.CalcNDValueByMotorPosition(533));
        }

        [Fact]
        public void HomedFilterwheelWithoutSettingsFileMovesToTheFilter()
        {
            // At start the board reports the wheel homed, and the wheel has no settings file yet.
            MotorCard card = new MotorCard("21", "filterwheel");
            card.Motors[0].Homed = true;
            server.Cards[1] = card;
            Boards again = new Boards();
            again.ReadoutBoards(ethernet: true, usb: false);
            MotorFilterwheel wheel = Assert.IsType<MotorFilterwheel>(again.GetMotorByCompleteID("dev21;motor1"));
            Assert.True(wheel.MoveToTotalNDvalue(1, true));
            Assert.Equal(1.0, wheel.GetCurrentNDvalue());
        }

        [Fact]
        public void OutputSetToCalibrationLampIsFoundByItsType()
        {
            Output output = boards.GetOutputByCompleteID("dev23;output2");
            Assert.True(output.SetType(eOutputType.CalibLamp4));
            Assert.Equal(eOutputType.CalibLamp4, output.GetType());
            // GetOutputsByType finds the output only through the type just set, so exactly one
            // output matches and it is the same object.
            Assert.Same(output, Assert.Single(boards.Connections[0].GetOutputsByType(eOutputType.CalibLamp4)));
        }

        [Fact]
        public void OutputLockedByAnotherConnectionRefusesTheLock()
        {
            Output output = boards.GetOutputByCompleteID("dev23;output1");
            server.Answer("dev23[out1.lock 99]1");
            Assert.Equal(99, output.GetLockID());
            Assert.Equal(eLockResult.Failed, output.Lock());
        }

        [Fact]
        public void LaserSafetyLockedByOneConnectionIsSeenByAnother()
        {
            DeviceLaserSafety safety = boards.GetLaserSafety(20);
            Assert.Equal(eLockResult.OK, safety.Lock());
            Assert.False(safety.IsLockedByOtherConnection);

            // Another computer: a second connection with another lock byte.
            Boards other = new Boards();
            other.ReadoutBoards(ethernet: true, usb: false);
            DeviceLaserSafety otherSafety = other.GetLaserSafety(20);
            // Both connections come from the same process, so the second one gets a different lock
            // byte; the lock taken by `safety` then counts as held by another connection.
            otherSafety.parentBoard.LockByte = (byte)(safety.parentBoard.LockByte + 1);
            Assert.True(otherSafety.IsLockedByOtherConnection);
            Assert.Equal(eLockResult.Failed, otherSafety.Lock());

            Assert.Equal(eLockResult.OK, safety.Unlock());
            // Unlocking through the first connection clears the state the second one sees.
            Assert.False(otherSafety.IsLockedByOtherConnection);
        }

        [Fact]
        public void OpeningSavedDeviceSettingsWritesThemBackToTheCards()
        {
            MotorCard motorCard = (MotorCard)server.Cards[1];
            OutputCard outputCard = (OutputCard)server.Cards[3];
            motorCard.Motors[0].Name = "Turret";
            motorCard.Motors[0].Params["speed"] = "7000";
            outputCard.Outputs[2].Name = "Neon";
            outputCard.Outputs[2].Type = (int)eOutputType.CalibLamp2;

            // As HardwareControl's File > Save writes them.
            List<object> devices = new List<object>();
            foreach (DeviceBase device in boards.ConnectedDevices)
            {
                // Readout fills each device from its card, so the serialized file carries the
                // names, speed and type set above.
                device.Readout();
                devices.Add(device);
            }
            string file = Path.Combine(settingsPath, "PowerBoard.settings");
            // Serializing a List<object> makes System.Text.Json write each device's runtime type
            // and all its public properties, not just those of object.
            File.WriteAllText(file, JsonSerializer.Serialize(devices, new JsonSerializerOptions { WriteIndented = true }));

            // Clearing the card values means the assertions below pass only if loading the file
            // writes them back.
            motorCard.Motors[0].Name = "";
            motorCard.Motors[0].Params["speed"] = "1";
            outputCard.Outputs[2].Name = "";
            outputCard.Outputs[2].Type = 0;

            Assert.True(boards.LoadDeviceSettingsFromFile(file));
            Assert.Equal("Turret", motorCard.Motors[0].Name);
            Assert.Equal("7000", motorCard.Motors[0].Params["speed"]);
            Assert.Equal("Neon", outputCard.Outputs[2].Name);
            Assert.Equal((int)eOutputType.CalibLamp2, outputCard.Outputs[2].Type);
            // A file that does not exist makes LoadDeviceSettingsFromFile return false.
            Assert.False(boards.LoadDeviceSettingsFromFile(Path.Combine(settingsPath, "missing.settings")));
        }

        [Fact]
        public void ShutterNameKeptInItsSettingsFileIsReadBackByTheNextReadout()
        {
            Shutter shutter = boards.GetShutterByCompleteID("dev22;shutter3");
            // A shutter without its own name reports its complete ID as its name.
            Assert.Equal("dev22;shutter3", shutter.GetName());
            shutter.SetName("Laser shutter");
            Assert.True(shutter.WriteSettingsToFile());

            // A new Boards with a new readout shows that the name came from the settings file and
            // not from the shutter object.
            Boards again = new Boards();
            again.ReadoutBoards(ethernet: true, usb: false);
            Assert.Equal("Laser shutter", again.GetShutterByCompleteID("dev22;shutter3").Name);
        }
    }
}
