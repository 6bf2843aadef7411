/*
 * Smooths a sample array with a Savitzky–Golay filter: the constructor fixes the half-width and
 * builds the coefficient matrix, and Process applies it. Each output is a weighted sum over one
 * window of 2·sidePoints + 1 samples, so the input must be at least that long.
 */
using System;
using System.Windows;
using MathNet.Numerics.LinearAlgebra;
using PeldaRa.Document;
using VistaControl.Library;
using MathNet.Numerics.Optimization;
using MathNet.Numerics;

namespace Analysis.TCSPC
{
    public sealed class SavitzkyGolayFilter
    {
        private readonly int sidePoints;
        private MathNet.Numerics.LinearAlgebra.Matrix<double> coefficients;


        public SavitzkyGolayFilter(int sidePoints, int polynomialOrder)
        {
            this.sidePoints = sidePoints;
            Design(polynomialOrder);
        }


        public double[] Process(double[] samples)
        {
            var padded = samples.Length;
            var filtered = new double[padded];
            var window = (sidePoints << 1) + 1;
            var tempData = new double[window];

            // The first sidePoints outputs share this first window, using columns 0..sidePoints−1
            // to evaluate the fitted polynomial at the left edge.
            Array.Copy(samples, tempData, window);

            for (var i = 0; i < sidePoints; i++)
            {
                filtered[i] = coefficients.Column(i).DotProduct(MathNet.Numerics.LinearAlgebra.Vector<double>.Build.DenseOfArray(tempData));
            }

            for (var i = sidePoints; i < padded - sidePoints; i++)
            {
                Array.ConstrainedCopy(samples, i - sidePoints, tempData, 0, window);
                filtered[i] = coefficients.Column(sidePoints).DotProduct(MathNet.Numerics.LinearAlgebra.Vector<double>.Build.DenseOfArray(tempData));
            }

            // The last outputs likewise share the final window, with columns sidePoints+1 onward.
            Array.ConstrainedCopy(samples, padded - window, tempData, 0, window);

            for (var i = 0; i < sidePoints; i++)
            {
                filtered[padded - sidePoints + i] = coefficients.Column(sidePoints + 1 + i).DotProduct(MathNet.Numerics.LinearAlgebra.Vector<double>.Build.Dense(tempData));
            }

            return filtered;
        }

        private void Design(int polynomialOrder)
        {
            var points = new double[(sidePoints << 1) + 1, polynomialOrder + 1];

            for (var n = -sidePoints; n <= sidePoints; n++)
            {
                for (var i = 0; i <= polynomialOrder; i++)
                {
                    points[n + sidePoints, i] = Math.Pow(n, i);
                }
            }
            var v = MathNet.Numerics.LinearAlgebra.Matrix<double>.Build.DenseOfArray(points);


#pragma warning disable 612
            // With V[n][i] = nⁱ, V(VᵀV)⁻¹Vᵀ projects a window onto its least-squares polynomial;
            // column j weights the fitted value at position j.
            coefficients = (MathNet.Numerics.LinearAlgebra.Matrix<double>)v.Multiply(v.TransposeThisAndMultiply(v).Inverse()).Multiply(v.Transpose());
#pragma warning restore 612
        }
    }



}
