using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// A rectangle of sensor pixels (X, Y, Width, Height in unbinned pixels) read out with the
    /// given binning. Immutable, with value equality.
    /// </summary>
    public sealed class RegionOfInterest : IEquatable<RegionOfInterest>
    {
        public RegionOfInterest(int x, int width, int xBinning, int y, int height, int yBinning)
        {
            X = x;
            Width = width;
            XBinning = xBinning;
            Y = y;
            Height = height;
            YBinning = yBinning;
        }

        public int X { get; private set; }
        public int Width { get; private set; }
        public int XBinning { get; private set; }
        public int Y { get; private set; }
        public int Height { get; private set; }
        public int YBinning { get; private set; }

        /// <summary>True when the region lies entirely inside an image of the given size.</summary>
        public bool IsInBounds(int width, int height)
        {
            return X >= 0 && Y >= 0 && Width > 0 && Height > 0
                && (long)X + Width <= width && (long)Y + Height <= height;
        }

        /// <summary>True when the two regions have at least one column in common.</summary>
        public bool SharesColumns(RegionOfInterest other)
        {
            return X < other.X + other.Width && other.X < X + Width;
        }

        /// <summary>True when the two regions have at least one row in common.</summary>
        public bool SharesRows(RegionOfInterest other)
        {
            return Y < other.Y + other.Height && other.Y < Y + Height;
        }

        /// <summary>True when both regions bin columns alike: same binning on the same column grid.</summary>
        public bool IsXBinningAligned(RegionOfInterest other)
        {
            return XBinning == other.XBinning && XBinning > 0 && (X - other.X) % XBinning == 0;
        }

        /// <summary>True when both regions bin rows alike: same binning on the same row grid.</summary>
        public bool IsYBinningAligned(RegionOfInterest other)
        {
            return YBinning == other.YBinning && YBinning > 0 && (Y - other.Y) % YBinning == 0;
        }

        /// <summary>True when the region is as far from the left edge as from the right edge.</summary>
        public bool IsCenteredHorizontally(int sensorWidth)
        {
            return 2L * X + Width == sensorWidth;
        }

        /// <summary>True when the region is as far from the top edge as from the bottom edge.</summary>
        public bool IsCenteredVertically(int sensorHeight)
        {
            return 2L * Y + Height == sensorHeight;
        }

        public bool Equals(RegionOfInterest other)
        {
            if (ReferenceEquals(other, null)) { return false; }
            return X == other.X && Width == other.Width && XBinning == other.XBinning
                && Y == other.Y && Height == other.Height && YBinning == other.YBinning;
        }

        public override bool Equals(object obj) => Equals(obj as RegionOfInterest);

        public override int GetHashCode() => X ^ (Y << 8) ^ (Width << 16) ^ (Height << 24) ^ (XBinning << 4) ^ (YBinning << 12);
    }

    /// <summary>The regions read out together in one frame.</summary>
    public sealed class RegionOfInterestCollection : ReadOnlyCollection<RegionOfInterest>
    {
        public RegionOfInterestCollection(IEnumerable<RegionOfInterest> regions)
            : base(regions == null ? null : regions.ToList())
        {
        }
    }
}
