/*
 * Holds the settings of a pair of ND motors and, for segmented filters, builds a table of ND
 * totals reachable by combining two entries of one string list. CalcPossibleCombinations parses
 * each pair of SegmentsFilterStrings, rounds to two decimals, keeps one entry per distinct total,
 * sorts them and appends an infinite entry. GetNearestCombinationByNDvalue searches that table, so
 * CalcPossibleCombinations has to run first. MotorND_Linear reads Type, ND0Offset and the path
 * offsets, turns a chosen entry's indices into motor steps and uses StringToDouble to read a
 * slot's value back.
 */
using BRARARIO.Hardware.PowerBoard.Classes;
using System;

namespace BRARARIO.Hardware.PowerBoard.Devices
{
    public class MotorND_LinearSettings
    {
        public MotorND_LinearSettings()
        {
            Type = MotorND_LinearType.Linear;
            UsedShutterForInfinite = "None";
            // Park position in steps; MotorND_Linear replaces a loaded 0 with -6000 and sends a
            // motor there for an ND share of 0 or for slot 0.
            ND0Offset = -6000;
            Use2Path = false;
            Path1Name = "VIS";
            Path1Offset = 0;
            Path2Name = "UV";
            Path2Offset = 0;
            // MotorND_Linear moves a motor to slot n at (n - 1)/9 of a revolution, so slot 3
            // ("0.2") is at 2/9 of a revolution and slot 0 is the park position.
            SegmentsFilterStrings = new string[] { "0", "0.1", "0.2", "0.3", "0.4", "0.5", "0.8", "1", "2", "3", "4", "infinite" };
        }

        public string Name { get; set; }

        public MotorND_LinearType Type { get; set; }

        public string UsedShutterForInfinite { get; set; }

        public int ND0Offset { get; set; }
        
        
        #region 2 path flip
        /// <summary>
        /// MotorND_Linear adds Path1Offset to both targets when UsedInput is "in 1" and subtracts
        /// it when reading back; Path2Offset does the same for "in 2".
        /// </summary>
        public bool Use2Path { get; set; }

        public string Path1Name { get; set; }
        /// <summary> Offset for ND </summary>
        public int Path1Offset { get; set; }
        
        public string Path2Name { get; set; }
        /// <summary> Offset for ND </summary>
        public int Path2Offset { get; set; }
        #endregion

        #region segments
        public string[] SegmentsFilterStrings { get; set; }

        public MotorFilterwheelCombination[] SegmentsPossibleCombinations { get; set; }

        public bool CalcPossibleCombinations()
        { 
            try
            {
                var combinations = new System.Collections.Generic.List<MotorFilterwheelCombination>();

                for (int n1=0; n1<SegmentsFilterStrings.Length; n1++)
                {
                    var f1 = SegmentsFilterStrings[n1];

                    // Both loops run over the same list, so each total is first reached with the
                    // lower n1 and the swapped pair is dropped as a duplicate.
                    for(int n2=0; n2<SegmentsFilterStrings.Length; n2++)
                    {
                        var f2 = SegmentsFilterStrings[n2];

                        if (f1 != "infinite" && f2 != "infinite")
                        {
                            //calculating value with culture independent decimal delimiter
                            var v1 = StringToDouble(f1);
                            // Rounding to two decimals lets sums that differ only in binary noise
                            // match: 0.1 + 0.2 is otherwise 0.30000000000000004 and would not
                            // equal the 0.3 from "0" + "0.3".
                            var v2 = StringToDouble(f2);

                            //round both
                            v1 = Math.Round(v1, 2);
                            v2 = Math.Round(v2, 2);

                            //add and round total
                            double total = Math.Round(v1 + v2,2);

                            //search for multiple entries
                            bool foundOld = false;
                            foreach (var entry in combinations)
                            {
                                if (entry.Value == total)
                                    foundOld = true;
                            }

                            if(!foundOld)
                                combinations.Add(new MotorFilterwheelCombination() { Name = total.ToString().Replace(',', '.'), Value = total, Index1 = n1, Index2 = n2 });
                        }
                    }
                }


                // sort entries by value
                combinations.Sort((x, y) => {
                    if (x == null || y == null)
                        return 0;
                    else if (x == null)
                        return -1;
                    else if (y == null)
                        return 1;
                    else
                        return x.Value.CompareTo(y.Value);
                });

                // Indices refer to slots of SegmentsFilterStrings, so "infinite" maps to the
                // "infinite" entry of that list on both motors.
                int infiniteIndex = Array.IndexOf(SegmentsFilterStrings, "infinite");
                // Array.IndexOf gives -1 when the list has no "infinite" string, and
                // MotorND_Linear then parks both motors; with the default list the index is 11.
                combinations.Add(new MotorFilterwheelCombination() { Name = "infinite", Value = double.PositiveInfinity, Index1 = infiniteIndex, Index2 = infiniteIndex });

                SegmentsPossibleCombinations = combinations.ToArray();
                return true;
            }
            catch (Exception)
            {
                // Any exception, such as a null SegmentsFilterStrings, empties the table, so the
                // nearest search gives -1 and MotorND_Linear reports failure.
                SegmentsPossibleCombinations = new MotorFilterwheelCombination[] {};
                return false;
            }
        }



        /// <summary>
        /// search for nearest ndvalue in combinations table
        /// </summary>
        /// <returns>index of combination: -1 means error</returns>
        public int GetNearestIndexByNDvalue(double ndValue)
        {
            int ret = -1;
            double maxDif = double.MaxValue;
            int count = 0;

            foreach(var comb in SegmentsPossibleCombinations)
            {
                // With the defaults a request of 9 is 1 away from the largest finite total 8 ("4"
                // + "4") and picks it; ties keep the earlier, lower entry, and NaN input or an
                // empty table gives -1.
                double dif = Math.Abs(ndValue - comb.Value);
                if(dif < maxDif)
                {
                    maxDif = dif;
                    ret = count;
                }
                count++;
            }
     
            return ret;            
        }



        /// <summary>
        /// search for nearest ndvalue in combinations table
        /// </summary>
        /// <returns>the nearest combination, or null on error</returns>
        public MotorFilterwheelCombination GetNearestCombinationByNDvalue(double ndValue)
        {
            int idx = GetNearestIndexByNDvalue(ndValue);
            if (idx < 0)
                return null;

            var ret = SegmentsPossibleCombinations[idx];
            return ret;
        }



        /// <summary>
        ///  convert string with a decimal point (. or ,) to double
        ///  the decimal point can be culture depend, it will be replaced depending on the culture
        /// </summary>
        internal double StringToDouble(string s)
        {
            try
            {
                double a = 1.2;
                // Same separator swap as the filter wheel's parser; internal so MotorND_Linear can
                // turn a segment string into its ND value, with NaN for text that fails to parse.
                char decimalPoint = a.ToString().ToCharArray()[1];
                return Double.Parse(s.Replace('.', decimalPoint));
            }
            catch (Exception)
            {
                return double.NaN;
            }
        }
        #endregion
    }
}
