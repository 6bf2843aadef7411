using System;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Describes a point defect at a pixel coordinate.
    /// </summary>
    public struct PointDefect
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PointDefect"/>
        /// structure.
        /// </summary>
        /// <param name="x">
        /// The x-coordinate of the point defect.
        /// </param>
        /// <param name="y">
        /// The y-coordinate of the point defect.
        /// </param>
        /// <exception cref="System.ArgumentOutOfRangeException">
        /// <paramref name="x"/> is less than zero.
        /// -or-
        /// <paramref name="y"/> is less than zero.
        /// </exception>
        public PointDefect(short x, short y)
            : this()
        {
            // Only non-negative coordinates are accepted, and the upper limit is the short range,
            // 32767.
            if (x < 0)
                throw new ArgumentOutOfRangeException("x", x, "Value cannot be negative.");

            if (y < 0)
                throw new ArgumentOutOfRangeException("y", y, "Value cannot be negative.");


            X = x;
            Y = y;
        }

        /// <summary>
        /// Gets the x-coordinate of the point defect.
        /// </summary>
        public short X
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the y-coordinate of the point defect.
        /// </summary>
        public short Y
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns a string representation of the defect.
        /// </summary>
        public override string ToString()
        {
            // The output gives just the coordinate pair; for example, "(3,4)".
            return String.Format("({0},{1})", X, Y);
        }
    }
}
