using Xunit;

namespace PeldaRa.Tests.SolraLinSensor
{
    /// <summary>
    /// The signal processing of the TSL1401CL spot position (SolraLin Device.GetSpotPosition): binning, then smoothing.
    /// </summary>
    public class SignalTests
    {
        [Fact]
        public void BinningSumsRunsAndSmoothingAveragesTheWindowBeforeEachPoint()
        {
            Assert.Equal(new double[] { 3, 7, 11 }, global::SolraLin.Math.Binning(new double[] { 1, 2, 3, 4, 5, 6 }, 2));
            // a length that the bin does not divide stays as it is
            double[] odd = { 1, 2, 3, 4, 5 };
            Assert.Same(odd, global::SolraLin.Math.Binning(odd, 2));

            // window [i - 1, i + 1); the first point has a one-sample window and stays 0
            Assert.Equal(new double[] { 0, 1, 3, 5 }, global::SolraLin.Math.Smoothing(new double[] { 0, 2, 4, 6 }, 1));
        }
    }
}
