using System;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Describes a vertical defect along a column of a sensor.
    /// </summary>
    public struct ColumnDefect
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ColumnDefect"/>
        /// structure.
        /// </summary>
        /// <param name="x">
        /// The x-coordinate of the upper left corner of the column defect.
        /// </param>
        /// <param name="y">
        /// The y-coordinate of the upper left corner of the column defect.
        /// </param>
        /// <param name="height">
        /// The height of the column defect in pixels.
        /// </param>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// <paramref name="x"/> is less than zero.
        /// -or-
        /// <paramref name="y"/> is less than zero
        /// -or-
        /// <paramref name="height"/> is less than 1.
        /// </exception>
        public ColumnDefect(short x, short y, int height)
            : this()
        {
            // X and Y use the short type, allowing values from 0 through 32767, and the height
            // must be at least one pixel.
            if (x < 0)
                throw new ArgumentOutOfRangeException("x", x, "Value cannot be negative.");

            if (y < 0)
                throw new ArgumentOutOfRangeException("y", y, "Value cannot be negative.");

            if (height < 1)
                throw new ArgumentOutOfRangeException("height", height, "Value must be positive.");


            X = x;
            Y = y;
            Height = height;
        }

        /// <summary>
        /// Gets the x-coordinate of the upper left corner of the column defect.
        /// </summary>
        public short X
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the y-coordinate of the upper left corner of the column defect.
        /// </summary>
        public short Y
        {
            get;
            private set;
        }

        /// <summary>
        /// Height of column defect in pixels.
        /// </summary>
        public int Height
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns a string representation of the defect.
        /// </summary>
        public override string ToString()
        {
            // The height appears in square brackets after the top corner; for example, "(7,0)
            // [512]".
            return String.Format("({0},{1}) [{2}]", X, Y,
                Height);
        }
    }
}
