/*
 * Base class for one motor channel of a DeviceMotorCard. ID is the zero-based channel index, while
 * every command addresses the channel as mot{ID+1}, so index 0 talks to mot1. Commands go through
 * ParentDevice.SendAndReceive, and every exception is caught, logged and turned into a fallback
 * such as false, null, "" or -1. Parameters are read and saved through MotorParams under the same
 * mot{n} prefix. The file-settings methods do nothing here and are overridden by subclasses. Home,
 * Move and MoveTo can poll GetState until the motor reports that it has stopped.
 */
using BRARARIO.Hardware.PowerBoard.Classes;
using System;
using System.Linq;

namespace BRARARIO.Hardware.PowerBoard.Devices
{
    /// <summary>
    /// Class of a PowerBoard Motor
    /// </summary>
    public class Motor
    {
        #region Variable

        public int ID;
        public DeviceMotorCard ParentDevice;
        public string LastErrorMessage = "";

        #endregion

        // ----------------------------------------
        //  Constructor
        // ----------------------------------------

        #region Constructor
        public Motor()
        {
            // This constructor leaves ParentDevice null, so device commands sent before it is
            // assigned fail and return their fallbacks.
            Parameters = new MotorParams();
        }
        public Motor(DeviceMotorCard parentDevice, int motIndex)
        {
            ID = motIndex;
            ParentDevice = parentDevice;
            Parameters = new MotorParams();
        }

        #endregion
        // ----------------------------------------
        //  Parameters
        // ----------------------------------------
        #region Parameters
        public string Name { get; set; }
        
        public MotorParams Parameters { get; set; }
        #endregion

        #region Settings

        public string GetCompleteID()
        {
            // For card ID "2" and index 0 this gives "dev2;motor1"; the settings file name below
            // follows the same pattern with '_' in place of ';'.
            return $"dev{ParentDevice.ID};motor{ID+1}";
        }
        internal string GetSettingsFilename()
        {
            string filename = $"dev{ParentDevice.ID}_motor{ID+1}.settings";
            return filename;
        }
        /// <summary>
        /// Schreibt die Einstellungswerte in die Datei settings.motor
        /// </summary>
        public virtual bool WriteSettingsToFile()
        {
            // The base versions save and load nothing and return false. DeviceMotorCard.Readout
            // calls LoadSettingsFromFile on every motor, but only overriding classes actually get
            // file settings.
            return false;
        }
        /// <summary>
        /// Liest die Einstellungsdaten für den Motor aus der datei settings.motor
        /// </summary>
        public virtual bool LoadSettingsFromFile()
        {
            return false;
        }

        #endregion

        public MotorParams ReadParameters()
        {
            // Get name of motor
            Name = GetName();
            // Name is fetched before the try block. GetName handles its own errors, so a failed
            // name query leaves Name empty and the parameter read still goes ahead.
            try
            {
                if (!Parameters.ReadParameters(ParentDevice, $"mot{ID+1}"))
                    throw new Exception($"Read Parameters with ID '{ID}' failed");

                return Parameters;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.DeviceMotor.ReadParameters(): " + ex.Message);
                // On failure the caller gets a new default MotorParams, while the Parameters
                // property keeps whatever state the failed read left in it.
                return new MotorParams();
            }
        }
        public bool SaveParameters()
        {
            try
            {
                if (!Parameters.SaveParameters(ParentDevice, $"mot{ID + 1}"))
                    throw new Exception($"Save Parameters with ID '{ID}' failed");

                return true;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.DeviceMotor.SaveParameters(): " + ex.Message);
                return false;
            }
        }

        public MotorType GetMotorType()
        {
            try
            {
                string result = ParentDevice.SendAndReceive ($"mot{ID + 1}.type ?");
                string[] resultParts = result.Split('=');
                // The text after '=' is mapped to a MotorType. A failed exchange or a reply
                // without '=' gives MotorType.Disabled.
                return MotorParams.GetMotorTypeByString(resultParts[1]);

            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.DeviceMotor.GetMotorType(): " + ex.Message);
                return MotorType.Disabled;
            }
        }
        public string GetName()
        {
            try
            {
                string result = ParentDevice.SendAndReceive($"mot{ID + 1}.name ?");

                // The raw reply is returned without splitting at '=', unlike the type and position
                // queries. Name is not set here; ReadParameters stores it.
                return result;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.DeviceMotor.GetName(): " + ex.Message);
                return "";
            }
        }
        public bool SetName(string name)
        {
            try
            {
                string result = ParentDevice.SendAndReceive($"mot{ID + 1}.name={name}");
                if (!result.Contains("ok")) throw new Exception("failed set name");

                // Name is updated only after the card has answered with "ok".
                Name = name;

                return true;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.DeviceMotor.SetName(): " + ex.Message);
                return false;
            }
        }

