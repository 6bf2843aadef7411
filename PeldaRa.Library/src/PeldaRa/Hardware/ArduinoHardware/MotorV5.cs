/*
 * Implements a motor driven entirely by text commands over the parent's Port, each command
 * prefixed with "motN." where N is the one-based motor number. Reads split the reply on '=' and
 * parse the last piece. Writes count as successful when the reply contains "ok", checked
 * case-insensitively. Polarizer moves convert angles to steps using the device's steps per
 * revolution, cached after the first successful read and 1200 when the device returns none. They
 * also add an offset that is chosen per light source on the UI dispatcher. Enable, Disable and the
 * filter-wheel members do no device work.
 */
using System;

using System.IO.Ports;
using System.Windows;

using PeldaRa.Library;

namespace PeldaRa.Hardware.ArduinoHardware
{
    public class MotorV5 : Motor
    {
        private string resultString = "";

        public MotorV5() : base() { }

        /// <summary>
        /// Sets the parent whose Port carries every command and builds the prefix. Example: number
        /// 0 gives "mot1.", so a position query becomes "mot1.pos ?". Name starts empty.
        /// </summary>
        public MotorV5(MotorControl parent2, int number)
        {
            parent = parent2;
            motorNumber = number;
            motorString = "mot" + (number + 1) + ".";

            Name = "";
        }

        /// <summary>
        /// Sends nothing to the device and always reports success; Disable below behaves the same
        /// way.
        /// </summary>
        public override bool Enable()
        {
            // Do nothing
            return true;
        }

        public override bool Disable()
        {
            // Do nothing
            return true;
        }

        /// <summary>
        /// Returns null when the port is missing or closed, or when the reply cannot be read as a
        /// number.
        /// </summary>
        public override int? ReadStepsPerRevolution()
        {
            string result = "";

            if (parent.Port == null || !parent.Port.IsOpen)
                return null;

            result = parent.Port.Command(motorString + "spr ?", "\r", 1000, 50);

            // Only the last '='-separated piece is parsed, so both "mot1.spr=1200" and a bare
            // "1200" give 1200. int.TryParse accepts leading and trailing white space such as a
            // line end, but any other extra text makes it fail and the method returns null.
            string[] results = result.Split('=');
            if (int.TryParse(results[results.Length - 1], out int res))
                return res;
            else
                return null;
        }

        /// <summary>
        /// Uses the same query-and-parse pattern as ReadStepsPerRevolution, with the "offset ?"
        /// command.
        /// </summary>
        public override int? ReadOffset()
        {
            string result = "";

            if (parent.Port == null || !parent.Port.IsOpen)
                return null;

            result = parent.Port.Command(motorString + "offset ?", "\r", 1000, 50);

            string[] results = result.Split('=');
            if (int.TryParse(results[results.Length - 1], out int res))
                return res;
            else
                return null;
        }

