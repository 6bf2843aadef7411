using System;

namespace TorleTo.SupportServices.Utilities
{
    /// <summary>
    /// Range checks shared by the validators and constraints. A range is minimum to maximum
    /// inclusive, stepped by increment from the minimum; an increment of zero means any value.
    /// </summary>
    public static class Numerics
    {
        public static bool IsInRange(int value, int minimum, int maximum)
        {
            return value >= minimum && value <= maximum;
        }

        public static bool IsInRange(int value, int minimum, int maximum, int increment)
        {
            return IsInRange((long)value, minimum, maximum, increment);
        }

        public static bool IsInRange(long value, long minimum, long maximum, long increment)
        {
            if (value < minimum || value > maximum) { return false; }
            return increment == 0 || (value - minimum) % increment == 0;
        }

        /// <summary>As above, with epsilon as the tolerance on the bounds and on the fraction of a step.</summary>
        public static bool IsInRange(double value, double minimum, double maximum, double increment, double epsilon)
        {
            if (double.IsNaN(value) || value < minimum - epsilon || value > maximum + epsilon) { return false; }
            if (increment == 0.0) { return true; }
            double steps = (value - minimum) / increment;
            return Math.Abs(steps - Math.Round(steps)) <= epsilon;
        }

        /// <summary>True when minimum does not exceed maximum and the increment is positive, or zero for a single value.</summary>
        public static bool IsValidRange(int minimum, int maximum, int increment)
        {
            return minimum <= maximum && (increment > 0 || (increment == 0 && minimum == maximum));
        }

        public static bool IsValidRange(double minimum, double maximum, double increment, double epsilon)
        {
            return minimum <= maximum + epsilon && (increment > 0.0 || (increment == 0.0 && Math.Abs(maximum - minimum) <= epsilon));
        }

        /// <summary>
        /// Intersects the progressions {x &gt;= startA, x = congruenceA mod periodA} and
        /// {x &gt;= startB, x = congruenceB mod periodB}. The intersection is again a progression:
        /// its first member is <paramref name="intersect"/> and its period <paramref name="remainder"/>
        /// (the least common multiple), with <paramref name="quotient"/> = intersect / remainder.
        /// Returns false when the two have no member in common.
        /// </summary>
        public static bool IntersectRanges(long startA, long congruenceA, long periodA, long startB, long congruenceB, long periodB,
            out long intersect, out long quotient, out long remainder)
        {
            if (periodA <= 0) { throw new ArgumentOutOfRangeException("periodA"); }
            if (periodB <= 0) { throw new ArgumentOutOfRangeException("periodB"); }

            long start = Math.Max(startA, startB);
            long x = start + Modulo(congruenceA - start, periodA);
            // Within periodB steps of periodA every residue modulo periodB that A can reach is seen.
            for (long i = 0; i < periodB; i++, x += periodA)
            {
                if (Modulo(x - congruenceB, periodB) == 0)
                {
                    remainder = periodA / Gcd(periodA, periodB) * periodB;
                    intersect = x;
                    quotient = x / remainder;
                    return true;
                }
            }

            intersect = quotient = remainder = 0;
            return false;
        }

        static long Modulo(long value, long modulus)
        {
            long m = value % modulus;
            return m < 0 ? m + modulus : m;
        }

        static long Gcd(long a, long b)
        {
            while (b != 0)
            {
                long t = a % b;
                a = b;
                b = t;
            }
            return a;
        }
    }
}
