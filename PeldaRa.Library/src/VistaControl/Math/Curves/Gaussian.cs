/*
 * Gaussian peak in two forms: ValueAt rises from the Offset baseline to Height at Center, and
 * GetValue is the plain peak.
 */
using System;

namespace VistaControl.Math.Curves
{
    // (x)=A(e)^(−(x−b)2/2c2)

    public class Gaussian : Base
    {
        public Gaussian()
           : base()
        {

        }

        public Gaussian(double offset, double center, double width, double height)
        {
            Offset = offset;
            Center = center;
            Width = width;
            Height = height;
        }


        /// <summary>
        /// Width acts as the standard deviation. With Offset 1 and Height 3, x = Center gives 3,
        /// and far from Center the value tends to 1.
        /// </summary>
        public override double ValueAt(double x)
        {

            double res = Offset + (Height - Offset) *
                System.Math.Pow(System.Math.E, -System.Math.Pow(x - Center, 2) / (2 * Width * Width));

            return res;
        }

        public override double GetValue(double x, double center, double width, double height)
        {
            return height * System.Math.Pow(System.Math.E, -System.Math.Pow(x - center, 2) / (2 * width * width));
        }
    }
}
