using BRARARIO.Hardware.PowerBoard.Classes;
using System;
using System.Linq;

namespace BRARARIO.Hardware.PowerBoard.Devices
{
    /// <summary>
    /// A wheel holding two filter discs on one motor, each disc divided into 8 slots; the state of
    /// the second disc is tracked only through LastUsedFilterwheelCombination, not read back from
    /// the hardware.
    /// </summary>
    public class MotorFilterwheel : Motor
    {
        public MotorFilterwheelSettings Settings = new MotorFilterwheelSettings();

        /// <summary>
        /// Null until settings are loaded or Home runs, and again after a move that failed;
        /// MoveToTotalNDvalue then homes first.
        /// </summary>
        private MotorFilterwheelCombination LastUsedFilterwheelCombination = null;

        /// <param name="motIndex">Index für Device Feature</param>
        public MotorFilterwheel(DeviceMotorCard parentDevice, int motIndex)
        {
            ID = motIndex;
            ParentDevice = parentDevice;
            Parameters = new MotorParams();
        }

        /// <summary> Write Settings to File </summary>
        public override bool WriteSettingsToFile()
        {
            return Board.WriteSettingsToFile(GetSettingsFilename(), Settings);
        }

        /// <summary> Load Setting from file to settings</summary>
        public override bool LoadSettingsFromFile()
        {
            Settings = Board.LoadSettingsFromFile<MotorFilterwheelSettings>(GetSettingsFilename());
            if (Settings == null)
            {
                Settings = new MotorFilterwheelSettings();
                Settings.CalcPossibleCombinations();
                LastUsedFilterwheelCombination = Settings.PossibleCombinations.FirstOrDefault();
                return false;
            }
            Settings.CalcPossibleCombinations();
            // After loading, the wheel is assumed to sit on the lowest combination, index 0 on
            // both discs when the table is built from the default strings.
            LastUsedFilterwheelCombination = Settings.PossibleCombinations.FirstOrDefault();
            return true;
        }

        /// <summary> returns the nd value of the last used combination </summary>
        /// <returns>nd value, or null on error</returns>
        public double? GetCurrentNDvalue()
        {
            try
            {
                if (LastUsedFilterwheelCombination == null)
                    return null;

                return LastUsedFilterwheelCombination.Value;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary> Homing & reset Offset</summary>
        public override bool Home(bool waitForFinished = false)
        {
            // Homing puts both discs back on the first combination, so the tracked combination is
            // reset to match.
            LastUsedFilterwheelCombination = Settings.PossibleCombinations?.FirstOrDefault();

            return base.Home(waitForFinished);
        }

        /// <summary> Moves to the combination nearest to the nd value </summary>
        /// <param name="ndValue">total nd value</param>
        /// <param name="waitForFinished" >true = blocking, false = non-blocking </param>
        /// <returns> true = success, false = error </returns>
        public bool MoveToTotalNDvalue(double ndValue, bool waitForFinished = false)
        {
            try
            {
                var state = GetState();
                if (state == null)
                    return false;

                if (state.Value.IsHomed == false || LastUsedFilterwheelCombination == null)
                {
                    if (!Home(true))
                        return false;
                }

                var combination = Settings.GetNearestCombinationByNDvalue(ndValue);
                if (combination == null)
                    throw new Exception();

                // calc steps diff
                long stepsPerRevolution = Parameters.StepsPerRevolution;
                // One filter slot is an eighth of a turn, e.g. 3200 steps per revolution gives 400
                // steps per slot; integer division drops any remainder.
                int stepsPerFilter = (int)(stepsPerRevolution / 8);

                double? curPos = GetPosition();
                if (curPos == null)
                    return false;

                int a1 = LastUsedFilterwheelCombination.Index1;
                int a2 = LastUsedFilterwheelCombination.Index2;

                int b1 = combination.Index1;
                int b2 = combination.Index2;

                // The combination is unknown until every move has succeeded.
                LastUsedFilterwheelCombination = null;
                bool moved;

                // The discs are first brought into line (a2 = a1) by moving forward, so every
                // later move starts from a known aligned state; e.g. a1 = 2, a2 = 5 gives (2 + 8 -
                // 5) = 5 slots.
                if (a1!=a2)
                {
                    if (a2 > a1)
                        moved = Move((a1 + 8 - a2) * stepsPerFilter, true);
                    else
                        moved = Move((a1 - a2) * stepsPerFilter, true);
                    if (!moved)
                        return false;

                    a2 = a1;
                }


                // Forward moves turn both discs together to the first target slot; if a1 equals b1
                // this is a full turn of 8 slots instead of no move.
                if (a1 < b1)
                    moved = Move((b1 - a1) * stepsPerFilter, true);
                else
                    moved = Move((8 - a1 + b1) * stepsPerFilter, true);
                if (!moved)
                    return false;

                // Turning backward moves only the second disc to b2 while the first stays on b1,
                // e.g. b1 = 3, b2 = 1 gives -2 slots.
                if (b2 >= 0 && b2 <= b1)
                    moved = Move((b1 - b2) * -stepsPerFilter, true);
                else
                    moved = Move((b1 + 8 - b2) * -stepsPerFilter, true);
                if (!moved)
                    return false;

                // Saved only after every move has succeeded.
                LastUsedFilterwheelCombination = combination;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
