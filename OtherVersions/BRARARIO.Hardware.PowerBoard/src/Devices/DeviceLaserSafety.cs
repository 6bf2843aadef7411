/*
 * Drives a laser safety unit over its device channel. It reads the safety state and the input
 * lines as five-character flag strings, switches the shutter and the software interlock, and takes
 * or releases the lock. The copy constructor runs Readout, which sets IsLockFeatureAvailable from
 * GetLockID, and each lock method returns early while that flag is off. Settings are kept in a
 * file named from GetCompleteID. Failures are logged and reported through return values and
 * LastErrorMessage instead of being thrown.
 */
using BRARARIO.Hardware.PowerBoard.Classes;
using System;

namespace BRARARIO.Hardware.PowerBoard.Devices
{
    public class DeviceLaserSafety : DeviceBase
    {
        public LaserSafetySettings Settings = new LaserSafetySettings();
        /// <summary>
        /// Holds the message of the last failed lock call. Lock, Unlock and GetLockID clear it
        /// after their availability check and set it in their catch blocks.
        /// </summary>
        public string LastErrorMessage = "";

        public DeviceLaserSafety() { }
        public DeviceLaserSafety(string id) { ID = id; }
        /// <summary>
        /// Copies the connection and identity fields from a device that has already been detected
        /// and tags it as laser safety. It runs Readout at once, so IsLockFeatureAvailable is set
        /// by the time the constructor returns.
        /// </summary>
        public DeviceLaserSafety(DeviceBase devBase)
        {
            parentBoard = devBase.parentBoard;
            UseComPort = devBase.UseComPort;
            serialPort = devBase.serialPort;
            isOpen = devBase.isOpen;
            ID = devBase.ID;
            Info = devBase.Info;
            Serialnumber = devBase.Serialnumber;
            Model = devBase.Model;
            Version = devBase.Version;
            DeviceType = eDeviceTypes.LaserSafety;
            Readout();
        }

        #region Properties
        public string GetCompleteID()
        {
            return "dev" + ID + ";lasersafety";
        }
        #endregion

        #region Settings
        /// <summary>
        /// Example: ID "2" gives "dev2;lasersafety", and after the semicolon becomes an underscore
        /// the file is "dev2_lasersafety.settings".
        /// </summary>
        internal string GetFilename() { return GetCompleteID().Replace(";", "_") + ".settings"; }
        public bool WriteSettingsToFile() { return Board.WriteSettingsToFile(GetFilename(), Settings); }
        /// <summary>
        /// When the board loader returns null, Settings is reset to defaults and the method returns
        /// false. Settings is therefore never left null.
        /// </summary>
        public bool LoadSettingsFromFile()
        {
            Settings = Board.LoadSettingsFromFile<LaserSafetySettings>(GetFilename());
            if (Settings == null)
            {
                Settings = new LaserSafetySettings();
                return false;
            }
            else
                return true;
        }
        #endregion


        public override bool Readout()
        {
            try
            {
                IsLockFeatureAvailable = (GetLockID() == -1) ? false : true;
                return true;
            }
            catch (Exception ex)
            {
                Logfile.AddString(ID + " - PowerBoard.DeviceLaserSafety.Readout(): " + ex.Message);
                return false;
            }
        }

        #region specific methods
        public LaserSafetyState? GetState()
        {
            try
            {
                string replyString = SendAndReceive("?state", 1000, 0);
                char[] chars = replyString.ToCharArray();
                // The reply must be exactly five characters, one per flag. Any other length throws
                // and ends in the catch block.
                if (chars.Length != 5) throw new Exception("Invalid number of chars");
                // A flag is true only for the character '1'. Example: "10100" sets SafetyCircuit
                // and ShutterIsOpen to true and the other three to false.
                LaserSafetyState state = new LaserSafetyState()
                {
                    SafetyCircuit = chars[0] == '1',
                    OpenShutter = chars[1] == '1',
                    ShutterIsOpen = chars[2] == '1',
                    InterlockSwitch = chars[3] == '1',
                    InterlockBySoftware = chars[4] == '1'
                };
                return state;
            }
            catch (Exception ex)
            {
                // The device input buffer is discarded before null is returned, so callers must
                // treat null as a failed read.
                DiscardInBuffer();
                Logfile.AddString("DeviceLaserSafety.GetState(): " + ex.Message);
                return null;
            }
        }
        public LaserSafetyInputs? GetInputs()
        {
            try
            {
                string replyString = SendAndReceive("?inputs", 1000, 0);
                char[] chars = replyString.ToCharArray();
                // Uses the same five-character layout as GetState: four inputs, then the
                // interlock.
                if (chars.Length != 5) throw new Exception("Invalid number of chars");
                LaserSafetyInputs inputs = new LaserSafetyInputs()
                {
                    Input1 = chars[0] == '1',
                    Input2 = chars[1] == '1',
                    Input3 = chars[2] == '1',
                    Input4 = chars[3] == '1',
                    Interlock = chars[4] == '1'
                };
                return inputs;
            }
            catch (Exception ex)
            {
                DiscardInBuffer();
                Logfile.AddString("DeviceLaserSafety.GetInputs(): " + ex.Message);
                return null;
            }
        }
        public bool SetShutter(eShutterState state)
        {
            try
            {
                // Any state other than Open sends "close".
                string cmdString = (state == eShutterState.Open) ? "open" : "close";
                string replyString = SendAndReceive("shutter " + cmdString, 1000, 0);
                // The call succeeds only when the reply contains "ok". Any other reply is thrown
                // as the exception message, logged, and the method returns false.
                if (replyString.Contains("ok"))
                    return true;
                else
                    throw new Exception(replyString);
            }
            catch (Exception ex)
            {
                Logfile.AddString("DeviceLaserSafety.SetShutter(): " + ex.Message);
                return false;
            }
        }
        public bool SetInterlock(eInterlockState state)
        {
            try
            {
                // Off sends "1", and every other state sends "0".
                string cmdString = (state == eInterlockState.Off) ? "1" : "0";
                string replyString = SendAndReceive("interlock " + cmdString, 1000, 0);
                if (replyString.Contains("ok"))
                    return true;
                else
                    throw new Exception(replyString);
            }
            catch (Exception ex)
            {
                Logfile.AddString("DeviceLaserSafety.SetInterlock(): " + ex.Message);
                return false;
            }
        }
        #endregion

