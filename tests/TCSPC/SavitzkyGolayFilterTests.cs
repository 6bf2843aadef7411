using Analysis.TCSPC;
using Xunit;

namespace PeldaRa.Tests.TCSPC
{
    /// <summary>The smoothing of Analysis.TCSPC's IRF curve (GetIRFCurveData).</summary>
    public class SavitzkyGolayFilterTests
    {
        [Fact]
        public void KeepsPolynomialsUpToItsOrderAndSmoothsNoise()
        {
            double[] line = new double[20];
            for (int i = 0; i < line.Length; i++) line[i] = 3 + 2 * i;
            double[] filtered = new SavitzkyGolayFilter(5, 1).Process(line);
            for (int i = 0; i < line.Length; i++) Assert.Equal(line[i], filtered[i], 9);

            // An 11-point window spreads a spike evenly over the samples whose window holds it.
            double[] spike = new double[30];
            spike[15] = 11;
            filtered = new SavitzkyGolayFilter(5, 1).Process(spike);
            Assert.Equal(1, filtered[15], 9);
            Assert.Equal(1, filtered[10], 9);
            Assert.Equal(0, filtered[9], 9);
            Assert.Equal(0, filtered[4], 9);
        }
    }
}