        public MotorState? GetState()
        {
            try
            {
                ParentDevice.DiscardInBuffer();
                string result = ParentDevice.SendAndReceive ($"mot{ID + 1}.stat?");
                int stat = int.Parse(result);

                // The reply is a bit field: bit 0 means homed, bit 1 homing and bit 2 moving. For
                // example, 5 (binary 101) sets IsHomed and IsMoving and leaves IsHoming false. A
                // reply that is not an integer returns null.
                MotorState state = new MotorState
                {
                    IsHomed = (stat & 1) != 0,
                    IsHoming = (stat & 2) != 0,
                    IsMoving = (stat & 4) != 0,
                };

                return state;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.DeviceMotor.GetState(): " + ex.Message);
                return null;
            }
        }

        public bool GetLimits(ref bool limitHome, ref bool limitMax)
        {
            try
            {
                string result = ParentDevice.SendAndReceive($"mot{ID + 1}.pins?");
                char[] resultChars = result.ToCharArray();
                // The first character of the pins reply is the home switch and the second is the
                // max switch. The active level is '0' when SwitchEnable is 1 and '1' otherwise, so
                // with SwitchEnable 1 the reply "01" sets limitHome true and limitMax false. A
                // one-character reply sets limitHome, then fails on the second index and returns
                // false.
                char compChar = Parameters.SwitchEnable == 1 ? '0' : '1';
                limitHome = resultChars[0] == compChar;
                limitMax = resultChars[1] == compChar;

                return true;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.DeviceMotor.GetLimits(): " + ex.Message);
                return false;
            }
        }

        public virtual double? GetPosition()
        {
            try
            {
                string result = ParentDevice.SendAndReceive($"mot{ID + 1}.pos ?");

                string[] resultParts = result.Split('=');
                long pos = long.Parse(resultParts[1]);
                // The step count after '=' is parsed as a long and widened to double; any failure
                // returns null.
                return pos;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.DeviceMotor.GetPosition(): " + ex.Message);
                return null;
            }
        }
        public bool SetCurrentPosition(long position)
        {
            try
            {
                string result = ParentDevice.SendAndReceive($"mot{ID + 1}.setpos {position}");
                // The card must confirm with "ok"; any other reply is turned into an exception so
                // that it is logged and false is returned. SetPowerOff and Stop follow the same
                // rule.
                if (!result.Contains("ok")) throw new Exception("failed set current position");

                return true;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.DeviceMotor.SetCurrentPosition(): " + ex.Message);
                return false;
            }
        }

