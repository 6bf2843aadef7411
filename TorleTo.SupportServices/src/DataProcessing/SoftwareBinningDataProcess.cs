using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using TorleTo.DataStorage;
using TorleTo.SensingDevices;

namespace TorleTo.DataProcessing
{
    /// <summary>
    /// A process for data which applies binning to the frames.
    /// </summary>
    public sealed class SoftwareBinningDataProcess : DataProcess
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SoftwareBinningDataProcess"/> class.
        /// </summary>
        /// <param name="binning">The binning mode to apply for each region.</param>
        /// <param name="primaryInputSource">The primary input source from which this process gathers its input data.</param>
        /// <exception cref="ArgumentNullException">
        /// <para>The value specified for <paramref name="binning"/> is <see langword="null"/>.</para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para>The value specified for <paramref name="binning"/> contains <see langword="null"/>, or is empty.</para>
        /// </exception>
        public SoftwareBinningDataProcess(IEnumerable<SoftwareBinning> binning, DataProcessSource primaryInputSource) : base("Software Binning", DataProcessDetails.ModifiesData | DataProcessDetails.ModifiesLayout, primaryInputSource)
        {
            if (binning == null)
            {
                throw new ArgumentNullException("binning");
            }
            // Checked before emptiness, though both checks are needed to reject the input. Any
            // enumerates the sequence, so a sequence that changes between passes may be checked
            // against different contents.
            if (binning.Any(b => b == null))
            {
                throw new ArgumentException("Binning cannot contain nulls.", "binning");
            }
            if (!binning.Any())
            {
                throw new ArgumentException("Binning cannot be empty.", "binning");
            }

            // The list is copied so later changes to the caller's sequence do not alter this
            // process or its equality.
            Binning = binning.ToList().AsReadOnly();
        }

        /// <summary>
        /// Gets the per-region binning modes used by this process.
        /// </summary>
        public ReadOnlyCollection<SoftwareBinning> Binning { get; private set; }

        /// <summary>
        /// Gets the frame-flow of data with the specified binning applied to it.
        /// </summary>
        /// <param name="binning">A value indicating the X and Y binning to apply.</param>
        /// <returns>The frame-flow of the data with <paramref name="binning"/> applied.</returns>
        /// <exception cref="ArgumentNullException">
        /// <para>The value specified for <paramref name="binning"/> is <see langword="null"/>.</para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para>The value specified for <paramref name="binning"/> contains <see langword="null"/>.</para>
        /// </exception>
        public static FrameFlow GetFrameFlow(IEnumerable<SoftwareBinning> binning)
        {
            if (binning == null)
            {
                throw new ArgumentNullException("binning");
            }
            if (binning.Any(b => b == null))
            {
                throw new ArgumentException("Binning cannot contain nulls.", "binning");
            }

            return GetFrameFlowImpl(binning);
        }

        /// <summary>
        /// Gets the frame-flow of data with the specified binning applied to it.
        /// </summary>
        /// <param name="binning">A value indicating the X and Y binning to apply for each region.</param>
        /// <returns>The frame-flow of the data with <paramref name="binning"/> applied.</returns>
        /// <exception cref="ArgumentNullException">
        /// <para>The value specified for <paramref name="binning"/> is <see langword="null"/>.</para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para>The value specified for <paramref name="binning"/> contains <see langword="null"/>.</para>
        /// </exception>
        public static FrameFlow GetFrameFlow(IEnumerable<Tuple<int, int>> binning)
        {
            if (binning == null)
            {
                throw new ArgumentNullException("binning");
            }
            if (binning.Any(b => b == null))
            {
                throw new ArgumentException("Binning cannot contain nulls.", "binning");
            }

            return GetFrameFlowImpl(binning);
        }

        /// <summary>
        /// Gets the frame data output format from this process given the specified input frame data format and the binning to use.
        /// </summary>
        /// <param name="binning">A value indicating the X and Y binning to apply for each region.</param>
        /// <param name="input">The input frame data format.</param>
        /// <returns>The frame data format on the output.</returns>
        /// <exception cref="ArgumentNullException">
        /// <para>The value specified for <paramref name="binning"/> is <see langword="null"/>.</para>
        /// <para>-or-</para>
        /// <para>The value specified for <paramref name="input"/> is <see langword="null"/>.</para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para>The value specified for <paramref name="binning"/> contains <see langword="null"/>.</para>
        /// </exception>
        public static FrameDataFormat GetOutputFrameFormat(IEnumerable<SoftwareBinning> binning, FrameDataFormat input)
        {
            if (binning == null)
            {
                throw new ArgumentNullException("binning");
            }
            if (binning.Any(b => b == null))
            {
                throw new ArgumentException("Binning cannot contain nulls.", "binning");
            }
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }

