/*
 * Checks how range, pulse and region-of-interest constraints judge candidate values. Each fact
 * builds an interop constraint struct, mostly through the Range helper, and wraps it in a
 * constraint type. It then asserts which values IsValid accepts or refuses, or which flag the
 * region builder reports.
 */
using TorleTo.Interop.PI;
using PI = TorleTo.Interop.PI;
using TorleTo.SensingDevices;
using Xunit;

namespace PeldaRa.Tests.TorleTo
{
    /// <summary>The constraints of TorleTo.SensingDevices that a camera setting checks a value against before it is set.</summary>
    public class SettingConstraintTests
    {
        /// <summary>
        /// Each count is taken from the length of its array, so a null list gives a count of zero;
        /// scope and severity are the same for every range built here.
        /// </summary>
        static RangeConstraintStruct Range(double minimum, double maximum, double increment, double[] excluded = null, double[] outlying = null) => new RangeConstraintStruct
        {
            scope = PI.ConstraintScope.Independent,
            severity = PI.ConstraintSeverity.Error,
            minimum = minimum,
            maximum = maximum,
            increment = increment,
            excludedValues = excluded,
            excludedValueCount = excluded == null ? 0 : excluded.Length,
            outlyingValues = outlying,
            outlyingValueCount = outlying == null ? 0 : outlying.Length,
        };

        [Fact]
        public void ARangeSettingRefusesValuesOutsideItsRange()
        {
            // The value 5 lies inside 1 to 10 but is excluded, and 20 lies above the maximum but
            // is listed as outlying, so both lists override the plain bounds.
            var gain = new RangeConstraint<int>(Range(1, 10, 1, excluded: new double[] { 5 }, outlying: new double[] { 20 }));

            Assert.True(gain.IsValid(4));
            Assert.False(gain.IsValid(11));
            Assert.False(gain.IsValid(0));
            Assert.False(gain.IsValid(5));
            Assert.True(gain.IsValid(20));
        }

        [Fact]
        public void AFloatingRangeAcceptsOnlyItsSteps()
        {
            var exposure = new RangeConstraint<double>(Range(1, 100, 0.5));

            Assert.True(exposure.IsValid(2.5));
            // A value a billionth past a step is still accepted, so step matching is expected to
            // allow a small floating-point tolerance.
            Assert.True(exposure.IsValid(2.5 + 1e-9));
            // From the minimum of 1 the steps run 1.5, 2, 2.5, 3, so 2.7 falls between two steps.
            Assert.False(exposure.IsValid(2.7));
            // 100.5 lands on a step but lies past the maximum of 100.
            Assert.False(exposure.IsValid(100.5));
        }

        [Fact]
        public void APulseMustFitItsDelayWidthAndDuration()
        {
            var gate = new PulseConstraint(new PulseConstraintStruct
            {
                scope = PI.ConstraintScope.Independent,
                severity = PI.ConstraintSeverity.Error,
                delayConstraint = Range(0, 1000, 1),
                widthConstraint = Range(10, 1000, 1, outlying: new double[] { 0.5 }),
                minDuration = 10,
                maxDuration = 1500,
            });

            Assert.True(gate.IsValid(new Pulse(100, 200)));
            // A width of 0.5 is below the width minimum of 10 but is accepted because it is an
            // outlying value; the width of 5 on the next line has no such exception.
            Assert.True(gate.IsValid(new Pulse(100, 0.5)));
            Assert.False(gate.IsValid(new Pulse(100, 5)));
            // Delay and width each fit their own ranges, so this refusal is expected from the
            // duration bounds: 1000 plus 1000 is 2000, above maxDuration 1500.
            Assert.False(gate.IsValid(new Pulse(1000, 1000)));
        }

        [Fact]
        public void ARegionConstraintTheDeviceReportsEmptyStaysEmpty()
        {
            var builder = new RegionOfInterestConstraintBuilder(0, PI.ParameterName.RegionOfInterest);

            // The emptySet flag is set while both length ranges are non-empty, and the result
            // still reports an empty set, so the flag takes precedence.
            var regions = builder.GetConstraints(new PI.InteropRegionsOfInterestConstraint { emptySet = 1, serialLengthConstraint = Range(1, 1024, 1), parallelLengthConstraint = Range(1, 256, 1) });

            Assert.True(regions.IsEmptySet);
        }
    }
}
