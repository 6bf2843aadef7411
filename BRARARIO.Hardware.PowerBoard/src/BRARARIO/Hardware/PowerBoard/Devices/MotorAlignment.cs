/*
 * Extends Motor for an alignment axis that works as one of a pair: an AlignX and an AlignY motor
 * on the same board share a name. The pair methods find the partner by that name and act on both
 * motors. Unlike the base class, each motor keeps MotorAlignmentSettings in its own file, and the
 * Name stored there is used when the device name is empty. The pair operations handle X first and
 * then Y and stop at the first failure, so Y is left alone when X fails.
 */
using BRARARIO.Hardware.PowerBoard.Classes;
using System;
using System.Collections.Generic;

namespace BRARARIO.Hardware.PowerBoard.Devices
{
    /// <summary>
    /// Class of a PowerBoard Motor
    /// </summary>
    public class MotorAlignment : Motor
    {
        #region Variable
        public MotorAlignmentSettings Settings = new MotorAlignmentSettings();
        #endregion

        // ----------------------------------------
        //  Constructor
        // ----------------------------------------

        #region Constructor

        public MotorAlignment(DeviceMotorCard parentDevice, int motIndex)
        {
            ID = motIndex;
            ParentDevice = parentDevice;
            // The implicit base constructor has already created a MotorParams; this line replaces
            // it with another new one.
            Parameters = new MotorParams();
        }

        #endregion

        /// <summary>
        /// Schreibt die Einstellungswerte in die Datei settings.motor
        /// </summary>
        public override bool WriteSettingsToFile()
        {
            return Board.WriteSettingsToFile(GetSettingsFilename(), Settings);
        }
        /// <summary>
        /// Liest die Einstellungsdaten für den Motor aus der datei settings.motor
        /// </summary>
        public override bool LoadSettingsFromFile()
        {
            // When the board loader returns null, defaults are put in place so Settings is never
            // null afterwards, and false signals that nothing was loaded.
            Settings = Board.LoadSettingsFromFile<MotorAlignmentSettings>(GetSettingsFilename());
            if (Settings == null)
            {
                Settings = new MotorAlignmentSettings();
                return false;
            }
            else return true;
        }
        // ----------------------------------------
        //  Metods
        // ----------------------------------------
        #region Methods

        public bool GetBothMotors(ref MotorAlignment motorX, ref MotorAlignment motorY)
        {
            try
            {
                // get motor name
                string motname = Name;
                if (string.IsNullOrEmpty(motname)) motname = Settings.Name;

                // The whole board is searched by name, and exactly two motors must carry this
                // name; one match, or three or more, gives false.
                List<Motor> resultList = ParentDevice.parentBoard.GetMotorsByName(motname);
                if (resultList.Count == 2)
                {
                    // check motor type
                    if (resultList[0].Parameters.GetMotorType() == MotorType.AlignX &&
                        resultList[1].Parameters.GetMotorType() == MotorType.AlignY)
                    {
                        // The types are taken from Parameters.GetMotorType, not from the device
                        // query Motor.GetMotorType. The two motors may be listed in either order,
                        // and two motors of the same axis give false. If a match is not a
                        // MotorAlignment, the as cast gives null, and the later call on it throws,
                        // which the callers' catch blocks turn into false.
                        motorX = resultList[0] as MotorAlignment;
                        motorY = resultList[1] as MotorAlignment;
                    }
                    else if (resultList[0].Parameters.GetMotorType() == MotorType.AlignY &&
                             resultList[1].Parameters.GetMotorType() == MotorType.AlignX)
                    {
                        motorX = resultList[1] as MotorAlignment;
                        motorY = resultList[0] as MotorAlignment;
                    }
                    else return false;  // missing motor
                    return true;        // found both motors
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public bool HomeComplete(bool waitForFinished = false)
        {
            try
            {
                MotorAlignment motorX = null;
                MotorAlignment motorY = null;
                if (GetBothMotors(ref motorX, ref motorY))
                {
                    // With waitForFinished, the X homing is awaited before Y starts; without it,
                    // both commands are sent back to back.
                    if (!motorX.Home(waitForFinished)) throw new Exception();
                    if (!motorY.Home(waitForFinished)) throw new Exception();
                }
                else return false;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public bool MoveToPositions(long xPos, long yPos, bool waitForFinished = true)
        {
            try
            {
                MotorAlignment motorX = null;
                MotorAlignment motorY = null;
                // When the pair is not found, nothing moves and false is returned, as in
                // HomeComplete and StopComplete.
                if (GetBothMotors(ref motorX, ref motorY))
                {
                    // waitForFinished defaults to true here, unlike in Motor.MoveTo, so by default
                    // each axis finishes moving before the next one starts.
                    if (!motorX.MoveTo(xPos, waitForFinished)) throw new Exception();
                    if (!motorY.MoveTo(yPos, waitForFinished)) throw new Exception();
                }
                else return false;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        public bool StopComplete()
        {
            try
            {
                MotorAlignment motorX = null;
                MotorAlignment motorY = null;
                if (GetBothMotors(ref motorX, ref motorY))
                {
                    // If X fails to stop, the exception skips the stop command for Y.
                    if (!motorX.Stop()) throw new Exception();
                    if (!motorY.Stop()) throw new Exception();
                }
                else return false;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }



        public bool GetPositions(ref long xPos, ref long yPos)
        {
            try
            {
                // get motors with the same name
                List<Motor> resultList = ParentDevice.parentBoard.GetMotorsByName(Name);
                // This lookup uses Name only, without the Settings.Name fallback that
                // GetBothMotors applies.
                if (resultList.Count == 2)
                {
                    foreach (Motor switchMotor in resultList)
                    {
                        // read actual position
                        switch (switchMotor.Parameters.GetMotorType())
                        {
                            case MotorType.AlignX:
                                // A null position from a failed read makes the cast throw, so the
                                // method returns false. A coordinate whose motor is neither AlignX
                                // nor AlignY keeps the value passed in.
                                xPos = (long)switchMotor.GetPosition();
                                break;
                            case MotorType.AlignY:
                                yPos = (long)switchMotor.GetPosition();
                                break;
                            default:
                                break;
                        }
                    }
                }
                else return false;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion


    }
}
