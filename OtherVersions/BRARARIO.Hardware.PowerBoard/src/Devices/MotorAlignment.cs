/*
 * Adds pairing logic for alignment motors: one X and one Y motor on the board that share a name
 * are found together and driven as a unit. GetBothMotors resolves the pair by name and motor type,
 * and the homing, moving and stopping helpers act on X first, then Y, turning any failure into
 * false. Per-motor settings, a name and a HomeBeforeMoving flag, are kept in a file through
 * Board's helpers.
 */
using System;
using System.Collections.Generic;

namespace BRARARIO.Hardware.PowerBoard.Devices
{
    public class MotorAlignment : Motor  //a motor with extended function for positioning alignment motors
    {
        /// <summary>
        /// Replaced wholesale by LoadSettingsFromFile; its Name is the fallback pair name when the
        /// card reports none.
        /// </summary>
        public MotorAlignmentSettings Settings = new MotorAlignmentSettings();

        public MotorAlignment(DeviceMotorCard parentDevice, int motIndex)
        {
            ID = motIndex;
            ParentDevice = parentDevice;
            Parameters = new Classes.MotorParams();
        }

        public override bool WriteSettingsToFile()
        {
            return (Board.WriteSettingsToFile(GetSettingsFilename(), Settings));
        }

        /// <summary>
        /// A missing or unreadable file leaves fresh defaults in Settings and returns false, so
        /// Settings is not left null after this call.
        /// </summary>
        public override bool LoadSettingsFromFile()
        {
            Settings = Board.LoadSettingsFromFile<MotorAlignmentSettings>(GetSettingsFilename()); //load additional settings
            if (Settings == null)
            {
                Settings = new MotorAlignmentSettings();
                return (false);
            }

            return (true);
        }

        /// <summary>
        /// Needs exactly two motors under the name, one AlignX and one AlignY in either order; any
        /// other count or type mix returns false without touching the refs. A found motor that is
        /// not a MotorAlignment is cast to null, so callers then throw on it and report false.
        /// </summary>
        public bool GetBothMotors(ref MotorAlignment motorX, ref MotorAlignment motorY)
        {
            try
            {
                string name = Name; //take the name from the device
                if (string.IsNullOrEmpty(name)) name = Settings.Name; //and if it is not set take it from the settings file

                List<Motor> motors = ParentDevice.parentBoard.GetMotorsByName(name);
                if (motors.Count == 2)
                {
                    if (motors[0].Parameters.GetMotorType() == Classes.MotorType.AlignX && motors[1].Parameters.GetMotorType() == Classes.MotorType.AlignY)
                    {
                        motorX = motors[0] as MotorAlignment;
                        motorY = motors[1] as MotorAlignment;
                    }
                    else if (motors[0].Parameters.GetMotorType() == Classes.MotorType.AlignY && motors[1].Parameters.GetMotorType() == Classes.MotorType.AlignX)
                    {
                        motorX = motors[1] as MotorAlignment;
                        motorY = motors[0] as MotorAlignment;
                    }
                    else return (false);

                    return (true);
                }

                return (false);
            }
            catch (Exception)
            {
                return (false);
            }
        }

        /// <summary>
        /// Homes X and then Y; if X fails, Y is not started. With waitForFinished, X finishes
        /// before Y starts.
        /// </summary>
        public bool HomeComplete(bool waitForFinished = false)
        {
            try
            {
                MotorAlignment motorX = null;
                MotorAlignment motorY = null;

                if (GetBothMotors(ref motorX, ref motorY))
                {
                    if (motorX.Home(waitForFinished) == false) throw (new Exception());
                    if (motorY.Home(waitForFinished) == false) throw (new Exception());
                }
                else return (false);

                return (true);
            }
            catch (Exception)
            {
                return (false);
            }
        }

        /// <summary>
        /// Like homing and stopping, this returns false when the pair is not found and
        /// nothing moved.
        /// </summary>
        public bool MoveToPositions(long xPos, long yPos, bool waitForFinished = true)
        {
            // Waits by default, so X reaches xPos before Y is sent to yPos; a failed X move means
            // no Y move is sent.
            try
            {
                MotorAlignment motorX = null;
                MotorAlignment motorY = null;

                if (GetBothMotors(ref motorX, ref motorY))
                {
                    if (motorX.MoveTo(xPos, waitForFinished) == false) throw (new Exception());
                    if (motorY.MoveTo(yPos, waitForFinished) == false) throw (new Exception());
                }
                else return (false);

                return (true);
            }
            catch (Exception)
            {
                return (false);
            }
        }

        /// <summary>
        /// Stops X then Y; if stopping X fails, Y receives no stop command.
        /// </summary>
        public bool StopComplete()
        {
            try
            {
                MotorAlignment motorX = null;
                MotorAlignment motorY = null;

                if (GetBothMotors(ref motorX, ref motorY))
                {
                    if (motorX.Stop() == false) throw (new Exception());
                    if (motorY.Stop() == false) throw (new Exception());
                }
                else return (false);

                return (true);
            }
            catch (Exception)
            {
                return (false);
            }
        }

        /// <summary>
        /// Looks the pair up by Name alone, without the Settings fallback, and assigns each
        /// position by its motor type. A null position makes .Value throw and the method returns
        /// false, though a ref set before the throw keeps its new value.
        /// </summary>
        public bool GetPositions(ref long xPos, ref long yPos)
        {
            try
            {
                List<Motor> motors = ParentDevice.parentBoard.GetMotorsByName(Name);
                if (motors.Count == 2)
                {
                    foreach (Motor mot in motors)
                    {
                        switch (mot.Parameters.GetMotorType())
                        {
                            case Classes.MotorType.AlignX:
                                xPos = (long)mot.GetPosition().Value;
                                break;
                            case Classes.MotorType.AlignY:
                                yPos = (long)mot.GetPosition().Value;
                                break;
                        }
                    }
                }
                else return (false);

                return (true);
            }
            catch (Exception)
            {
                return (false);
            }
        }
    }

    /// <summary>
    /// Stored in the motor's settings file; the constructor sets only HomeBeforeMoving and leaves
    /// Name null.
    /// </summary>
    public class MotorAlignmentSettings
    {
        public MotorAlignmentSettings()
        {
            HomeBeforeMoving = false;
        }

        public string Name { get; set; }

        public bool HomeBeforeMoving { get; set; }
    }
}
