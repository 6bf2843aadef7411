/*
 * Draws a movable cursor on a LightningChart XY view, either as a crosshair made of two zero-width
 * rectangle annotations or as a band on the X axis. The constructors store the chart and axes and
 * call CreateCursor, which builds the shapes for the current CursorType and adds them to
 * chart.ViewXY. Changing CursorType removes whatever shapes exist and rebuilds them, so the chart
 * holds only one set of this cursor's shapes at a time. SetPosition then moves those shapes in
 * axis units.
 */
using LightningChartLib.WPF.Charting;
using LightningChartLib.WPF.Charting.Annotations;
using LightningChartLib.WPF.Charting.Axes;
using LightningChartLib.WPF.Charting.SeriesXY;
using LightningChartLib.WPF.Charting.Views.ViewXY;
using System.Windows.Media;

namespace PeldaRa.Controls.Document.Views
{
    public class Cursor2D
    {
        /// <summary>
        /// The line annotations exist only in Crosshair mode; they are null after switching to
        /// SelectionHorizontal.
        /// </summary>
        internal AnnotationXY cursorVerticalLine;
        internal AnnotationXY cursorHorizontalLine;
        internal AnnotationXY distanceLine;

        /// <summary>
        /// The band is used only in SelectionHorizontal mode and is null in Crosshair mode.
        /// </summary>
        Band bandX;

        public LightningChart chart;
        public ViewXY owner;
        public AxisX axisX;
        public AxisY axisY;

        /// <summary>
        /// This color is applied when the shapes are built. The second constructor sets it before
        /// CreateCursor runs.
        /// </summary>
        private Color color = Colors.Lime;
        private bool isVisible = true;
        private CursorType cursorType = CursorType.Crosshair;
        /// <summary>
        /// Builds a lime crosshair, because cursorType starts as Crosshair.
        /// </summary>
        public Cursor2D(ViewBase view, LightningChart chart, AxisX axisX, AxisY axisY)
        {
            View = view;

            this.chart = chart;
            this.axisX = axisX;
            this.axisY = axisY;
            CreateCursor();
        }
        public Cursor2D(ViewBase view, LightningChart chart, AxisX axisX, AxisY axisY, Color col)
        {
            View = view;

            this.chart = chart;
            this.axisX = axisX;
            this.axisY = axisY;
            this.color = col;
            CreateCursor();

        }
        /// <summary>
        /// Creates the shapes for the current CursorType and registers them with chart.ViewXY.
        /// Older shapes must already be removed, which the CursorType setter does before calling
        /// this.
        /// </summary>
        private void CreateCursor()
        {
            switch (CursorType)
            {
                case CursorType.Crosshair:
                    // The vertical line is a rectangle whose XMin equals its XMax, so it has no
                    // width and shows only as its thin border. Its Y span of ±9999999 makes it
                    // reach past any ordinary axis range.
                    cursorVerticalLine = new AnnotationXY(chart.ViewXY, axisX, axisY)
                    {
                        LocationCoordinateSystem = CoordinateSystem.AxisValues,
                        Sizing = AnnotationXYSizing.AxisValuesBoundaries,
                        Style = AnnotationStyle.Rectangle,
                        AllowUserInteraction = false,
                        AllowTargetMove = false,
                        AllowRotate = false,
                        AllowAnchorAdjust = false
                    };
                    cursorVerticalLine.TextStyle.Visible = false;
                    cursorVerticalLine.Fill.Style = RectFillStyle.ColorOnly;
                    cursorVerticalLine.Fill.Color = Color;
                    cursorVerticalLine.BorderVisible = true;
                    cursorVerticalLine.BorderLineStyle.Color = Color;
                    cursorVerticalLine.BorderLineStyle.Width = 0.1f;
                    cursorVerticalLine.BorderLineStyle.AntiAliasing = LineAntialias.None;
                    // The line starts at x = 0 until SetPosition moves it.
                    cursorVerticalLine.AxisValuesBoundaries.XMin = 0;
                    cursorVerticalLine.AxisValuesBoundaries.XMax = 0;
                    cursorVerticalLine.AxisValuesBoundaries.YMin = -9999999;
                    cursorVerticalLine.AxisValuesBoundaries.YMax = 9999999;
                    chart.ViewXY.Annotations.Add(cursorVerticalLine);

                    cursorHorizontalLine = new AnnotationXY(chart.ViewXY, axisX, axisY)
                    {
                        LocationCoordinateSystem = CoordinateSystem.AxisValues,
                        Sizing = AnnotationXYSizing.AxisValuesBoundaries,
                        Style = AnnotationStyle.Rectangle,
                        AllowUserInteraction = false,
                        AllowTargetMove = false,
                        AllowRotate = false,
                        AllowAnchorAdjust = false
                    };
                    cursorHorizontalLine.TextStyle.Visible = false;
                    cursorHorizontalLine.Fill.Style = RectFillStyle.ColorOnly;
                    cursorHorizontalLine.Fill.Color = Color;
                    cursorHorizontalLine.BorderVisible = true;
                    cursorHorizontalLine.BorderLineStyle.Color = Color;
                    cursorHorizontalLine.BorderLineStyle.Width = 0.1f;
                    cursorHorizontalLine.BorderLineStyle.AntiAliasing = LineAntialias.None;
                    // This mirrors the vertical line: it has zero height at y = 0 and spans
                    // ±9999999 along X.
                    cursorHorizontalLine.AxisValuesBoundaries.YMin = 0;
                    cursorHorizontalLine.AxisValuesBoundaries.YMax = 0;
                    cursorHorizontalLine.AxisValuesBoundaries.XMin = -9999999;
                    cursorHorizontalLine.AxisValuesBoundaries.XMax = 9999999;
                    chart.ViewXY.Annotations.Add(cursorHorizontalLine);
                    break;
                case CursorType.SelectionHorizontal:
                    // The band is bound to the X axis and drawn behind the series. It starts out
                    // covering 0 to 300 in X-axis units.
                    bandX = new Band(chart.ViewXY, axisX, axisY);
                    bandX.Behind = true;
                    bandX.Binding = AxisBinding.XAxis;
                    bandX.Fill.Color = color;
                    bandX.ValueBegin = 0;
                    bandX.ValueEnd = 300;
                    bandX.Title.Visible = false;
                    chart.ViewXY.Bands.Add(bandX);
                    break;
            }
        }

