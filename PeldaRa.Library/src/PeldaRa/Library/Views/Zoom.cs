/*
 * Describes a zoom window over a view in relative 0..1 units. Position is the window's center and
 * Factor is the magnification for each axis, so each visible span is 1/Factor. ZoomIn and ZoomOut
 * change only Factor; CheckPosition brings Position back into range afterwards.
 */
using System.Windows;

namespace PeldaRa.Library.Views {

  public class Zoom {

    /// <summary>
    /// Zoom position in relative units (0..1)
    /// </summary>
    public Point Position;
    /// <summary>
    /// Zoom factor
    /// </summary>
    public Point Factor;
    /// <summary>
    /// Border margins in relative units (0..1)
    /// </summary>
    public Thickness Margin {
      // Returns the window's edges, not its widths. Example: Factor 2 at Position 0.5 gives 0.25
      // to 0.75.
      get {
        double left = Position.X - (1.0 / Factor.X / 2);
        double right = Position.X + (1.0 / Factor.X / 2);
        double top = Position.Y - (1.0 / Factor.Y / 2);
        double bottom = Position.Y + (1.0 / Factor.Y / 2);
        return (new Thickness(left, top, right, bottom));
      }
    }

    public bool xFixed = false;
    public bool yFixed = false;

    public void Reset() {
      Position = new Point(0.5, 0.5);
      Factor = new Point(1, 1);
    }

    /// <summary>
    /// The zoom steps are not inverses of each other: ZoomIn then ZoomOut leaves 0.96 of the
    /// original factor.
    /// </summary>
    public void ZoomIn() {
      if (!xFixed) Factor.X *= 1.2;
      if (!yFixed) Factor.Y *= 1.2;
    }

    public void ZoomOut() {
      if (!xFixed) Factor.X *= 0.8;
      if (!yFixed) Factor.Y *= 0.8;
      if (Factor.X < 1) Factor.X = 1;
      if (Factor.Y < 1) Factor.Y = 1;
    }

    /// <summary>
    /// Clamps the center so the window stays within 0..1; with Factor 2 the center range is 0.25 to
    /// 0.75. At a factor of exactly 1, which ZoomOut's clamp produces, the window is recentred at
    /// 0.5.
    /// </summary>
    public void CheckPosition() {
      double left = (1.0 / Factor.X / 2);
      double right = 1.0 - (1.0 / Factor.X / 2);
      if (Position.X > right) Position.X = right;
      if (Position.X < left ) Position.X = left;

      double top = (1.0 / Factor.Y / 2);
      double bottom = 1.0 - (1.0 / Factor.Y / 2);
      if (Position.Y > bottom) Position.Y = bottom;
      if (Position.Y < top) Position.Y = top;

      if (Factor.X == 1) Position.X = 0.5;
      if (Factor.Y == 1) Position.Y = 0.5;

    }
  }
}
