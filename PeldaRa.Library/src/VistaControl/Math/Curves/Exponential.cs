/*
 * Exponential decay curve whose ValueAt passes the object's fields to GetValue.
 */
using System;

namespace VistaControl.Math.Curves
{
    // A( e)^(−(x−b)/c);

    public class Exponential : Base
    {
        public Exponential()
           : base()
        {

        }

        public Exponential(double offset, double center, double width, double height)
        {
            Offset = offset;
            Center = center;
            Width = width;
            Height = height;
        }


        public override double ValueAt(double x)
        {
            return GetValue(x, Center, Width, Height);
        }

        /// <summary>
        /// Computes height * e^(-(x - Offset)/width), taking the shift from the Offset field:
        /// height 2, width 1 and x = Offset + 1 give 2/e ≈ 0.74. Width 0 returns 0.
        /// </summary>
        public override double GetValue(double x, double center, double width, double height)
        {
            double val = 0;
            if (width == 0) return 0;
            double num = (x - Offset);
            double value = height;
            double c = width;

            val = value * (System.Math.Pow(System.Math.E, -num / c));
            return val;
        }
    }
}
