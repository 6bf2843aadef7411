namespace TorleTo.DataStorage
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using SensingDevices;

    /// <summary>Describes the layout of data within an acquisition frame.</summary>
    [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
    public sealed class FrameDataFormat : IEquatable<FrameDataFormat>
    {
        /// <summary>Initializes a new instance of <see cref="FrameDataFormat"/> using the given pixel format and regions with packed strides and no metadata.</summary>
        /// <param name="pixelFormat">The common pixel format of data in each region.</param>
        /// <param name="regions">The regions acquired for a single frame.</param>
        /// <remarks>Note: regions of interest must be acquired together as a single frame.</remarks>
        /// <exception cref="ArgumentNullException"><paramref name="regions"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException"><paramref name="regions"/> is empty.</exception>
        /// <exception cref="ArgumentException"><paramref name="regions"/> overlap with each other.</exception>
        public FrameDataFormat(PixelDataFormat pixelFormat, RegionOfInterestCollection regions)
            : this(ToRegionFormats(pixelFormat, regions), MetadataBlockFormat.Empty)
        {
        }

        /// <summary>Initializes a new instance of <see cref="FrameDataFormat"/> using the given pixel format and regions with a specific frame stride and no metadata.</summary>
        /// <param name="pixelFormat">The common pixel format of data in each region.</param>
        /// <param name="regions">The regions acquired for a single frame.</param>
        /// <param name="stride">The stride of the frame, in bytes.</param>
        /// <exception cref="ArgumentNullException"><paramref name="regions"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException"><paramref name="regions"/> is empty.</exception>
        /// <exception cref="ArgumentException"><paramref name="regions"/> overlap with each other.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="stride"/> is not greater than or equal to the total region stride.</exception>
        /// <remarks>Note: regions of interest must be acquired together as a single frame.</remarks>
        public FrameDataFormat(PixelDataFormat pixelFormat, RegionOfInterestCollection regions, int stride)
            : this(ToRegionFormats(pixelFormat, regions), MetadataBlockFormat.Empty, stride)
        {
        }

        /// <summary>Initializes a new instance of <see cref="FrameDataFormat"/> using the given pixel format and regions with a specific frame stride and the given metadata.</summary>
        /// <param name="pixelFormat">The common pixel format of data in each region.</param>
        /// <param name="regions">The regions acquired for a single frame.</param>
        /// <param name="stride">The stride of the frame, in bytes.</param>
        /// <param name="metadataFormat">The format for per-frame metadata, or <see cref="MetadataBlockFormat.Empty"/> if not used.</param>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="regions"/> is <see langword="null"/>; or,</para>
        /// <para><paramref name="metadataFormat"/> is <see langword="null"/>.</para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para><paramref name="regions"/> are empty; or,</para>
        /// <para><paramref name="regions"/> overlap with each other; or,</para>
        /// <para>The given metadata does not fit within the remaining stride.</para>
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="stride"/> is not greater than or equal to the total region stride.</exception>
        /// <remarks>Note: regions of interest must be acquired together as a single frame.</remarks>
        public FrameDataFormat(PixelDataFormat pixelFormat, RegionOfInterestCollection regions, int stride,
            MetadataBlockFormat metadataFormat)
            : this(ToRegionFormats(pixelFormat, regions), metadataFormat, stride)
        {
        }

        /// <summary>Initializes a new instance of <see cref="FrameDataFormat"/> using the given regions with packed strides and no metadata.</summary>
        /// <param name="regionFormats">The formats for data in each acquisition region.</param>
        /// <exception cref="ArgumentNullException"><paramref name="regionFormats"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException">
        /// <para><paramref name="regionFormats"/> are empty; or,</para>
        /// <para><paramref name="regionFormats "/> each have individual pixel formats.</para>
        /// </exception>
        public FrameDataFormat(IEnumerable<RegionDataFormat> regionFormats)
            : this(regionFormats == null ? null :
                regionFormats.ToList().AsReadOnly(), MetadataBlockFormat.Empty)
        {
        }

        /// <summary>Initializes a new instance of <see cref="FrameDataFormat"/> using the given region with a specific stride and no metadata.</summary>
        /// <param name="regionFormats">The formats for data in each acquisition region.</param>
        /// <param name="stride">The stride of the frame, in bytes.</param>
        /// <exception cref="ArgumentNullException"><paramref name="regionFormats"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException">
        /// <para><paramref name="regionFormats"/> are empty; or,</para>
        /// <para><paramref name="regionFormats "/> each have individual pixel formats.</para>
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="stride"/> is not greater than or equal to the total region stride.</exception>
        public FrameDataFormat(IEnumerable<RegionDataFormat> regionFormats, int stride)
            : this(regionFormats == null ? null :
                regionFormats.ToList().AsReadOnly(), MetadataBlockFormat.Empty, stride)
        {
        }

        /// <summary>Initializes a new instance of <see cref="FrameDataFormat"/> using the given region with a specific stride and the given metadata.</summary>
        /// <param name="regionFormats">The formats for data in each acquisition region.</param>
        /// <param name="stride">The stride of the frame, in bytes.</param>
        /// <param name="metadataFormat">The format for per-frame metadata, or <see cref="MetadataBlockFormat.Empty"/> if not used.</param>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="regionFormats"/> are <see langword="null"/>; or,</para>
        /// <para><paramref name="metadataFormat"/> is <see langword="null"/>.</para>
        /// </exception>
        /// <exception cref="ArgumentException">
        /// <para><paramref name="regionFormats"/> are empty; or,</para>
        /// <para><paramref name="regionFormats "/> each have individual pixel formats; or,</para>
        /// <para>The given metadata does not fit within the remaining stride.</para>
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="stride"/> is not greater than or equal to the total region stride.</exception>
        public FrameDataFormat(IEnumerable<RegionDataFormat> regionFormats, int stride, MetadataBlockFormat metadataFormat)
            : this(regionFormats == null ? null : 
                regionFormats.ToList().AsReadOnly(), metadataFormat, stride)
        {
        }

        /// <summary>Gets a new region frame format with specified properties replaced.</summary>
        /// <param name="pixelFormat">The pixel format of data, or <see langword="null"/> to retain the format.</param>
        /// <param name="regions">The new regions of interest, or <see langword="null"/> to retain the region.</param>
        /// <param name="regionFormats">The new region formats, or <see langword="null"/> to retain formats.</param>
        /// <param name="stride">The frame stride in bytes, or <see langword="null"/> to retain the stride.</param>
        /// <param name="metadataFormat">The metadata format, or <see langword="null"/> to retain the format.</param>
        /// <returns>A new data format with the specified properties.</returns>
        /// <exception cref="ArgumentException">
        /// <para><paramref name="regionFormats"/> is not <see langword="null"/> and is empty; or,</para>
        /// <para><paramref name="regionFormats"/> is not <see langword="null"/> and has pixel format disagreeing with the given <paramref name="pixelFormat"/>; or,</para>
        /// <para><paramref name="regions"/> and <paramref name="regionFormats"/> are both not <see langword="null"/> and disagree with each other.</para>
        /// </exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="stride"/> is not greater than or equal to the total region stride.</exception>
        public FrameDataFormat With(PixelDataFormat? pixelFormat = null, RegionOfInterestCollection regions = null,
            IEnumerable<RegionDataFormat> regionFormats = null, int? stride = null, MetadataBlockFormat metadataFormat = null)
        {
            // Region formats equal to the current ones, whether by reference or element by
            // element, are replaced by the existing collection. The change test below compares
            // collections by reference, so an equal but fresh list would otherwise always force a
            // new instance. Any other sequence is copied, so later changes to the caller's
            // sequence do not reach this format.
            var rf = regionFormats == null ? null :
                ReferenceEquals(regionFormats, RegionFormats) || regionFormats.SequenceEqual(RegionFormats) ?
                RegionFormats : regionFormats.ToList().AsReadOnly();
            // This is checked here as well because rf[0] below would fail on an empty list.
            if (rf != null && rf.Count == 0)
            {
                throw new ArgumentException("Region formats cannot be empty.", "regionFormats");
            }
            // Only the first format is checked against pixelFormat. Mixed pixel formats within the
            // list are rejected by the private constructor.
            if (pixelFormat != null && rf != null && rf[0].PixelFormat != pixelFormat)
            {
                throw new ArgumentException("Region formats must match pixel format.", "regionFormats");
            }
            // The object comparer matches each region to its format by binned width and height
            // only. SequenceEqual also requires the two counts to agree.
            var comparer = RegionDataFormat.SameLayoutRegionComparer;
            if (regions != null && rf != null && !regions.SequenceEqual(rf, comparer))
            {
                throw new ArgumentException("Region formats must match regions of interest.", "regionFormats");
            }
            // With no region formats given, they are rebuilt only when the pixel format changes or
            // the regions differ in binned size. Otherwise the current formats, and their strides,
            // are kept.
            if (rf == null)
            {
                if (pixelFormat != null && pixelFormat != PixelFormat
                    || regions != null && !regions.SequenceEqual(RegionFormats, comparer))
                {
                    // A pixel-format-only change goes through RegionDataFormat.With, which keeps
                    // each region's padding; pixelFormat is non-null on that branch. New regions
                    // instead become packed formats with no padding.
                    rf = regions == null ?
                        RegionFormats.Select(r => r.With(pixelFormat)).ToList().AsReadOnly() :
                        ToRegionFormats(pixelFormat ?? PixelFormat, regions);
                }
            }
            // As in RegionDataFormat.With, an absent stride keeps the trailing metadata and
            // padding space. For example, region strides summing to 1000 in a 1064-byte frame,
            // growing to 2000, give stride 2064.
            if (stride == null)
            {
                int size = GetSize(rf ?? RegionFormats);
                int s = size + Stride - Size;
                if (s != Stride) { stride = s; }
            }
            // rf != RegionFormats is a reference comparison, since ReadOnlyCollection defines no
            // equality operator. Unchanged input returns this.
            if (rf != null && rf != RegionFormats
                || stride != null && stride != Stride || metadataFormat != null && metadataFormat != MetadataFormat)
            {
                // The constructor re-checks that the metadata still fits within the new stride.
                return new FrameDataFormat(rf ?? RegionFormats, metadataFormat ?? MetadataFormat, stride ?? Stride);
            }
            return this;
        }

        /// <summary>
        /// Callers pass either a collection wrapping a freshly built list or the existing
        /// RegionFormats, so it is stored without copying. A null stride means packed: the stride
        /// equals the summed region strides.
        /// </summary>
        private FrameDataFormat(ReadOnlyCollection<RegionDataFormat> regionFormats, MetadataBlockFormat metadataFormat, int? stride = null)
        {
            if (regionFormats == null) { throw new ArgumentNullException("regionFormats"); }
            if (regionFormats.Count == 0) { throw new ArgumentException("Region formats cannot be empty.", "regionFormats"); }
            // Every region must share the first region's pixel format, which becomes the frame's
            // PixelFormat.
            PixelDataFormat pixelFormat = regionFormats[0].PixelFormat;
            if (regionFormats.Any(r => r.PixelFormat != pixelFormat))
            {
                throw new ArgumentException("Region formats must have the same pixel format.", "regionFormats");
            }
            // Size sums region strides, so padding inside each region counts as frame data, not as
            // metadata space.
            int size = GetSize(regionFormats);
            if (stride == null) { stride = size; }
            if (stride < size)
            {
                throw new ArgumentOutOfRangeException("stride", stride, "Stride must be greater than or equal to the total region stride in bytes.");
            }
            // Metadata is checked after the stride, so a short stride is reported first.
            if (metadataFormat == null) { throw new ArgumentNullException("metadataFormat"); }
            int metadataStride = metadataFormat.Stride;
            // Metadata must fit in the bytes after the region data. For example, Size 1000 and
            // stride 1024 leave 24 bytes, so a 32-byte metadata stride is rejected.
            int? metadataStrideLimit = stride - size;
            if (metadataStride > metadataStrideLimit)
            {
                throw new ArgumentException("Frame metadata does not fit within the metadata/padding of frame stride.", "metadataFormat");
            }
            PixelFormat = pixelFormat;
            // Pixels counts binned pixels across all regions and excludes every padding byte.
            Pixels = GetPixels(regionFormats);
            RegionFormats = regionFormats;
            Size = size;
            Stride = stride.Value;
            MetadataFormat = metadataFormat;
        }

        /// <summary>Gets the common pixel format of data in the regions using this format.</summary>
        public PixelDataFormat PixelFormat { get; private set; }

        /// <summary>Gets the number of pixels in all regions of this frame format.</summary>
        public int Pixels { get; private set; }

        /// <summary>Gets the individual region formats for each region in this frame format.</summary>
        [SuppressMessage("Microsoft.Performance", "CA1819:PropertiesShouldNotReturnArrays")]
        public ReadOnlyCollection<RegionDataFormat> RegionFormats { get; private set; }

        /// <summary>Gets the size of regions using this format, in bytes.</summary>
        public int Size { get; private set; }

        /// <summary>Gets the stride including the region data and any gap at end in bytes.</summary>
        public int Stride { get; private set; }

        /// <summary>Gets data format for per-frame metadata.</summary>
        public MetadataBlockFormat MetadataFormat { get; private set; }

        /// <summary>Determines whether an object is equal to another.</summary>
        /// <param name="obj">The object to be examined.</param>
        /// <returns><see langword="true"/> if <paramref name="obj"/> is an identical data format.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Null ok here.")]
        public override bool Equals(object obj) => Equals(obj as FrameDataFormat);

        /// <summary>Gets a hash code for this data format.</summary>
        /// <returns>An integer hash code for this data format.</returns>
        public override int GetHashCode() => PixelFormat.GetHashCode() ^ Size;

        /// <summary>Gets a text summary of this data format.</summary>
        /// <returns>A string containing the format name and size.</returns>
        public override string ToString() => string.Format("{0}, {1}/{2} bytes",
            RegionFormats.Count == 1 ? RegionFormats[0].ToString() : string.Format("{0} regions, {1}", RegionFormats.Count, PixelFormat), Size, Stride);


        /// <summary>Determines whether two objects are identical.</summary>
        /// <param name="a">The first data format to compare.</param>
        /// <param name="b">The second data format to compare.</param>
        /// <returns><see langword="true"/> if <paramref name="a"/> and <paramref name="b"/> are identical.</returns>
        public static bool operator ==(FrameDataFormat a, FrameDataFormat b)
        {
            // Two nulls are equal and a null against an instance is not.
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) { return ReferenceEquals(a, b); }
            return a.Equals(b);
        }

        /// <summary>Determines whether two objects are not identical.</summary>
        /// <param name="a">The first data format to compare.</param>
        /// <param name="b">The second data format to compare.</param>
        /// <returns><see langword="false"/> if <paramref name="a"/> and <paramref name="b"/> are identical.</returns>
        public static bool operator !=(FrameDataFormat a, FrameDataFormat b) => !(a == b);


        /// <summary>Determines whether this region data format is identical to another.</summary>
        /// <param name="other">A data format to compare with this data format.</param>
        /// <returns><see langword="true"/> if the pixel format and size are identical.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Null ok here.")]
        public bool Equals(FrameDataFormat other)
        {
            // Every stored value is compared, and the region formats element by element. The
            // reference check skips that walk when both formats share one collection. The hash
            // uses only pixel format and Size, which equal formats always share.
            if (ReferenceEquals(other, null)) { return false; }
            if (ReferenceEquals(this, other)) { return true; }
            return PixelFormat == other.PixelFormat && Pixels == other.Pixels && Size == other.Size && Stride == other.Stride
                && MetadataFormat == other.MetadataFormat && (ReferenceEquals(RegionFormats, other.RegionFormats)
                || RegionFormats.SequenceEqual(other.RegionFormats));
        }

        /// <summary>
        /// A null collection passes through as null, so the private constructor reports it as
        /// ArgumentNullException for "regionFormats".
        /// </summary>
        static ReadOnlyCollection<RegionDataFormat> ToRegionFormats(PixelDataFormat pixelFormat, RegionOfInterestCollection regions)
        {
            if (regions == null) { return null; }
            // Each region becomes a packed format, so this path never produces per-region padding.
            return regions.Select(r => new RegionDataFormat(pixelFormat, r)).ToList().AsReadOnly();
        }

        /// <summary>
        /// Enumerable.Sum over int is checked, so a total above int.MaxValue throws
        /// OverflowException rather than wrapping.
        /// </summary>
        static int GetPixels(ReadOnlyCollection<RegionDataFormat> regionFormats) =>
            regionFormats.Sum(r => r.Width * r.Height);

        /// <summary>
        /// The byte total is checked the same way.
        /// </summary>
        static int GetSize(ReadOnlyCollection<RegionDataFormat> regionFormats) =>
            regionFormats.Sum(r => r.Stride);
    }
}
