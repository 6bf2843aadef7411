/*
 * Fits one peak plus a constant offset to 100 synthetic samples with LMFit.Solve and checks that
 * the generating parameters come back. Function is the residual callback and Data builds the
 * samples. Each test passes both to Solve with per-parameter mp_par settings: in the first test
 * all four parameters are free, and in the second the offset is fixed and the width is bounded.
 */
using System.Collections.Generic;
using PeldaRa.Library.Math.Curves;
using PeldaRa.Library.Math.NumericalMethods;
using VistaControl.Math.NumericalMethods.MPFit;
using Xunit;

namespace PeldaRa.Tests.CurveFitting
{
    /// <summary>
    /// The curve fit that AnalysisDataView's Peakshift (Curve-Fit) view and PeldaRa.Math.CurveFitting run: parameters
    /// [offset, position, width, height] fitted through a residual function like theirs.
    /// </summary>
    public class LMFitTests
    {
        // The residual function of both: data minus offset minus the sum of curves in [xStart, xEnd).
        static int Function(double[] p, double[] dy, IList<double>[] dvec, object vars, CurveType type)
        {
            CustomUserVariable v = (CustomUserVariable)vars;
            for (int i = v.xStart; i < v.xEnd; i++)
            {
                dy[i] = v.Y[i] - p[0];
                // (p.Length - 1) / 3 curves follow the offset, each given as position, width and
                // height; the four-parameter vectors here give exactly one curve, read from p[1],
                // p[2] and p[3].
                for (int l = 0; l < (p.Length - 1) / 3; l++)
                    dy[i] -= Methods.GetValue(i, p[l * 3 + 1], p[l * 3 + 2], p[l * 3 + 3], v.type);
            }
            return 0;
        }

        static CustomUserVariable Data(CurveType type)
        {
            double[] y = new double[100];
            // Samples lie 20 above a curve at position 42.3 with width 8 and height 500, the
            // values the first test expects back.
            for (int i = 0; i < y.Length; i++) y[i] = 20 + Methods.GetValue(i, 42.3, 8, 500, type);
            return new CustomUserVariable { Y = y, xStart = 0, xEnd = y.Length, type = type };
        }

        [Fact]
        public void FitFindsPositionWidthAndHeight()
        {
            foreach (CurveType type in new[] { CurveType.Gauss, CurveType.Lorentz })
            {
                double[] p = { 0, 40, 5, 400 };
                mp_par[] pars = { new mp_par(), new mp_par(), new mp_par(), new mp_par() };
                mp_result result = new mp_result(p.Length);

                int status = LMFit.Solve(Function, 100, p.Length, p, pars, null, Data(type), ref result);

                Assert.True(status > 0);
                Assert.Equal(20, p[0], 3);
                Assert.Equal(42.3, p[1], 3);
                Assert.Equal(8, p[2], 3);
                Assert.Equal(500, p[3], 2);
            }
        }

        [Fact]
        public void FixedAndLimitedParametersAreKept()
        {
            double[] p = { 0, 40, 5, 400 };
            // The offset is expected to stay at its start value 0. The width has an upper limit of
            // 6, and since the true width 8 lies beyond it, the width is expected to end at that
            // bound.
            mp_par[] pars = { new mp_par(true), new mp_par(), new mp_par(), new mp_par() };
            pars[2].useLimits[1] = 1;
            pars[2].limits[1] = 6;
            mp_result result = new mp_result(p.Length);

            LMFit.Solve(Function, 100, p.Length, p, pars, mp_config.FromDefault(), Data(CurveType.Gauss), ref result);

            Assert.Equal(0, p[0]);
            Assert.Equal(6, p[2]);
            Assert.InRange(p[1], 41.3, 43.3);
        }
    }
}
