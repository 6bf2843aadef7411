/*
 * Wraps a laser safety switch on top of the generic device transport, usually built from an
 * already probed DeviceBase whose port, parent board and identity it takes over before Readout
 * checks lock support. State and input queries expect exactly five 0/1 characters and turn them
 * into flag structs, while shutter and interlock commands count any reply containing "ok" as
 * success. Lock and Unlock go through the parent board with that board's LockByte, and GetLockID
 * asks the device which connection holds the lock. Settings are saved and loaded through Board's
 * file helpers under a name derived from the complete ID.
 */
using BRARARIO.Hardware.PowerBoard.Classes;
using System;
using System.IO.Ports;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BRARARIO.Hardware.PowerBoard.Devices
{
    public class DeviceLaserSafety : DeviceBase
    {
        /// <summary>
        /// Replaced by LoadSettingsFromFile, which never leaves it null.
        /// </summary>
        public LaserSafetySettings Settings = new LaserSafetySettings();
        public string LastErrorMessage = "";

        public DeviceLaserSafety()
        { }

        public DeviceLaserSafety(string id)
        {
            ID = id;
        }

        /// <summary>
        /// Turns an already probed generic device into a laser safety device: it reuses the same
        /// serial port object and parent board instead of opening new ones, then runs Readout to
        /// detect lock support.
        /// </summary>
        public DeviceLaserSafety(DeviceBase devBase)
        {
            this.parentBoard = devBase.parentBoard;

            this.UseComPort = devBase.UseComPort;
            this.serialPort = devBase.serialPort;
            this.isOpen = devBase.isOpen; ;

            this.ID = devBase.ID;
            this.Info = devBase.Info;
            this.Serialnumber = devBase.Serialnumber;
            this.Model = devBase.Model;
            this.Version = devBase.Version;
            this.DeviceType = eDeviceTypes.LaserSafety;

            this.Readout();
        }

        /// <summary>
        /// Example: ID "21" gives "dev21;lasersafety", the form Boards.GetLaserSafetyByCompleteID
        /// parses back.
        /// </summary>
        public string GetCompleteID()
        {
            return $"dev{ID};lasersafety";
        }

        internal string GetFilename()
        {
            // The semicolon becomes an underscore, so ID "21" maps to
            // "dev21_lasersafety.settings".
            return GetCompleteID().Replace(";", "_") + ".settings"; ;
        }

        public bool WriteSettingsToFile()
        {
            return Board.WriteSettingsToFile(GetFilename(), Settings);
        }

        public bool LoadSettingsFromFile()
        {
            Settings = Board.LoadSettingsFromFile<LaserSafetySettings>(GetFilename());
            // When the loader returns null, defaults are put in place so Settings is never null
            // afterwards; false tells the caller the defaults are used.
            if (Settings == null)
            {
                Settings = new LaserSafetySettings();
                return false;
            }
            else
                return true;
        }

        public override bool Readout()
        {
            try
            {
                // The flag must be true first because GetLockID returns -1 without asking the
                // device while it is false; any answer that does not parse to a lock ID leaves it
                // false.
                IsLockFeatureAvailable = true;
                IsLockFeatureAvailable = GetLockID() != -1; 
                return true;
            }
            catch (Exception ex)
            {
                Logfile.AddString(ID + " - PowerBoard.DeviceLaserSafety.Readout(): " + ex.Message);
                return false;
            }
        }


        /// <summary>
        /// getting the current state of the laser safety switch
        /// </summary>
        /// <returns></returns>
        public LaserSafetyState? GetState()
        {
            try
            {
                // The answer maps position by position, so "10110" gives SafetyCircuit true,
                // OpenShutter false, ShutterIsOpen true, InterlockSwitch true, InterlockBySoftware
                // false; an empty answer from a timeout fails the length check.
                string answer = SendAndReceive("?state");
                char[] stateChars = answer.ToCharArray();
                if (stateChars.Length != 5) throw new Exception("Invalid number of chars");
                LaserSafetyState state = new LaserSafetyState
                {
                    SafetyCircuit = stateChars[0] == '1',
                    OpenShutter = (stateChars[1] == '1'),
                    ShutterIsOpen = (stateChars[2] == '1'),
                    InterlockSwitch = (stateChars[3] == '1'),
                    InterlockBySoftware = (stateChars[4] == '1'),
                };
                return state;
            }
            catch (Exception ex)
            {
                // Dropping leftover input keeps a late or partial reply from being read by the
                // next query.
                this.DiscardInBuffer();
                Logfile.AddString("DeviceLaserSafety.GetState(): " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// get the state of all inputs
        /// </summary>
        /// <returns></returns>
        public LaserSafetyInputs? GetInputs()
        {
            try
            {
                // Same five-character format: four input flags then the interlock flag, so "00011"
                // sets Input4 and Interlock.
                string answer = SendAndReceive("?inputs");
                char[] stateChars = answer.ToCharArray();
                if (stateChars.Length != 5) throw new Exception("Invalid number of chars");
                LaserSafetyInputs state = new LaserSafetyInputs
                {
                    Input1 = stateChars[0] == '1',
                    Input2 = stateChars[1] == '1',
                    Input3 = stateChars[2] == '1',
                    Input4 = stateChars[3] == '1',
                    Interlock = stateChars[4] == '1',
                };
                return state;
            }
            catch (Exception ex)
            {
                this.DiscardInBuffer();
                Logfile.AddString("DeviceLaserSafety.GetInputs(): " + ex.Message);
                return null;
            }
        }

        /// <summary>
        /// setting the internal mechanical shutter state
        /// </summary>
        /// <param name="state">open or close</param>
        /// <returns></returns>
        public bool SetShutter(eShutterState state)
        {
            try
            {
                string target = (state == eShutterState.Open) ? "open" : "close";
                string answer = SendAndReceive("shutter " + target);
                // Any reply containing "ok" counts as success; any other reply, including an empty
                // one, is logged as the error text.
                if (answer.Contains("ok")) return true;
                throw new Exception(answer);
            }
            catch (Exception ex)
            {
                Logfile.AddString("DeviceLaserSafety.SetShutter(): " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// setting the interlock state
        /// </summary>
        /// <param name="state">open or close</param>
        /// <returns></returns>
        public bool SetInterlock(eInterlockState state)
        {
            try
            {
                // Disabled sends "1", every other interlock state sends "0".
                string target = (state == eInterlockState.Disabled) ? "1" : "0";
                string answer = SendAndReceive("interlock " + target);
                if (answer.Contains("ok")) return true;
                throw new Exception(answer);
            }
            catch (Exception ex)
            {
                Logfile.AddString("DeviceLaserSafety.SetInterlock(): " + ex.Message);
                return false;
            }
        }

        /// <summary>
        /// locking the current laser safety switch to the parent board 
        /// only the parent board of the laser safety switch can send a sendcommand
        /// all other boards are forced to be read-only
        /// </summary>
        /// <returns></returns>
        public eLockResult Lock()
        {
            try
            {
                // Without lock support found by Readout the device is not contacted at all.
                if (!IsLockFeatureAvailable) return eLockResult.NotImplemented;

                LastErrorMessage = "";
                // The command goes out through the parent board's SendAndReceive, not this
                // device's, and carries that board's LockByte so the lock is tied to this
                // connection.
                string answer = parentBoard.SendAndReceive($"lock {parentBoard.LockByte}", 1000);
                // The match is case-insensitive and "ok" is checked first; an answer with neither
                // word, including the empty string from a timeout, ends in the catch as
                // NotImplemented with LastErrorMessage set.
                if (answer.ToLower().Contains("ok")) return eLockResult.OK;
                if (answer.ToLower().Contains("failed")) return eLockResult.Failed;

                throw new Exception("not implemented");
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                Logfile.AddString("LaserSafety.Lock(): " + ex.Message);
                return eLockResult.NotImplemented;
            }
        }

        /// <summary>
        /// unlocking the laser safety switch from the parent board
        /// </summary>
        /// <returns></returns>
        public eLockResult Unlock()
        {      
            try
            {
                if (!IsLockFeatureAvailable) return eLockResult.NotImplemented;

                LastErrorMessage = "";
                // Uses the same board path, LockByte and result mapping as Lock.
                string answer = parentBoard.SendAndReceive($"unlock {parentBoard.LockByte}", 1000);
                if (answer.ToLower().Contains("ok")) return eLockResult.OK;
                if (answer.ToLower().Contains("failed")) return eLockResult.Failed;

                throw new Exception("not implemented");
            }
            catch (Exception ex)
            {
                LastErrorMessage = ex.Message;
                Logfile.AddString("LaserSafety.Unlock(): " + ex.Message);
                return eLockResult.NotImplemented;
            }
        }

        /// <summary>
        /// get if the laser safety switch is locked by another connection
        /// </summary>
        public bool IsLockedByOtherConnection
        {
            get
            {
                try
                {
                    int lockinfo = GetLockID();
                    // A lock ID of 0 means unlocked; -1 (no answer or no lock feature) means no
                    // lock is known, so it reads as not locked.
                    if (lockinfo == 0 || lockinfo == -1) return false;
                    // Example: lock ID 3 with this board's LockByte 5 reads as locked by another
                    // connection, while lock ID 5 reads as this connection's own lock.
                    if (lockinfo != parentBoard.LockByte) return true;
                    return false;
                }
                catch (Exception ex)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// get the information if the laser safety switch is locked or not and by which connection
        /// </summary>
        public int GetLockID()
        {
            try
            {
                // -1 also covers a reply without "ok", a reply of the wrong shape and a number
                // that fails to parse.
                if (!IsLockFeatureAvailable) return -1;

                LastErrorMessage = "";
                string answer = this.SendAndReceive($"lock?");
                if (answer.ToLower().Contains("ok"))
                {
                    // Only a two-part answer is accepted: "3 ok" gives 3, while "ok" alone or "3
                    // ok x" gives -1.
                    string[] answerSplitted = answer.Split(' ');
                    if (answerSplitted.Length == 2)
                    {
                        return int.Parse(answerSplitted[0]);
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
    }
}