        #region Lock
        public eLockResult Lock()
        {
            try
            {
                // This check comes before LastErrorMessage is cleared, so when the feature is
                // unavailable the previous message stays in place.
                if (!IsLockFeatureAvailable) return eLockResult.NotImplemented;
                LastErrorMessage = "";
                string replay = "";
                // Sent over the board's channel, not this device's SendAndReceive, with the
                // board's LockByte identifying this connection.
                replay = parentBoard.SendAndReceive(string.Format("lock {0}", parentBoard.LockByte), 1000);
                // Matching ignores case and checks "ok" before "failed". A reply with neither word
                // throws, so NotImplemented also covers unexpected replies and transport errors.
                if (replay.ToLower().Contains("ok")) return eLockResult.OK;
                if (replay.ToLower().Contains("failed")) return eLockResult.Failed;
                throw new Exception("not implemented");
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                Logfile.AddString("LaserSafety.Lock(): " + ex.Message);
                return eLockResult.NotImplemented;
            }
        }
        public eLockResult Unlock()
        {
            try
            {
                if (!IsLockFeatureAvailable) return eLockResult.NotImplemented;
                LastErrorMessage = "";
                string replay = "";
                // Same steps as Lock, but sends the unlock command with the same LockByte.
                replay = parentBoard.SendAndReceive(string.Format("unlock {0}", parentBoard.LockByte), 1000);
                if (replay.ToLower().Contains("ok")) return eLockResult.OK;
                if (replay.ToLower().Contains("failed")) return eLockResult.Failed;
                throw new Exception("not implemented");
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                Logfile.AddString("LaserSafety.Unlock(): " + ex.Message);
                return eLockResult.NotImplemented;
            }
        }

        public bool IsLockedByOtherConnection
        {
            get
            {
                try
                {
                    int state = GetLockID();
                    // 0 and -1 both count as unlocked. Example: with LockByte 3, lock ID 3 is this
                    // connection's own lock and gives false, while lock ID 5 gives true.
                    if (state == 0 || state == -1) return false;
                    if (state == parentBoard.LockByte) return false;
                    return true;
                }
                catch (Exception)
                {
                    // Any exception is read as not locked by another connection.
                    return false;
                }
            }
        }
        public int GetLockID()
        {
            try
            {
                if (!IsLockFeatureAvailable) return -1;
                LastErrorMessage = "";
                // Queried through this device's own SendAndReceive, while Lock and Unlock go
                // through the board.
                string replay = SendAndReceive("lock?", 1000, 0);
                if (replay.ToLower().Contains("ok"))
                {
                    // A reply such as "5 ok" splits into exactly two parts and yields 5. A lone
                    // "ok" or a reply with more parts gives -1, and a first part that is not a
                    // number throws and also gives -1.
                    string[] s = replay.Split(' ');
                    if (s.Length == 2)
                    {
                        return (int.Parse(s[0]));
                    }
                }
                return -1;
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                Logfile.AddString("LaserSafety.GetLockID(): " + ex.Message);
                return -1;
            }
        }
        #endregion
    }

    /// <summary>
    /// Defaults used when no settings file loads: the shutter opens for exposure and closes for
    /// filter and system movement. Closing for laser crossing is off, with value 0 in nanometres.
    /// </summary>
    public class LaserSafetySettings
    {
        public LaserSafetySettings()
        {
            Name = "System Shutter";
            ShutterMode = LaserSafetyShutterMode.OpenForExposure;
            CloseForFilterMovement = true;
            CloseForSystemMovement = true;
            CloseForLaserCrossing = false;
            CloseForLaserCrossingValue = 0;
            CloseForLaserCrossingUnit = LaserSafetyUnit.Nanometer;
        }
        public string Name { get; set; }
        public LaserSafetyShutterMode ShutterMode { get; set; }
        public bool CloseForFilterMovement { get; set; }
        public bool CloseForSystemMovement { get; set; }
        public bool CloseForLaserCrossing { get; set; }
        public double CloseForLaserCrossingValue { get; set; }
        public LaserSafetyUnit CloseForLaserCrossingUnit { get; set; }
    }
}
