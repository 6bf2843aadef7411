/*
 * Wraps one motor channel of a motor card and turns each operation into a text command sent
 * through the parent card's SendAndReceive, then parses the reply. Every command carries the
 * one-based channel number built from the zero-based ID, so ID 0 talks to "mot1". Most methods
 * catch any exception, log it with Logfile.AddString and return a neutral value such as false,
 * null, an empty string, Disabled or -1 instead of throwing. The movement methods can poll
 * GetState every 100 ms until the card reports the motor idle. Subclasses extend Home, GetPosition
 * and the pair of settings-file methods.
 */
using BRARARIO.Hardware.PowerBoard.Classes;
using System;
using System.Threading;

namespace BRARARIO.Hardware.PowerBoard.Devices
{
    public class Motor
    {
        /// <summary>
        /// Zero-based channel index; every command and file name adds one to it, so ID 2 becomes
        /// "mot3".
        /// </summary>
        public int ID = 0;
        /// <summary>
        /// Card that carries the command exchange; every device call goes through it, so it must be
        /// set before any of them.
        /// </summary>
        public DeviceMotorCard ParentDevice;

        public string LastErrorMessage = "";


        /// <summary>
        /// Leaves ParentDevice null; the subclass constructors chain here implicitly and then
        /// assign ID, ParentDevice and a fresh MotorParams themselves.
        /// </summary>
        public Motor()
        {
            Parameters = new MotorParams();
        }
        public Motor(DeviceMotorCard parentDevice, int motIndex)
        {
            ID = motIndex;
            ParentDevice = parentDevice;
            Parameters = new MotorParams();
        }

        public string Name { get; set; }
        public MotorParams Parameters { get; set; }


        /// <summary>
        /// Example: card ID 4 and motor ID 0 give "dev4;motor1". There is no try block here, so a
        /// null ParentDevice throws to the caller.
        /// </summary>
        public string GetCompleteID()
        {
            return (string.Format("dev{0};motor{1}", ParentDevice.ID, ID + 1));
        }

        /// <summary>
        /// Uses the same numbering as GetCompleteID, e.g. "dev4_motor1.settings"; the subclasses
        /// pass this name to Board's settings helpers.
        /// </summary>
        internal string GetSettingsFilename()
        {
            string name = string.Format("dev{0}_motor{1}.settings", ParentDevice.ID, ID + 1);
            return (name);
        }

        /// <summary>
        /// A plain motor has no extra settings file, so both persistence hooks report false until a
        /// subclass overrides them.
        /// </summary>
        public virtual bool WriteSettingsToFile()
        {
            return (false);
        }

        public virtual bool LoadSettingsFromFile()
        {
            return (false);
        }


        /// <summary>
        /// Refreshes Name from the card first, then fills the shared Parameters object under the
        /// "motN" prefix. On failure it logs and returns a new default MotorParams, while the
        /// Parameters property keeps whatever the failed read left in it.
        /// </summary>
        public MotorParams ReadParameters()
        {
            Name = GetName();

            try
            {
                if (Parameters.ReadParameters(ParentDevice, string.Format("mot{0}", ID + 1)) == false)
                    throw (new Exception(string.Format("Read Parameters with ID '{0}' failed", ID)));

                return (Parameters);
            }
            catch (Exception ex)
            {

                Logfile.AddString("PowerBoard.DeviceMotor.ReadParameters(): " + ex.Message);
                return (new MotorParams());
            }
        }

        /// <summary>
        /// Pushes the current Parameters to the card under the same prefix used for reading; any
        /// failure is logged and becomes false.
        /// </summary>
        public bool SaveParameters()
        {
            try
            {
                if (Parameters.SaveParameters(ParentDevice, string.Format("mot{0}", ID + 1)) == false)
                    throw (new Exception(string.Format("Save Parameters with ID '{0}' failed", ID)));

                return (true);
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.DeviceMotor.SaveParameters(): " + ex.Message);
                return (false);
            }
        }

        /// <summary>
        /// Maps the text after the first '=' through MotorParams.GetMotorTypeByString; an answer
        /// without '=' makes parts[1] throw, which is logged and reported as Disabled.
        /// </summary>
        public MotorType GetMotorType()
        {
            try
            {
                string answer = ParentDevice.SendAndReceive(string.Format("mot{0}.type ?", ID + 1));
                string[] parts = answer.Split('=');

                return (MotorParams.GetMotorTypeByString(parts[1]));
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.DeviceMotor.GetMotorType(): " + ex.Message);
                return (MotorType.Disabled);
            }
        }

        /// <summary>
        /// Returns the raw answer unchanged, or an empty string when the exchange throws.
        /// </summary>
        public string GetName()
        {
            try
            {
                string answer = ParentDevice.SendAndReceive(string.Format("mot{0}.name ?", ID + 1));

                return (answer);
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.DeviceMotor.GetName(): " + ex.Message);
                return ("");
            }
        }

