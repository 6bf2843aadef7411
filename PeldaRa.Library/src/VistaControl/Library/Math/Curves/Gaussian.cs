/*
 * Evaluates a Gaussian bell curve, either from the stored fields or from parameters passed per
 * call.
 */
using System;
using System.Windows;

namespace VistaControl.Library.Math.Curves
{
    public class Gaussian : Base
    {
        public Gaussian()
        {
        }

        public Gaussian(double offset, double center, double width, double height)
        {
            Offset = offset;
            Center = center;
            Width = width;
            Height = height;
        }

        public override double ValueAt(double x)
        {
            // Offset is the baseline and Height the value at Center, and Width acts as the
            // standard deviation. For example, x = Center + Width gives Offset + (Height - Offset)
            // * e^-0.5.
            double y_out = Offset + (Height - Offset) * System.Math.Pow(System.Math.E, -System.Math.Pow(x - Center, 2) / (2 * Width * Width));

            return y_out;
        }


        public override double GetValue(double x, double center, double width, double height)
        {
            // Unlike ValueAt, this form has no offset, so it falls to 0 away from the center.
            return height * System.Math.Pow(System.Math.E, -System.Math.Pow(x - center, 2) / (2 * width * width));
        }
    }
}
