using System;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Represents a calibration point to use when translating wavelength to
    /// pixel location.
    /// </summary>
    public struct CalibrationPoint
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CalibrationPoint"/>
        /// structure with the <see cref="X"/> and <see cref="Y"/> properties
        /// set to the specified value.
        /// </summary>
        /// <param name="x">
        /// The floating point x-coordinate (wavelength) of the new instance.
        /// </param>
        /// <param name="y">
        /// The floating point y-coordinate (pixel) of the new instance.
        /// </param>
        public CalibrationPoint(double x, double y)
            : this()
        {
            // No range is checked, so any double, including NaN or infinity, is stored as given.
            X = x;
            Y = y;
        }

        /// <summary>
        /// Gets the x-coordinate of the point.
        /// </summary>
        /// <value>
        /// The x-coordinate (wavelength) of the point.
        /// </value>
        public double X
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the y-coordinate of the point.
        /// </summary>
        /// <value>
        /// The y-coordinate (pixels) of the point.
        /// </value>
        public double Y
        {
            get;
            private set;
        }

        /// <summary>
        /// Returns a string representation of the point in the form
        /// "(x,y)".
        /// </summary>
        /// <returns>
        /// A string representation of the point in the form "(x,y)".
        /// </returns>
        public override string ToString()
        {
            // Formatting uses the current culture, so on some systems the decimal separator is a
            // comma, and the output can be ambiguous with the comma between the values.
            return String.Format("({0},{1})", X, Y);
        }
    }
}
