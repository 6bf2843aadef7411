using System;
using System.Collections.Generic;
using System.Linq;
using TorleTo.DataStorage;
using TorleTo.SensingDevices;
using TorleTo.SupportServices.Utilities;

namespace TorleTo.DataProcessing
{
    /// <summary>
    /// Represents an operation that extracts a single one-dimensional cross-section from a
    /// possibly three-dimensional input data set.
    /// </summary>
    public sealed class CrossSectionDataProcess : DataProcess
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CrossSectionDataProcess"/> class with the
        /// specified settings.
        /// </summary>
        /// <param name="direction">
        /// The direction of the cross-section. If this argument is
        /// <see cref="CrossSectionDirection.Frame"/>, then the <paramref name="frameCrossSectionSize"/> argument
        /// must not be <see langword="null"/>; if it is <see cref="CrossSectionDirection.Horizontal"/> or
        /// <see cref="CrossSectionDirection.Vertical"/>, then the <paramref name="frameCrossSectionSize"/>
        /// argument must be <see langword="null"/>.
        /// </param>
        /// <param name="method">The method of extracting data from the input data.</param>
        /// <param name="frameCrossSectionSize">
        /// The number of frames in the input data to extract, or <see langword="null"/> if the
        /// <paramref name="direction"/> argument is not <see cref="CrossSectionDirection.Frame"/>.
        /// </param>
        /// <param name="primaryInputSource">
        /// The primary source of input data.
        /// </param>
        /// <exception cref="ArgumentException">
        /// <para>
        /// <paramref name="frameCrossSectionSize"/> is not <see langword="null"/> but
        /// <paramref name="direction"/> is not <see cref="CrossSectionDirection.Frame"/>.
        /// </para>
        /// <para>
        /// - or -
        /// </para>
        /// <para>
        /// <paramref name="frameCrossSectionSize"/> is <see langword="null"/> but
        /// <paramref name="direction"/> is <see cref="CrossSectionDirection.Frame"/>.
        /// </para>
        /// </exception>
        public CrossSectionDataProcess(CrossSectionDirection direction, CrossSectionMethod method,
            int? frameCrossSectionSize, DataProcessSource primaryInputSource)
            : base("Cross Section", DataProcessDetails.ModifiesData | DataProcessDetails.ModifiesLayout,
            primaryInputSource)
        {
            // A null size compares false under lifted comparison, so only a supplied value below 1
            // is rejected here; the pairing of size with direction is checked next.
            if (frameCrossSectionSize < 1 && frameCrossSectionSize.HasValue)
            {
                throw new ArgumentOutOfRangeException("frameCrossSectionSize", frameCrossSectionSize,
                    "Frame cross section size must be positive.");
            }
            // The equality binds tighter than the inequality, so this reads (direction is Frame)
            // != (size supplied): Frame needs a size, and the other directions must pass null.
            if (direction == CrossSectionDirection.Frame !=
                frameCrossSectionSize.HasValue)
            {
                throw new ArgumentException("Invalid use of frame cross section size.",
                    "frameCrossSectionSize");
            }
            // The settings are only assigned after both checks pass, so an instance never holds a
            // size that does not match its direction.
            Direction = direction;
            Method = method;
            FrameCrossSectionSize = frameCrossSectionSize;
        }

        #region Properties

        /// <summary>
        /// Gets the direction of the cross-section.
        /// </summary>
        public CrossSectionDirection Direction { get; private set; }

        /// <summary>
        /// Gets the method of extracting data from the input data.
        /// </summary>
        public CrossSectionMethod Method { get; private set; }

        /// <summary>
        /// Gets the number of frames in the input data to extract, or <see langword="null"/> if the
        /// <see cref="Direction"/> is not <see cref="CrossSectionDirection.Frame"/>.
        /// </summary>
        public int? FrameCrossSectionSize { get; private set; }

        #endregion

