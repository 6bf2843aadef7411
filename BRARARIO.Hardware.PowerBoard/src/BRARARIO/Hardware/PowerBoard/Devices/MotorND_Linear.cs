using BRARARIO.Hardware.PowerBoard.Classes;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BRARARIO.Hardware.PowerBoard.Devices
{
    /// <summary>
    /// One motor of a linear nd pair; the two motors share the same Name and are told apart by
    /// their motor type ND_Linear1 and ND_Linear2.
    /// </summary>
    public class MotorND_Linear : Motor
    {
        public MotorND_LinearSettings Settings = new MotorND_LinearSettings();

        /// <summary> input path for light </summary>
        public string UsedInput = "in 1";


        /// <summary>
        /// Park position used for nd 0; LoadSettingsFromFile replaces it with Settings.ND0Offset.
        /// </summary>
        private int zeroPosition = -6000; // -6000 corresponds to the distance for ND4 flipped out


        /// <param name="motIndex">Index für Device Feature</param>
        public MotorND_Linear(DeviceMotorCard parentDevice, int motIndex)
        {
            ID = motIndex;
            ParentDevice = parentDevice;
            Parameters = new MotorParams();
        }

        /// <summary> Write Setting to File </summary>
        public override bool WriteSettingsToFile()
        {
            return Board.WriteSettingsToFile(GetSettingsFilename(), this.Settings);
        }

        /// <summary> Load Setting from file to Settings</summary>
        public override bool LoadSettingsFromFile()
        {
            Settings = Board.LoadSettingsFromFile<MotorND_LinearSettings>(GetSettingsFilename());
            if (Settings == null)
            {
                Settings = new MotorND_LinearSettings();
                return false;
            }

            // Zero is treated as unset in the file, so a stored offset of exactly 0 cannot be
            // kept.
            if (Settings.ND0Offset == 0)
                Settings.ND0Offset = -6000;

            zeroPosition = Settings.ND0Offset;
            return true;
        }

        /// <summary> Search for the motors 1 and 2 of the nd pair </summary>
        /// <returns> true = both motors found, false = error </returns>
        public bool GetBothMotors(ref MotorND_Linear motor1, ref MotorND_Linear motor2)
        {
            try
            {
                List<Motor> list = this.ParentDevice.parentBoard.GetMotorsByName(this.Name);
                // Exactly two motors with this name are needed, one of each type, in either order;
                // any other set fails.
                if (list.Count == 2)
                {
                    if (list[0].Parameters.GetMotorType() == MotorType.ND_Linear1 && list[1].Parameters.GetMotorType() == MotorType.ND_Linear2)
                    {
                        motor1 = list[0] as MotorND_Linear;
                        motor2 = list[1] as MotorND_Linear;
                    }
                    else if (list[0].Parameters.GetMotorType() == MotorType.ND_Linear2 && list[1].Parameters.GetMotorType() == MotorType.ND_Linear1)
                    {
                        motor1 = list[1] as MotorND_Linear;
                        motor2 = list[0] as MotorND_Linear;
                    }
                    else
                        return false;

                    return true;
                }

                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary> calculating nd value by position </summary>
        /// <returns>nd value, or NaN on error</returns>
        public double GetCurrentNDvalue()
        {
            MotorND_Linear mot1 = null;
            MotorND_Linear mot2 = null;

            if (!GetBothMotors(ref mot1, ref mot2))
                return double.NaN;


            double? pos1 = mot1.GetPosition();
            double? pos2 = mot2.GetPosition();
            if (pos1 == null || pos2 == null)
                return double.NaN;


            if (UsedInput == "in 1")
            {
                //correct ND offset
                pos1 = pos1 - Settings.Path1Offset;
                pos2 = pos2 - Settings.Path1Offset;
            }
            else if (UsedInput == "in 2")
            {
                //correct ND offset
                pos1 = pos1 - Settings.Path2Offset;
                pos2 = pos2 - Settings.Path2Offset;
            }


            double ndA = CalcNDValueByMotorPosition(pos1.Value);
            // Positions below zero lie in the park range and count as nd 0.
            if (pos1 < 0d)
                ndA = 0;

            double ndB = CalcNDValueByMotorPosition(pos2.Value);
            if (pos2 < 0d)
                ndB = 0;

            double ret = ndA + ndB;
            return ret;
        }

        /// <summary> Homing </summary>
        /// <returns> true = success, false = error </returns>
        public bool HomeComplete(bool waitForFinished = false)
        {
            try
            {
                MotorND_Linear mot1 = null;
                MotorND_Linear mot2 = null;

                if (GetBothMotors(ref mot1, ref mot2))
                {
                    // The second Home call is sent only after the first returns, so with
                    // waitForFinished the two motors home one after the other.
                    mot1.Home(waitForFinished);
                    mot2.Home(waitForFinished);
                }
                else
                    return false;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary> Moves both motors to the total nd value </summary>
        /// <param name="ndValue">total nd value</param>
        /// <param name="waitForFinished" >true = blocking, false = non-blocking </param>
        /// <returns> true = success, false = error </returns>
        public bool MoveToTotalNDvalue(double ndValue, bool waitForFinished = false)
        {
            try
            {
                MotorND_Linear mot1 = null;
                MotorND_Linear mot2 = null;

                if (GetBothMotors(ref mot1, ref mot2))
                {
                    int pos1 = 0;
                    int pos2 = 0;

                    if (CalcMotorPositionsByNDValue(ndValue, ref pos1, ref pos2))
                    {
                        if (UsedInput == "in 1")
                        {
                            //correct ND offset
                            pos1 += Settings.Path1Offset;
                            pos2 += Settings.Path1Offset;
                        }
                        else if (UsedInput == "in 2")
                        {
                            //correct ND offset
                            pos1 += Settings.Path2Offset;
                            pos2 += Settings.Path2Offset;
                        }

                        mot1.MoveTo(pos1, waitForFinished);
                        mot2.MoveTo(pos2, waitForFinished);
                    }
                    else
                        return false;
                }
                else
                    return false;

                // Returns true only after both motors have been sent to their positions.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary> Stop both motors, using "hard stop" of the loaded settings values </summary>
        /// <returns> true = success, false = error</returns>
        public bool StopComplete()
        {
            try
            {
                MotorND_Linear mot1 = null;
                MotorND_Linear mot2 = null;

                if (GetBothMotors(ref mot1, ref mot2))
                {
                    mot1.Stop();
                    mot2.Stop();
                }
                else
                    return false;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }




        /// <summary>  converts the NDValue to steps for both nd motors  </summary>
        private bool CalcMotorPositionsByNDValue(double NDValue, ref int p1, ref int p2)
        {
            switch (Settings.Type)
            {
                case MotorND_LinearType.Linear:
                    //linear: 0 ... 4

                    double posA = NDValue;
                    double posB = 0.0;

                    // Motor 1 covers nd 0 to 4 and motor 2 takes the remainder, e.g. 5.5 gives 4
                    // on motor 1 and 1.5 on motor 2.
                    if (posA > 4.0)
                    {
                        posB = posA - 4;
                        posA = 4;
                    }

                    if (posA == 0d)
                        p1 = zeroPosition;
                    else
                        p1 = (int)(((posA - 0.04) / 3.96) * (double)Parameters.StepsPerRevolution);

                    if (posB == 0d)
                        p2 = zeroPosition;
                    else
                        p2 = (int)(((posB - 0.04) / 3.96) * (double)Parameters.StepsPerRevolution);

                    break;

                case MotorND_LinearType.Segments:

                    //segments
                    var combination = Settings.GetNearestCombinationByNDvalue(NDValue);
                    if (combination == null)
                        return false;

                    //-1  =  move to park position
                    int i1 = combination.Index1 - 1;
                    int i2 = combination.Index2 - 1;

                    if (i1 < 0)
                        p1 = zeroPosition;
                    else
                        p1 = (int)(Parameters.StepsPerRevolution / 9.0 * (double)i1);

                    if (i2 < 0)
                        p2 = zeroPosition;
                    else
                        p2 = (int)(Parameters.StepsPerRevolution / 9.0 * (double)i2);

                    break;
            }

            return true;
        }


        /// <summary>  converts the motor position(stepts) to nd value  </summary>
        /// <returns> nd value or double.nan on error</returns>
        public double CalcNDValueByMotorPosition(double motorPosition)
        {
            switch (Settings.Type)
            {
                case MotorND_LinearType.Linear:

                    //linear
                    {
                        // Inverse of the linear map: 0 steps gives 0.04 and a full revolution
                        // gives 4.0.
                        var p = (motorPosition / (double)Parameters.StepsPerRevolution) * 3.96 + 0.04;
                        return p;
                    }

                case MotorND_LinearType.Segments:
                    try
                    {
                        //segments
                        if (motorPosition < 0)
                            return 0;

                        // Inverse of the segment map, e.g. 2/9 of a revolution gives slot 3;
                        // rounding means a position a little short of a slot boundary reads as
                        // that slot.
                        int index = (int)Math.Round((motorPosition / (double)Parameters.StepsPerRevolution) * 9.0) + 1;

                        if (index < 0)
                            index = 0;

                        // Positions past the end of the table read as the last entry, which parses
                        // to NaN when it is "infinite".
                        if (index >= Settings.SegmentsFilterStrings.Length)
                            index = Settings.SegmentsFilterStrings.Length - 1;

                        var s = Settings.SegmentsFilterStrings[index];
                        var d = Settings.StringToDouble(s);
                        return d;
                    }
                    catch (Exception)
                    {
                        return double.NaN;
                    }

            }
            return double.NaN;
        }
    }
}
