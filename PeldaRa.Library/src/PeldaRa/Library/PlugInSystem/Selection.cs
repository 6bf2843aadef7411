/*
 * Holds one rectangle in axis, screen and pixel coordinates, plus a validity flag.
 */
using System.Windows;

namespace PeldaRa.Library.PlugInSystem {
  public class Selection {

    public Rect RectangleAxisCoordinates;
    public Rect RectangleScreenCoordinates;
    public Rect RectanglePixelCoordinates;
    public bool IsValid = false;

  }
}