        /// <summary>
        /// The success test lower-cases the reply first, so "OK" and "ok" both count.
        /// </summary>
        public override bool SetOffset(int offset)
        {
            string result = "";

            if (parent.Port == null || !parent.Port.IsOpen)
                return false;

            result = parent.Port.Command(motorString + "offset " + offset, "\r", 500, 50);
            if (result.ToLower().Contains("ok"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Reads the current step position, parsed the same way as in ReadStepsPerRevolution.
        /// </summary>
        public override int? ReadPosition()
        {
            string result = "";

            if (parent.Port == null || !parent.Port.IsOpen)
                return null;

            result = parent.Port.Command(motorString + "pos ?", "\r", 1000, 50);

            string[] results = result.Split('=');
            if (int.TryParse(results[results.Length - 1], out int res))
                return res;
            else
                return null;
        }

        /// <summary>
        /// This motor has no filter wheel: both outputs are set to 0 and false is returned. The
        /// SetFilterWheelPosition overloads below also return false without sending anything.
        /// </summary>
        public override bool ReadFilterPosition(ref int pos1, ref int pos2)
        {
            pos1 = 0;
            pos2 = 0;
            return false;
        }

        public override bool SetFilterWheelPosition(int position, int? position2 = null)
        {
            return false;
        }

        public override bool SetFilterWheelPosition(eFilterWheelPath path, int position, int? position2)
        {
            return false;
        }

        /// <summary>
        /// Waits for the move reply, then always sends "off" regardless of the outcome. The reply
        /// to "off" is ignored; only the move reply decides the result.
        /// </summary>
        public override bool SetPosition(int position)
        {
            string result = "";
            bool success = false;

            if (parent.Port == null || !parent.Port.IsOpen)
                return false;

            result = parent.Port.Command(motorString + "pos " + position, "\r", 120000, 50);
            if (result.ToLower().Contains("ok")) success = true;
            else success = false;

            result = parent.Port.Command(motorString + "off", "\r", 1000, 50);

            return success;
        }

        /// <summary>
        /// Sends "here" with the given step count unchanged and reports whether the reply contains
        /// "ok".
        /// </summary>
        public override bool Here(int position)
        {
            string result = "";

            if (parent.Port == null || !parent.Port.IsOpen)
                return false;

            result = parent.Port.Command(motorString + "here " + position, "\r", 500, 50);
            if (result.ToLower().Contains("ok"))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Moves to an angle in degrees. The target step is (int)((angle + offset) / 360 *
        /// stepsPerRevolution), truncated toward zero. Example: angle 45, offset 5 and 1200 steps
        /// gives 50 / 360 * 1200 = 166.67, sent as "pos 166".
        /// </summary>
        public override bool SetPolarizerPosition(double angle)
        {
            string result = "";

            if (parent.Port == null || !parent.Port.IsOpen)
                return false;

            // Steps per revolution is read from the device once and then kept. If the read gives
            // null, it is retried on the next call and 1200 is used in the meantime.
            if (StepsPerRevolution == null)
                StepsPerRevolution = ReadStepsPerRevolution();

            // The offset starts as the motor's own value and is replaced by the per-light-source
            // value only inside the dispatcher call below.
            double offset = Offset;
            // Invoke runs the lambda synchronously on the UI dispatcher, so offset is final before
            // the command is built. When the acquisition window is hidden, the deliberate throw
            // lands in the catch, which keeps Offset; any failure in the lookup chain does the
            // same.
            Application.Current.Dispatcher.Invoke
            (
                new Action(() =>
                {
                    try
                    {
                        // If the acquisition windows is visible, then get the offset from polarizer
                        // of the selected laser type
                        if (!Global.application.Acquisition.IsAcquisitionWindowVisible)
                            throw new Exception();
                        // Follows the chain active setup name → setup → light source. The light
                        // source's GUID selects an entry in PolarizerOffsets, and
                        // GetPolarizerOffset itself falls back to Offset when no entry matches.
                        Setup.Setup s = Setup.Setup.ByName(Global.application.ApplicationSettings.Settings.General.ActiveSetup);
                        LightSource.LightSource ls = LightSource.LightSource.ByName(s.LightSource);
                        offset = GetPolarizerOffset(ls.GUID.ToString());
                    }
                    catch (Exception)
                    {
                        offset = Offset;
                    }
                }
            ));

            if (StepsPerRevolution != null)
                result = parent.Port.Command(motorString + "pos " + (int)(((angle + offset) / 360.0) * StepsPerRevolution), "\r", 60000, 50);
            else
                result = parent.Port.Command(motorString + "pos " + (int)(((angle + offset) / 360.0) * 1200), "\r", 60000, 50);

            if (result.ToLower().Contains("ok"))
            {
                return true;
            }
            else
            {
                // A reply without "ok" is posted to the user interface as a timeout message before
                // the method returns false.
                Global.application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error,
                    "Polarizer-Timeout", "No response in communication after movement", "SetPolarizerPosition(double angle)");
                return false;
            }
        }

        /// <summary>
        /// Inverse of SetPolarizerPosition: angle = position / stepsPerRevolution * 360 - offset,
        /// with the offset chosen the same way. Example: 166 steps, 1200 steps per revolution and
        /// offset 5 give 49.8 - 5 = 44.8. The 0.2 degree gap from 45 comes from the truncation done
        /// when moving.
        /// </summary>
        public override double? GetPolarizerPosition()
        {
            int? pos = ReadPosition();
            // An unreadable position returns null before any offset lookup or UI-thread call.
            if (pos == null)
                return null;
            double offset = Offset;
            Application.Current.Dispatcher.Invoke
            (
                new Action(() =>
                {
                    try
                    {
                        // If the acquisition windows is visible, then get the offset from polarizer
                        // of the selected laser type
                        if (!Global.application.Acquisition.IsAcquisitionWindowVisible)
                            throw new Exception();
                        Setup.Setup s = Setup.Setup.ByName(Global.application.ApplicationSettings.Settings.General.ActiveSetup);
                        LightSource.LightSource ls = LightSource.LightSource.ByName(s.LightSource);
                        offset = GetPolarizerOffset(ls.GUID.ToString());
                    }
                    catch (Exception)
                    {
                        offset = Offset;
                    }
                }
            ));

            if (StepsPerRevolution == null)
                StepsPerRevolution = ReadStepsPerRevolution();

            if (StepsPerRevolution == null) // Control sends no steps per revolution; use default v5 steps per revolution
                return ((pos.Value / 1200.0) * 360.0) - offset;
            else
                return ((pos.Value / (double)StepsPerRevolution) * 360.0) - offset;
        }

        /// <summary>
        /// Updates the first entry whose LaserGuid matches and returns; otherwise it appends a new
        /// entry, so repeated calls for one GUID keep a single entry. GUIDs are compared as exact
        /// strings, so a different case or format counts as another laser.
        /// </summary>
        public override void SetPolarizerOffset(string laserGuid, double offset)
        {
            bool update = false;
            for (int i = 0; i < PolarizerOffsets.Count; i++)
            {
                if (PolarizerOffsets[i].LaserGuid == laserGuid)
                {
                    update = true;
                    PolarizerOffsets[i].Offset = offset;
                    return;
                }
            }

            if (!update)
            {
                PolarizerOffsets.Add(new PolarizerOffset { LaserGuid = laserGuid, Offset = offset });
            }
        }

        /// <summary>
        /// Returns the offset of the first matching entry. For an unknown GUID it returns the
        /// motor's general Offset, so callers always get a number.
        /// </summary>
        public override double GetPolarizerOffset(string laserGuid)
        {
            for (int i = 0; i < PolarizerOffsets.Count; i++)
            {
                if (PolarizerOffsets[i].LaserGuid == laserGuid)
                {
                    return PolarizerOffsets[i].Offset;
                }
            }
            return Offset;
        }

        /// <summary>
        /// Starts a move without waiting: pending input is discarded first, so a later read begins
        /// with this move's reply, and the command is only written. When position2 is given it
        /// becomes the target and position is ignored. A return of true means only that the line
        /// was written.
        /// </summary>
        public override bool StartMoveToPosition(int position, int? position2 = null)
        {
            if (parent.Port == null || !parent.Port.IsOpen)
                return false;

            parent.Port.DiscardInBuffer();
            resultString = "";

            if (position2 == null)
                parent.Port.WriteLine(motorString + "pos " + position);
            else
                parent.Port.WriteLine(motorString + "pos " + position2);

            return true;
        }

        /// <summary>
        /// Index 0 to 7 selects Position1 to Position8. An index outside that range, or a position
        /// not marked available, sends nothing, leaves result empty and returns false.
        /// </summary>
        public override bool SetStoredPosition(int index)
        {
            string result = "";

            if (parent.Port == null || !parent.Port.IsOpen)
                return false;

            switch (index)
            {
                case 0: if (Position1IsAvailable) result = parent.Port.Command(motorString + "pos " + Position1, "\r", 60000, 0);  break;
                case 1:if (Position2IsAvailable)    result = parent.Port.Command(motorString + "pos " + Position2, "\r", 60000, 0); break;
                case 2: if (Position3IsAvailable)   result = parent.Port.Command(motorString + "pos " + Position3, "\r", 60000, 0); break;
                case 3: if (Position4IsAvailable)   result = parent.Port.Command(motorString + "pos " + Position4, "\r", 60000, 0); break;
                case 4: if (Position5IsAvailable)   result = parent.Port.Command(motorString + "pos " + Position5, "\r", 60000, 0); break;
                case 5: if (Position6IsAvailable)   result = parent.Port.Command(motorString + "pos " + Position6, "\r", 60000, 0); break;
                case 6: if (Position7IsAvailable)   result = parent.Port.Command(motorString + "pos " + Position7, "\r", 60000, 0); break;
                case 7: if (Position8IsAvailable)   result = parent.Port.Command(motorString + "pos " + Position8, "\r", 60000, 0); break;
            }
            if (result.ToLower().Contains("ok")) return true;
            else return false;
        }

        /// <summary>
        /// With WaitForAnswer, the stop goes through Command and its reply is dropped. Without it,
        /// the line is only written and the call returns at once.
        /// </summary>
        public void Stop(bool WaitForAnswer = true)
        {
            if (parent.Port == null || !parent.Port.IsOpen)
                return;

            if (WaitForAnswer)
            {
                string result = parent.Port.Command(motorString + "stop", "\r", 200, 0);
            }
            else
                parent.Port.WriteLine(motorString + "stop");
        }

        public bool IsBusy()
        {
            string result = parent.Port.Command(motorString + "busy ?", "\r", 500, 0);
            // Busy is true when the reply contains the character '1' anywhere in its text.
            return result.Contains("1");
        }
    }
}
