/*
 * Treats two linear ND-filter motors that share the same Name as one pair whose ND values add up.
 * Each pair-level call first finds the pair on the parent board through GetBothMotors, orders it
 * as ND_Linear1 then ND_Linear2, and then drives or reads both motors. Conversions between a total
 * ND value and two step positions use this instance's Settings.Type, Parameters.StepsPerRevolution
 * and zeroPosition for both motors. The path offset chosen by UsedInput is added when moving and
 * subtracted when reading.
 */
using System;
using System.Collections.Generic;

using BRARARIO.Hardware.PowerBoard.Classes;


namespace BRARARIO.Hardware.PowerBoard.Devices
{
    public class MotorND_Linear: Motor
    {
        public MotorND_LinearSettings Settings = new MotorND_LinearSettings();

        /// <summary>
        /// Only the exact strings "in 1" and "in 2" select Path1Offset or Path2Offset; any other
        /// value applies no path offset in either direction.
        /// </summary>
        public string UsedInput = "in 1";

        /// <summary>
        /// Step position used for ND zero on either motor. LoadSettingsFromFile replaces it with
        /// Settings.ND0Offset after a successful load; when no file loads, the current value stays.
        /// </summary>
        int zeroPosition = -6000; // offset that we have put into the motor

        public MotorND_Linear(DeviceMotorCard parentDevice, int motIndex)
        {
            ID = motIndex;
            ParentDevice = parentDevice;
            Parameters = new MotorParams();

        }

        public override bool WriteSettingsToFile()
        {
            return Board.WriteSettingsToFile(GetSettingsFilename(), Settings);
        }

        public override bool LoadSettingsFromFile()
        {
            Settings = Board.LoadSettingsFromFile<MotorND_LinearSettings>(GetSettingsFilename());
            if (Settings == null)
            {
                Settings = new MotorND_LinearSettings();
                return false;
            }
            else
            {
                // An offset of 0 read from file is treated as unset and replaced with -6000, so
                // step 0 itself can never act as the ND-zero position.
                if(Settings.ND0Offset == 0)
                    Settings.ND0Offset = -6000;
                zeroPosition = Settings.ND0Offset;
                return true;
            }
        }

        public bool GetBothMotors(ref MotorND_Linear motor1, ref MotorND_Linear motor2)
        {
            try
            {
                // Pairing works by name. Exactly two motors must carry this motor's Name, one of
                // type ND_Linear1 and one of type ND_Linear2, in either order. Anything else,
                // including an exception, returns false and leaves the ref arguments unchanged.
                List<Motor> res = ParentDevice.parentBoard.GetMotorsByName(this.Name);
                if (res.Count == 2)
                {
                    if (res[0].Parameters.GetMotorType() == MotorType.ND_Linear1 && res[1].Parameters.GetMotorType() == MotorType.ND_Linear2)
                    {
                        motor1 = res[0] as MotorND_Linear;
                        motor2 = res[1] as MotorND_Linear;
                    }
                    else if (res[0].Parameters.GetMotorType() == MotorType.ND_Linear2 && res[1].Parameters.GetMotorType() == MotorType.ND_Linear1)
                    {
                        motor1 = res[1] as MotorND_Linear;
                        motor2 = res[0] as MotorND_Linear;
                    }
                    else
                        return false;
                    return true;
                }
                else return false;
            }
            catch(Exception)
            {
                return false;
            }
        }

        public double GetCurrentNDvalue()
        {
            MotorND_Linear linear1 = null;
            MotorND_Linear linear2 = null;
            if(GetBothMotors(ref linear1, ref linear2))
            {
                // ab hier das eigentliche Lesen der Stellung
                var pos1Raw = linear1.GetPosition();
                var pos2Raw = linear2.GetPosition();
                if(pos1Raw != null && pos2Raw != null)
                {
                    var pos1 = pos1Raw;
                    var pos2 = pos2Raw;
                    // Subtracting the path offset undoes the offset that MoveToTotalNDvalue adds,
                    // so readings are relative to the selected path.
                    if (UsedInput == "in 1")
                    {
                        pos1 = pos1 - Settings.Path1Offset;
                        pos2 = pos2 - Settings.Path1Offset;
                    }
                    else if (UsedInput == "in 2")
                    {
                        pos1 = pos1 - Settings.Path2Offset;
                        pos2 = pos2 - Settings.Path2Offset;
                    }

                    double ndValue1 = CalcNDValueByMotorPosition((double)pos1);
                    // A position below zero, such as the default zeroPosition of -6000, counts as
                    // ND 0 on that motor in place of what the formula gives.
                    if (pos1 < 0)
                        ndValue1 = 0;

                    double ndValue2 = CalcNDValueByMotorPosition((double)pos2);
                    if (pos2 < 0)
                        ndValue2 = 0;

                    // Example, Linear type with 400 steps per revolution: positions 400 and 96
                    // give 4.0 and 0.9904, so the total is 4.9904.
                    double res = ndValue1 + ndValue2;
                    return res;
                }
                else
                    return double.NaN;
            }
            else
                return double.NaN;

        }


