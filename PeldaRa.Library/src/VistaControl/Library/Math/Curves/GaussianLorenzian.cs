/*
 * Combines a Gaussian and a Lorenzian built from the same four parameters and returns their sum at
 * each x.
 */
using System;
using System.Windows;

namespace VistaControl.Library.Math.Curves
{
    public class GaussianLorenzian : Base
    {
        Gaussian gaussian = new Gaussian();
        Lorenzian lorenzian = new Lorenzian();

        public GaussianLorenzian()
        {
        }

        public GaussianLorenzian(double offset, double center, double width, double height)
        {
            Offset = offset;
            Center = center;
            Width = width;
            Height = height;

            // The inner curves get their parameters only here, and ValueAt reads only them.
            // Changing this object's fields later does not change its result.
            gaussian = new Gaussian(offset, center, width, height);
            lorenzian = new Lorenzian(offset, center, width, height);
        }

        public override double ValueAt(double x)
        {
            double gauss = gaussian.ValueAt(x);

            double lorenzian = this.lorenzian.ValueAt(x);

            // At the center both parts equal Height, so the sum is twice Height. For example,
            // Height 1 gives 2.
            double y_out = gauss + lorenzian;

            return y_out;
        }


        public override double GetValue(double x, double center, double width, double height)
        {
            double gauss = gaussian.GetValue(x, center, width, height);

            double lorenzian = this.lorenzian.GetValue(x, center, width, height);

            // Passes the given parameters to both shapes and ignores the stored fields.
            return gauss + lorenzian;
        }


    }
}
