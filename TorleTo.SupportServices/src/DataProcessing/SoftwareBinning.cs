using System;

using TorleTo.SensingDevices;

namespace TorleTo.DataProcessing
{
    /// <summary>
    /// Immutable type representing the horizontal and vertical binning applied to a region of interest.
    /// </summary>
    public sealed class SoftwareBinning : IEquatable<SoftwareBinning>
    {
        #region Public Propeties and Methods

        /// <summary>
        /// The binning type for frames which have not been binned at all. Note that the binning type of the underlying frame may not equal
        /// this value even if the underlying frame has not been binned because the underlying frame may contain a sub-region.
        /// </summary>
        public static SoftwareBinning NoBinning
        {
            get
            {
                return noBinning_;
            }
        }

        /// <summary>
        /// Creates a new instance based on the binning of the supplied <see cref="RegionOfInterest"/>.
        /// </summary>
        /// 
        /// <param name="region">
        /// The region of interest.
        /// </param>
        /// 
        /// <exception cref="ArgumentNullException">
        /// <paramref name="region"/> is <c>null</c>.
        /// </exception>
        public SoftwareBinning(RegionOfInterest region)
            : this(GetXBinning(region), GetYBinning(region))
        {
        }

        /// <summary>
        /// Creates a new instance from the specified horizontal and vertical binning ratios.
        /// </summary>
        /// 
        /// <param name="xBinning">
        /// The horizontal binning ratio. This should be positive and is typically a power of 2.
        /// </param>
        /// <param name="yBinning">
        /// The vertical binning ratio. This should be positive and is typically a power of 2.
        /// </param>
        /// 
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="xBinning"/> is less than 1 or <paramref name="yBinning"/> is less than 1.
        /// </exception>
        public SoftwareBinning(int xBinning, int yBinning)
        {
            // Both checks run before any assignment, so no instance ever holds a ratio below 1.
            if (xBinning < 1)
            {
                throw new ArgumentOutOfRangeException("xBinning", xBinning,
                    "Horizontal binning must be positive.");
            }

            if (yBinning < 1)
            {
                throw new ArgumentOutOfRangeException("yBinning", yBinning,
                    "Vertical binning must be positive.");
            }

            // The setters are private and only assigned here, so the ratios cannot change after
            // construction. That keeps the hash stable inside hashed collections.
            XBinning = xBinning;
            YBinning = yBinning;
        }

        /// <summary>
        /// The horizontal binning.
        /// </summary>
        public int XBinning
        {
            get;
            private set;
        }

        /// <summary>
        /// The vertical binning.
        /// </summary>
        public int YBinning
        {
            get;
            private set;
        }

        /// <summary>
        /// Two <c>SoftwareBinning</c> instances are equal if and only if they have the same horizontal and vertical binning.
        /// </summary>
        /// 
        /// <param name="obj">
        /// The object to compare against.
        /// </param>
        /// 
        /// <returns>
        /// True if <paramref name="obj"/> is not null and contains the same binning as this instance.
        /// </returns>
        public override bool Equals(object obj)
        {
            // The as cast yields null for null or for any other type, so those compare unequal
            // through the null branch of Equals(SoftwareBinning).
            return Equals(obj as SoftwareBinning);
        }

        /// <summary>
        /// A hash code suitable for use in hashed collections. Equal instances have the same hash code.
        /// </summary>
        /// 
        /// <returns>
        /// An integer hash code.
        /// </returns>
        public override int GetHashCode()
        {
            // Equal instances have equal ratios and so equal hashes. For ratios below 65536, X
            // fills the low 16 bits and Y the high 16, so distinct pairs never collide. For
            // example, 2x4 gives 2 ^ 262144 = 262146.
            return XBinning ^ (YBinning << 16);
        }

        /// <summary>
        /// Displays the binning ratios in the form "XbinxYbin".
        /// </summary>
        /// 
        /// <returns>
        /// The binning as a string.
        /// </returns>
        public override string ToString()
        {
            // For example, horizontal 2 and vertical 4 give "2x4".
            return string.Format("{0}x{1}", XBinning, YBinning);
        }

        /// <summary>
        /// Two binning types are equal if and only if they represent the same horizontal and vertical binning ratios.
        /// Two null references are equal to each other but not equal to a reference to a non-null instance.
        /// </summary>
        /// 
        /// <param name="a">
        /// The first binning to compare.
        /// </param>
        /// <param name="b">
        /// The second binning to compare.
        /// </param>
        /// 
        /// <returns>
        /// True if <paramref name="a"/> is the same as <paramref name="b"/>.
        /// </returns>
        public static bool operator ==(SoftwareBinning a, SoftwareBinning b)
        {
            // ReferenceEquals is used instead of == because == here would call this operator again
            // and recurse. Both null gives true, and exactly one null gives false.
            if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
            {
                return ReferenceEquals(a, b);
            }

            return a.Equals(b);
        }

        /// <summary>
        /// Two binning types are not equal if and only if they do not represent the same horizontal and vertical binning ratios.
        /// Two null references are equal to each other but not equal to a reference to a non-null instance.
        /// </summary>
        /// 
        /// <param name="a">
        /// The first binning to compare.
        /// </param>
        /// <param name="b">
        /// The second binning to compare.
        /// </param>
        /// 
        /// <returns>
        /// True if <paramref name="a"/> is not the same as <paramref name="b"/>.
        /// </returns>
        public static bool operator !=(SoftwareBinning a, SoftwareBinning b)
        {
            // Defined through == so the two operators always give opposite results, including for
            // nulls.
            return !(a == b);
        }

        /// <summary>
        /// Two <c>SoftwareBinning</c> instances are equal if and only if they have the same horizontal and vertical binning.
        /// No instance is equal to a <c>null</c> reference.
        /// </summary>
        /// 
        /// <param name="other">
        /// The object to compare against.
        /// </param>
        /// 
        /// <returns>
        /// True if <paramref name="other"/> is not null and contains the same binning as this instance.
        /// </returns>
        public bool Equals(SoftwareBinning other)
        {
            if (ReferenceEquals(other, null))
            {
                return false;
            }

            // Same reference means same ratios, so this only skips the field comparison.
            if (ReferenceEquals(this, other))
            {
                return true;
            }

            return XBinning == other.XBinning && YBinning == other.YBinning;
        }
        #endregion

        #region Static Methods

        /// <summary>
        /// The null check lives in these helpers because they run while the arguments of the
        /// chained constructor call are evaluated, before any constructor body. The ratios taken
        /// from the region still pass the range checks of the int constructor.
        /// </summary>
        private static int GetXBinning(RegionOfInterest region)
        {
            if (region == null)
            {
                throw new ArgumentNullException("region");
            }

            return region.XBinning;
        }

        private static int GetYBinning(RegionOfInterest region)
        {
            if (region == null)
            {
                throw new ArgumentNullException("region");
            }

            return region.YBinning;
        }
        #endregion

        #region Static Fields

        /// <summary>
        /// This goes through the validating constructor, and 1x1 passes it. NoBinning hands out
        /// this one shared instance every time.
        /// </summary>
        private static readonly SoftwareBinning noBinning_ = new SoftwareBinning(1, 1);
        #endregion
    }
}
