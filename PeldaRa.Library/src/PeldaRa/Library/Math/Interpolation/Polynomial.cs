/*
 * Fits a single polynomial through all stored points with Math.NET's Fit.Polynomial and stores its
 * coefficients.
 */
using System.Collections.Generic;
using System.Windows;

namespace PeldaRa.Library.Math.Interpolation
{
    /// <summary>
    /// Polynomial through all Points (order Points.Count - 1); Coefficients[i] belongs to x^i.
    /// </summary>
    public class Polynomial
    {
        public List<Point> Points = new List<Point>();
        public double[] Coefficients = new double[0];

        public bool Initialize()
        {
            if (Points.Count < 2) return false;
            double[] x = new double[Points.Count], y = new double[Points.Count];
            for (int i = 0; i < Points.Count; i++) { x[i] = Points[i].X; y[i] = Points[i].Y; }
            // Degree n - 1 gives as many coefficients as points, so distinct X values are met
            // exactly; three points yield a parabola.
            Coefficients = MathNet.Numerics.Fit.Polynomial(x, y, Points.Count - 1);
            return true;
        }
    }
}
