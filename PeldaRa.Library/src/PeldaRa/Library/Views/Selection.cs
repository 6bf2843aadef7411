/*
 * Represents a user selection as a list of points tied to an Info and drawn with a fill and a line
 * color. Clone copies Points through ObjectClone but shares the Info reference. IsPointInSelection
 * treats exactly two points as opposite corners of a rectangle and any other count as a polygon.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using PeldaRa.Library.Tools;

namespace PeldaRa.Library.Views {
  [Serializable()]
  public class Selection {

    public Info Info = null;
    public List<Point> Points = new List<Point>();
    public Color FillColor = Color.FromRgb(0, 80, 80);
    public Color LineColor = Colors.DarkCyan;
    public SelectionMode Mode = SelectionMode.Rectangle;
    public bool IsEnabled = false;

    public Selection() {
    }
    public Selection(Info info) {
      this.Info = info;
    }

    public Selection Clone() {
      Selection newSelection = new Selection(Info);
      newSelection.Points = ObjectClone.Clone<List<Point>>(Points);
      newSelection.FillColor = FillColor;
      newSelection.LineColor = LineColor;
      newSelection.Mode = Mode;
      newSelection.IsEnabled = IsEnabled;
      return (newSelection);
    }

    public bool IsPointInSelection(Point point) {
      return(IsPointInSelection(Points, point));
    }

    /// <summary>
    /// With two points, the test is inclusive against the box spanned by the corners, given in any
    /// order. Otherwise it uses even-odd ray casting: each edge whose ends lie on opposite sides of
    /// testy, one strictly below, and whose crossing x is left of testx toggles c. The straddle
    /// test keeps the divisor nonzero, and fewer than two points give false. Example: for the
    /// square (0,0),(10,0),(10,10),(0,10) and point (5,5), only the edge at x=0 crosses to the
    /// left, so the point is inside.
    /// </summary>
    public static bool IsPointInSelection(List<Point> Points, Point point) {
      double testx = point.X;
      double testy = point.Y;
      int nvert = Points.Count;
      int i, j = nvert - 1;
      bool c = false;
      if (Points.Count == 2) {
        // Handle rectangle
        double x1 = System.Math.Min(Points[0].X, Points[1].X);
        double y1 = System.Math.Min(Points[0].Y, Points[1].Y);
        double x2 = System.Math.Max(Points[0].X, Points[1].X);
        double y2 = System.Math.Max(Points[0].Y, Points[1].Y);
        if (testx >= x1 && testx <= x2 && testy >= y1 && testy <= y2)
          return true;
        else
          return false;
      } else {
        // Handle general polygon
        for (i = 0; i < nvert; i++) {
          if (((Points[i].Y < testy && Points[j].Y >= testy) || (Points[j].Y < testy && Points[i].Y >= testy)) && (Points[i].X <= testx || Points[j].X <= testx)) {
            if (Points[i].X + (testy - Points[i].Y) / (Points[j].Y - Points[i].Y) * (Points[j].X - Points[i].X) < testx) {
              c = !c;
            }
          }
          j = i;
        }
        return (c);
      }
    }

  }
}
