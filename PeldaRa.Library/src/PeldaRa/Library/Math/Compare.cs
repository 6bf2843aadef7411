namespace PeldaRa.Library.Math
{
    public static class Compare
    {
        /// <summary>
        /// Swaps the values when needed so that min is the smaller one.
        /// </summary>
        public static void SwapAndSortByMinimum(ref double min, ref double max)
        {
            if (min > max)
            {
                double tmp = min;
                min = max;
                max = tmp;
            }
        }
    }
}
