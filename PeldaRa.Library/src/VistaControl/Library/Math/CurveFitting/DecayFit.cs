/*
 * Fits one to three exponential decay components to measured x/y data by least squares, and
 * evaluates the same model to draw curves. The public fit methods pack their start values into one
 * parameter array in the order y0, z1, t1, z2, t2, z3, t3 and pass it to Fit. The length of that
 * array sets the number of components. Model turns the array into curve values by first summing
 * the exponentials and then, when a response was given, convolving them with it. The
 * Create*OutputArray methods call Model directly with fitted or chosen values.
 */
using System;
using MathNet.Numerics.LinearAlgebra;
using MathNet.Numerics.Optimization;

namespace VistaControl.Library.Math.CurveFitting
{
    /// <summary>
    /// Least-squares fit of a decay y0 + sum(z_i * exp(-(t - t0) / tau_i)) with one to three components
    /// (Levenberg-Marquardt). With an instrument response (irf, same length as the data) the exponentials
    /// are convolved with the response normalised to a sum of 1.
    /// </summary>
    public class DecayFit
    {
        readonly double[] x;
        readonly double[] y;
        /// <summary>
        /// Null when no response was given. Otherwise it is a new array scaled so its entries sum
        /// to 1, so the convolution keeps the total of the decay and z stays an amplitude.
        /// </summary>
        readonly double[] irf;

        public DecayFit(double[] x, double[] y, double[] irf)
        {
            this.x = x;
            this.y = y;
            if (irf != null)
            {
                double sum = 0;
                foreach (double v in irf) sum += v;
                this.irf = Array.ConvertAll(irf, v => v / sum);
            }
        }

        public (double y0, double z1, double t1) SingleFit(double y0, double z1, double t1)
        {
            double[] p = Fit(y0, z1, t1);
            return (p[0], p[1], p[2]);
        }

        public (double y0, double z1, double t1, double z2, double t2) DoubleFit(double y0, double z1, double t1, double z2, double t2)
        {
            double[] p = Fit(y0, z1, t1, z2, t2);
            return (p[0], p[1], p[2], p[3], p[4]);
        }

        public (double y0, double z1, double t1, double z2, double t2, double z3, double t3) TripleFit(double y0, double z1, double t1, double z2, double t2, double z3, double t3)
        {
            double[] p = Fit(y0, z1, t1, z2, t2, z3, t3);
            return (p[0], p[1], p[2], p[3], p[4], p[5], p[6]);
        }

        public double[] CreateSingleOutputArray(double[] xValues, double y0, double z1, double t1)
        {
            return Model(xValues, y0, z1, t1);
        }

        public double[] CreateDoubleOutputArray(double[] xValues, double y0, double z1, double t1, double z2, double t2)
        {
            return Model(xValues, y0, z1, t1, z2, t2);
        }

        public double[] CreateTripleOutputArray(double[] xValues, double y0, double z1, double t1, double z2, double t2, double z3, double t3)
        {
            return Model(xValues, y0, z1, t1, z2, t2, z3, t3);
        }

        /// <summary>
        /// Levenberg-Marquardt varies all entries of start together against the stored x and y. The
        /// result has start's length and order, and the tuple methods unpack it by index.
        /// </summary>
        double[] Fit(params double[] start)
        {
            IObjectiveModel objective = ObjectiveFunction.NonlinearModel(
                (p, t) => Vector<double>.Build.Dense(Model(t.ToArray(), p.ToArray())),
                Vector<double>.Build.Dense(x), Vector<double>.Build.Dense(y));
            return new LevenbergMarquardtMinimizer().FindMinimum(objective, Vector<double>.Build.Dense(start)).MinimizingPoint.ToArray();
        }

        /// <summary>
        /// p = y0, z1, t1, z2, t2, ...
        /// </summary>
        double[] Model(double[] t, params double[] p)
        {
            double[] decay = new double[t.Length];
            // Each component reads a pair, z at p[c] and tau at p[c+1], with time counted from
            // t[0]. For p = {2, 10, 5} and t = {0, 5} the decay is {10, 3.68}.
            for (int i = 0; i < t.Length; i++)
                for (int c = 1; c + 1 < p.Length; c += 2)
                    decay[i] += p[c] * System.Math.Exp(-(t[i] - t[0]) / p[c + 1]);

            double[] result = new double[t.Length];
            for (int i = 0; i < t.Length; i++)
            {
                // The convolution pairs irf entries with earlier samples by index, so t is taken
                // to be sampled like the response. With irf {0.5, 0.5} the decay above becomes {5,
                // 6.84}, and adding y0 = 2 gives {7, 8.84}.
                if (irf == null) result[i] = decay[i];
                else
                    for (int j = 0; j <= i && j < irf.Length; j++) result[i] += irf[j] * decay[i - j];
                result[i] += p[0];
            }
            return result;
        }
    }
}
