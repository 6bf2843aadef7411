using System;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Describes a horizontal defect along a row of a sensor.
    /// </summary>
    public struct RowDefect
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RowDefect"/>
        /// structure.
        /// </summary>
        /// <param name="x">
        /// The x-coordinate of the upper left corner of the row defect.
        /// </param>
        /// <param name="y">
        /// The y-coordinate of the upper left corner of the row defect.
        /// </param>
        /// <param name="width">
        /// The width of the row defect in pixels.
        /// </param>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// <paramref name="x"/> is less than zero.
        /// -or-
        /// <paramref name="y"/> is less than zero
        /// -or-
        /// <paramref name="width"/> is less than 1.
        /// </exception>
        public RowDefect(short x, short y, int width)
            : this()
        {
            // X and Y use the short type, allowing values from 0 through 32767, and the width must
            // be at least one pixel.
            if (x < 0)
                throw new ArgumentOutOfRangeException("x", x, "Value cannot be negative.");

            if (y < 0)
                throw new ArgumentOutOfRangeException("y", y, "Value cannot be negative.");

            if (width < 1)
                throw new ArgumentOutOfRangeException("width", width, "Value must be positive.");


            X = x;
            Y = y;
            Width = width;
        }

        /// <summary>
        /// Gets the x-coordinate of the upper left corner of the row defect.
        /// </summary>
        public short X
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the y-coordinate of the upper left corner of the row defect.
        /// </summary>
        public short Y
        {
            get;
            private set;
        }

        /// <summary>
        /// Width of row defect in pixels.
        /// </summary>
        public int Width
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns a string representation of the defect.
        /// </summary>
        public override string ToString()
        {
            // The width appears in square brackets after the left corner; for example, "(0,9)
            // [256]".
            return String.Format("({0},{1}) [{2}]", X, Y,
                Width);
        }
    }
}
