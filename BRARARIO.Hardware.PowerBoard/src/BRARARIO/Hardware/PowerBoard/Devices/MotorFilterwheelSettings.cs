/*
 * Builds and searches the table of ND values that two filter wheels can reach by pairing one
 * string from each of two lists. CalcPossibleCombinations parses every pair, sums it, keeps one
 * entry per distinct total, sorts by value and appends an infinite entry. PossibleCombinations is
 * excluded from JSON, so it has to be rebuilt after loading or editing the lists before
 * GetNearestCombinationByNDvalue can pick the entry closest to a request. MotorFilterwheel turns
 * that entry's Index1 and Index2 into wheel moves.
 */
using BRARARIO.Hardware.PowerBoard.Classes;
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace BRARARIO.Hardware.PowerBoard.Devices
{
    public class MotorFilterwheelSettings
    {
        public MotorFilterwheelSettings()
        {
            // Each default list has eight strings, matching the eight slots per revolution that
            // MotorFilterwheel uses when it divides StepsPerRevolution by 8.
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

        [JsonIgnore]
        public MotorFilterwheelCombination[] PossibleCombinations { get; set; }

        public string UsedShutterForInfinite { get; set; }

        public bool Use2Path { get; set; }
        public string Path1Name { get; set; }

        public int Path1Offset { get; set; }

        public string Path2Name { get; set; }
        public int Path2Offset { get; set; }


        public bool CalcPossibleCombinations()
        {
            try
            {
                List<MotorFilterwheelCombination> combinations = new List<MotorFilterwheelCombination>();

                for (int n1 = 0; n1 < Filter1Strings.Length; n1++)
                {
                    string f1 = Filter1Strings[n1];

                    for (int n2 = 0; n2 < Filter2Strings.Length; n2++)
                    {
                        string f2 = Filter2Strings[n2];

                        // Pairs with an "infinite" string are skipped; a single infinite entry is
                        // appended after sorting instead.
                        if (f1 != "infinite" && f2 != "infinite")
                        {
                            //calculating value with culture independent decimal delimiter
                            double v1 = StringToDouble(f1);
                            // A string that fails to parse becomes NaN; a NaN total never equals a
                            // stored total, so every such pair is added, and CompareTo sorts NaN
                            // before all numbers.
                            double v2 = StringToDouble(f2);
                            double total = v1 + v2;

                            //search for multiple entries
                            bool foundOld = false;
                            // Totals are compared exactly, so the first pair in loop order keeps a
                            // total: with the defaults "0" + "1" (n1 = 0, n2 = 3) is kept and "1"
                            // + "0" (n1 = 5, n2 = 0) is dropped.
                            foreach (var entry in combinations)
                            {
                                if (entry.Value == total)
                                    foundOld = true;
                            }

                            if (!foundOld)
                                combinations.Add(new MotorFilterwheelCombination() { Name = total.ToString().Replace(',', '.'), Value = total, Index1 = n1, Index2 = n2 });
                        }
                    }
                }

                // sort entries by value
                combinations.Sort((x, y) =>
                {
                    if (x == null || y == null)
                        return 0;
                    else if (x == null)
                        return -1;
                    else if (y == null)
                        return 1;
                    else
                        return x.Value.CompareTo(y.Value);
                });

                // On success the infinite entry is last, valued at positive infinity, with both
                // indices fixed at 7 whatever the lists contain.
                combinations.Add(new MotorFilterwheelCombination() { Name = "infinite", Value = double.PositiveInfinity, Index1 = 7, Index2 = 7 });

                PossibleCombinations = combinations.ToArray();
                return true;
            }
            catch (Exception)
            {
                // Any exception, such as a null list, leaves an empty table, so the nearest
                // searches then return -1 and null.
                PossibleCombinations = new MotorFilterwheelCombination[] { };
                return false;
            }
        }



        /// <summary>
        /// search for nearest ndvalue in combinations table
        /// </summary>
        /// <returns>index of combination: -1 means error</returns>
        public int GetNearestIndexByNDvalue(double ndValue)
        {
            // Linear scan of the sorted table for the smallest distance; with the defaults a
            // request of 10 is 4 away from the largest finite total 6 ("2" + "4") and infinitely
            // far from the infinite entry, so 6 is chosen.
            int ret = -1;
            double maxDif = double.MaxValue;
            int count = 0;

            foreach (var comb in PossibleCombinations)
            {
                double dif = Math.Abs(ndValue - comb.Value);
                // The strict comparison keeps the earlier, lower entry on a tie; NaN or positive
                // infinity as input, or an empty table, never beats double.MaxValue and gives -1,
                // while a null table throws.
                if (dif < maxDif)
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

            var ret = PossibleCombinations[idx];
            return ret;
        }




        /// <summary>
        ///  convert string with a decimal point (. or ,) to double
        ///  the decimal point can be culture depend, it will be replaced depending on the culture
        /// </summary>
        private double StringToDouble(string s)
        {
            try
            {
                double a = 1.2;
                // Formats 1.2 in the current culture and takes its second character as the decimal
                // separator, swaps each '.' in the input for it and parses with the current
                // culture; any failure gives NaN.
                char decimalPoint = a.ToString().ToCharArray()[1];
                return Double.Parse(s.Replace('.', decimalPoint));
            }
            catch (Exception)
            {
                return double.NaN;
            }
        }
    }

    /// <summary>
    /// One table entry: the summed value and the positions, in their own lists, of the two strings
    /// that produced it.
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

        /// <summary> Index des ersten Filter im Array </summary>
        public int Index1 { get; set; }

        /// <summary> Index des zweiten Filter im Array (oder -1) </summary>
        public int Index2 { get; set; }

        public override string ToString()
        {
            return Value.ToString();
        }


    }
}
