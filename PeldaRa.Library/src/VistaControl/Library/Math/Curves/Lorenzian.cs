/*
 * Evaluates a Lorentzian peak from a center, width and height, returning 0 where the formula would
 * divide by zero.
 */
using System;
using System.Windows;

namespace VistaControl.Library.Math.Curves
{
    public class Lorenzian : Base
    {
        public Lorenzian()
        {
        }

        public Lorenzian(double offset, double center, double width, double height)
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

        public override double GetValue(double x, double center, double width, double height)
        {
            double y = 0;

            // A zero width returns 0 for every x, which keeps the formula from dividing by zero at
            // the center.
            if (width == 0)
                return 0;

            double norm = height / System.Math.Pow(width, 2);
            double divisor = System.Math.Pow(center - x, 2) + System.Math.Pow(0.5 * width, 2);
            if (divisor == 0)
                return 0;
            // At x = center the value is height. At center ± width/2 the divisor doubles, so
            // height 1 gives 0.5, which makes width the full width at half maximum.
            y = height / 4 * System.Math.Pow(width, 2) / divisor;

            return y;
        }
    }
}
