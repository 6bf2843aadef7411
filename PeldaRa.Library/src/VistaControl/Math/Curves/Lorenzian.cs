/*
 * Lorentzian peak curve; ValueAt evaluates GetValue with the object's Center, Width and Height.
 */
using System;

namespace VistaControl.Math.Curves
{
    // k /4*(width^2/((center-x)^2+(0.5w)^2));

    public class Lorenzian : Base
    {
        public Lorenzian()
           : base()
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

        /// <summary>
        /// Returns (height/4) * width² / ((center - x)² + (width/2)²), which is height at x =
        /// center and height/2 at center ± width/2, so width is the full width at half maximum.
        /// Width 0 returns 0.
        /// </summary>
        public override double GetValue(double x, double center, double width, double height)
        {
            double val = 0;
            if (width == 0) return 0;
            double k = height / System.Math.Pow(width, 2);
            double num = System.Math.Pow(center - x, 2) + System.Math.Pow(0.5 * width, 2);
            if (num == 0) return 0;
            val = (height / 4) * System.Math.Pow(width, 2) / num;
            return val;
        }
    }
}