        /// <summary>
        /// Determines the data frame flow achieved by a data process with the specified settings.
        /// </summary>
        /// <param name="direction">
        /// The direction of the cross-section. If this argument is
        /// <see cref="CrossSectionDirection.Frame"/>, then the <paramref name="frameCrossSectionSize"/> argument
        /// must not be <see langword="null"/>; if it is <see cref="CrossSectionDirection.Horizontal"/> or
        /// <see cref="CrossSectionDirection.Vertical"/>, then the <paramref name="frameCrossSectionSize"/>
        /// argument must be <see langword="null"/>.
        /// </param>
        /// <param name="method">The method of extracting data from the input data.</param>
        /// <param name="frameCrossSectionSize">
        /// The number of frames in the input data to extract, or <see langword="null"/> if the
        /// <paramref name="direction"/> argument is not <see cref="CrossSectionDirection.Frame"/>.
        /// </param>
        /// <returns>The rate of change of the output frame count and frame rate (if
        /// certain or possible) relative to the input frame count and rate.</returns>
        /// <exception cref="ArgumentException">
        /// <paramref name="frameCrossSectionSize"/> and <paramref name="direction"/> are
        /// not of <see langword="null"/> and non-<see langword="null"/>, respectively, or vice versa.
        /// </exception>
        public static FrameFlow GetFrameFlow(CrossSectionDirection direction,
            CrossSectionMethod method, int? frameCrossSectionSize)
        {
            // The static helpers repeat the pairing check because callers may use them without
            // building an instance, but they do not repeat the positive-size check.
            if (direction == CrossSectionDirection.Frame !=
                frameCrossSectionSize.HasValue)
            {
                throw new ArgumentException("Invalid use of frame cross section size.",
                    "frameCrossSectionSize");
            }

            switch (direction)
            {
                // Horizontal and vertical sections reduce each frame on its own, so the frame
                // count and rate stay the same.
                case CrossSectionDirection.Horizontal:
                case CrossSectionDirection.Vertical:
                    return FrameFlow.Normal;
                case CrossSectionDirection.Frame:
                    // A null or non-positive size compares false, so it falls through to the
                    // normal flow.
                    if (frameCrossSectionSize > 1)
                    {
                        // With a size of n, frames are combined in groups of n. For example, n = 4
                        // gives arguments (1, 3, 0).
                        return new FrameFlow(1L, frameCrossSectionSize - 1, 0L);
                    }
                    // A size of 1 combines each frame only with itself, so the flow stays normal.
                    return FrameFlow.Normal;
                default:
                    // Any direction value not handled above fails here rather than producing a
                    // guessed flow.
                    throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Retrieves the format of the output data produced by a data process with the specified
        /// settings.
        /// </summary>
        /// <param name="direction">
        /// The direction of the cross-section. If this argument is
        /// <see cref="CrossSectionDirection.Frame"/>, then the <paramref name="frameCrossSectionSize"/> argument
        /// must not be <see langword="null"/>; if it is <see cref="CrossSectionDirection.Horizontal"/> or
        /// <see cref="CrossSectionDirection.Vertical"/>, then the <paramref name="frameCrossSectionSize"/>
        /// argument must be <see langword="null"/>.
        /// </param>
        /// <param name="method">The method of extracting data from the input data.</param>
        /// <param name="frameCrossSectionSize">
        /// The number of frames in the input data to extract, or <see langword="null"/> if the
        /// <paramref name="direction"/> argument is not <see cref="CrossSectionDirection.Frame"/>.
        /// </param>
        /// <param name="input">The format of the input data before this data process is performed.</param>
        /// <returns>The format of the output data after the data process is performed.</returns>
        /// <exception cref="ArgumentException">
        /// <paramref name="frameCrossSectionSize"/> and <paramref name="direction"/> are
        /// not of <see langword="null"/> and non-<see langword="null"/>, respectively, or vice versa.
        /// </exception>
        /// <exception cref="ArgumentNullException"><paramref name="input"/> is <see langword="null"/>.</exception>
        public static FrameDataFormat GetOutputFrameFormat(CrossSectionDirection direction,
            CrossSectionMethod method, int? frameCrossSectionSize, FrameDataFormat input)
        {
            // This check runs before the null check on input, so a mismatched size is reported
            // even when input is also null.
            if (direction == CrossSectionDirection.Frame !=
                 frameCrossSectionSize.HasValue)
            {
                throw new ArgumentException("Invalid use of frame cross section size.",
                    "frameCrossSectionSize");
            }
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }

            // The sequence is lazy; it is materialized once below so the Sum and the returned
            // format see the same region objects.
            IEnumerable<RegionDataFormat> regions;
            switch (direction)
            {
                case CrossSectionDirection.Horizontal:
                {
                    // The number of terms summed per output pixel is the tallest region's height,
                    // so one pixel format fits every region. For example, heights 100 and 400
                    // promote for 400 terms.
                    var pixelFormat = Promote(input.PixelFormat,
                        method, input.RegionFormats.Max(f => f.Height));
                    // Each row is collapsed into one, so every region keeps its width and ends up
                    // with a height of 1.
                    regions = input.RegionFormats.Select(f => f.With(pixelFormat, height: 1));
                    break;
                }
                case CrossSectionDirection.Vertical:
                {
                    // A vertical section collapses across the width, so the widest region sets the
                    // term count.
                    var pixelFormat = Promote(input.PixelFormat,
                        method, input.RegionFormats.Max(f => f.Width));
                    // The section runs down the region, so the old height becomes the new width of
                    // a single-row region.
                    regions = input.RegionFormats.Select(f => f.With(pixelFormat, width: f.Height, height: 1));
                    break;
                }
                case CrossSectionDirection.Frame:
                {
                    // Every pixel of a region feeds one term per output element, so the largest
                    // width × height sets the promotion. For example, 512×256 gives 131072 terms.
                    var pixelFormat = Promote(input.PixelFormat,
                        method, input.RegionFormats.Max(f => f.Width * f.Height));
                    // Each region becomes one row that is frameCrossSectionSize wide. Math.Max
                    // only matters for values below 1, and the constructor rejects those.
                    regions = input.RegionFormats.Select(f => f.With(pixelFormat,
                        width: Math.Max(frameCrossSectionSize.Value, 1), height: 1));
                    break;
                }
                default:
                    throw new NotSupportedException();
            }

            var list = regions.ToList();
            int? totalDataSize = null;
            MetadataBlockFormat metadataBlocks = null;
            // Only the frame direction changes the overall frame size. Here the total is
            // recomputed from the new region strides and all metadata blocks are dropped. The
            // other directions pass null, so the input values are kept.
            if (direction == CrossSectionDirection.Frame)
            {
                totalDataSize = list.Sum(f => f.Stride);
                metadataBlocks = MetadataBlockFormat.Empty;
            }
            return input.With(regionFormats: list, stride: totalDataSize,
                metadataFormat: metadataBlocks);
        }

        /// <summary>
        /// Retrieves the format of the output sensor readings produced by a data process with
        /// the specified settings.
        /// </summary>
        /// <param name="direction">
        /// The direction of the cross-section. If this argument is
        /// <see cref="CrossSectionDirection.Frame"/>, then the <paramref name="frameCrossSectionSize"/> argument
        /// must not be <see langword="null"/>; if it is <see cref="CrossSectionDirection.Horizontal"/> or
        /// <see cref="CrossSectionDirection.Vertical"/>, then the <paramref name="frameCrossSectionSize"/>
        /// argument must be <see langword="null"/>.
        /// </param>
        /// <param name="method">The method of extracting data from the input data.</param>
        /// <param name="frameCrossSectionSize">
        /// The number of frames in the input data to extract, or <see langword="null"/> if the
        /// <paramref name="direction"/> argument is not <see cref="CrossSectionDirection.Frame"/>.
        /// </param>
        /// <param name="input">The format of the input sensor readings before this data process is
        /// performed.</param>
        /// <returns>
        /// The format of the output sensor readings after the data process is performed, or
        /// <see langword="null" /> if the output sensor readings cannot be determined.
        /// </returns>
        /// <exception cref="ArgumentException">
        /// <paramref name="frameCrossSectionSize"/> and <paramref name="direction"/> are
        /// not of <see langword="null"/> and non-<see langword="null"/>, respectively, or vice versa.
        /// </exception>
        public static SensorDataFormat GetOutputSensorFormat(CrossSectionDirection direction,
            CrossSectionMethod method, int? frameCrossSectionSize, SensorDataFormat input)
        {
            // The pairing is validated before the null input is accepted, so a bad configuration
            // throws even when no sensor format exists.
            if (direction == CrossSectionDirection.Frame !=
                 frameCrossSectionSize.HasValue)
            {
                throw new ArgumentException("Invalid use of frame cross section size.",
                    "frameCrossSectionSize");
            }

            // Without sensor input the output sensor format cannot be derived, so null is passed
            // on instead of throwing.
            if (input == null)
            {
                return null;
            }

            IEnumerable<RegionOfInterest> regions;
            ImageOrientation orientation;
            switch (direction)
            {
                case CrossSectionDirection.Horizontal:
                    // The region is unchanged except that its Y binning is set to its full height,
                    // so the whole height bins into one row.
                    regions = input.Regions.Select(r => new RegionOfInterest(r.X, r.Width,
                        r.XBinning, r.Y, r.Height, r.Height));
                    orientation = input.Orientation;
                    break;
                case CrossSectionDirection.Vertical:
                {
                    // A 270-degree rotation with no flips turns the vertical section into a row.
                    // The output orientation is then given relative to the input orientation.
                    const bool invertX = false;
                    const bool invertY = false;
                    const int rotateDegrees = 270;
                    var orientationApplied = ImageCoordinateConverter.CreateOrientationApplied(
                        invertX, invertY, rotateDegrees);
                    var rotatedSource = ImageCoordinateConverter.ConvertToRelativeOrientation(
                        input.Orientation, orientationApplied);
                    var targetOrientation = ImageCoordinateConverter.CreateTargetOrientation(
                        input.Orientation, rotatedSource);
                    var converter = new ImageCoordinateConverter(input, targetOrientation);

                    // Each region is first mapped into the rotated coordinates, then binned over
                    // its full rotated height into one row, as in the horizontal case.
                    regions = input.Regions
                        .Select(r => new { original = r, rotatedRegion = converter.ConvertToRegion(r) })
                        .Select(a => new RegionOfInterest(a.rotatedRegion.X, a.rotatedRegion.Width,
                            a.rotatedRegion.XBinning, a.rotatedRegion.Y, a.rotatedRegion.Height,
                            a.rotatedRegion.Height));
                    orientation = targetOrientation;
                    break;
                }
                // Sensor regions cannot describe data gathered across several frames, so the
                // output sensor format is reported as unknown.
                case CrossSectionDirection.Frame:
                    return null;
                default:
                    throw new NotSupportedException();
            }

            // The regions are materialized here so the collection does not re-run the coordinate
            // conversion on each enumeration.
            var regionCollection = new RegionOfInterestCollection(regions.ToList());
            return input.With(orientation: orientation, regions: regionCollection);
        }

        /// <summary>
        /// Determines whether the specified object is equal to the current object.
        /// </summary>
        /// <param name="other">The object to compare with the current object.</param>
        /// <returns>
        /// <see langword="true" /> if the specified object is equal to the current object;
        /// otherwise, <see langword="false" />.
        /// </returns>
        public override bool Equals(DataProcess other)
        {
            // A null argument or a process of another type both give null here and compare
            // unequal.
            var o = other as CrossSectionDataProcess;
            if (ReferenceEquals(o, null))
            {
                return false;
            }
            if (ReferenceEquals(this, o))
            {
                return true;
            }

            // Two null sizes compare equal, so horizontal and vertical processes match on
            // direction and method alone. The base EqualsCore then compares the shared state.
            if (Direction == o.Direction && Method == o.Method &&
                FrameCrossSectionSize == o.FrameCrossSectionSize)
            {
                return EqualsCore(o);
            }
            return false;
        }

        #region Core implementations

        /// <summary>
        /// Retrieves a <see cref="FrameFlow"/> value describing the increase or decrease in the
        /// amount of output produced by this data process when it is applied to a sequence of
        /// data frames.
        /// </summary>
        protected override FrameFlow FrameFlowCore
        {
            get { return GetFrameFlow(Direction, Method, FrameCrossSectionSize); }
        }

        /// <summary>
        /// Retrieves the format of the output data produced by this data process.
        /// </summary>
        /// <param name="input">The format of the input data before this data process is performed.</param>
        /// <param name="initialFrameFormat">
        /// The format of the input data before the data pipeline was configured, or <see langword="null"/>
        /// if this data process does not support dynamically configured data pipelines.
        /// </param>
        /// <param name="initialSensorFormat">
        /// The format of the input sensor readings before the data pipeline was configured, or
        /// <see langword="null"/> if this data process does not support dynamically configured data
        /// pipelines.
        /// </param>
        /// <returns>The format of the output data after the data process is performed.</returns>
        /// <exception cref="ArgumentException">
        /// <see cref="DataProcess.PrimaryInputSource" /> is <see langword="null" />.
        /// </exception>
        /// <exception cref="ArgumentNullException"><paramref name="input"/> is <see langword="null"/>.</exception>
        protected override FrameDataFormat GetOutputFrameFormatCore(FrameDataFormat input,
            FrameDataFormat initialFrameFormat, SensorDataFormat initialSensorFormat)
        {
            return GetOutputFrameFormat(Direction, Method, FrameCrossSectionSize, input);
        }

        /// <summary>
        /// Retrieves the format of the output sensor readings produced by this data process.
        /// </summary>
        /// <param name="input">The format of the input data before this data process is performed.</param>
        /// <param name="initialFrameFormat">
        /// The format of the input data before the data pipeline was configured, or <see langword="null"/>
        /// if this data process does not support dynamically configured data pipelines.
        /// </param>
        /// <param name="initialSensorFormat">
        /// The format of the input sensor readings before the data pipeline was configured, or
        /// <see langword="null"/> if this data process does not support dynamically configured data
        /// pipelines.
        /// </param>
        /// <returns>
        /// The format of the output data after the data process is performed, or <see langword="null" />
        /// if no sensor exists or the device does not provide its device information.
        /// </returns>
        protected override SensorDataFormat GetOutputSensorFormatCore(SensorDataFormat input,
            FrameDataFormat initialFrameFormat, SensorDataFormat initialSensorFormat)
        {
            return GetOutputSensorFormat(Direction, Method, FrameCrossSectionSize, input);
        }

        #endregion

        /// <summary>
        /// Returns a new pixel format when promoting a source pixel format into its corresponding
        /// target pixel format based on the calculation method.
        /// </summary>
        private static PixelDataFormat Promote(PixelDataFormat inputPixelFormat, CrossSectionMethod method,
            int maximumTerms)
        {
            // A single term cannot overflow or need averaging, so the input pixel format is kept
            // unchanged.
            if (maximumTerms == 1)
            {
                return inputPixelFormat;
            }

            switch (method)
            {
                case CrossSectionMethod.Average:
                    // An average can be fractional, so the format is promoted to 32-bit floating
                    // point whatever the term count.
                    return PixelDataFormatInfo.Promote(inputPixelFormat, PixelDataFormat.MonochromeFloating32);
                case CrossSectionMethod.Sum:
                    // A sum only needs enough range for maximumTerms values of the input format.
                    // The width is picked from that count.
                    return GetSumPixelFormat(inputPixelFormat, maximumTerms);
                default:
                    throw new NotSupportedException();
            }
        }
    }
}
