/*
 * Draws a line chart as a chain of red Line shapes on ctrlCanvas. The data's X and Y ranges are
 * scaled to fill the canvas, less a 4-pixel margin on each side. The array overload only pairs
 * values into Points and hands them to the list overload, which does all the work. That overload
 * computes the min, max and factor fields, and CalcXValue and CalcYValue read them, so those
 * helpers give meaningful results only after an Update pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Shapes;

namespace PeldaRa.Controls.General
{
    public partial class MicroChart : UserControl
    {
        int margin = 4;

        double width;
        double height;

        double minX = Double.MaxValue;
        double maxX = Double.MinValue;

        double minY = Double.MaxValue;
        double maxY = Double.MinValue;

        double factorX;
        double factorY;

        public MicroChart()
        {
            InitializeComponent();
        }

        public void Update(double[] xValues, double[] yValues)
        {
            ctrlCanvas.Children.Clear();
            
            // Arrays of different lengths leave the canvas empty, because it was cleared just
            // above.
            if (!(xValues.Length == yValues.Length)) return;

            List<Point> dataPoints = new List<Point>(xValues.Length);
            for (int i = 0; i < xValues.Length; i++)
            {
                dataPoints.Add(new Point(xValues[i], yValues[i]));
            }

            Update(dataPoints);
        }
        public void Update(List<Point> DataPoints)
        {
            ctrlCanvas.Children.Clear();

            // A single point has no segment to draw, so fewer than two points leave the canvas
            // empty.
            if (DataPoints.Count < 2) return;

            // Uses the canvas size at the moment of the call. For example, a 108 by 58 canvas
            // gives a 100 by 50 drawing area.
            width = (ctrlCanvas.ActualWidth - margin * 2);
            height = (ctrlCanvas.ActualHeight - margin * 2);

            minX = double.MaxValue;
            maxX = double.MinValue;
            minY = double.MaxValue;
            maxY = double.MinValue;

            foreach (Point p in DataPoints)
            {
                if (p.X < minX) minX = p.X;
                if (p.X > maxX) maxX = p.X;
                if (p.Y < minY) minY = p.Y;
                if (p.Y > maxY) maxY = p.Y;
            }

            // All equal X or Y values make the range zero; the factor is then zero so the line stays flat.
            factorX = (maxX - minX) == 0 ? 0 : width / (maxX - minX);
            factorY = (maxY - minY) == 0 ? 0 : height / (maxY - minY);


            // Consecutive points are joined in list order without sorting, so N points give N-1
            // segments.
            for (int i = 0; i < DataPoints.Count - 1; i++)
            {
                Line line = new Line() { Stroke = Brushes.Red, StrokeThickness = 3 };

                line.X1 = CalcXValue(DataPoints[i].X);
                line.Y1 = CalcYValue(DataPoints[i].Y);
                line.X2 = CalcXValue(DataPoints[i + 1].X);
                line.Y2 = CalcYValue(DataPoints[i + 1].Y);

                ctrlCanvas.Children.Add(line);
            }
        }

        private double CalcXValue(double x)
        {
            double delX = x - minX;
            return delX * factorX + margin;
        }

        private double CalcYValue(double y)
        {
            double delY = y - minY;
            // Canvas Y grows downward, so the scaled offset is subtracted from height to put
            // larger values higher. With minY 0, maxY 5 and height 50, factorY is 10, so y 5 maps
            // to 4 and y 0 maps to 54.
            return height - (delY * factorY) + margin;
        }
    }
}
