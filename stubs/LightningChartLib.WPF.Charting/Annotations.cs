// Stand-in for LightningChart XY annotations: position, size and styling held as set.
using System;
using System.Windows.Input;
using LightningChartLib.WPF.Charting.Axes;
using LightningChartLib.WPF.Charting.Views.ViewXY;

namespace LightningChartLib.WPF.Charting.Annotations
{
    public enum AnnotationXYSizing { AxisValuesBoundaries = 1 }
    public enum AnnotationStyle { Rectangle, Arrow, ArrowDown }

    public class AnnotationResizedByUserXYEventArgs : EventArgs
    {
    }

    public class BoundsDoubleXY
    {
        public double XMin { get; set; }
        public double XMax { get; set; }
        public double YMin { get; set; }
        public double YMax { get; set; }
    }

    public class AnnotationTextStyle
    {
        public bool Visible { get; set; } = true;
    }

    /// <summary>
    /// ResetLocation has nothing to recompute here: the stand-in lays nothing out. DraggedByUser and
    /// ResizedByUser are never raised, as no user can drag a chart that is not drawn.
    /// </summary>
    public class AnnotationXY
    {
        /// <summary>
        /// The view and axes are ignored, unlike the real AnnotationXY, which is tied to them, so
        /// here no range change moves the annotation.
        /// </summary>
        public AnnotationXY(ViewXY owner, AxisX axisX, AxisY axisY)
        {
        }

        public CoordinateSystem LocationCoordinateSystem { get; set; }
        public AnnotationXYSizing Sizing { get; set; }
        public AnnotationStyle Style { get; set; }
        public bool AllowUserInteraction { get; set; } = true;
        public bool AllowTargetMove { get; set; } = true;
        public bool AllowRotate { get; set; } = true;
        public bool AllowAnchorAdjust { get; set; } = true;
        public bool AllowResize { get; set; } = true;
        public bool AllowDragging { get; set; } = true;
        public bool Visible { get; set; } = true;
        public object Tag { get; set; }
        public string Text { get; set; } = "";
        public Highlight Highlight { get; set; }
        public AnnotationTextStyle TextStyle { get; } = new AnnotationTextStyle();
        public TextShadow Shadow { get; } = new TextShadow();
        public Fill Fill { get; } = new Fill();
        public bool BorderVisible { get; set; } = true;
        public LineStyle BorderLineStyle { get; } = new LineStyle();
        public BoundsDoubleXY AxisValuesBoundaries { get; } = new BoundsDoubleXY();
        public PointDoubleXY TargetAxisValues { get; set; }

        public event MouseEventHandler DraggedByUser;
        public event EventHandler<AnnotationResizedByUserXYEventArgs> ResizedByUser;

        public void ResetLocation()
        {
        }
    }
}
