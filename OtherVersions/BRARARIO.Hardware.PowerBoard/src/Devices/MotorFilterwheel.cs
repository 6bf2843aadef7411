/*
 * Drives a filter wheel built from two slot rings whose ND values add up, and picks the slot moves
 * that reach a requested total. The settings hold both rings' value strings, and
 * CalcPossibleCombinations turns them into a sorted list of distinct sums, each with its slot
 * pair, followed by one infinite entry. The current slot pair is tracked in software in
 * LastUsedFilterwheelCombination: Home and LoadSettingsFromFile reset it to the first entry, and
 * MoveToTotalNDvalue sets it only after all of its moves succeed. Each move is a whole number of
 * segments, one eighth of StepsPerRevolution.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Serialization;
using BRARARIO.Hardware.PowerBoard.Classes;

namespace BRARARIO.Hardware.PowerBoard.Devices
{
    public class MotorFilterwheel : Motor //a motor with extended functions for filterwheels
    {
        /// <summary>
        /// Replaced by LoadSettingsFromFile; its PossibleCombinations must be computed before any
        /// ND lookup, because that array is not stored in the file.
        /// </summary>
        public MotorFilterwheelSettings Settings = new MotorFilterwheelSettings();

        /// <summary>
        /// Software record of the slot pair in use; null means unknown, which makes
        /// MoveToTotalNDvalue home first.
        /// </summary>
        private MotorFilterwheelCombination LastUsedFilterwheelCombination = null;

        public MotorFilterwheel(DeviceMotorCard parentDevice, int motIndex)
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
        /// Both branches rebuild PossibleCombinations, because JsonIgnore keeps it out of the file,
        /// and then start tracking at the first combination.
        /// </summary>
        public override bool LoadSettingsFromFile()
        {
            Settings = Board.LoadSettingsFromFile<MotorFilterwheelSettings>(GetSettingsFilename()); //load additional settings
            if (Settings == null)
            {
                Settings = new MotorFilterwheelSettings();
                Settings.CalcPossibleCombinations();
                LastUsedFilterwheelCombination = Settings.PossibleCombinations.FirstOrDefault();
                return (false);
            }
            else
            {
                Settings.CalcPossibleCombinations();
                LastUsedFilterwheelCombination = Settings.PossibleCombinations.FirstOrDefault(); //acutally it does not match with the original filterwheel position, but we try to set it after the next filterwheel Home
                return (true);
            }
        }

        /// <summary>
        /// Reports the tracked value, not a hardware reading; it is null while nothing is tracked,
        /// including after a failed MoveToTotalNDvalue.
        /// </summary>
        public double? GetCurrentNDvalue()
        {
            try
            {
                if (LastUsedFilterwheelCombination == null) return (null);

                return (LastUsedFilterwheelCombination.Value);
            }
            catch (Exception)
            {
                return (null);
            }
        }

        /// <summary>
        /// The tracked combination is reset before homing, whether or not homing then succeeds;
        /// with the default lists the first entry is 0 at slots 0 and 0.
        /// </summary>
        public override bool Home(bool waitForFinished = false)
        {
            LastUsedFilterwheelCombination = Settings.PossibleCombinations.FirstOrDefault(); //we must move to first possible combination, which results in LastUsedFilterwheelCombination
            return (base.Home(waitForFinished));
        }

        public bool MoveToTotalNDvalue(double ndValue, bool waitForFinished = false)
        {
            try
            {
                MotorState? state = GetState();
                if (state.HasValue == false) return (false);

                if ((state.Value.IsHomed == false) || (LastUsedFilterwheelCombination == null))
                {
                    // Homing first also resets LastUsedFilterwheelCombination; its own result is
                    // checked.
                    if (Home(true) == false) return (false);
                }

                MotorFilterwheelCombination newFilterwheelCombination = Settings.GetNearestCombinationByNDvalue(ndValue);
                if (newFilterwheelCombination == null) throw (new Exception());

                long stepsPerRevolution = Parameters.StepsPerRevolution;
                // Each slot is one eighth of a turn: 1600 steps per revolution gives 200 steps per
                // segment, and integer division drops any remainder.
                int stepsPerSegment = (int)(stepsPerRevolution / 8);

                double? position = GetPosition(); //actual position in steps
                if (position == null) return (false);

                int currentIndex1 = LastUsedFilterwheelCombination.Index1; //this refers to slot of substarte1 which is closest to detector
                int currentIndex2 = LastUsedFilterwheelCombination.Index2; //this refers to slot of substarte2 which is closest to light source
                int newIndex1 = newFilterwheelCombination.Index1; //this refers to slot of substarte1 which is closest to detector
                int newIndex2 = newFilterwheelCombination.Index2; //this refers to slot of substarte2 which is closest to light source

                LastUsedFilterwheelCombination = null; //unknown until all moves succeeded
                bool moved = true;

                //if current index is not the first slot, then go back to first slot, but the smallest step possible
                //afterwards we should be ready in the first slot to move to new position
                if (currentIndex1 != currentIndex2)
                {
                    // When the two tracked slots differ, a forward move brings the second level
                    // with the first. For example, current1=2 and current2=5 move (2+8-5)=5
                    // segments, 1000 steps at 200 per segment; current1=5 and current2=2 move 3
                    // segments.
                    if (currentIndex2 > currentIndex1) moved = Move((currentIndex1 + 8 - currentIndex2) * stepsPerSegment, true);
                    else moved = Move((currentIndex1 - currentIndex2) * stepsPerSegment, true);
                    if (!moved) return (false);

                    // From here on, both tracked indices are treated as standing at currentIndex1.
                    currentIndex2 = currentIndex1;
                }

                //move to new position anyway
                if (currentIndex1 < newIndex1) moved = Move((newIndex1 - currentIndex1) * stepsPerSegment, true);
                else moved = Move((8 - currentIndex1 + newIndex1) * stepsPerSegment, true);
                // The forward move just above always turns in the positive direction: going from
                // slot 6 to slot 1 takes (8-6+1)=3 segments, and equal indices take a full 8
                // segments.
                if (!moved) return (false);


                // The final move runs backward by the gap from the second target slot to the first
                // and wraps past zero when newIndex2 is larger. For example, new1=5 and new2=3
                // move -2 segments, while new1=1 and new2=6 move -(1+8-6)=-3. A negative newIndex2
                // also takes the wrapping branch.
                if ((newIndex2 >= 0) && (newIndex2 <= newIndex1)) moved = Move((newIndex1 - newIndex2) * -stepsPerSegment, true);
                else moved = Move((newIndex1 + 8 - newIndex2) * -stepsPerSegment, true);
                if (!moved) return (false);
                
                // Only reached when all Move calls succeeded.
                LastUsedFilterwheelCombination = newFilterwheelCombination;

                return (true);
            }
            catch (Exception)
            {
                return (false);
            }
        }

    }

    /// <summary>
    /// The defaults give eight entries per ring, matching the eight segments used for moves; the
    /// "infinite" entry is left out when sums are built.
    /// </summary>
    public class MotorFilterwheelSettings
    {
        public MotorFilterwheelSettings()
        {
            Filter1Strings = new string[] { "0", "0.2", "0.4", "0.6", "0.8", "1", "1.5", "2" };
            Filter2Strings = new string[] { "0", "0.5", "0.1", "1", "2", "3", "4", "infinite" };
            UsedShutterForInfinite = "None";
            Use2Path = false;
            Path1Offset = 0;
            Path2Offset = 0;
            Path1Name = "path 1";
            Path2Name = "path 2";
        }

        public string Name { get; set; }
        public string[] Filter1Strings { get; set; }
        public string[] Filter2Strings { get; set; }

        /// <summary>
        /// Derived by CalcPossibleCombinations and excluded from serialization, so it is null until
        /// that method runs.
        /// </summary>
        [JsonIgnore()]
        public MotorFilterwheelCombination[] PossibleCombinations { get; set; }

        public string UsedShutterForInfinite { get; set; }

        public bool Use2Path { get; set; }
        public string Path1Name { get; set; }
        public int Path1Offset { get; set; }
        public string Path2Name { get; set; }
        public int Path2Offset { get; set; }


        /// <summary>
        /// Walks every slot pair, with Filter1 outer and Filter2 inner, and keeps only the first
        /// pair found for each sum. With the defaults, 1 is first reached as 0+1 at slots 0 and 3,
        /// not as 1+0 at slots 5 and 0. On success a single infinite entry at slots 7 and 7 is
        /// appended after sorting, so it ends the array. Any exception leaves an empty array and
        /// returns false.
        /// </summary>
        public bool CalcPossibleCombinations()
        {
            try
            {
                List<MotorFilterwheelCombination> combinations = new List<MotorFilterwheelCombination>();
                for (int i = 0; i < Filter1Strings.Length; i++)
                {
                    string fil1_s = Filter1Strings[i];
                    for (int j = 0; j < Filter2Strings.Length; j++)
                    {
                        string fil2_s = Filter2Strings[j];
                        if ((fil1_s != "infinite") && (fil2_s != "infinite")) //any sum with infinite is infinite
                        {
                            double fil1 = StringToDouble(fil1_s); //convert string to double
                            double fil2 = StringToDouble(fil2_s); //convert string to double

                            double sum = fil1 + fil2;

                            bool isAlreadyContained = false;
                            foreach (MotorFilterwheelCombination combi in combinations)
                            {
                                if (combi.Value == sum) isAlreadyContained = true;
                            }

                            // The name is formatted with the current culture and any comma is
                            // turned into a dot, so 1.5 is named "1.5" under either separator.
                            if (!isAlreadyContained) combinations.Add(new MotorFilterwheelCombination { Name = sum.ToString().Replace(',', '.'), Value = sum, Index1 = i, Index2 = j });
                        }
                    }
                }

                combinations.Sort(delegate (MotorFilterwheelCombination x, MotorFilterwheelCombination y)
                {
                    if (x == null || y == null) return 0;
                    if (x == null) return -1;
                    if (y == null) return 1;

                    return (x.Value > y.Value ? 1 : -1);
                });


                combinations.Add(new MotorFilterwheelCombination { Name = "infinite", Value = double.PositiveInfinity, Index1 = 7, Index2 = 7 });

                PossibleCombinations = combinations.ToArray();
                return (true);
            }
            catch (Exception)
            {
                PossibleCombinations = new MotorFilterwheelCombination[0];
                return (false);
            }
        }

        /// <summary>
        /// Linear scan for the smallest absolute difference; the strict comparison keeps the
        /// earlier entry on a tie. Returns -1 for an empty array. For a finite request the infinite
        /// entry's difference is infinite, so it never wins.
        /// </summary>
        public int GetNearestIndexByNDvalue(double ndValue)
        {
            int closestIndex = -1;
            double difference = double.MaxValue;

            int index = 0;
            foreach (MotorFilterwheelCombination fca in PossibleCombinations)
            {
                double abs = Math.Abs(ndValue - fca.Value);

                if (abs < difference)
                {
                    difference = abs;
                    closestIndex = index;
                }
                index++;
            }

            return (closestIndex);
        }

        public MotorFilterwheelCombination GetNearestCombinationByNDvalue(double ndValue)
        {
            int index = GetNearestIndexByNDvalue(ndValue);
            if (index < 0) return (null);

            MotorFilterwheelCombination combi = PossibleCombinations[index];
            return (combi);
        }

        /// <summary>
        /// Reads the culture's decimal separator from how 1.2 prints, at character index 1, and
        /// swaps it in for '.', so "0.4" parses as 0.4 under both dot and comma cultures.
        /// Unparsable text becomes NaN instead of throwing.
        /// </summary>
        private double StringToDouble(string s)
        {
            try
            {
                double d = 1.2;
                char fractionalSeparator = d.ToString().ToCharArray()[1];

                return (double.Parse(s.Replace('.', fractionalSeparator)));
            }
            catch (Exception)
            {
                return (double.NaN);
            }
        }
    }

    /// <summary>
    /// One reachable total: Value is the sum, and Index1 and Index2 are the slots on the first and
    /// second ring; -1 marks an unset slot.
    /// </summary>
    public class MotorFilterwheelCombination
    {
        public MotorFilterwheelCombination()
        {
            Name = "0";
            Value = 0;
            Index1 = -1;
            Index2 = -1;
        }

        public string Name { get; set; }
        public double Value { get; set; }
        public int Index1 { get; set; }
        public int Index2 { get; set; }

        public override string ToString()
        {
            return (Value.ToString());
        }
    }
}
