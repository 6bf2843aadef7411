/*
 * Reduces each region of a frame to a single pixel using one operation: minimum, maximum, average,
 * standard deviation or sum. GetOutputFrameFormat and GetOutputSensorFormat are static, so a
 * caller can predict the output layout from the operation alone. The Core overrides feed the
 * stored Operation into them. The frame side picks a pixel format suited to the operation and
 * shrinks every region to 1×1. The sensor side rebuilds each region of interest from its own
 * position and size.
 */
namespace TorleTo.DataProcessing
{
    using System;
    using System.Linq;
    using System.Collections.Generic;
    using TorleTo.DataStorage;
    using TorleTo.SensingDevices;

    public sealed class ReductionDataProcess : DataProcess
    {
        /// <summary>
        /// Flagged as changing both pixel values and layout, because regions shrink to one pixel
        /// and the pixel format may change.
        /// </summary>
        public ReductionDataProcess(ReductionOperation operation, DataProcessSource primaryInputSource) : base("Reduction", DataProcessDetails.ModifiesData | DataProcessDetails.ModifiesLayout, primaryInputSource)
        {
            this.Operation = operation;
        }

        public ReductionOperation Operation { get; private set; }

        /// <summary>
        /// Returns Normal for every operation.
        /// </summary>
        public static FrameFlow GetFrameFlow(ReductionOperation operation)
        {
            return FrameFlow.Normal;
        }

        public static FrameDataFormat GetOutputFrameFormat(ReductionOperation operation, FrameDataFormat input)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }

            // The largest region area decides the format for all regions. For example, regions of
            // 4×4 and 2×8 give 16. If the frame has no regions, Max throws.
            int regionArea = input.RegionFormats.Max(r => r.Width * r.Height);
            PixelDataFormat pixelFormat;
            switch (operation)
            {
                case ReductionOperation.Minimum:
                case ReductionOperation.Maximum:
                    pixelFormat = input.PixelFormat;
                    break;
                case ReductionOperation.Average:
                case ReductionOperation.StandardDeviation:
                    // With an area of 1 the result is the single pixel itself, so the input format
                    // is kept. Larger regions take the format that Promote returns for the input
                    // and MonochromeFloating32.
                    pixelFormat = regionArea == 1 ? input.PixelFormat : PixelDataFormatInfo.Promote(input.PixelFormat, PixelDataFormat.MonochromeFloating32);
                    break;
                case ReductionOperation.Sum:
                    // The sum format depends on the area, since summing more pixels can need a
                    // wider type.
                    pixelFormat = GetSumPixelFormat(input.PixelFormat, regionArea);
                    break;
                default:
                    // Any operation not listed here is rejected rather than given a guessed
                    // format.
                    throw new NotSupportedException();
            }

            // Every region receives the same chosen pixel format and a size of 1 by 1.
            List<RegionDataFormat> regions = input.RegionFormats.Select(f => f.With(pixelFormat, null, 1, 1)).ToList();
            return input.With(regionFormats: regions);
        }

        public static SensorDataFormat GetOutputSensorFormat(ReductionOperation operation, SensorDataFormat input)
        {
            // A missing sensor format passes through as null, whereas a missing frame format
            // throws.
            if (input == null)
            {
                return null;
            }
            
            // Each region is rebuilt from its X, Width, Y and Height, with Width and Height each
            // passed twice.
            IEnumerable<RegionOfInterest> enumerable = input.Regions.Select(r => new RegionOfInterest(r.X, r.Width, r.Width, r.Y, r.Height, r.Height));
            RegionOfInterestCollection regions = new RegionOfInterestCollection(enumerable.ToList<RegionOfInterest>());
            return input.With(regions: regions);
        }

        public override bool Equals(DataProcess other)
        {
            ReductionDataProcess reduction = other as ReductionDataProcess;
            if (object.ReferenceEquals(reduction, null))
            {
                return false;
            }
            if (object.ReferenceEquals(this, reduction))
            {
                return true;
            }
            // Two reductions match only when the operation and the base-class state compared by
            // EqualsCore both agree.
            return this.Operation == reduction.Operation && this.EqualsCore(reduction);
        }

        protected override FrameFlow FrameFlowCore
        {
            get { return GetFrameFlow(this.Operation); }
        }

        protected override FrameDataFormat GetOutputFrameFormatCore(FrameDataFormat input, FrameDataFormat initialFrameFormat, SensorDataFormat initialSensorFormat)
        {
            return GetOutputFrameFormat(this.Operation, input);
        }

        protected override SensorDataFormat GetOutputSensorFormatCore(SensorDataFormat input, FrameDataFormat initialFrameFormat, SensorDataFormat initialSensorFormat)
        {
            return GetOutputSensorFormat(this.Operation, input);
        }
    }
}
