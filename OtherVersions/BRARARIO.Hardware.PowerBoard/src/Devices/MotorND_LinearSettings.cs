using System;
using System.Collections.Generic;

namespace BRARARIO.Hardware.PowerBoard.Devices
{
    /// <summary>
    /// Settings for one ND motor pair, kept in that motor's settings file and filled in by
    /// System.Text.Json through the public setters.
    /// </summary>
    public class MotorND_LinearSettings
    {
        public MotorND_LinearSettings()
        {
            Type = MotorND_LinearType.Linear;
            UsedShutterForInfinite = "None";
            // position des 0-Wertes bei den Motoren
            ND0Offset = -6000;
            Use2Path = false;
            Path1Name = "VIS";
            Path1Offset = 0;
            Path2Name = "UV";
            Path2Offset = 0;
            // This table is ordered by segment, and CalcNDValueByMotorPosition indexes it by
            // segment number, so the order must match the wheel.
            SegmentsFilterStrings = new string[] { "0", "0.1", "0.2", "0.3", "0.4", "0.5", "0.8", "1", "2", "3", "4", "infinite" };
        }
        /// <summary>
        /// name of the Motorpair
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// type of ND-Filter
        /// </summary>
        public MotorND_LinearType Type { get; set; }

        /// <summary>
        /// name of the shutter which should be closed to protect infinite (0.04)
        /// 0.04 ist der kleinste Wert bei infinite transmission, und ist möglich,
        /// deshalb muss hier sichergestellt werden, dass der Spiegel dann aus dem Strahl geht
        /// </summary>
        public string UsedShutterForInfinite { get; set; }

        /// <summary>
        /// Zero offset: position of the motors in steps for ND=0
        /// </summary>
        public int ND0Offset { get; set; }

        /// <summary>
        /// Are there two different pathes, so we have two 0-values?
        /// </summary>
        public bool Use2Path { get; set; }

        /// <summary>
        /// Name of Path1
        /// </summary>
        public string Path1Name { get; set; }

        /// <summary>
        /// Offset for path 1 in steps
        /// </summary>
        public int Path1Offset { get; set; }

        /// <summary>
        /// Name of Path2
        /// </summary>
        public string Path2Name { get; set; }

        /// <summary>
        /// Offset for path 2 in steps
        /// </summary>
        public int Path2Offset { get; set; }


        public string[] SegmentsFilterStrings { get; set; }

        public MotorFilterwheelCombination[] SegmentsPossibleCombinations { get; set; }

        /// <summary>
        /// Builds every distinct sum of two filter values, sorted by value, with "infinite"
        /// appended last. Segments mode cannot find any combination until this has run. Returns
        /// false, with an empty array, on any exception.
        /// </summary>
        public bool CalcPossibleCombinations()
        {
            try
            {
                List<MotorFilterwheelCombination> possCombis = new List<MotorFilterwheelCombination>();

                for (int i = 0; i < SegmentsFilterStrings.Length; i++)
                {
                    var filter1String = SegmentsFilterStrings[i];
                    for (int j = 0; j < SegmentsFilterStrings.Length; j++)
                    {
                        var filter2String = SegmentsFilterStrings[j];
                        // "infinite" is left out of the sums; it is added once at the end as
                        // positive infinity.
                        if (filter1String != "infinite" && filter2String != "infinite")
                        {
                            var val1 = StringToDouble(filter1String);
                            var val2 = StringToDouble(filter2String);

                            // round as should be used here
                            val1 = Math.Round(val1, 2);
                            val2 = Math.Round(val2, 2);

                            var val3 = Math.Round(val1 + val2, 2);

                            // Only the first index pair that reaches a given rounded sum is kept.
                            // Example: 0.1+0.2 and 0.2+0.1 both give 0.3, so only the first stays.
                            bool exists = false;
                            foreach (MotorFilterwheelCombination pos in possCombis)
                            {
                                if (pos.Value == val3)
                                    exists = true;
                            }

                            if (exists == false)
                                possCombis.Add(new MotorFilterwheelCombination() { Name = (val3.ToString()).Replace(',', '.'), Value = val3, Index1 = i, Index2 = j });
                        }
                    }
                }

                // This comparer never returns 0 for two distinct non-null items, so entries with
                // equal values get no defined relative order; the values are unique here anyway.
                possCombis.Sort(new Comparison<MotorFilterwheelCombination>(
                                delegate(MotorFilterwheelCombination x, MotorFilterwheelCombination y)
                                {
                                    if (x == null || y == null) return 0;
                                    else if (x == null) return -1;
                                    else if (y == null) return 1;
                                    else
                                        return x.Value > y.Value ? 1 : -1;
                                }));

                // Index1 and Index2 are the position of "infinite" in SegmentsFilterStrings,
                // or 7 when the table has no "infinite" entry.
                int infIndex = Array.IndexOf(SegmentsFilterStrings, "infinite");
                if (infIndex < 0)
                    infIndex = 7;
                possCombis.Add(new MotorFilterwheelCombination() { Name = "infinite", Value = double.PositiveInfinity, Index1 = infIndex, Index2 = infIndex });

                SegmentsPossibleCombinations = possCombis.ToArray();

                return true;
            }
            catch (Exception)
            {
                SegmentsPossibleCombinations = new MotorFilterwheelCombination[0];
                return false;
            }
        }

        /// <summary>
        /// Linear nearest-value search over the combinations. Returns -1 when the array is empty;
        /// on a tie the earlier, lower entry wins.
        /// </summary>
        public int GetNearestIndexByNDvalue(double ndValue)
        {
            int res = -1;
            double minDif = double.MaxValue;
            int i = 0;
            foreach (MotorFilterwheelCombination ndPos in SegmentsPossibleCombinations)
            {
                double serchDif = Math.Abs(ndValue - ndPos.Value);
                if (serchDif < minDif)
                {
                    minDif = serchDif;
                    res = i;
                }
                i++;
            }
            return res;
        }

        public MotorFilterwheelCombination GetNearestCombinationByNDvalue(double ndValue)
        {
            int serchIndex = GetNearestIndexByNDvalue(ndValue);
            if (serchIndex < 0)
                return null;

            MotorFilterwheelCombination res = SegmentsPossibleCombinations[serchIndex];
            return res;
        }

        /// <summary>
        /// Parses with the current culture by turning '.' into that culture's separator, taken from
        /// how 1.2 is formatted. Returns NaN for anything that cannot be parsed, including
        /// "infinite".
        /// </summary>
        internal double StringToDouble(string s)
        {
            try
            {
                // detect cultur point/comma in doubles
                double x = 1.2;
                char sep = x.ToString().ToCharArray()[1];

                return double.Parse(s.Replace('.', sep));
            }
            catch (Exception)
            {
                return double.NaN;
            }
        }


    }
}
