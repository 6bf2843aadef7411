/*
 * A value range with inclusive bounds. CheckMinMax swaps reversed bounds, IsBetween tests whether
 * a value lies inside, and Difference gives the span. Because it is a struct, it is copied on
 * assignment, so CheckMinMax changes only the copy it is called on.
 */
using System;
using System.Windows;

namespace PeldaRa.Document {
 
    public struct MinMax {
        /// <summary>
        /// Erzeugt einen MinMax-String, in der Form xxx;xxx
        /// </summary>
        /// <returns>MinMax-String</returns>
        public override string ToString() {
            // Uses a semicolon plus a space as the separator and formats numbers in the current
            // culture.
            return String.Format("{0}; {1}", MinValue, MaxValue);
        }

        /// <summary>
        /// Konstruktor einer MinMax-Struktur
        /// </summary>
        /// <param name="min">Minimum Wert</param>
        /// <param name="max">Maximum Wert</param>
        public MinMax(double min, double max) {
            MinValue = min;
            MaxValue = max;
        }

        public void CheckMinMax() {
            if(MinValue > MaxValue) {
                double value = MinValue;
                MinValue = MaxValue;
                MaxValue = value;
            }
        }

        public bool IsBetween(double val) {
            // Both bounds are inclusive. With reversed bounds nothing matches until CheckMinMax
            // runs, and NaN never matches.
            if(val >= MinValue && val <= MaxValue) {
                return true;
            }
            return false;
        }

        public double Difference {
            get {
                // Negative when the bounds are reversed.
                return MaxValue - MinValue;
            }
        }

        public double MinValue;
        public double MaxValue;
    }
}
