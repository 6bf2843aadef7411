// Stand-in for LightningChart's XY view: axes, series, annotations, bands, cursors and legend boxes held in lists.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using LightningChartLib.WPF.Charting.Annotations;
using LightningChartLib.WPF.Charting.Axes;
using LightningChartLib.WPF.Charting.SeriesXY;
using LightningChartLib.WPF.Charting.Titles;

namespace LightningChartLib.WPF.Charting.Views.ViewXY
{
    public class ViewXY
    {
        public ViewXY(LightningChart chart)
        {
            Chart = chart;
            XAxes.Add(new AxisX(this));
            YAxes.Add(new AxisY(this));
        }

        internal LightningChart Chart { get; }

        public List<AxisX> XAxes { get; } = new List<AxisX>();
        public List<AxisY> YAxes { get; } = new List<AxisY>();
        public List<AnnotationXY> Annotations { get; } = new List<AnnotationXY>();
        public List<PointLineSeries> PointLineSeries { get; } = new List<PointLineSeries>();
        public List<IntensityGridSeries> IntensityGridSeries { get; } = new List<IntensityGridSeries>();
        public List<Band> Bands { get; } = new List<Band>();
        public List<LineSeriesCursor> LineSeriesCursors { get; } = new List<LineSeriesCursor>();
        public List<LegendBoxXY> LegendBoxes { get; } = new List<LegendBoxXY>();
        public ZoomPanOptions ZoomPanOptions { get; } = new ZoomPanOptions();
        public Fill GraphBackground { get; } = new Fill();
        public bool DropOldSeriesData { get; set; }

        /// <summary>
        /// The stand-in draws no margins: the graph area is the whole chart control.
        /// </summary>
        public Rect GetMarginsRect(bool useDIP)
        {
            return new Rect(0, 0, Chart.ActualWidth, Chart.ActualHeight);
        }

        /// <summary>
        /// Sets the first X and Y axis to the values under the given pixel rectangle.
        /// </summary>
        public void Zoom(int x1, int y1, int x2, int y2)
        {
            double xMin, xMax, yMin, yMax;
            if (XAxes[0].CoordToValue(x1, out xMin, true) && XAxes[0].CoordToValue(x2, out xMax, true)
                && YAxes[0].CoordToValue(y1, out yMin, true) && YAxes[0].CoordToValue(y2, out yMax, true))
            {
                XAxes[0].SetRange(Math.Min(xMin, xMax), Math.Max(xMin, xMax));
                YAxes[0].SetRange(Math.Min(yMin, yMax), Math.Max(yMin, yMax));
            }
        }
    }

    public class ZoomPanOptions
    {
        public WheelZooming WheelZooming { get; set; } = WheelZooming.HorizontalAndVertical;
        public UserInteractiveDeviceButtonAction DevicePrimaryButtonAction { get; set; }
        public RightToLeftZoomActionXY RightToLeftZoomAction { get; set; }
    }

    public enum AxisBinding { XAxis }

    public class Band
    {
        public Band(ViewXY owner, AxisX axisX, AxisY axisY)
        {
        }

        public bool Behind { get; set; }
        public AxisBinding Binding { get; set; }
        public Fill Fill { get; } = new Fill();
        public double ValueBegin { get; set; }
        public double ValueEnd { get; set; }
        public ChartTitle Title { get; } = new ChartTitle();
    }

    public class PositionChangedEventArgs : EventArgs
    {
        /// <summary>
        /// newValue is dropped and the arguments carry nothing, unlike LightningChart's
        /// PositionChangedEventArgs, which gives handlers the new position as NewValue.
        /// </summary>
        public PositionChangedEventArgs(double newValue)
        {
        }
    }

    /// <summary>
    /// A vertical cursor at ValueAtXAxis; PositionChanged is raised whenever that value changes.
    /// </summary>
    public class LineSeriesCursor
    {
        public delegate void PositionChangedEventHandler(object sender, PositionChangedEventArgs e);

        private double valueAtXAxis;

        public LineSeriesCursor()
        {
        }

        public LineSeriesCursor(ViewXY owner, AxisX axisX)
        {
        }

        public event PositionChangedEventHandler PositionChanged;

        /// <summary>Never raised: no user drags a cursor on a chart that is not drawn.</summary>
        public event MouseEventHandler MouseUp;

        public double ValueAtXAxis
        {
            get { return valueAtXAxis; }
            set
            {
                if (valueAtXAxis == value)
                    return;
                valueAtXAxis = value;
                PositionChanged?.Invoke(this, new PositionChangedEventArgs(value));
            }
        }

        public LineStyle LineStyle { get; } = new LineStyle();
        public bool SnapToPoints { get; set; }
        public bool Visible { get; set; } = true;
    }

    public enum LegendBoxLayout { Auto, FlexibleGrid }
    public enum LegendBoxPositionXY { RightBottom, BottomRight }

    public class LegendBoxXY
    {
        public LegendBoxXY(ViewXY owner)
        {
        }

        public bool Visible { get; set; } = true;
        public LegendBoxLayout Layout { get; set; }
        public LegendBoxPositionXY Position { get; set; }
        public WpfFont SeriesTitleFont { get; } = new WpfFont();
        public WpfFont UnitsFont { get; } = new WpfFont();
        public WpfFont ValueLabelFont { get; } = new WpfFont();
        public WpfFont CategoryFont { get; } = new WpfFont();
    }
}
