namespace TorleTo.DataStorage
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using SensingDevices;

    /// <summary>Describes the layout of an image region.</summary>
    public sealed class RegionDataFormat : IEquatable<RegionDataFormat>
    {
        /// <summary>
        /// One stateless comparer instance serves the typed comparer, the object comparer and every
        /// HasSameLayout overload.
        /// </summary>
        static readonly SameLayout sameLayout_ = new SameLayout();

        /// <summary>Initializes a new instance of <see cref="RegionDataFormat"/> using the given region with a packed stride.</summary>
        /// <param name="pixelFormat">The pixel format of data in the region.</param>
        /// <param name="region">The dimensions of the region.</param>
        /// <exception cref="ArgumentNullException"><paramref name="region"/> is <see langword="null"/>.</exception>
        public RegionDataFormat(PixelDataFormat pixelFormat, RegionOfInterest region)
            : this(pixelFormat, ToWidth(region), ToHeight(region), GetSize(pixelFormat, region))
        {
        }

        /// <summary>Initializes a new instance of <see cref="RegionDataFormat"/> using the given region with a specific stride.</summary>
        /// <param name="pixelFormat">The pixel format of data in the region.</param>
        /// <param name="region">The dimensions of the region.</param>
        /// <param name="stride">The stride of rows within the region, in bytes.</param>
        /// <exception cref="ArgumentNullException"><paramref name="region"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="stride"/> is less than the packed stride of the region.</exception>
        public RegionDataFormat(PixelDataFormat pixelFormat, RegionOfInterest region, int stride)
            : this(pixelFormat, ToWidth(region), ToHeight(region), stride)
        {
        }

        /// <summary>Initializes a new instance of <see cref="RegionDataFormat"/> using the given region with a packed stride.</summary>
        /// <param name="pixelFormat">The pixel format of data in the region.</param>
        /// <param name="width">The width of the region, in binned pixels.</param>
        /// <param name="height">The height of the region, in binned pixels.</param>
        /// <exception cref="ArgumentOutOfRangeException"><paramref name="width"/> or <paramref name="height"/> is zero or negative.</exception>
        public RegionDataFormat(PixelDataFormat pixelFormat, int width, int height)
            : this(pixelFormat, width, height, GetSize(pixelFormat, width, height))
        {
        }

        /// <summary>Initializes a new instance of <see cref="RegionDataFormat"/> using the given region with a specific stride.</summary>
        /// <param name="pixelFormat">The pixel format of data in the region.</param>
        /// <param name="width">The width of the region, in binned pixels.</param>
        /// <param name="height">The height of the region, in binned pixels.</param>
        /// <param name="stride">The stride of rows within the region, in bytes.</param>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <para><paramref name="width"/> or <paramref name="height"/> is zero or negative; or,</para>
        /// <para><paramref name="stride"/> is less than the packed stride of the region.</para>
        /// </exception>
        public RegionDataFormat(PixelDataFormat pixelFormat, int width, int height, int stride)
        {
            // Width and height are checked before GetSize, so the byte size is only ever computed
            // for positive dimensions.
            if (width < 1) { throw new ArgumentOutOfRangeException("width", width, "Width must be positive."); }
            if (height < 1) { throw new ArgumentOutOfRangeException("height", height, "Height must be positive."); }
            // Size covers the whole packed region, not one row. For example, width 4, height 2 and
            // 2 bytes per pixel give 16 bytes.
            int size = GetSize(pixelFormat, width, height);
            // Stride is compared against that full size. With the 16-byte region above, any stride
            // from 16 upward is accepted, and the excess is trailing padding.
            if (stride < size) { throw new ArgumentOutOfRangeException("stride", stride, "Stride must be greater than or equal to the image data size in bytes."); }
            PixelFormat = pixelFormat;
            Width = width;
            Height = height;
            Size = size;
            Stride = stride;
        }

        /// <summary>Gets a new region frame format with specified properties replaced.</summary>
        /// <param name="pixelFormat">The pixel format of data, or <see langword="null"/> to retain the format.</param>
        /// <param name="region">The new region dimensions, or <see langword="null"/> to retain the region.</param>
        /// <param name="width">The new region width, in binned pixels, or <see langword="null"/> to retain the width.</param>
        /// <param name="height">The new region height, in binned pixels, or <see langword="null"/> to retain the height.</param>
        /// <param name="stride">The new region stride, in bytes, or <see langword="null"/> to retain the stride.</param>
        /// <returns>A new data format with the specified properties.</returns>
        /// <exception cref="ArgumentException"><paramref name="region"/> is not <see langword="null"/> and disagrees with the given <paramref name="width"/> or <paramref name="height"/>.</exception>
        public RegionDataFormat With(PixelDataFormat? pixelFormat = null, RegionOfInterest region = null,
            int? width = null, int? height = null, int? stride = null)
        {
            // A region given together with an explicit width or height must agree with it after
            // binning, or the request is ambiguous.
            if (region != null && width != null && ToWidth(region) != width) { throw new ArgumentException("Width does not match region.", "width"); }
            if (region != null && height != null && ToHeight(region) != height) { throw new ArgumentException("Height does not match region.", "height"); }
            // When a region is given, it supplies both binned dimensions.
            if (region != null)
            {
                width = ToWidth(region);
                height = ToHeight(region);
            }
            // Without an explicit stride, the existing padding (Stride minus Size) is kept. For
            // example, Size 16 and Stride 20 becoming Size 32 give stride 36.
            if (stride == null)
            {
                int size = GetSize(pixelFormat ?? this.PixelFormat, width ?? this.Width, height ?? this.Height);
                int s = size + Stride - Size;
                // Stride stays null when it is unchanged, so it does not count as a change on its
                // own below.
                if (s != Stride) { stride = s; }
            }
            // && binds tighter than ||, so each clause reads "given and different". When nothing
            // differs, the same instance is returned rather than a copy.
            if (pixelFormat != null && pixelFormat != this.PixelFormat || width != null && width != this.Width
                || height != null && height != this.Height || stride != null && stride != this.Stride)
            {
                // Building through the constructor re-applies all of its checks, so a too-small
                // explicit stride still throws here.
                return new RegionDataFormat(pixelFormat ?? this.PixelFormat, width ?? this.Width, height ?? this.Height, stride ?? this.Stride);
            }
            return this;
        }

        /// <summary>Gets the pixel format of data in regions using this format.</summary>
        public PixelDataFormat PixelFormat { get; private set; }

        /// <summary>Gets the width of regions using this format, in binned pixels.</summary>
        public int Width { get; private set; }

        /// <summary>Gets the height of regions using this format, in binned pixels.</summary>
        public int Height { get; private set; }

        /// <summary>Gets the size of data in regions using this format, in bytes.</summary>
        public int Size { get; private set; }

        /// <summary>Gets the stride of rows within regions using this format, in bytes.</summary>
        public int Stride { get; private set; }

        /// <summary>Determines whether another data format has the same layout as this data format.</summary>
        /// <param name="other">The data format to be compared.</param>
        /// <returns>
        /// <see langword="true"/> if <paramref name="other"/> has the same width/height dimensions and stride padding.
        /// The number of bytes per pixel is not required to be the same.
        /// </returns>
        public bool HasSameLayout(RegionDataFormat other) => sameLayout_.Equals(this, other);

        /// <summary>Determines whether another region has the same layout as this data format.</summary>
        /// <param name="region">The region to be compared.</param>
        /// <returns>
        /// <see langword="true"/> if <paramref name="region"/> has the same width/height dimensions.
        /// The number of bytes per pixel is not required to be the same.
        /// </returns>
        public bool HasSameLayout(RegionOfInterest region) => ((IEqualityComparer<object>)sameLayout_).Equals(this, region);

        /// <summary>Determines whether two data formats have the same layout.</summary>
        /// <param name="a">The first data format to be compared.</param>
        /// <param name="b">The second data format to be compared.</param>
        /// <returns>
        /// <see langword="true"/> if the two data formats have the same width/height dimensions.
        /// The number of bytes per pixel is not required to be the same.
        /// </returns>
        public static bool HasSameLayout(RegionDataFormat a, RegionDataFormat b) => sameLayout_.Equals(a, b);

        /// <summary>Determines whether a data format has the same layout as a region.</summary> 
        /// <param name="regionFormat">The data format to be compared.</param>
        /// <param name="region">The region to be compared.</param> 
        /// <returns>
        /// <see langword="true"/> if <paramref name="region"/> has the same width/height dimensions.
        /// The number of bytes per pixel is not required to be the same.
        /// </returns>
        public static bool HasSameLayout(RegionDataFormat regionFormat, RegionOfInterest region) =>
            ((IEqualityComparer<object>)sameLayout_).Equals(regionFormat, region);

        /// <summary>Determines whether a region has the same layout as a data format.</summary> 
        /// <param name="region">The region to be compared.</param> 
        /// <param name="regionFormat">The data format to be compared.</param>
        /// <returns>
        /// <see langword="true"/> if <paramref name="region"/> has the same width/height dimensions.
        /// The number of bytes per pixel is not required to be the same.
        /// </returns>
        public static bool HasSameLayout(RegionOfInterest region, RegionDataFormat regionFormat) =>
            ((IEqualityComparer<object>)sameLayout_).Equals(region, regionFormat);

        /// <summary>
        /// Gets an equality comparer that compares <see cref="RegionDataFormat"/> objects for same layout;
        /// or, when passed a <see cref="RegionOfInterest"/> object, compares with a data format for same layout.
        /// </summary>
        /// <returns>An equality comparer for data formats.</returns>
        /// <remarks>Object parameters must be data formats or regions of interest.</remarks>
        public static IEqualityComparer<RegionDataFormat> SameLayoutComparer => sameLayout_;

        /// <summary>
        /// Gets an equality comparer that compares <see cref="RegionDataFormat"/> objects for same layout;
        /// or, when passed a <see cref="RegionOfInterest"/> object, compares with a data format for same layout.
        /// </summary>
        /// <returns>An equality comparer for data formats.</returns>
        /// <remarks>Object parameters must be data formats or regions of interest.</remarks>
        public static IEqualityComparer<object> SameLayoutRegionComparer => sameLayout_;

        /// <summary>Determines whether an object is equal to another.</summary>
        /// <param name="obj">The object to be examined.</param>
        /// <returns><see langword="true"/> if <paramref name="obj"/> is an identical data format.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Null ok here.")]
        public override bool Equals(object obj) => Equals(obj as RegionDataFormat);

        /// <summary>Gets a hash code for this data format.</summary>
        /// <returns>An integer hash code for this data format.</returns>
        public override int GetHashCode() => PixelFormat.GetHashCode() ^ Width ^ (Height << 16);

        /// <summary>Gets a text summary of this data format.</summary>
        /// <returns>A string containing the format name and size.</returns>
        public override string ToString() => string.Format("{0}x{1}, {2}", Width, Height, PixelFormat);


        /// <summary>Determines whether two objects are identical.</summary>
        /// <param name="a">The first data format to compare.</param>
        /// <param name="b">The second data format to compare.</param>
        /// <returns><see langword="true"/> if <paramref name="a"/> and <paramref name="b"/> are identical.</returns>
        public static bool operator ==(RegionDataFormat a, RegionDataFormat b)
        {
            // Two nulls are equal and a null against an instance is not. Equals is only called on
            // a non-null a.
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null)) { return ReferenceEquals(a, b); }
            return a.Equals(b);
        }

        /// <summary>Determines whether two objects are not identical.</summary>
        /// <param name="a">The first data format to compare.</param>
        /// <param name="b">The second data format to compare.</param>
        /// <returns><see langword="false"/> if <paramref name="a"/> and <paramref name="b"/> are identical.</returns>
        public static bool operator !=(RegionDataFormat a, RegionDataFormat b) => !(a == b);


        /// <summary>Determines whether this region data format is identical to another.</summary>
        /// <param name="other">A data format to compare with this data format.</param>
        /// <returns><see langword="true"/> if the pixel format and size are identical.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", Justification = "Null ok here.")]
        public bool Equals(RegionDataFormat other)
        {
            // Size is compared even though it follows from the pixel format and dimensions. Stride
            // makes formats that differ only in padding unequal. The hash code leaves out Size and
            // Stride, which still keeps equal formats hashing alike.
            if (ReferenceEquals(other, null)) { return false; }
            if (ReferenceEquals(this, other)) { return true; }
            return PixelFormat == other.PixelFormat && Width == other.Width
                && Height == other.Height && Size == other.Size && Stride == other.Stride;
        }

        /// <summary>
        /// Integer division drops any partial bin, so width 1025 with XBinning 2 gives 512. A
        /// binning of zero throws DivideByZeroException.
        /// </summary>
        static int ToWidth(RegionOfInterest region)
        {
            if (region == null) { throw new ArgumentNullException("region"); }
            return region.Width / region.XBinning;
        }

        static int ToHeight(RegionOfInterest region)
        {
            if (region == null) { throw new ArgumentNullException("region"); }
            return region.Height / region.YBinning;
        }

        static int GetSize(PixelDataFormat pixelFormat, RegionOfInterest region) =>
            GetSize(pixelFormat, ToWidth(region), ToHeight(region));

        /// <summary>
        /// The result is computed in int, so width times height times bytes per pixel must stay
        /// within int.MaxValue.
        /// </summary>
        static int GetSize(PixelDataFormat pixelFormat, int width, int height)
        {
            int pixelSize = PixelDataFormatInfo.Get(pixelFormat).Size;
            return width * height * pixelSize;
        }


        /// <summary>
        /// Layout means binned dimensions plus trailing padding, never pixel format. For example,
        /// 4x2 at 2 bytes with stride 20 and 4x2 at 4 bytes with stride 36 both carry 4 padding
        /// bytes, so they match.
        /// </summary>
        private class SameLayout : IEqualityComparer<RegionDataFormat>, IEqualityComparer<object>
        {
            public bool Equals(RegionDataFormat x, RegionDataFormat y)
            {
                if (ReferenceEquals(x, null) || ReferenceEquals(y, null)) { return ReferenceEquals(x, y); }
                return x.Width == y.Width && x.Height == y.Height
                    && x.Stride - x.Size == y.Stride - y.Size;
            }

            /// <summary>
            /// The hash uses only the values Equals compares, so formats that differ only in pixel
            /// format still hash alike.
            /// </summary>
            public int GetHashCode(RegionDataFormat obj)
            {
                if (ReferenceEquals(obj, null)) { return 0; }
                return obj.Width ^ (obj.Height << 16) ^ (obj.Stride - obj.Size);
            }

            /// <summary>
            /// This overload lets a data format be matched against a RegionOfInterest. A region
            /// carries no stride, so only binned dimensions can be compared in that case.
            /// </summary>
            bool IEqualityComparer<object>.Equals(object x, object y)
            {
                bool xNull = ReferenceEquals(x, null);
                bool yNull = ReferenceEquals(y, null);
                RegionDataFormat xFormat = x as RegionDataFormat;
                RegionDataFormat yFormat = y as RegionDataFormat;
                RegionOfInterest xRegion = x as RegionOfInterest;
                RegionOfInterest yRegion = y as RegionOfInterest;
                // The type check runs before the null check, so an argument of any other type
                // throws even when the other argument is null.
                if ((!xNull && xFormat == null && xRegion == null) || (!yNull && yFormat == null && yRegion == null))
                {
                    throw new InvalidOperationException("At least one parameter must be a region data format or region of interest.");
                }
                // Null equals only null.
                if (xNull || yNull) { return ReferenceEquals(x, y); }
                // Two formats take the typed path, which also compares padding.
                if (xFormat != null && yFormat != null) { return Equals(xFormat, yFormat); }
                // Two regions cannot be compared here; at least one side must be a data format.
                if (xRegion != null && yRegion != null)
                {
                    throw new InvalidOperationException("At least one parameter must be a region data format.");
                }
                // At this point one side is a format and the other a region, in either order.
                RegionDataFormat regionFormat = xFormat ?? yFormat;
                RegionOfInterest region = xRegion ?? yRegion;
                // Padding is not compared, because the region has none. Binning uses the same
                // integer division as ToWidth and ToHeight.
                return regionFormat.Width == region.Width / region.XBinning && regionFormat.Height == region.Height / region.YBinning;
            }

            /// <summary>
            /// Unlike the typed hash, this one leaves out padding, so a format and a region with
            /// equal binned dimensions hash alike, as Equals requires.
            /// </summary>
            int IEqualityComparer<object>.GetHashCode(object obj)
            {
                if (ReferenceEquals(obj, null)) { return 0; }
                var regionFormat = obj as RegionDataFormat;
                var region = obj as RegionOfInterest;
                if (regionFormat != null) { return regionFormat.Width ^ (regionFormat.Height << 16); }
                if (region != null) { return (region.Width / region.XBinning) ^ ((region.Height / region.YBinning) << 16); }
                throw new ArgumentException("Parameter is not a region data format or region of interest", "obj");
            }
        }
    }
}