        public bool SetPowerOff()
        {
            try
            {
                string result = ParentDevice.SendAndReceive($"mot{ID + 1}.off");
                if (!result.Contains("ok")) throw new Exception("failed set power");

                return true;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.DeviceMotor.SetPower(): " + ex.Message);
                return false;
            }
        }
        public virtual bool Home(bool waitForFinished = false)
        {
            try
            {
                // Execute the homing-command
                string result = ParentDevice.SendAndReceive($"mot{ID + 1}.home");
                // "ok" confirms only that homing has started; without waitForFinished, true is
                // returned as soon as the command is accepted.
                if (!result.Contains("ok")) throw new Exception("failed start homing");

                // counter counts failed state reads. Setting it above the loop limit is how a
                // finished motor ends the wait.
                int counter = 0;
                if (waitForFinished)
                {
                    // wait until homing is finished, giving up after repeated communication errors
                    while (counter < 5)
                    {
                        // Each pass waits 100 ms and then polls. Successful reads are not counted,
                        // so the loop runs for as long as the motor reports homing or moving. Five
                        // failed reads, taking at least 500 ms of polling, end the wait early, and
                        // true is returned in both cases.
                        System.Threading.Thread.Sleep(100);
                        MotorState? state = GetState();
                        if (state == null) counter++; // Error in communication
                        else if (!state.Value.IsHoming && !state.Value.IsMoving) // no error and homing is finished
                        {
                            counter = 10;
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.DeviceMotor.Home(): " + ex.Message);
                return false;
            }
        }

        public bool Move(long steps, bool waitForFinished = false)
        {
            try
            {
                // Execute the move-command
                string result = ParentDevice.SendAndReceive($"mot{ID + 1}.move {steps}");
                if (!result.Contains("ok")) throw new Exception("failed start moving");

                int counter = 0;
                
                if (waitForFinished)
                {
                    // wait until moving is finished, giving up after repeated communication errors
                    while (counter < 5)
                    {
                        // The polling works as in Home, but here completion depends on IsMoving
                        // alone.
                        System.Threading.Thread.Sleep(100);
                        MotorState? state = GetState();
                        if (state == null) counter++; // Error in communication
                        else if (!state.Value.IsMoving) // no error and moving is finished
                        {
                            counter = 10;
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.DeviceMotor.Move(): " + ex.Message);
                return false;
            }
        }
        public bool MoveTo(long position, bool waitForFinished = false)
        {
            try
            {
                // Execute the move-command
                string result = ParentDevice.SendAndReceive($"mot{ID + 1}.pos {position}");
                if (!result.Contains("ok")) throw new Exception("failed start moving");

                int counter = 0;

                
                if (waitForFinished)
                {
                    // wait until moving is finished, giving up after repeated communication errors
                    while (counter < 10)
                    {
                        // MoveTo allows ten failed state reads instead of five, so it stops
                        // waiting after at least one second of failed polling.
                        System.Threading.Thread.Sleep(100);
                        MotorState? state = GetState();
                        if (state == null) counter++; // Error in communication
                        else if (!state.Value.IsMoving) // no error and moving is finished
                        {
                            counter = 20;
                        }
                    }
                }
                return true;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.DeviceMotor.Move(): " + ex.Message);
                return false;
            }
        }
        public bool Stop()
        {
            try
            {
                string result = ParentDevice.SendAndReceive($"mot{ID + 1}.stop");
                if (!result.Contains("ok")) throw new Exception("failed command 'stop'");

                return true;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.DeviceMotor.Stop(): " + ex.Message);
                return false;
            }
        }
        public eLockResult Lock()
        {
            try
            {
                // Lock and Unlock check the card's lock flag, which DeviceMotorCard.Readout sets
                // from the first motor's GetLockID. GetLockID checks the board's flag instead, so
                // it can run before the card flag has been set.
                if (!ParentDevice.IsLockFeatureAvailable) return eLockResult.NotImplemented;

                string result = ParentDevice.SendAndReceive($"mot{ID + 1}.lock {ParentDevice.parentBoard.LockByte}", 3000);
                // "ok" wins over "failed"; a reply with neither throws and is reported as
                // NotImplemented. Unlike in Mirror and Laser, LastErrorMessage is not touched
                // here.
                if (result.ToLower().Contains("ok")) return eLockResult.OK;
                if (result.ToLower().Contains("failed")) return eLockResult.Failed;
                throw new Exception("not implemented");
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.Motor.Lock(): " + ex.Message);
                return eLockResult.NotImplemented;
            }
        }
        public eLockResult Unlock()
        {
            try
            {
                if (!ParentDevice.IsLockFeatureAvailable) return eLockResult.NotImplemented;

                string result = ParentDevice.SendAndReceive($"mot{ID + 1}.unlock {ParentDevice.parentBoard.LockByte}", 3000);
                if (result.ToLower().Contains("ok")) return eLockResult.OK;
                if (result.ToLower().Contains("failed")) return eLockResult.Failed;

                throw new Exception("not implemented");
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.Motor.Unlock(): " + ex.Message);
                return eLockResult.NotImplemented;
            }
        }
        public int GetLockID()
        {
            try
            {
                if (!ParentDevice.parentBoard.IsLockFeatureAvailable) return -1;

                string result = ParentDevice.SendAndReceive ($"mot{ID + 1}.lock?", 3000);
                // A reply that contains "ok" and has exactly two space-separated words returns the
                // first as the lock ID, so "4 ok" gives 4. Anything else gives -1.
                if (result.ToLower().Contains("ok"))
                {
                    var resultParts = result.Split(' ');
                    if (resultParts.Length == 2)
                    {
                        return int.Parse(resultParts[0]);
                    }
                }

                return -1;
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.Motor.GetLockID(): " + ex.Message);
                return -1;
            }
        }
    }
}
