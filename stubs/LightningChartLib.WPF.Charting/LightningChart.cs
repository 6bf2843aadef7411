// Stand-in for the LightningChart WPF chart control: a plain control that draws nothing and holds the values callers set.
using System;
using System.Windows.Controls;
using System.Windows.Media;
using LightningChartLib.WPF.Charting.Titles;
using LightningChartLib.WPF.Charting.Views.View3D;
using LightningChartLib.WPF.Charting.Views.ViewXY;

namespace LightningChartLib.WPF.Charting
{
    public class LightningChart : UserControl, IDisposable
    {
        public LightningChart()
        {
            ViewXY = new ViewXY(this);
            View3D = new View3D(this);
        }

        public ViewXY ViewXY { get; }
        public View3D View3D { get; }
        public ActiveView ActiveView { get; set; }
        public ColorTheme ColorTheme { get; set; }
        public ChartTitle Title { get; } = new ChartTitle();
        public Fill ChartBackground { get; } = new Fill();
        public ChartRenderOptions ChartRenderOptions { get; } = new ChartRenderOptions();
        public ChartOptions Options { get; } = new ChartOptions();

        /// <summary>Never raised: the stand-in renders nothing.</summary>
        public event EventHandler<BeforeRenderingEventArgs> BeforeRendering;
        /// <summary>Never raised: the stand-in renders nothing.</summary>
        public event EventHandler<AfterRenderingEventArgs> AfterRendering;

        /// <summary>
        /// Empty here, while in LightningChart BeginUpdate holds off redrawing until the matching
        /// EndUpdate, which then redraws once for all the changes made in between.
        /// </summary>
        public void BeginUpdate()
        {
        }

        public void EndUpdate()
        {
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// This and the next two methods throw here, while LightningChart prints the chart, copies
        /// an image of it to the clipboard or saves an image of it to a file.
        /// </summary>
        public void PrintPreview()
        {
            throw new NotSupportedException("The chart stand-in has no renderer to print.");
        }

        public void CopyToClipboard()
        {
            throw new NotSupportedException("The chart stand-in has no renderer to copy.");
        }

        public void SaveToFile(string fileName)
        {
            throw new NotSupportedException("The chart stand-in has no renderer to save.");
        }
    }

    public class BeforeRenderingEventArgs : EventArgs
    {
    }

    public class AfterRenderingEventArgs : EventArgs
    {
    }

    public class ChartRenderOptions
    {
        public uint AntiAliasLevel { get; set; }
        public RendererDeviceType DeviceType { get; set; }
    }

    public class ChartOptions
    {
        public bool ShowDebugData { get; set; }
    }

    public enum RendererDeviceType { BitmapRendering = 1 }
    public enum ActiveView { ViewXY, View3D }
    public enum ColorTheme { Light, Dark }

    [Flags]
    public enum WheelZooming
    {
        Off = 0,
        Horizontal = 1,
        Vertical = 2,
        HorizontalAndVertical = Horizontal | Vertical
    }

    public enum LineAntialias { None, Normal }
    public enum LinePattern { Solid, Dot, Dash }
    public enum GradientFill { Solid, Linear }
    public enum RectFillStyle { ColorOnly }
    public enum Highlight { Off }
    public enum TextShadowStyle { None }
    public enum CoordinateSystem { AxisValues, RelativeCoordinatesToTarget }
    public enum ScaleType { Linear, Logarithmic }
    public enum LogLabelsType { Powers = 1 }
    public enum PaletteType { Gradient, Uniform }
    public enum IntensityFillStyle { Paletted, FromSurfacePoints, Toned }
    public enum SurfaceFillStyle { FromSurfacePoints = 1 }
    public enum IntensitySeriesOptimization { DynamicValuesData = 1 }
    public enum SurfaceWireframeType { None }
    public enum ContourLineTypeXY { None }
    public enum UserInteractiveDeviceButtonAction { Zoom = 1, PanAndScroll }
    public enum RightToLeftZoomActionXY { ZoomOut }

    public class LineStyle
    {
        public Color Color { get; set; } = Colors.White;
        public double Width { get; set; } = 1;
        public LineAntialias AntiAliasing { get; set; } = LineAntialias.Normal;
        public LinePattern Pattern { get; set; }
    }

    public class Fill
    {
        public Color Color { get; set; }
        public Color GradientColor { get; set; }
        public GradientFill GradientFill { get; set; }
        public RectFillStyle Style { get; set; } = RectFillStyle.ColorOnly;
    }

    public class WpfFont
    {
        public double Size { get; set; } = 12;
        public bool Bold { get; set; }
    }

    public class TextShadow
    {
        public TextShadowStyle Style { get; set; }
        public bool Visible { get; set; } = true;
    }

    public struct SurfacePoint
    {
        public double X;
        public double Y;
        public double Z;
        public Color Color;
    }

    public struct PointDoubleXY
    {
        /// <summary>
        /// x and y are dropped and the struct has no fields, unlike LightningChart's PointDoubleXY,
        /// which holds them as X and Y.
        /// </summary>
        public PointDoubleXY(double x, double y)
        {
        }
    }

    public struct PointDoubleXYZ
    {
        public PointDoubleXYZ(double x, double y, double z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public double X;
        public double Y;
        public double Z;
    }

    public struct PointFloatXYZ
    {
        public PointFloatXYZ(object owner, float x, float y, float z)
        {
            X = x;
            Y = y;
            Z = z;
        }

        public float X;
        public float Y;
        public float Z;
    }

    public struct SizeFloatXYZ
    {
        public SizeFloatXYZ(float width, float height, float depth)
        {
            Width = width;
            Height = height;
            Depth = depth;
        }

        public float Width;
        public float Height;
        public float Depth;
    }

    public class PaletteStep
    {
        /// <summary>
        /// color and maxValue are dropped here, while LightningChart's PaletteStep keeps them as
        /// its Color and MaxValue.
        /// </summary>
        public PaletteStep(ValueRangePalette owner, Color color, double maxValue)
        {
        }
    }

    public class ValueRangePalette
    {
        public ValueRangePalette(object owner)
        {
        }

        public double MinValue { get; set; }
        public PaletteType Type { get; set; }
        public System.Collections.Generic.List<PaletteStep> Steps { get; } = new System.Collections.Generic.List<PaletteStep>();
    }
}