        /// <summary>
        /// The cached Name changes only after the card answers with text containing "ok", so a
        /// rejected rename leaves the local value as it was.
        /// </summary>
        public bool SetName(string name)
        {
            try
            {
                string answer = ParentDevice.SendAndReceive(string.Format("mot{0}.name={1}", ID + 1, name));
                if (!answer.Contains("ok")) throw (new Exception("failed set name"));
                Name = name;

                return (true);
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.DeviceMotor.SetName(): " + ex.Message);
                return (false);
            }
        }

        /// <summary>
        /// Returns null instead of a state when the exchange or the integer parse fails; the wait
        /// loops in Home, Move and MoveTo count these nulls.
        /// </summary>
        public MotorState? GetState()
        {
            try
            {
                ParentDevice.DiscardInBuffer(); //take out all pending messages first!

                string answer = ParentDevice.SendAndReceive(string.Format("mot{0}.stat?", ID + 1));

                int stateNumber = int.Parse(answer); //read answer as byte to check bits of state
                // Bit 0 is homed, bit 1 homing, bit 2 moving; for example 5 (0b101) reads as homed
                // and moving but not homing.
                MotorState state = new MotorState
                {
                    IsHomed = ((stateNumber & 0b01) != 0),
                    IsHoming = ((stateNumber & 0b10) != 0),
                    IsMoving = ((stateNumber & 0b100) != 0)
                };
                return (state);
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.DeviceMotor.GetState(): " + ex.Message);
                return (null);
            }
        }

        /// <summary>
        /// Expects the home switch character first and the max switch second; an answer shorter
        /// than two characters throws and returns false, possibly after limitHome has already been
        /// set.
        /// </summary>
        public bool GetLimits(ref bool limitHome, ref bool limitMax)
        {
            try
            {
                string answer = ParentDevice.SendAndReceive(string.Format("mot{0}.pins?", ID + 1));
                char[] chars = answer.ToCharArray();
                // The active level depends on SwitchEnable: with 1 a '0' character counts as
                // triggered, with any other value a '1' does.
                char activeVal = (Parameters.SwitchEnable == 1) ? '0' : '1';

                limitHome = (chars[0] == activeVal);
                limitMax = (chars[1] == activeVal);

                return (true);
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.DeviceMotor.GetLimits(): " + ex.Message);
                return (false);
            }
        }

        /// <summary>
        /// Parses the integer after the first '=' and widens it to double, so an answer ending
        /// "=1200" gives 1200.0; subclasses may rescale the result. Null on any failure.
        /// </summary>
        public virtual double? GetPosition()
        {
            try
            {
                string answer = ParentDevice.SendAndReceive(string.Format("mot{0}.pos ?", ID + 1));
                string[] parts = answer.Split('=');

                long position = long.Parse(parts[1]);

                double position2 = position;
                return (position2);
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.DeviceMotor.GetPosition(): " + ex.Message);
                return (null);
            }
        }

        public bool SetCurrentPosition(long position)
        {
            try
            {
                string answer = ParentDevice.SendAndReceive(string.Format("mot{0}.setpos {1}", ID + 1, position));
                if (!answer.Contains("ok")) throw (new Exception("failed set current position"));

                return (true);
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.DeviceMotor.SetCurrentPosition(): " + ex.Message);
                return (false);
            }
        }

        public bool SetPowerOff()
        {
            try
            {
                string answer = ParentDevice.SendAndReceive(string.Format("mot{0}.off", ID + 1));
                if (!answer.Contains("ok")) throw (new Exception("failed set power"));

                return (true);
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.DeviceMotor.SetPower(): " + ex.Message);
                return (false);
            }
        }

        /// <summary>
        /// Returns true as soon as the card accepts the command; waiting, when requested, does not
        /// change the return value.
        /// </summary>
        public virtual bool Home(bool waitForFinished = false)
        {
            try
            {
                string answer = ParentDevice.SendAndReceive(string.Format("mot{0}.home", ID + 1));
                if (!answer.Contains("ok")) throw (new Exception("failed start homing"));

                // The counter advances only on failed status reads, and five of them end the wait;
                // a read showing neither homing nor moving jumps it to 10 and ends the wait at
                // once.
                int countWhile = 0;
                if (waitForFinished)
                {
                    while (countWhile < 5)
                    {
                        // Thread.Sleep blocks the calling thread for 100 ms between polls, so a
                        // waiting call holds that thread for the whole motion.
                        Thread.Sleep(100);
                        MotorState? state = GetState();
                        if (!state.HasValue) countWhile++;
                        if ((state.HasValue) && (!state.Value.IsHoming) && (!state.Value.IsMoving))
                        {
                            countWhile = 10;
                        }
                    }
                }

                return (true);
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.DeviceMotor.Home(): " + ex.Message);
                return (false);
            }
        }