        public ViewBase View
        {
            get;
            set;
        }
        /// <summary>
        /// Setting Color only stores the value. Shapes already in the chart keep their color until
        /// they are rebuilt, for example by assigning CursorType.
        /// </summary>
        public Color Color 
        {
            get => color;
            set
            {
                color = value;
            }
        }
        public bool IsVisible 
        {
            get => isVisible;
            // In SelectionHorizontal mode the line fields are null, so the empty catch swallows
            // the failure and only the stored flag changes; the band stays as it was.
            set
            {
                try
                {
                    cursorVerticalLine.Visible = value;
                    cursorHorizontalLine.Visible = value;
                } catch { }
                isVisible = value;
            }
        }
        public CursorType CursorType
        {
            get => cursorType;
            // Assigning any value, even the current one, tears down and recreates the shapes. This
            // puts them back at the default positions set in CreateCursor.
            set
            {
                if (cursorVerticalLine != null) chart.ViewXY.Annotations.Remove(cursorVerticalLine);
                if (cursorHorizontalLine != null) chart.ViewXY.Annotations.Remove(cursorHorizontalLine);
                if (bandX != null) chart.ViewXY.Bands.Remove(bandX);
                cursorVerticalLine = null;
                cursorHorizontalLine = null;
                bandX = null;
                cursorType =value;
                CreateCursor();
            }
        }

        /// <summary>
        /// Moves the cursor to axis coordinates x and y. Crosshair mode uses both values;
        /// SelectionHorizontal mode ignores y.
        /// </summary>
        public void SetPosition(double x, double y)
        {
            switch (CursorType)
            {
                case CursorType.Crosshair:
                    // Returns without moving anything if the shapes have not been built.
                    if (cursorVerticalLine == null || cursorVerticalLine.AxisValuesBoundaries == null) return;
                    if (cursorVerticalLine == null || cursorHorizontalLine.AxisValuesBoundaries == null) return;
                    cursorVerticalLine.AxisValuesBoundaries.XMin = x;
                    cursorVerticalLine.AxisValuesBoundaries.XMax = x;
                    cursorVerticalLine.ResetLocation();

                    cursorHorizontalLine.AxisValuesBoundaries.YMin = y;
                    cursorHorizontalLine.AxisValuesBoundaries.YMax = y;
                    cursorHorizontalLine.ResetLocation();
                    break;
                case CursorType.SelectionHorizontal:

                    if (bandX == null) return;
                    // The band gets a fixed width of one axis unit starting at x; for x = 42 it
                    // covers 42 to 43.
                    bandX.ValueBegin = x;
                    bandX.ValueEnd = x + 1;
                    break;
            }
        }
    }
}
