using System.Collections.Generic;
using System.Linq;

using TorleTo.SensingDevices;
using TorleTo.SupportServices.Utilities;

namespace TorleTo.SupportServices.Validation
{
    /// <summary>
    /// Checks a pulse against the delay and width ranges of a camera, and its duration (delay plus
    /// width) against the duration limits. Widths listed in SubNanosecondWidths are allowed even
    /// outside the width range.
    /// </summary>
    public class PulseValidator
    {
        const double validationEpsilon = 1e-06;

        public double MinimumDelay { get; set; }
        public double MaximumDelay { get; set; }
        public double IncrementDelay { get; set; }

        public double MinimumWidth { get; set; }
        public double MaximumWidth { get; set; }
        public double IncrementWidth { get; set; }
        public IEnumerable<double> SubNanosecondWidths { get; set; }

        public double MinimumDuration { get; set; }
        public double MaximumDuration { get; set; }

        /// <summary>Returns the errors found, or null when the pulse is valid.</summary>
        public IEnumerable<PulseError> Validate(Pulse pulse)
        {
            var errors = new List<PulseError>();
            if (!Numerics.IsInRange(pulse.Delay, MinimumDelay, MaximumDelay, IncrementDelay, validationEpsilon))
                errors.Add(PulseError.DelayOutOfRange);
            if (!Numerics.IsInRange(pulse.Width, MinimumWidth, MaximumWidth, IncrementWidth, validationEpsilon)
                && (SubNanosecondWidths == null || !SubNanosecondWidths.Contains(pulse.Width)))
                errors.Add(PulseError.WidthOutOfRange);

            double duration = pulse.Delay + pulse.Width;
            if (duration < MinimumDuration - validationEpsilon)
                errors.Add(PulseError.PulseFailsToReachMinimumDuration);
            if (duration > MaximumDuration + validationEpsilon)
                errors.Add(PulseError.PulseExceedsMaximumDuration);

            return errors.Count != 0 ? errors : null;
        }
    }
}