        /// <summary>
        /// Relative move by a signed step count; unlike Home, the wait checks only IsMoving, and it
        /// also gives up after five failed status reads.
        /// </summary>
        public bool Move(long steps, bool waitForFinished = false)
        {
            try
            {
                string answer = ParentDevice.SendAndReceive(string.Format("mot{0}.move {1}", ID + 1, steps));
                if (!answer.Contains("ok")) throw (new Exception("failed start moving"));

                int countWhile = 0;
                if (waitForFinished)
                {
                    while (countWhile < 5)
                    {
                        Thread.Sleep(100);
                        MotorState? state = GetState();
                        if (!state.HasValue) countWhile++;
                        if ((state.HasValue) && (!state.Value.IsMoving))
                        {
                            countWhile = 10;
                        }
                    }
                }

                return (true);
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.DeviceMotor.Move(): " + ex.Message);
                return (false);
            }


        }

        /// <summary>
        /// Absolute move through the "pos" command, the same one GetPosition queries with "?"; its
        /// wait tolerates ten failed status reads instead of five.
        /// </summary>
        public bool MoveTo(long position, bool waitForFinished = false)
        {
            try
            {
                string answer = ParentDevice.SendAndReceive(string.Format("mot{0}.pos {1}", ID + 1, position));
                if (!answer.Contains("ok")) throw (new Exception("failed start moving"));

                int countWhile = 0;
                if (waitForFinished)
                {
                    while (countWhile < 10)
                    {
                        Thread.Sleep(100);
                        MotorState? state = GetState();
                        if (!state.HasValue) countWhile++;
                        if ((state.HasValue) && (!state.Value.IsMoving))
                        {
                            countWhile = 20;
                        }
                    }
                }

                return (true);
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.DeviceMotor.Move(): " + ex.Message);
                return (false);
            }
        }

        public bool Stop()
        {
            try
            {
                string answer = ParentDevice.SendAndReceive(string.Format("mot{0}.stop", ID + 1));
                if (!answer.Contains("ok")) throw (new Exception("failed command 'stop'"));

                return (true);
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.DeviceMotor.Stop(): " + ex.Message);
                return (false);
            }
        }

        /// <summary>
        /// The answer is matched in lower case: "ok" gives OK and "failed" gives Failed.
        /// NotImplemented covers a card without the lock feature, an unrecognised answer and any
        /// exception alike. The board's LockByte travels with the command.
        /// </summary>
        public eLockResult Lock()
        {
            try
            {
                if (ParentDevice.IsLockFeatureAvailable == false) return (eLockResult.NotImplemented);

                string answer = ParentDevice.SendAndReceive(string.Format("mot{0}.lock {1}", ID + 1, ParentDevice.parentBoard.LockByte), 3000);
                if (answer.ToLower().Contains("ok")) return (eLockResult.OK);
                if (answer.ToLower().Contains("failed")) return (eLockResult.Failed);

                throw (new Exception("not implemented"));
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.Motor.Lock(): " + ex.Message);
                return (eLockResult.NotImplemented);
            }
        }

        /// <summary>
        /// Mirror of Lock using "unlock" and the same LockByte, with results mapped the same way.
        /// </summary>
        public eLockResult Unlock()
        {
            try
            {
                if (ParentDevice.IsLockFeatureAvailable == false) return (eLockResult.NotImplemented);

                string answer = ParentDevice.SendAndReceive(string.Format("mot{0}.unlock {1}", ID + 1, ParentDevice.parentBoard.LockByte), 3000);
                if (answer.ToLower().Contains("ok")) return (eLockResult.OK);
                if (answer.ToLower().Contains("failed")) return (eLockResult.Failed);

                throw (new Exception("not implemented"));
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.Motor.Unlock(): " + ex.Message);
                return (eLockResult.NotImplemented);
            }
        }

        /// <summary>
        /// Reports the lock holder's ID, or -1 when the feature is absent, the answer lacks "ok",
        /// the answer does not split into exactly two space-separated parts, or anything throws.
        /// For example, an answer "3 ok" yields 3.
        /// </summary>
        public int GetLockID()
        {
            try
            {
                if (ParentDevice.parentBoard.IsLockFeatureAvailable == false) return (-1);

                string answer = ParentDevice.SendAndReceive(string.Format("mot{0}.lock?", ID + 1), 3000);
                if (answer.ToLower().Contains("ok"))
                {
                    var parts = answer.Split(' ');
                    if (parts.Length == 2)
                    {
                        return (int.Parse(parts[0]));
                    }
                }

                return (-1);
            }
            catch (Exception ex)
            {
                Logfile.AddString("PowerBoard.Motor.GetLockID(): " + ex.Message);
                return (-1);
            }
        }
    }
}
