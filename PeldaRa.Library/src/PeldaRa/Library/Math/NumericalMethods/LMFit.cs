/*
 * Refines parameters by Levenberg-Marquardt steps: each iteration builds a forward-difference
 * Jacobian over the free parameters, then tries damped normal-equation steps until chi-square
 * drops, raising the damping tenfold per failure and lowering it tenfold per success. Clamp holds
 * the start point and each trial step inside the parameter limits, and Evaluate turns residuals
 * into the chi-square that every acceptance test compares.
 */
using System;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using PeldaRa.Library.Math.Curves;
using VistaControl.Math.NumericalMethods.MPFit;

namespace PeldaRa.Library.Math.NumericalMethods
{
    /// <summary>
    /// Levenberg-Marquardt least squares with the MPFIT calling convention: func fills the m residuals
    /// for the parameters, pars may fix a parameter or bound it from below and/or above.
    /// </summary>
    public static class LMFit
    {
        /// <summary>
        /// Refines xall in place and returns the status (1: chi-square converged, 2: parameters
        /// converged, 5: maximum iterations reached), which result also holds.
        /// </summary>
        public static int Solve(mp_func func, int m, int npar, double[] xall, mp_par[] pars, mp_config config, object prv, ref mp_result result)
        {
            if (config == null) config = mp_config.FromDefault();
            if (result == null) result = new mp_result(npar);
            int maxiter = config.maxiter > 0 ? config.maxiter : 200;
            // The Jacobian, the damped matrix and delta are indexed by position in this array, not
            // by parameter index; free[k] maps back.
            int[] free = Enumerable.Range(0, npar).Where(j => pars == null || pars[j] == null || pars[j].isFixed == 0).ToArray();

            Clamp(xall, pars);
            double[] fvec = new double[m];
            double chi = Evaluate(func, xall, fvec, prv);
            int nfev = 1, iter = 0, status = 5;
            result.orignorm = chi;
            double lambda = 1e-3;

            // With no free parameters the loop never runs, so the result reports status 5 and zero
            // iterations.
            for (; iter < maxiter && free.Length > 0; iter++)
            {
                // Jacobian of the residuals by forward differences, stepping inward at an upper limit
                Matrix<double> jac = Matrix<double>.Build.Dense(m, free.Length);
                for (int k = 0; k < free.Length; k++)
                {
                    int j = free[k];
                    // Without a positive user step, h is sqrt(max(epsfcn, 2.2e-16)) times max(|x|,
                    // 1); e.g. epsfcn 0 and x = 100 give about 1.5e-8 * 100 = 1.5e-6.
                    double h = pars != null && pars[j] != null && pars[j].step > 0 ? pars[j].step : System.Math.Sqrt(System.Math.Max(config.epsfcn, 2.2e-16)) * System.Math.Max(System.Math.Abs(xall[j]), 1.0);
                    // Probing backwards keeps x2 below an active upper limit; dividing by the
                    // signed h keeps the derivative's sign right.
                    if (pars != null && pars[j] != null && pars[j].useLimits[1] == 1 && xall[j] + h > pars[j].limits[1]) h = -h;
                    double[] x2 = (double[])xall.Clone();
                    x2[j] += h;
                    double[] f2 = new double[m];
                    func(x2, f2, null, prv);
                    nfev++;
                    for (int i = 0; i < m; i++) jac[i, k] = (f2[i] - fvec[i]) / h;
                }
                Matrix<double> a = jac.TransposeThisAndMultiply(jac);
                Vector<double> g = jac.TransposeThisAndMultiply(Vector<double>.Build.Dense(fvec));

                bool improved = false;
                double[] xnew = null, fnew = null;
                double chiNew = chi;
                while (!improved && lambda < 1e12)
                {
                    Matrix<double> damped = a.Clone();
                    // The diagonal grows by lambda times itself, floored at 1e-12, so a parameter
                    // with no sensitivity still gets a nonzero pivot.
                    for (int k = 0; k < free.Length; k++) damped[k, k] += lambda * System.Math.Max(a[k, k], 1e-12);
                    Vector<double> delta = damped.Solve(-g);
                    xnew = (double[])xall.Clone();
                    for (int k = 0; k < free.Length; k++) xnew[free[k]] += delta[k];
                    Clamp(xnew, pars);
                    fnew = new double[m];
                    chiNew = Evaluate(func, xnew, fnew, prv);
                    nfev++;
                    if (chiNew < chi) improved = true; else lambda *= 10;
                }
                // If no damping up to 1e12 lowers chi-square, this is reported as chi-square
                // convergence.
                if (!improved) { status = 1; break; }

                double chiOld = chi;
                // Largest relative change among free parameters, |x| floored at 1e-12; e.g. 2.0 to
                // 2.001 gives 5e-4.
                double step = free.Max(j => System.Math.Abs(xnew[j] - xall[j]) / System.Math.Max(System.Math.Abs(xall[j]), 1e-12));
                Array.Copy(xnew, xall, npar);
                fvec = fnew;
                chi = chiNew;
                lambda = System.Math.Max(lambda / 10, 1e-12);
                // With ftol 1e-10 and chi 4.0, a drop of 4e-10 or less ends the fit; iter is
                // raised so niter counts this last iteration.
                if (chiOld - chi <= config.ftol * chiOld) { status = 1; iter++; break; }
                if (step <= config.xtol) { status = 2; iter++; break; }
            }

            result.bestnorm = chi;
            result.niter = iter;
            result.nfev = nfev;
            result.status = status;
            result.npar = npar;
            result.nfree = free.Length;
            result.nfunc = m;
            result.resid = fvec;
            return status;
        }

        static double Evaluate(mp_func func, double[] x, double[] fvec, object prv)
        {
            func(x, fvec, null, prv);
            // Plain sum of squared residuals; any weighting by errors must happen inside func.
            return fvec.Sum(f => f * f);
        }

        static void Clamp(double[] x, mp_par[] pars)
        {
            if (pars == null) return;
            // Parameters beyond pars.Length or with a null entry stay unbounded.
            for (int j = 0; j < x.Length && j < pars.Length; j++)
            {
                if (pars[j] == null) continue;
                if (pars[j].useLimits[0] == 1 && x[j] < pars[j].limits[0]) x[j] = pars[j].limits[0];
                if (pars[j].useLimits[1] == 1 && x[j] > pars[j].limits[1]) x[j] = pars[j].limits[1];
            }
        }
    }

    /// <summary>
    /// The data a curve fit hands to its residual function: the points, their errors, the fitted
    /// range [xStart, xEnd) and the curve form.
    /// </summary>
    public class CustomUserVariable
    {
        public double[] X;
        public double[] Y;
        public double[] Ey;
        public int xStart;
        public int xEnd;
        public CurveType type;
    }
}
