namespace TorleTo.DataStorage
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using SD = TorleTo.SensingDevices;

    /// <summary>
    /// Represents informational and utility methods on the different types of pixel formats.
    /// </summary>
    public sealed class PixelDataFormatInfo
    {
        /// <summary>
        /// The information block for the MonochromeUnsigned16 <see cref="PixelFormat"/>.
        /// </summary>
        public static PixelDataFormatInfo MonochromeUnsigned16
        {
            get { return infos_[PixelDataFormat.MonochromeUnsigned16]; }
        }

        /// <summary>
        /// The information block for the MonochromeUnsigned32 <see cref="PixelFormat"/>.
        /// </summary>
        public static PixelDataFormatInfo MonochromeUnsigned32
        {
            get { return infos_[PixelDataFormat.MonochromeUnsigned32]; }
        }

        /// <summary>
        /// The information block for the MonochromeFloating32 <see cref="PixelFormat"/>.
        /// </summary>
        public static PixelDataFormatInfo MonochromeFloating32
        {
            get { return infos_[PixelDataFormat.MonochromeFloating32]; }
        }

        /// <summary>
        /// Gets the collection of all known pixel formats.
        /// </summary>
        public static ReadOnlyCollection<PixelDataFormatInfo> All
        { 
            get { return all_; } 
        }

        /// <summary>
        /// Gets the information block for the specified pixel format.
        /// </summary>
        public static PixelDataFormatInfo Get(PixelDataFormat format)
        {
            return infos_[format];
        }

        /// <summary>
        /// Gets the information block for the specified pixel format.
        /// </summary>
        public static PixelDataFormatInfo Get(SD.PixelFormat sensorFormat)
        {
            // Only the two unsigned sensor formats map to data formats; any other sensor format
            // throws ArgumentException before the lookup.
            PixelDataFormat dataFormat = Convert(sensorFormat);
            return infos_[dataFormat];
        }

        /// <summary>
        /// Promotes the data type of a pixel data format to the immediately
        /// next data format type (typically used before accumulating a large
        /// amount of pixel data).
        /// </summary>
        public static PixelDataFormat Promote(PixelDataFormat value)
        {
            return DataTypePromotionComparer.Instance.GetNext(value);
        }

        /// <summary>
        /// Promotes the data type of a pixel data format to a format
        /// type at least as broad as the one specified (typically used
        /// before accumulating a large amount of pixel data).
        /// </summary>
        public static PixelDataFormat Promote(PixelDataFormat value, PixelDataFormat minimum)
        {
            // The result is whichever of the two formats ranks wider, so value is returned when
            // both are equal. Example: Promote(MonochromeUnsigned16, MonochromeUnsigned32) gives
            // MonochromeUnsigned32.
            if (DataTypePromotionComparer.Instance.Compare(value, minimum) >= 0)
                return value;

            return minimum;
        }

        /// <summary>
        /// Returns a comparer that can be used to sort pixel data
        /// format types from narrowest to widest.
        /// </summary>
        public static IComparer<PixelDataFormat> PromotionOrdering
        {
            get { return DataTypePromotionComparer.Instance; }
        }

        /// <summary>
        /// Gets the <see cref="PixelFormat"/> enumeration value described by this information block.
        /// </summary>
        public PixelDataFormat Format
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the <see cref="Int32"/> that indicates the bit depth of the pixel data type.
        /// </summary>
        public int BitDepth
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the <see cref="Int32"/> value that indicates the size, in bytes, of a pixel
        /// of the pixel format represented by this information block.
        /// </summary>
        public int Size
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the <see cref="Type"/> of objects that represent pixel values of 
        /// the type represented by this information block.
        /// </summary>
        public Type PixelType
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the minimum value that can be represented using this format.
        /// </summary>
        public double MinimumValue
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the maximum value that can be represented using this format.
        /// </summary>
        public double MaximumValue
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets a <see cref="Boolean"/> value that indicates whether the pixel format is floating point.
        /// </summary>
        public bool IsFloatingPoint
        {
            get;
            private set;
        }

        #region Object Members

        /// <summary>
        /// Returns a <see cref="String"/> that represents the current <see cref="PixelDataFormatInfo"/>.
        /// </summary>
        /// <returns>A <see cref="String"/> that represents the current <see cref="PixelDataFormatInfo"/>.</returns>
        public override string ToString()
        {
            return Format.ToString();
        }

        #endregion

        private PixelDataFormatInfo(PixelDataFormat format)
        {
            Format = format;
            switch (Format)
            {
                case PixelDataFormat.MonochromeUnsigned16:
                    BitDepth = 16;
                    Size = 2;
                    PixelType = typeof(UInt16);
                    MinimumValue = UInt16.MinValue;
                    MaximumValue = UInt16.MaxValue;
                    IsFloatingPoint = false;
                    break;

                case PixelDataFormat.MonochromeUnsigned32:
                    BitDepth = 32;
                    Size = 4;
                    PixelType = typeof(UInt32);
                    MinimumValue = UInt32.MinValue;
                    MaximumValue = UInt32.MaxValue;
                    IsFloatingPoint = false;
                    break;

                case PixelDataFormat.MonochromeFloating32:
                    BitDepth = 32;
                    Size = 4;
                    PixelType = typeof(float);
                    // Single.MinValue is the most negative finite float, not the smallest positive
                    // one, so this range is symmetric around zero, unlike the unsigned formats
                    // whose minimum is zero.
                    MinimumValue = Single.MinValue;
                    MaximumValue = Single.MaxValue;
                    IsFloatingPoint = true;
                    break;

                default:
                    throw new ArgumentException("Unexpected pixel data format.", "format");
            }
        }

        private static PixelDataFormat Convert(SD.PixelFormat sensorFormat)
        {
            switch (sensorFormat)
            {
                case SD.PixelFormat.MonochromeUnsigned16:
                    return PixelDataFormat.MonochromeUnsigned16;

                case SD.PixelFormat.MonochromeUnsigned32:
                    return PixelDataFormat.MonochromeUnsigned32;

                default:
                    throw new ArgumentException("Unexpected pixel format.", "sensorFormat");
            }
        }

        private class DataTypePromotionComparer : IComparer<PixelDataFormat>
        {
            public static DataTypePromotionComparer Instance
            {
                get { return instance_; }
            }

            #region IComparer<PixelDataFormat> Members

            public int Compare(PixelDataFormat x, PixelDataFormat y)
            {
                // Ordering uses the promotion rank, not the enum's numeric values; a format
                // missing from promotionOrder_ throws KeyNotFoundException.
                return promotionOrder_[x].CompareTo(promotionOrder_[y]);
            }

            public PixelDataFormat GetNext(PixelDataFormat format)
            {
                // Ranks must be consecutive for this to work: the next format is the one ranked
                // exactly one higher. Example: MonochromeUnsigned16 (1) becomes
                // MonochromeUnsigned32 (2).
                int nextPromotion = promotionOrder_[format] + 1;
                if (!promotionOrder_.ContainsValue(nextPromotion))
                    return format; // there is no next

                return promotionOrder_.Single(f => f.Value == nextPromotion).Key;
            }

            #endregion

            private DataTypePromotionComparer()
            {
            }

            /// <summary>
            /// instance_ is initialized before promotionOrder_ in textual order; this is harmless
            /// only because the constructor does not read the dictionary.
            /// </summary>
            private static DataTypePromotionComparer instance_ = new DataTypePromotionComparer();
            private static readonly Dictionary<PixelDataFormat, int> promotionOrder_ = new Dictionary<PixelDataFormat, int>()
            {
                { PixelDataFormat.MonochromeUnsigned16, 1 },
                { PixelDataFormat.MonochromeUnsigned32, 2 },
                { PixelDataFormat.MonochromeFloating32, 3 }
            };
        }

        /// <summary>
        /// Every format a caller can pass to Get must have an entry here, or the lookup throws
        /// KeyNotFoundException; the constructor throws for any format its switch does not handle.
        /// </summary>
        private static readonly Dictionary<PixelDataFormat, PixelDataFormatInfo> infos_ = new Dictionary<PixelDataFormat, PixelDataFormatInfo>()
        {
            { PixelDataFormat.MonochromeUnsigned16 , new PixelDataFormatInfo(PixelDataFormat.MonochromeUnsigned16) },
            { PixelDataFormat.MonochromeUnsigned32 , new PixelDataFormatInfo(PixelDataFormat.MonochromeUnsigned32) },
            { PixelDataFormat.MonochromeFloating32 , new PixelDataFormatInfo(PixelDataFormat.MonochromeFloating32) }
        };

        /// <summary>
        /// all_ must be declared after infos_ because static initializers run in textual order; the
        /// list runs from narrowest to widest.
        /// </summary>
        private static readonly ReadOnlyCollection<PixelDataFormatInfo> all_ = new ReadOnlyCollection<PixelDataFormatInfo>(
            new PixelDataFormatInfo[] 
                { 
                    infos_[PixelDataFormat.MonochromeUnsigned16], 
                    infos_[PixelDataFormat.MonochromeUnsigned32], 
                    infos_[PixelDataFormat.MonochromeFloating32]
                });
    }
}