            // Expanding before HasBinning and the layout step lets one entry apply across all
            // input regions.
            binning = ExpandForEachRegion(binning, input.RegionFormats.Count);
            return GetOutputFrameFormatImpl(binning, input, HasBinning(binning), GetXBinning, GetYBinning);
        }

        /// <summary>
        /// Gets the frame data output format from this process given the specified input frame data format and the binning to use.
        /// </summary>
        /// <param name="binning">A value indicating the X and Y binning to apply for each region.</param>
        /// <param name="input">The input frame data format.</param>
        /// <returns>The frame data format on the output.</returns>
        /// <exception cref="ArgumentNullException">
        /// <para>The value specified for <paramref name="binning"/> is <see langword="null"/>.</para>
        /// <para>-or-</para>
        /// <para>The value specified for <paramref name="input"/> is <see langword="null"/>.</para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para>The value specified for <paramref name="binning"/> contains <see langword="null"/>.</para>
        /// </exception>
        public static FrameDataFormat GetOutputFrameFormat(IEnumerable<Tuple<int, int>> binning, FrameDataFormat input)
        {
            if (binning == null)
            {
                throw new ArgumentNullException("binning");
            }
            if (binning.Any(b => b == null))
            {
                throw new ArgumentException("Binning cannot contain nulls.", "binning");
            }
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }

            // Expanding before HasBinning and the layout step lets one entry apply across all
            // input regions.
            binning = ExpandForEachRegion(binning, input.RegionFormats.Count);
            return GetOutputFrameFormatImpl(binning, input, HasBinning(binning), GetXBinning, GetYBinning);
        }

        /// <summary>
        /// Gets the sensor data output format from this process given the specified input sensor data format and the binning to use.
        /// </summary>
        /// <param name="binning">A value indicating the X and Y binning to apply for each region.</param>
        /// <param name="input">The input sensor data format.</param>
        /// <returns>The sensor data format on the output.</returns>
        /// <exception cref="ArgumentNullException">
        /// <para>The value specified for <paramref name="binning"/> is <see langword="null"/>.</para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para>The value specified for <paramref name="binning"/> contains <see langword="null"/>.</para>
        /// </exception>
        public static SensorDataFormat GetOutputSensorFormat(IEnumerable<SoftwareBinning> binning, SensorDataFormat input)
        {
            if (binning == null)
            {
                throw new ArgumentNullException("binning");
            }
            if (binning.Any(b => b == null))
            {
                throw new ArgumentException("Binning cannot contain nulls.", "binning");
            }

            // With no input sensor format there are no regions to expand over. The Impl method
            // then returns null.
            binning = input != null ? ExpandForEachRegion(binning, input.Regions.Count) : binning;
            return GetOutputSensorFormatImpl(binning, input, HasBinning(binning), GetXBinning, GetYBinning);
        }

        /// <summary>
        /// Gets the sensor data output format from this process given the specified input sensor data format and the binning to use.
        /// </summary>
        /// <param name="binning">A value indicating the X and Y binning to apply for each region.</param>
        /// <param name="input">The input sensor data format.</param>
        /// <returns>The sensor data format on the output.</returns>
        /// <exception cref="ArgumentNullException">
        /// <para>The value specified for <paramref name="binning"/> is <see langword="null"/>.</para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para>The value specified for <paramref name="binning"/> contains <see langword="null"/>.</para>
        /// </exception>
        public static SensorDataFormat GetOutputSensorFormat(IEnumerable<Tuple<int, int>> binning, SensorDataFormat input)
        {
            if (binning == null)
            {
                throw new ArgumentNullException("binning");
            }
            if (binning.Any(b => b == null))
            {
                throw new ArgumentException("Binning cannot contain nulls.", "binning");
            }

            // With no input sensor format there are no regions to expand over. The Impl method
            // then returns null.
            binning = input != null ? ExpandForEachRegion(binning, input.Regions.Count) : binning;
            return GetOutputSensorFormatImpl(binning, input, HasBinning(binning), GetXBinning, GetYBinning);
        }

        /// <summary>
        /// Gets a value indicating whether this instance is equal to another <see cref="DataProcess"/>.
        /// </summary>
        /// <param name="other">The other <see cref="SoftwareBinningDataProcess"/> to test for equality.</param>
        /// <returns><see langword="true"/> if <paramref name="other"/> is equal to this.</returns>
        public override bool Equals(DataProcess other)
        {
            // Processes of any other type, or null, are never equal to this one.
            var o = other as SoftwareBinningDataProcess;
            if (ReferenceEquals(o, null))
            {
                return false;
            }
            else if (ReferenceEquals(this, o))
            {
                return true;
            }
            
            // Equality needs the same binning entries in the same order, not merely the same set.
            // Shared state is then compared by the base class.
            return (ReferenceEquals(Binning, o.Binning) || Binning.SequenceEqual(o.Binning)) && base.EqualsCore(o);
        }

        /// <summary>
        /// Gets the frame-flow of data that is output from this process.
        /// </summary>
        protected override FrameFlow FrameFlowCore
        {
            // Binning was validated non-null and free of nulls in the constructor, so the public
            // checks always pass here.
            get { return GetFrameFlow(Binning); }
        }

        /// <summary>
        /// Gets the frame data output format from this process given the specified input frame data format.
        /// </summary>
        /// <param name="input">The input frame data format.</param>
        /// <param name="initialFrameFormat">The initial frame data format from execution.</param>
        /// <param name="initialSensorFormat">The initial sensor data format from execution.</param>
        /// <returns>The frame data format on the output.</returns>
        protected override FrameDataFormat GetOutputFrameFormatCore(FrameDataFormat input, FrameDataFormat initialFrameFormat, SensorDataFormat initialSensorFormat)
        {
            // Goes through the public overload so that a single-entry Binning is expanded across
            // the input's regions.
            return GetOutputFrameFormat(Binning, input);
        }

        /// <summary>
        /// Gets the sensor data output format from this process given the specified input sensor data format.
        /// </summary>
        /// <param name="input">The input sensor data format.</param>
        /// <param name="initialFrameFormat">The initial frame data format from execution.</param>
        /// <param name="initialSensorFormat">The initial sensor data format from execution.</param>
        /// <returns>The sensor data format on the output.</returns>
        protected override SensorDataFormat GetOutputSensorFormatCore(SensorDataFormat input, FrameDataFormat initialFrameFormat, SensorDataFormat initialSensorFormat)
        {
            // Goes through the public overload so that a single-entry Binning is expanded across
            // the input's regions, and a null input gives null.
            return GetOutputSensorFormat(Binning, input);
        }

        private static bool HasBinning(IEnumerable<SoftwareBinning> binning)
        {
            // Any entry other than NoBinning counts as binning, even if only one region uses it.
            return binning.Any(b => b != SoftwareBinning.NoBinning);
        }

        /// <summary>
        /// Factors of 1 or less mean no binning. The layout step also clamps them up to 1.
        /// </summary>
        private static bool HasBinning(IEnumerable<Tuple<int, int>> binning)
        {
            return binning.Any(b => b.Item1 > 1 || b.Item2 > 1);
        }

        private static int GetXBinning(SoftwareBinning binning)
        {
            return binning.XBinning;
        }

        private static int GetYBinning(SoftwareBinning binning)
        {
            return binning.YBinning;
        }

        private static int GetXBinning(Tuple<int, int> binning)
        {
            return binning.Item1;
        }

        private static int GetYBinning(Tuple<int, int> binning)
        {
            return binning.Item2;
        }

        /// <summary>
        /// Binning changes only frame layout, not how many frames flow, so the flow is Normal
        /// whatever the binning.
        /// </summary>
        private static FrameFlow GetFrameFlowImpl<T>(IEnumerable<T> binning)
        {
            return FrameFlow.Normal;
        }

        private static FrameDataFormat GetOutputFrameFormatImpl<T>(IEnumerable<T> binning, FrameDataFormat input, bool hasBinning, Func<T, int> getXBinning, Func<T, int> getYBinning)
        {
            // With no region binned, the input format is returned as the same instance and pixel
            // format is not widened.
            if (!hasBinning)
            {
                return input;
            }

            // Sum width is chosen from the largest pixel count any single region adds up, so every
            // region shares one pixel format. Each factor is clamped to between 1 and the region's
            // own size, e.g. 4x4 binning on a 3-pixel-wide region counts as 3x4 = 12 pixels.
            var maxValues = binning.Take(input.RegionFormats.Count).Zip(input.RegionFormats, (b, f) => Tuple.Create(b, f))
                                   .Select(paired => new { bin = paired.Item1, format = paired.Item2 })
                                   .Select(a => new { a.bin, a.format, xBinning = Math.Max(Math.Min(getXBinning(a.bin), a.format.Width), 1) })
                                   .Select(a => new { a.xBinning, yBinning = Math.Max(Math.Min(getYBinning(a.bin), a.format.Height), 1) })
                                   .Select(a => new { pixels = a.xBinning * a.yBinning })
                                   .Select(a => a.pixels);
            // The input pixel format is widened only as far as the largest per-region sum needs,
            // since all output regions get this same format.
            var pixelFormat = GetSumPixelFormat(input.PixelFormat, maxValues.Max());

            // Same clamping as above, so width and height are divided by the factor actually
            // applied. Integer division drops leftover pixels, e.g. width 10 with x-binning 3
            // gives 3 pixels.
            var regions = binning.Take(input.RegionFormats.Count).Zip(input.RegionFormats, (b, f) => Tuple.Create(b, f))
                                 .Select(paired => new { bin = paired.Item1, format = paired.Item2 })
                                 .Select(a => new { a.bin, a.format, xBinning = Math.Max(Math.Min(getXBinning(a.bin), a.format.Width), 1) })
                                 .Select(a => new { a.format, a.xBinning, yBinning = Math.Max(Math.Min(getYBinning(a.bin), a.format.Height), 1) })
                                 .Select(a => a.format.With(pixelFormat: pixelFormat, width: a.format.Width / a.xBinning, height: a.format.Height / a.yBinning));
            // Regions beyond the binning list keep their size but still take the widened pixel
            // format, because the frame uses one format throughout.
            var others = input.RegionFormats.Skip(binning.Count()).Select(f => f.With(pixelFormat: pixelFormat));
            var newFormats = regions.Concat(others).ToList();
            return input.With(regionFormats: newFormats);
        }

        private static SensorDataFormat GetOutputSensorFormatImpl<T>(IEnumerable<T> binning, SensorDataFormat input, bool hasBinning, Func<T, int> getXBinning, Func<T, int> getYBinning)
        {
            if (input == null)
            {
                // Without an input sensor format there is no sensor format on the output either.
                return null;
            }
            else if (!hasBinning)
            {
                // If the data has no software binning, then the sensor data format can go through unchanged. This is true even if
                // the input has multiple regions.
                return input;
            }

            // Software binning stacks on any binning already in the region, so the factors
            // multiply, e.g. region x-binning 2 with software x-binning 2 gives 4. The product is
            // clamped to the region's size and is never below 1.
            var regions = binning.Take(input.Regions.Count).Zip(input.Regions, (b, r) => Tuple.Create(b, r))
                                 .Select(paired => new { bin = paired.Item1, region = paired.Item2 })
                                 .Select(a => new { a.bin, a.region, xBinning = Math.Max(Math.Min(getXBinning(a.bin) * a.region.XBinning, a.region.Width), 1) })
                                 .Select(a => new { a.region, a.xBinning, yBinning = Math.Max(Math.Min(getYBinning(a.bin) * a.region.YBinning, a.region.Height), 1) })
                                 .Select(a => new RegionOfInterest(a.region.X, a.region.Width - (a.region.Width % a.xBinning), a.xBinning, a.region.Y, a.region.Height - (a.region.Height % a.yBinning), a.yBinning));
            // Regions with no matching binning entry pass through unchanged, after the binned
            // ones, so the region order is kept.
            var rois = new RegionOfInterestCollection(regions.Concat(input.Regions.Skip(binning.Count())).ToList());
            return input.With(regions: rois);
        }

        private static IEnumerable<T> ExpandForEachRegion<T>(IEnumerable<T> enumerable, int inputRegionCount)
        {
            // A single binning entry applies to every region. Any other count is used as given,
            // pairing by position, and extra entries are ignored by the Take calls.
            if (enumerable.Count() == 1)
            {
                return Enumerable.Repeat(enumerable.Single(), inputRegionCount);
            }
            else
            {
                return enumerable;
            }
        }
    }
}
