using System;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Describes a rectangular cluster of defective pixels as it pertains to
    /// <see cref="ClusterDefect.Create"/>.
    /// </summary>
    public struct ClusterDefectSection
    {
        /// <summary>
        /// Initializes a new instance of the
        /// <see cref="ClusterDefectSection"/> structure.
        /// </summary>
        /// <param name="x">
        /// The x-coordinate of the upper left corner of the section.
        /// </param>
        /// <param name="y">
        /// The y-coordinate of the upper left corner of the section.
        /// </param>
        /// <param name="width">
        /// The width of the section.
        /// </param>
        /// <param name="height">
        /// The height of the section.
        /// </param>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// <paramref name="x"/> is less than zero.
        /// -or-
        /// <paramref name="y"/> is less than zero.
        /// -or-
        /// <paramref name="width"/> is less than 1.
        /// -or-
        /// <paramref name="height"/> is less than 1.
        /// </exception>
        public ClusterDefectSection(short x, short y, int width, int height)
            : this()
        {
            // Coordinates are short, so the allowed range is 0 through 32767; width and height are
            // int and may reach past the short range.
            if (x < 0)
                throw new ArgumentOutOfRangeException("x", x, "Value cannot be negative.");

            if (y < 0)
                throw new ArgumentOutOfRangeException("y", y, "Value cannot be negative.");

            if (width < 1)
                throw new ArgumentOutOfRangeException("width", width, "Value must be positive.");

            if (height < 1)
                throw new ArgumentOutOfRangeException("height", height, "Value must be positive.");


            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        /// <summary>
        /// Gets the x-coordinate of the upper left corner of the section.
        /// </summary>
        public short X
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the y-coordinate of the upper left corner of the section.
        /// </summary>
        public short Y
        {
            get;
            private set;
        }

        /// <summary>
        /// Width of the section.
        /// </summary>
        public int Width
        {
            get;
            private set;
        }

        /// <summary>
        /// Height of the section.
        /// </summary>
        public int Height
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns a string representation of the section.
        /// </summary>
        public override string ToString()
        {
            // Width and height follow the corner in square brackets; for example, "(4,5) [2,3]".
            return String.Format("({0},{1}) [{2},{3}]",
                X, Y, Width, Height);
        }
    }
}
