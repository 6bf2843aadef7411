/*
 * Narrows a frame to one of its regions, selected by index, and narrows the sensor layout to the
 * matching region of interest. The static format methods clamp the stored index into range, so an
 * index past the end selects the last region. The Core overrides pass the stored RegionIndex to
 * them. Equality compares the index and the base-class state.
 */
namespace TorleTo.DataProcessing
{
    using System;
    using System.Linq;
    using TorleTo.DataStorage;
    using TorleTo.SensingDevices;

    public sealed class RegionExtractionDataProcess : DataProcess
    {
        /// <summary>
        /// Flagged as changing layout only, because the kept region's pixels and format are passed
        /// through unchanged.
        /// </summary>
        public RegionExtractionDataProcess(int regionIndex, DataProcessSource primaryInputSource) : base("RegionExtraction", DataProcessDetails.ModifiesLayout, primaryInputSource)
        {
            // Negative indexes are rejected here. Indexes that are too large are accepted and
            // clamped later, against whatever region count the input has.
            if (regionIndex < 0)
            {
                throw new ArgumentOutOfRangeException("regionIndex", (object) regionIndex, "Region index cannot be negative.");
            }
            this.RegionIndex = regionIndex;
        }

        public int RegionIndex { get; private set; }
        
        /// <summary>
        /// Returns Normal whatever the index.
        /// </summary>
        public static FrameFlow GetFrameFlow(int regionIndex)
        {
            return FrameFlow.Normal;
        }

        public static FrameDataFormat GetOutputFrameFormat(int regionIndex, FrameDataFormat input)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }

            // Clamps the index to between 0 and Count − 1. For example, with 3 regions an index of
            // 5 becomes 2. An empty list clamps to 0.
            regionIndex = Math.Max(0, Math.Min(input.RegionFormats.Count - 1, regionIndex));
            // The output keeps only the selected region's format, and every other frame property
            // is carried over by With.
            return input.With(regionFormats: new RegionDataFormat[] { input.RegionFormats[regionIndex] });
        }

        public static SensorDataFormat GetOutputSensorFormat(int regionIndex, SensorDataFormat input)
        {
            if (input == null)
            {
                // A missing sensor format passes through as null, unlike the frame method, which
                // throws.
                return null;
            }

            // Clamps against the sensor's own region count, independently of the frame's count, so
            // the two can select different positions when the counts differ.
            regionIndex = Math.Max(0, Math.Min(input.Regions.Count - 1, regionIndex));
            RegionOfInterestCollection regions = new RegionOfInterestCollection(new RegionOfInterest[] { input.Regions[regionIndex] });
            return input.With(regions: regions);
        }

        public override bool Equals(DataProcess other)
        {
            RegionExtractionDataProcess process = other as RegionExtractionDataProcess;
            if (object.ReferenceEquals(process, null))
            {
                return false;
            }
            if (object.ReferenceEquals(this, process))
            {
                return true;
            }
            // Two extractions match only when the index and the base-class state compared by
            // EqualsCore both agree.
            return this.RegionIndex == process.RegionIndex && this.EqualsCore(process);
        }

        protected override FrameFlow FrameFlowCore
        {
            get { return GetFrameFlow(this.RegionIndex); }
        }

        protected override FrameDataFormat GetOutputFrameFormatCore(FrameDataFormat input, FrameDataFormat initialFrameFormat, SensorDataFormat initialSensorFormat)
        {
            return GetOutputFrameFormat(this.RegionIndex, input);
        }

        protected override SensorDataFormat GetOutputSensorFormatCore(SensorDataFormat input, FrameDataFormat initialFrameFormat, SensorDataFormat initialSensorFormat)
        {
            return GetOutputSensorFormat(this.RegionIndex, input);
        }
    }
}
