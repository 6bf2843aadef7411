/*
 * Carries the fitted a and tau returned by Single's fits.
 */
namespace Analysis.TCSPC
{
    public struct DecayResult
    {
        public double a;
        public double tau;
    }
}
