// Stand-in for LightningChart titles: text, colour and font that callers set on charts, axes and series.
using System.Windows.Media;

namespace LightningChartLib.WPF.Charting.Titles
{
    public class ChartTitle
    {
        public string Text { get; set; } = "";
        public bool Visible { get; set; } = true;
        public Color Color { get; set; } = Colors.White;
        public double DistanceToAxis { get; set; }
        public WpfFont Font { get; } = new WpfFont();
        public TextShadow Shadow { get; } = new TextShadow();
    }
}