        public bool HomeComplete(bool waitForFinished = false)
        {
            try
            {
                MotorND_Linear linear1 = null;
                MotorND_Linear linear2 = null;

                if (GetBothMotors(ref linear1, ref linear2))
                {
                    linear1.Home(waitForFinished);
                    linear2.Home(waitForFinished);
                }
                else 
                    return false;
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }


        public bool MoveToTotalNDvalue(double ndValue, bool waitForFinished = false)
        {
            try
            {
                MotorND_Linear linear1 = null;
                MotorND_Linear linear2 = null;

                if (GetBothMotors(ref linear1, ref linear2))
                {
                    int newPos1 = 0, newPos2 = 0;
                    // If the split into positions fails, as when no segment combination is found,
                    // neither motor is moved.
                    if (CalcMotorPositionsByNDValue(ndValue, ref newPos1, ref newPos2))
                    {
                        // add offset for pathes
                        if (UsedInput == "in 1")
                        {
                            // The offset is added after conversion, so both motors shift by the
                            // same number of steps, including one parked at zeroPosition.
                            newPos1 += Settings.Path1Offset;
                            newPos2 += Settings.Path1Offset;
                        }
                        else if (UsedInput == "in 2")
                        {
                            newPos1 += Settings.Path2Offset;
                            newPos2 += Settings.Path2Offset;
                        }

                        linear1.MoveTo(newPos1, waitForFinished);
                        linear2.MoveTo(newPos2, waitForFinished);
                    }
                }
                return true;
            }
            catch(Exception)
            {
                return false;
            }
        }

        public bool StopComplete()
        {
            try
            {
                MotorND_Linear linear1 = null;
                MotorND_Linear linear2 = null;

                if (GetBothMotors(ref linear1, ref linear2))
                {
                    linear1.Stop();
                    linear2.Stop();
                }
                else
                    return false;
                return true;
            }
            catch(Exception)
            {
                return false;
            }

        }

        /// <summary>
        /// Splits a total ND value into step positions for both motors according to Settings.Type
        /// and writes them to p1 and p2. It returns false only when the Segments lookup finds no
        /// combination.
        /// </summary>
        bool CalcMotorPositionsByNDValue(double NDValue, ref int p1, ref int p2)
        {
            // zuerst die NDValue Werte in Einzelwerte zerlegen und auf zwei Motoren verteilen (auftrennen)
            switch (Settings.Type)
            {
                case MotorND_LinearType.Linear:
                    double ndValue1 = NDValue;
                    double ndValue2 = 0.0;
                    // Linear type: motor 1 takes up to 4 and motor 2 the rest. Example with 400
                    // steps and ND 5: motor 1 gets ND 4, which is ((4 - 0.04) / 3.96) * 400 = 400
                    // steps. Motor 2 gets ND 1, which is (0.96 / 3.96) * 400 = 96.97, truncated to
                    // 96.
                    if(ndValue1>4)
                    {
                        ndValue2 = ndValue1 - 4;
                        ndValue1 = 4;
                    }

                    // An exact zero parks the motor at zeroPosition. The formula would instead
                    // give a small negative count, -4 with 400 steps.
                    if(ndValue1 == 0)
                        p1 = zeroPosition;
                    else
                        p1 = (int)(((ndValue1 - 0.04) / 3.96) * Parameters.StepsPerRevolution);

                    if (ndValue2 == 0)
                        p2 = zeroPosition;
                    else
                        p2 = (int)(((ndValue2 - 0.04) / 3.96) * Parameters.StepsPerRevolution);
                    break;

                case MotorND_LinearType.Segments:
                    // suche den nächstliegenden Wert in den möglichen Kombinationen
                    MotorFilterwheelCombination nearest = Settings.GetNearestCombinationByNDvalue(NDValue);
                    if (nearest == null)
                    {
                        return false;
                    }
                    // Table index 0 parks the motor at zeroPosition. Index k from 1 upwards sits
                    // at (k - 1) ninths of a revolution, so with 360 steps, index 3 maps to step
                    // 80.
                    int index1 = nearest.Index1 - 1;
                    int index2 = nearest.Index2 - 1;
                    if (index1 < 0)
                        p1 = zeroPosition;
                    else
                        p1 = (int)((Parameters.StepsPerRevolution / 9.0) * (index1));

                    if (index2 < 0)
                        p2 = zeroPosition;
                    else
                        p2 = (int)((Parameters.StepsPerRevolution / 9.0) * (index2));
                    break;
            }
            return true;
        }

        public double CalcNDValueByMotorPosition(double motorPosition)
        {
            switch (Settings.Type)
            {
                case MotorND_LinearType.Linear:
                    // Linear: position 0 gives 0.04 and one full revolution gives 4.0. Nothing is
                    // clamped here; GetCurrentNDvalue handles negative positions itself.
                    double ndResult = (motorPosition / Parameters.StepsPerRevolution) * (3.96) + 0.04;
                    return ndResult;

                case MotorND_LinearType.Segments:
                    try
                    {
                        if (motorPosition < 0.0)
                            return 0.0;
                        // suche den nächstliegenden Wert in den Stellungen
                        int index = (int)Math.Round((motorPosition / Parameters.StepsPerRevolution) * 9.0) + 1;
                        if (index < 0)
                            index = 0;
                        // Indices past the end of the table clamp to its last entry, and
                        // StringToDouble turns the chosen entry into the returned value.
                        if (index >= Settings.SegmentsFilterStrings.Length)
                            index = Settings.SegmentsFilterStrings.Length - 1;
                        string val1 = Settings.SegmentsFilterStrings[index];

                        var ndResult2 = Settings.StringToDouble(val1);

                        return ndResult2;
                    }
                    catch(Exception)
                    {
                        return double.NaN;
                    }
            }
            return double.NaN;
        }

    }
}
