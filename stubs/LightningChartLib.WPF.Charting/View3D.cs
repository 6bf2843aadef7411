// Stand-in for LightningChart's 3D view: camera, walls, axes, series and polygons held as set.
using System;
using System.Collections.Generic;
using System.Windows.Media;
using LightningChartLib.WPF.Charting.Axes;
using LightningChartLib.WPF.Charting.Series3D;

namespace LightningChartLib.WPF.Charting.Views.View3D
{
    public enum UserInteractiveDeviceButtonAction3D { Rotate = 1, Pan, PanAndZoom }
    public enum Axis3DBinding { Primary }
    public enum SurfaceWireframeType3D { None }
    public enum ContourLineType3D { None }
    public enum WaterfallContourLineType { NoContourLines }
    public enum WaterfallWireframeType { WithoutContourLines }

    public class ZoomPanOptions3D
    {
        public UserInteractiveDeviceButtonAction3D DevicePrimaryButtonAction { get; set; }
        public UserInteractiveDeviceButtonAction3D DeviceSecondaryButtonAction { get; set; }
    }

    public class Camera3D
    {
        public double RotationX { get; set; }
        public double RotationY { get; set; }
        public double RotationZ { get; set; }
        public double ViewDistance { get; set; } = 200;
        public double MinimumViewDistance { get; set; }
    }

    public class WallBase
    {
        public bool Visible { get; set; } = true;
    }

    public class LegendBox3D
    {
        public bool Visible { get; set; } = true;
    }

    public class Dimensions3D
    {
        public float Width { get; set; } = 100;
        public float Height { get; set; } = 100;
        public float Depth { get; set; } = 100;
    }

    public class Polygon3DList : List<Polygon3D>
    {
    }

    public class View3D
    {
        public delegate void CameraViewChangedHandler(Camera3D newCameraViewPoint, View3D view, LightningChart chart);

        public View3D(LightningChart chart)
        {
        }

        /// <summary>Never raised: no user turns the camera of a chart that is not drawn.</summary>
        public event CameraViewChangedHandler CameraViewChanged;

        public ZoomPanOptions3D ZoomPanOptions { get; } = new ZoomPanOptions3D();
        public Camera3D Camera { get; } = new Camera3D();
        public WallBase WallOnFront { get; } = new WallBase();
        public WallBase WallOnBack { get; } = new WallBase();
        public WallBase WallOnLeft { get; } = new WallBase();
        public WallBase WallOnRight { get; } = new WallBase();
        public WallBase WallOnTop { get; } = new WallBase();
        public LegendBox3D LegendBox { get; } = new LegendBox3D();
        public Dimensions3D Dimensions { get; } = new Dimensions3D();
        public List<SurfaceGridSeries3D> SurfaceGridSeries3D { get; } = new List<SurfaceGridSeries3D>();
        public List<WaterfallSeries3D> WaterfallSeries3D { get; } = new List<WaterfallSeries3D>();
        public Polygon3DList Polygons { get; set; } = new Polygon3DList();
        public AxisX3D XAxisPrimary3D { get; } = new AxisX3D();
        public AxisX3D XAxisSecondary3D { get; } = new AxisX3D();
        public AxisY3D YAxisPrimary3D { get; } = new AxisY3D();
        public AxisY3D YAxisSecondary3D { get; } = new AxisY3D();
        public AxisZ3D ZAxisPrimary3D { get; } = new AxisZ3D();
        public AxisZ3D ZAxisSecondary3D { get; } = new AxisZ3D();

        /// <summary>
        /// The primary X, Z and Y axes, in that order.
        /// </summary>
        public IEnumerable<Axis3DBase> GetAxes()
        {
            return new Axis3DBase[] { XAxisPrimary3D, ZAxisPrimary3D, YAxisPrimary3D };
        }

        /// <summary>
        /// Maps axis values linearly into the world box of the size Dimensions, centred on the origin.
        /// </summary>
        public PointDoubleXYZ ConvertSeriesValueTo3DWorldCoord(SeriesBase3D series, double x, double y, double z)
        {
            // series is ignored here and the primary axes are always used, whereas LightningChart
            // converts through the axes that the series is bound to.
            return new PointDoubleXYZ(
                ToWorld(x, XAxisPrimary3D, Dimensions.Width),
                ToWorld(y, YAxisPrimary3D, Dimensions.Height),
                ToWorld(z, ZAxisPrimary3D, Dimensions.Depth));
        }

        private static double ToWorld(double value, Axis3DBase axis, double size)
        {
            if (axis.Maximum == axis.Minimum)
                return 0;
            return ((value - axis.Minimum) / (axis.Maximum - axis.Minimum) - 0.5) * size;
        }
    }

    public struct Polygon3DPoint
    {
        public Polygon3DPoint(double x, double z)
        {
            X = x;
            Z = z;
        }

        public double X;
        public double Z;
    }

    public class Material3D
    {
        public Color DiffuseColor { get; set; }
    }

    public class Polygon3D
    {
        public Polygon3D(View3D owner)
        {
        }

        public Axis3DBinding XAxisBinding { get; set; }
        public Axis3DBinding YAxisBinding { get; set; }
        public Axis3DBinding ZAxisBinding { get; set; }
        public Polygon3DPoint[] Points { get; set; } = new Polygon3DPoint[0];
        public double YMin { get; set; }
        public double YMax { get; set; }
        public bool AllowUserInteraction { get; set; } = true;
        public Highlight Highlight { get; set; }
        public Material3D Material { get; } = new Material3D();
    }
}
