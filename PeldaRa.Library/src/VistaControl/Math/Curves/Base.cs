/*
 * Base class for peak curves: subclasses read the four shape fields in their ValueAt, and
 * GetPointList samples ValueAt to build plot points.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace VistaControl.Math.Curves
{
    public class Base
    {
        public double Offset = 0;
        public double Center = 5;
        public double Width = 10;
        public double Height = 1;

        public Base()
        {
        }

        public virtual double ValueAt(double x)
        {
            return 0.0;
        }

        public virtual double GetValue(double x, double center, double width, double height)
        {
            return x;
        }

        /// <summary>
        /// step must be positive; x grows by repeated addition, so rounding may skip xTo itself.
        /// </summary>
        public List<Point> GetPointList(double xFrom, double xTo, double step)
        {
            List<System.Windows.Point> points = new List<Point>();

            for (double x = xFrom; x <= xTo; x += step)
            {
                Point p = new Point(x, ValueAt(x));
                points.Add(p);
            }
            return points;
        }
    }
}
