// Stand-in for LightningChart XY series: the points, values and styling callers hand in, held as given, except the intensity grid data, which nothing reads back.
using System.Windows.Media;
using LightningChartLib.WPF.Charting.Axes;
using LightningChartLib.WPF.Charting.Titles;
using LightningChartLib.WPF.Charting.Views.ViewXY;

namespace LightningChartLib.WPF.Charting.SeriesXY
{
    public struct SeriesPoint
    {
        public SeriesPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X;
        public double Y;
    }

    public enum IntensityGridValuesDataOrder { RowsColumns, ColumnsRows }

    public abstract class SeriesBaseXY
    {
        protected SeriesBaseXY(ViewXY owner, AxisX axisX, AxisY axisY)
        {
        }

        public bool Visible { get; set; } = true;
        public bool AllowUserInteraction { get; set; } = true;
        public bool ShowInLegendBox { get; set; } = true;
        public ChartTitle Title { get; } = new ChartTitle();
    }

    public class PointLineSeries : SeriesBaseXY
    {
        public PointLineSeries(ViewXY owner, AxisX axisX, AxisY axisY) : base(owner, axisX, axisY)
        {
        }

        public SeriesPoint[] Points { get; set; } = new SeriesPoint[0];
        public LineStyle LineStyle { get; } = new LineStyle();
        public Highlight Highlight { get; set; }
        public bool PointsVisible { get; set; }
    }

    /// <summary>
    /// The values and colours handed in are not kept: the stand-in draws nothing from them.
    /// </summary>
    public class IntensityGridSeries : SeriesBaseXY
    {
        public IntensityGridSeries(ViewXY owner, AxisX axisX, AxisY axisY) : base(owner, axisX, axisY)
        {
        }

        public bool PixelRendering { get; set; }
        public IntensitySeriesOptimization Optimization { get; set; }
        public IntensityFillStyle Fill { get; set; }
        public SurfaceWireframeType WireframeType { get; set; }
        public ContourLineTypeXY ContourLineType { get; set; }
        public bool TraceCell { get; set; }
        public ValueRangePalette ValueRangePalette { get; set; }
        public int SizeX { get; private set; }
        public int SizeY { get; private set; }

        public void SetSize(int sizeX, int sizeY)
        {
            SizeX = sizeX;
            SizeY = sizeY;
        }

        /// <summary>
        /// The ranges are dropped here, while LightningChart keeps them as the X and Y extent that
        /// the grid covers.
        /// </summary>
        public void SetRangesXY(double minX, double maxX, double minY, double maxY)
        {
        }

        public void SetValuesData(double[][] data, IntensityGridValuesDataOrder order)
        {
        }

        public void SetColorsData(int[][] colors, IntensityGridValuesDataOrder order)
        {
        }

        public void InvalidateValuesDataOnly()
        {
        }

        public void InvalidateColorsOnly()
        {
        }
    }
}
