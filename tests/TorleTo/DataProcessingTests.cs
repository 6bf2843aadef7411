/*
 * Builds DataProcessFormula chains from frame-combination and pointwise binary processes over one
 * 100 by 10 region of unsigned 16-bit pixels. It checks the output pixel format, the details flag
 * and the FrameFlow, which says at which input frames the formula gives an output. Sources refer
 * to earlier outputs by negative offset, and -1 in the first process is the formula's input.
 */
using System.Linq;
using TorleTo.DataProcessing;
using TorleTo.DataStorage;
using Xunit;

namespace PeldaRa.Tests.TorleTo
{
    /// <summary>The data-process formulas of TorleTo.SupportServices: the output format and the frame flow they predict.</summary>
    public class DataProcessingTests
    {
        static readonly FrameDataFormat Input =
            new FrameDataFormat(new[] { new RegionDataFormat(PixelDataFormat.MonochromeUnsigned16, 100, 10) });

        static DataProcessSource Previous(int offset) => new HistoricDataProcessDataSource(offset);

        /// <summary>
        /// Summing three 16-bit frames reaches at most 3 × 65535 = 196605, which fits in 32-bit
        /// unsigned. Summing 70000 frames can reach 4587450000, beyond 4294967295, so that case is
        /// expected as 32-bit floating point. An average is expected as floating point, and a
        /// one-frame sum keeps 16 bits yet still counts as modifying the data.
        /// </summary>
        [Theory]
        [InlineData(FrameCombinationMethod.Sum, 3L, PixelDataFormat.MonochromeUnsigned32, 3L)]
        [InlineData(FrameCombinationMethod.Sum, 70000L, PixelDataFormat.MonochromeFloating32, 70000L)]
        [InlineData(FrameCombinationMethod.Average, 3L, PixelDataFormat.MonochromeFloating32, 3L)]
        [InlineData(FrameCombinationMethod.Sum, 1L, PixelDataFormat.MonochromeUnsigned16, 1L)]
        public void FrameCombinationWidensThePixelsAndConsumesItsFrames(FrameCombinationMethod method, long frames, PixelDataFormat pixels, long inputFrames)
        {
            var formula = new DataProcessFormula(new DataProcess[] { new FrameCombinationDataProcess(method, frames, Previous(-1)) });

            var output = formula.GetOutputInfo(Input, null);

            Assert.Equal(pixels, output.Item1.PixelFormat);
            Assert.Equal(DataProcessDetails.ModifiesData, output.Item3);
            Assert.Equal(inputFrames, formula.FrameFlow.InputFrames);
        }

        [Fact]
        public void ABinaryProcessOutputsOnlyWhereBothInputsHaveAFrame()
        {
            var sums = new DataProcess[]
            {
                new FrameCombinationDataProcess(FrameCombinationMethod.Sum, 2, Previous(-1)),
                new FrameCombinationDataProcess(FrameCombinationMethod.Sum, 3, Previous(-2)),
            };
            // Seen from the difference's position, -1 is the three-frame sum and -2 is the
            // two-frame sum; sums.Reverse() lists them as dependencies in that nearest-first
            // order.
            var difference = new PointwiseBinaryDataProcess(PointwiseBinaryOperation.Subtraction, Previous(-1), Previous(-2), sums.Reverse());
            var formula = new DataProcessFormula(sums.Concat(new DataProcess[] { difference }));

            // Every 2nd and every 3rd input frame meet at every 6th.
            Assert.Equal(new FrameFlow(6, 0, 0), formula.FrameFlow);
            Assert.Equal(PixelDataFormat.MonochromeFloating32, formula.GetOutputInfo(Input, null).Item1.PixelFormat);
        }

        [Fact]
        public void ABinaryProcessWithAConstantInputTakesTheFormatOfTheOtherInput()
        {
            var offset = new PointwiseBinaryDataProcess(PointwiseBinaryOperation.Subtraction, Previous(-1), ConstantValueDataSource.Create(100), new DataProcess[0]);
            var scale = new PointwiseBinaryDataProcess(PointwiseBinaryOperation.Multiplication, ConstantValueDataSource.Create(2.5), Previous(-1), new DataProcess[] { offset });
            var formula = new DataProcessFormula(new DataProcess[] { offset, scale });

            var output = formula.GetOutputInfo(Input, null);

            // The width of 100 from the input is expected to survive both constant operands.
            Assert.Equal(100, output.Item1.RegionFormats[0].Width);
            Assert.Equal(DataProcessDetails.ModifiesData, output.Item3);
        }

        [Fact]
        public void FrameFlowsJoinAtTheirFirstCommonFrameOrNotAtAll()
        {
            // Outputs at frames 3, 5, 7, ... and at 3, 4, 5, ...: joined they keep 3, 5, 7, ...
            Assert.Equal(new FrameFlow(2, 1, 1), new FrameFlow(2, 1, 1).TryJoin(new FrameFlow(1, 2, 0)));
            // Even and odd frames never meet.
            Assert.Null(new FrameFlow(2, 0, 0).TryJoin(new FrameFlow(2, 1, 1)));
        }

        [Fact]
        public void AHistoricSourceBeforeTheFirstInputIsRefused()
        {
            // In the first process, -2 points one step before the formula's input, so the
            // constructor is expected to reject it.
            Assert.Throws<System.ArgumentException>(() =>
                new DataProcessFormula(new DataProcess[] { new FrameCombinationDataProcess(FrameCombinationMethod.Sum, 2, Previous(-2)) }));
        }
    }
}
