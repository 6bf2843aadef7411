namespace PeldaRa.Library.Math
{
    public static class Functions
    {
        /// <summary>
        /// value clamped to min..max.
        /// </summary>
        public static double limit(double value, double min, double max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        public static int limit(int value, int min, int max)
        {
            return value < min ? min : (value > max ? max : value);
        }

        /// <summary>
        /// True when value lies in min..max, both ends included.
        /// </summary>
        public static bool IsBetween(double value, double min, double max)
        {
            return value >= min && value <= max;
        }
    }
}
