
/*
 * Groups a maximum position with a minimum and maximum value as one result.
 */
namespace Analysis.DataView.Peakshift_Parabolic
{
    internal struct sResult
    {
        public double MaxPos;
        public double MinValue;
        public double MaxValue;
    }
}
