/*
 * Holds the color and x data position of one vertical cursor line.
 */
using System.Windows.Media;

namespace PeldaRa.Controls.General.Charts {
  public class LineChartCursor {
    public Color LineColor { get; set; }
    public double Position { get; set; }
  }
}
