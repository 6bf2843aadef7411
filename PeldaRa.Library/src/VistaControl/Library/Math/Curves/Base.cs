/*
 * Defines a curve by its offset, center, width and height, and samples it into a list of points.
 * Subclasses supply the actual shape by overriding ValueAt, which uses the stored fields, and
 * GetValue, which takes parameters per call.
 */
using System;
using System.Collections.Generic;
using System.Windows;

namespace VistaControl.Library.Math.Curves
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
            return 0;
        }

        public virtual double GetValue(double x, double center, double width, double height)
        {
            return x;
        }

        public List<Point> GetPointList(double xFrom, double xTo, double step)
        {
            List<Point> point_list = new List<Point>();

            // Step must be positive. For example, xFrom 0, xTo 1 and step 0.5 give x = 0, 0.5 and
            // 1; xTo is included only when the running sum reaches it.
            for (double i = xFrom; i <= xTo; i = i + step)
                point_list.Add(new Point(i, ValueAt(i)));

            return point_list;
        }
    }
}
