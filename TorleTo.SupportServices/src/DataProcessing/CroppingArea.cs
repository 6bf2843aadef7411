/*
 * Holds a crop rectangle as four integers fixed at construction and compares crops by value, so
 * two separately built areas with equal fields count as equal and hash alike.
 */
using System;

namespace TorleTo.DataProcessing
{
    /// <summary>The part of a region that a crop keeps, in binned pixels of that region.</summary>
    public sealed class CroppingArea : IEquatable<CroppingArea>
    {
        public CroppingArea(int x, int y, int width, int height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public int X { get; private set; }
        public int Y { get; private set; }
        public int Width { get; private set; }
        public int Height { get; private set; }

        public bool Equals(CroppingArea other)
        {
            // A null argument is never equal.
            return !ReferenceEquals(other, null) && X == other.X && Y == other.Y && Width == other.Width && Height == other.Height;
        }

        public override bool Equals(object obj) => Equals(obj as CroppingArea);

        /// <summary>
        /// The shifts put each field in its own bits, so for 1, 2, 3, 4 the result is 1 ^ 512 ^
        /// 196608 ^ 67108864 = 67305985.
        /// </summary>
        public override int GetHashCode() => X ^ (Y << 8) ^ (Width << 16) ^ (Height << 24);
    }
}
