/*
 * Exercises the region-of-interest and modulation validators against fixed hardware limits. Each
 * fact configures a validator, passes it regions or modulations, and reads the result. The result
 * is null when everything passes. Otherwise it holds per-item errors in IsolatedErrors and errors
 * spanning several regions in GroupErrors. For a single region, it is a collection of errors
 * instead. The rules flags passed to Sensor decide which cross-region checks run.
 */
using System.Linq;
using TorleTo.SensingDevices;
using TorleTo.SupportServices.Validation;
using Xunit;

namespace PeldaRa.Tests.TorleTo
{
    /// <summary>The validation rules of TorleTo.SupportServices for regions of interest and modulation sequences.</summary>
    public class ValidationTests
    {
        /// <summary>A 1024 x 256 sensor, up to four regions, even widths and heights.</summary>
        static RegionsOfInterestValidator Sensor(RegionsOfInterestValidationRules rules) => new RegionsOfInterestValidator
        {
            MinimumWidth = 2, MaximumWidth = 1024, IncrementWidth = 2,
            MinimumHeight = 2, MaximumHeight = 256, IncrementHeight = 2,
            MinimumX = 0, MaximumX = 1023, IncrementX = 1,
            MinimumY = 0, MaximumY = 255, IncrementY = 1,
            MaximumRegionsCount = 4,
            Rules = rules,
        };

        /// <summary>
        /// Lets a fact pass several regions to the collection overload of Validate in one call.
        /// </summary>
        static RegionOfInterestCollection Regions(params RegionOfInterest[] regions) => new RegionOfInterestCollection(regions);

        [Fact]
        public void RegionsOnTheSensorPass()
        {
            var validator = Sensor(RegionsOfInterestValidationRules.XBinningAlignment);

            // These regions cover columns 0 to 99 and 500 to 599, so their differing third
            // arguments share no columns and XBinningAlignment has nothing to compare.
            Assert.Null(validator.Validate(Regions(new RegionOfInterest(0, 100, 2, 0, 10, 1), new RegionOfInterest(500, 100, 1, 0, 10, 1))));
        }

        [Fact]
        public void ARegionReachingPastTheSensorIsRefused()
        {
            var outside = new RegionOfInterest(1000, 100, 1, 0, 10, 1);

            var failure = Sensor(RegionsOfInterestValidationRules.None).Validate(Regions(outside));

            // Columns 1000 through 1099 run past the 1024 sensor columns even though the start of
            // 1000 is within 0 to 1023; errors are looked up by the region instance.
            Assert.Contains(RegionOfInterestError.ColumnsOutOfRange, failure.IsolatedErrors[outside]);
        }

        [Fact]
        public void RegionsSharingColumnsMustBinThemAlike()
        {
            // a spans columns 0 to 99 with binning 2, and b spans 50 to 149 with binning 1; rows
            // 0, 20 and 40 keep all three apart vertically, so only column overlap links them.
            var a = new RegionOfInterest(0, 100, 2, 0, 10, 1);
            var b = new RegionOfInterest(50, 100, 1, 20, 10, 1);
            var apart = new RegionOfInterest(500, 100, 1, 40, 10, 1);

            var failure = Sensor(RegionsOfInterestValidationRules.XBinningAlignment).Validate(Regions(a, b, apart));

            // The overlapping pair yields a single group entry, keyed by the error, whose value
            // lists the regions involved.
            var group = Assert.Single(failure.GroupErrors);
            Assert.Equal(RegionOfInterestGroupError.XBinningMisalignment, group.Key);
            Assert.Contains(a, group.Value);
            Assert.Contains(b, group.Value);
            Assert.DoesNotContain(apart, group.Value);
        }

        [Fact]
        public void HorizontalSymmetryRequiresACentredRegion()
        {
            var validator = Sensor(RegionsOfInterestValidationRules.HorizontalSymmetry);

            // 462 columns sit on each side: 462 + 100 + 462 = 1024.
            Assert.Null(validator.Validate(new RegionOfInterest(462, 100, 1, 0, 10, 1)));
            // A start of 400 leaves 400 columns on the left and 524 on the right.
            Assert.Contains(RegionOfInterestError.ColumnsAssymmetric, validator.Validate(new RegionOfInterest(400, 100, 1, 0, 10, 1)));
        }

        [Fact]
        public void AModulationOffItsRangeOrStepIsRefused()
        {
            var validator = new ModulationsValidator
            {
                MinimumDuration = 1, MaximumDuration = 100, IncrementDuration = 0.5,
                MinimumFrequency = 1, MaximumFrequency = 1000, IncrementFrequency = 1,
                MinimumPhase = 0, MaximumPhase = 359, IncrementPhase = 1,
                MinimumOutputFrequency = 1, MaximumOutputFrequency = 1000, IncrementOutputFrequency = 1,
                MaximumModulationsCount = 2,
            };
            var good = new Modulation(2.5, 10, 90, 10);
            // 2.7 falls between the duration steps 2.5 and 3, and the expected error is
            // DurationOutOfRange, so an off-step value is reported as out of range.
            var offStep = new Modulation(2.7, 10, 90, 10);
            // A phase of 360 exceeds MaximumPhase 359.
            var fullTurn = new Modulation(2.5, 10, 360, 10);

            Assert.Null(validator.Validate(new[] { good }));
            var failure = validator.Validate(new[] { offStep, fullTurn, good });
            // Comparing against one-element arrays checks that each bad modulation gets exactly
            // that one error and no other.
            Assert.Equal(new[] { ModulationError.DurationOutOfRange }, failure.IsolatedErrors[offStep]);
            Assert.Equal(new[] { ModulationError.PhaseOutOfRange }, failure.IsolatedErrors[fullTurn]);
            // Three modulations against a MaximumModulationsCount of 2 set the InvalidCount flag
            // alongside the per-item errors.
            Assert.True(failure.InvalidCount);
        }
    }
}
