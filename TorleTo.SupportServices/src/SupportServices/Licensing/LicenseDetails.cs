using System;

namespace TorleTo.SupportServices.Licensing
{
    /// <summary>One licensed feature as the licence manager reports it.</summary>
    public sealed class LicenseDetails
    {
        public LicenseDetails(int featureId, TimeSpan? remainingTime, bool isHardwareKey, bool isDealerKey)
        {
            FeatureId = featureId;
            RemainingTime = remainingTime;
            IsHardwareKey = isHardwareKey;
            IsDealerKey = isDealerKey;
        }

        public int FeatureId { get; private set; }

        /// <summary>Null for a perpetual licence.</summary>
        public TimeSpan? RemainingTime { get; private set; }

        public bool IsHardwareKey { get; private set; }

        public bool IsDealerKey { get; private set; }
    }
}
