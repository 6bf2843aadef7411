using System.Collections.Generic;
using System.Windows;

namespace PeldaRa.Library.Math.Interpolation
{
    /// <summary>
    /// Piecewise linear interpolation through Points, sorted by X.
    /// </summary>
    public class Linear
    {
        public List<Point> Points = new List<Point>();
        bool initialized = false;

        /// <summary>
        /// Sorts Points by X; false with fewer than two points.
        /// </summary>
        public bool Initialize()
        {
            Points.Sort((a, b) => a.X.CompareTo(b.X));
            initialized = true;
            return Points.Count > 1;
        }

        public bool Initialize(List<Point> points)
        {
            Points = new List<Point>(points);
            return Initialize();
        }

        /// <summary>
        /// False when an array is missing or the lengths differ.
        /// </summary>
        public bool Initialize(double[] x, double[] y)
        {
            if (x == null || y == null || x.Length != y.Length) return false;
            Points = new List<Point>();
            for (int i = 0; i < x.Length; i++) Points.Add(new Point(x[i], y[i]));
            return Initialize();
        }

        /// <summary>
        /// The document's first frame over its x calibration values.
        /// </summary>
        public bool Initialize(global::PeldaRa.Document.Document doc)
        {
            return Initialize(doc.xCalibration.ValueArray, doc.FirstFrame.Data);
        }

        /// <summary>
        /// Value at x. Outside the points the end segments are extended, or NaN is returned when nanOutside is true.
        /// </summary>
        public double GetValue(double x, bool nanOutside = false)
        {
            if (!initialized) Initialize();
            if (Points.Count < 2) return double.NaN;

            int last = Points.Count - 1;
            if ((x < Points[0].X || x > Points[last].X) && nanOutside) return double.NaN;

            // index of the segment start: the last point with X <= x, kept inside 0..last-1
            int lo = 0, hi = last;
            while (hi - lo > 1)
            {
                int mid = (lo + hi) / 2;
                if (Points[mid].X <= x) lo = mid; else hi = mid;
            }
            Point p1 = Points[lo], p2 = Points[lo + 1];
            if (p2.X == p1.X) return p1.Y;
            return p1.Y + (p2.Y - p1.Y) * (x - p1.X) / (p2.X - p1.X);
        }

        public static double[] GetLinearArray(double min, double max, int count)
        {
            return global::VistaControl.Library.Arrays.GetLinearArray(min, max, count);
        }
    }
}
