using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.Optimization;
using VistaControl.Math.Curves;

namespace VistaControl.Math.NumericalMethods
{
    /// <summary>
    /// Least-squares fit of one peak, through MathNet.Numerics' Levenberg-Marquardt.
    /// </summary>
    public static class Fit
    {
        /// <summary>
        /// Fits curve to data over the index (x = 0, 1, ...), starting at the peak at peakIndex.
        /// Returns { Offset, Center, Width, Height }, which are also left in curve.
        /// </summary>
        public static double[] FitSingleCurve(double[] data, int peakIndex, Base curve)
        {
            double offset = data.Min(), height = data[peakIndex], half = (offset + height) / 2;
            int left = peakIndex, right = peakIndex;
            while (left > 0 && data[left - 1] > half) left--;
            while (right < data.Length - 1 && data[right + 1] > half) right++;
            // full width at half maximum = 2.355 sigma
            double width = System.Math.Max(1, (right - left + 1) / 2.355);

            var x = Vector<double>.Build.Dense(data.Length, i => i);
            var y = Vector<double>.Build.DenseOfArray(data);
            var model = ObjectiveFunction.NonlinearModel((p, xi) => { Set(curve, p.ToArray()); return curve.ValueAt(xi); }, x, y);
            var result = new LevenbergMarquardtMinimizer().FindMinimum(model, Vector<double>.Build.DenseOfArray(new[] { offset, (double)peakIndex, width, height }));
            double[] fit = result.MinimizingPoint.ToArray();
            Set(curve, fit);
            return fit;
        }

        static void Set(Base curve, double[] p)
        {
            curve.Offset = p[0];
            curve.Center = p[1];
            curve.Width = p[2];
            curve.Height = p[3];
        }
    }
}
