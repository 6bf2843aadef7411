// Stand-in for LightningChart 3D series: surface grids, waterfalls and point lines holding the data handed in.
using System.Windows.Media;
using LightningChartLib.WPF.Charting.Titles;
using LightningChartLib.WPF.Charting.Views.View3D;

namespace LightningChartLib.WPF.Charting.Series3D
{
    public abstract class SeriesBase3D
    {
        protected SeriesBase3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis)
        {
        }

        public bool AllowUserInteraction { get; set; } = true;
        public bool ShowInLegendBox { get; set; } = true;
        public ChartTitle Title { get; } = new ChartTitle();
    }

    public class PointLineSeries3D : SeriesBase3D
    {
        public PointLineSeries3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis) : base(owner, xAxis, yAxis, zAxis)
        {
        }
    }

    /// <summary>
    /// A grid of SizeX by SizeZ points; SetSize allocates a new, zeroed Data array.
    /// </summary>
    public abstract class GridSeries3D : SeriesBase3D
    {
        protected GridSeries3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis) : base(owner, xAxis, yAxis, zAxis)
        {
        }

        public SurfacePoint[,] Data { get; set; } = new SurfacePoint[0, 0];
        public int SizeX { get { return Data.GetLength(0); } }
        public int SizeZ { get { return Data.GetLength(1); } }

        public void SetSize(int sizeX, int sizeZ)
        {
            Data = new SurfacePoint[sizeX, sizeZ];
        }

        /// <summary>
        /// Empty here, while in LightningChart it tells the chart that Data has changed so that the
        /// surface is redrawn from it.
        /// </summary>
        public void InvalidateData()
        {
        }
    }

    public class SurfaceGridSeries3D : GridSeries3D
    {
        public SurfaceGridSeries3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis) : base(owner, xAxis, yAxis, zAxis)
        {
        }

        public ContourLineType3D ContourLineType { get; set; }
        public SurfaceWireframeType3D WireframeType { get; set; }
        public SurfaceFillStyle Fill { get; set; }
        public ValueRangePalette ContourPalette { get; set; }
    }

    public class WaterfallSeries3D : GridSeries3D
    {
        public WaterfallSeries3D(View3D owner, Axis3DBinding xAxis, Axis3DBinding yAxis, Axis3DBinding zAxis) : base(owner, xAxis, yAxis, zAxis)
        {
        }

        public double BaseLevel { get; set; }
        public WaterfallContourLineType ContourLineType { get; set; }
        public WaterfallWireframeType WireframeType { get; set; }
        public IntensityFillStyle Fill { get; set; }
        public Color BaseColor { get; set; }
    }
}
