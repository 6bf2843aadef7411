/*
 * One plotted series of points with a line color, dark orange by default, plus scans for its
 * coordinate extremes.
 */
using System;
using System.Windows;
using System.Windows.Media;

namespace PeldaRa.Controls.General.Charts {
  public class LineChartSerie {
    public Color LineColor { get; set; }
    public Point[] Data { get; set; }


    public LineChartSerie() {
      LineColor = Colors.DarkOrange;
    }


    /// <summary>
    /// Null or empty data yields (0, 0) rather than null, so the result always has a value.
    /// </summary>
    public (double minX, double maxX)? GetMinMaxX() {
      if (Data == null || Data.Length == 0)
        return (0, 0);

      double minX = double.MaxValue;
      double maxX = double.MinValue;

      foreach (var point in Data) {
        minX = Math.Min(minX, point.X);
        maxX = Math.Max(maxX, point.X);
      }

      return (minX, maxX);
    }

    /// <summary>
    /// NaN Y values are ignored, so if every Y is NaN the result stays (MaxValue, MinValue).
    /// </summary>
    public (double minY, double maxY)? GetMinMaxY() {
      if (Data == null || Data.Length == 0)
        return (0, 0);

      double minY = double.MaxValue;
      double maxY = double.MinValue;
      foreach (var point in Data) {
        if (!double.IsNaN(point.Y)) {
          minY = Math.Min(minY, point.Y);
          maxY = Math.Max(maxY, point.Y);
        }
      }
      return (minY, maxY);
    }

    /// <summary>
    /// Exact zeros are skipped but NaN is not. Math.Min and Math.Max return NaN for a NaN argument,
    /// so one NaN makes both ends NaN.
    /// </summary>
    public (double minY, double maxY)? GetMinMaxYWithoutZero() {
      if (Data == null || Data.Length == 0)
        return (0, 0);

      double minY = double.MaxValue;
      double maxY = double.MinValue;
      foreach (var point in Data) {
        if (point.Y != 0.0) {
          minY = Math.Min(minY, point.Y);
          maxY = Math.Max(maxY, point.Y);
        }
      }
      return (minY, maxY);
    }
  }
}
