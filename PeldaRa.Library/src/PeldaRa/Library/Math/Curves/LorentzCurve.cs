/*
 * Models a Lorentzian peak. GetValue computes height·(w/2)²/((x−center)² + (w/2)²), so the curve
 * equals Height at Location and half of it one half-width away. Setting Height also stores in
 * yFactor the ratio of the new amplitude to the previous one.
 */
using System;

namespace PeldaRa.Library.Math.Curves
{
    public class LorentzCurve : ICurve
    {
        public double Area = 1;
        /// <summary>
        /// Written only by the Height setter: the new height minus Offset, divided by the amplitude
        /// before the change.
        /// </summary>
        public double yFactor = 1;
        /// <summary>
        /// The y-axis height
        /// </summary>
        private double height = 1;

        /// <summary>
        /// The Y-axis offset
        /// </summary>
        public double Offset { get; set; } = 0;

        /// <summary>
        /// The X-axis offset
        /// </summary>
        public double Location { get; set; } = 0;

        /// <summary>
        /// The X-axis width
        /// </summary>
        public double Width { get; set; } = 0;

        /// <summary>
        /// Peak value at Location minus Offset. Because GetValue returns exactly the height at the
        /// centre, this equals Height minus Offset.
        /// </summary>
        public double Amplitude
        {
            get
            {
                double actual = ValueAt(Location);
                return actual - Offset;
            }
        }

        /// <summary>
        /// The Y-axis height
        /// </summary>
        public double Height
        {
            get
            {
                return height;
            }
            set
            {
                yFactor = 1.0;
                var curr = value - Offset;
                // Amplitude is read while height still holds the old value, so yFactor compares
                // new to old: with Offset 0, old height 1 and new height 4, yFactor is 4. If the
                // old height equals Offset, the division gives infinity or NaN rather than an
                // exception.
                yFactor = (value - Offset) / Amplitude;
                height = value;
            }
        }

        public LorentzCurve()
        {
            // The defaults describe a unit-width peak at x = 1; height keeps its initializer of 1,
            // so Amplitude starts at 1.
            Offset = 0;
            Location = 1;
            Width = 1;
            Area = 1;
        }

        public LorentzCurve(double offset, double location, double width, double height)
        {
            Init(offset, location, width, height);
        }

        public void Init(double offset, double location, double width, double height)
        {
            // Offset must be set before Height because the Height setter subtracts it; from the
            // constructor, the setter first sees height at its initializer of 1.
            Offset = offset;
            Location = location;
            Width = width;
            Height = height;
        }

        public double ValueAt(double x)
        {
            return GetValue(x, Location, Width, Height);
        }

        public static double GetValue(double position, double center, double width, double height)
        {
            double result = 0;

            // A zero width would make the denominator zero at the centre, so 0 is returned
            // instead.
            if (width == 0)
                return 0;

            double a = height / System.Math.Pow(width,2);
            double x = System.Math.Pow((center - position),2) + System.Math.Pow((0.5 * width),2);
            if (x==0)
                return 0;

            // Trace: with height 1 and width 2, a position one unit from the centre gives x = 1 +
            // 1 = 2 and result = 1/4·4/2 = 0.5, the half maximum; at the centre x = 1 and the
            // result is 1.
            result = height / 4 * System.Math.Pow(width,2) / x;

            return result;
        }
    }
}
