// Stand-in for LightningChart axes: ranges and styling held as set, with a linear value-to-pixel mapping over the chart control.
using System;
using System.Collections.Generic;
using System.Windows.Media;
using LightningChartLib.WPF.Charting.Titles;
using LightningChartLib.WPF.Charting.Views.ViewXY;

namespace LightningChartLib.WPF.Charting.Axes
{
    public enum AxisValueType { Number }
    public enum XAxisScrollMode { None }

    public class RangeChangedEventArgs : EventArgs
    {
        public RangeChangedEventArgs(double newMin, double newMax)
        {
            NewMin = newMin;
            NewMax = newMax;
        }

        public double NewMin { get; }
        public double NewMax { get; }
    }

    public class CustomAxisTick
    {
        /// <summary>
        /// The owner, value and label are dropped, so a tick keeps nothing, unlike the real custom
        /// tick, which keeps its value and label text for drawing.
        /// </summary>
        public CustomAxisTick(AxisBase owner, double axisValue, string labelText)
        {
        }
    }

    /// <summary>
    /// Holds the range and styling of an axis. Minimum, Maximum and SetRange raise RangeChanged when
    /// the range changes.
    /// </summary>
    public class AxisBase
    {
        private double minimum;
        private double maximum = 10;

        public double Minimum
        {
            get { return minimum; }
            set { SetRange(value, maximum); }
        }

        public double Maximum
        {
            get { return maximum; }
            set { SetRange(minimum, value); }
        }

        public event EventHandler<RangeChangedEventArgs> RangeChanged;

        public void SetRange(double min, double max)
        {
            if (min == minimum && max == maximum)
                return;
            minimum = min;
            maximum = max;
            RangeChanged?.Invoke(this, new RangeChangedEventArgs(min, max));
        }

        public bool Visible { get; set; } = true;
        public bool Reversed { get; set; }
        public ChartTitle Title { get; } = new ChartTitle();
        public AxisValueType ValueType { get; set; }
        public bool AutoFormatLabels { get; set; } = true;
        public bool AutoDivSpacing { get; set; } = true;
    }

    /// <summary>
    /// An axis of ViewXY. Pixel coordinates are mapped linearly over the chart control's size.
    /// </summary>
    public abstract class AxisXYBase : AxisBase
    {
        private readonly ViewXY owner;

        protected AxisXYBase(ViewXY owner)
        {
            this.owner = owner;
        }

        protected abstract bool Horizontal { get; }

        public WpfFont LabelsFont { get; } = new WpfFont();
        public Color LabelsColor { get; set; }
        public double LabelsAngle { get; set; }
        public Color AxisColor { get; set; }
        public double AxisThickness { get; set; } = 1;
        public Color GridStripColor { get; set; }
        public double MajorDiv { get; set; } = 1;
        public int MajorDivCount { get; set; } = 5;
        public int MinorDivCount { get; set; } = 5;
        public LineStyle ScaleNibs { get; } = new LineStyle();
        public LineStyle MajorDivTickStyle { get; } = new LineStyle();
        public LineStyle MinorDivTickStyle { get; } = new LineStyle();
        public GridOptions MajorGrid { get; } = new GridOptions();
        public ScaleType ScaleType { get; set; }
        public double LogBase { get; set; } = 10;
        public LogLabelsType LogLabelsType { get; set; }
        public double LogZeroClamp { get; set; }
        public bool CustomTicksEnabled { get; set; }
        public List<CustomAxisTick> CustomTicks { get; } = new List<CustomAxisTick>();

        public void InvalidateCustomTicks()
        {
        }

        private double Length
        {
            get { return Horizontal ? owner.Chart.ActualWidth : owner.Chart.ActualHeight; }
        }

        /// <summary>
        /// Returns false when the chart has no size yet. X grows to the right and Y upwards, unless
        /// Reversed; with clamp the value is kept inside the axis range.
        /// </summary>
        public bool CoordToValue(int coord, out double value, bool useDIP, bool clamp = false)
        {
            value = 0;
            double length = Length;
            if (!(length > 0))
                return false;
            double fraction = coord / length;
            if (Horizontal == Reversed)
                fraction = 1 - fraction;
            value = Minimum + fraction * (Maximum - Minimum);
            if (clamp)
                value = Math.Max(Math.Min(Minimum, Maximum), Math.Min(Math.Max(Minimum, Maximum), value));
            return true;
        }

        /// <summary>
        /// Here the mapping is linear over the whole chart control, whatever ScaleType and useDIP
        /// say, while the real axis maps over the graph area inside the margins, follows a
        /// logarithmic ScaleType and gives screen pixels when useDIP is false.
        /// </summary>
        public double ValueToCoord(double value, bool useDIP)
        {
            double fraction = Maximum == Minimum ? 0 : (value - Minimum) / (Maximum - Minimum);
            if (Horizontal == Reversed)
                fraction = 1 - fraction;
            return fraction * Length;
        }
    }

    public class AxisX : AxisXYBase
    {
        public AxisX(ViewXY owner) : base(owner)
        {
        }

        protected override bool Horizontal { get { return true; } }

        public XAxisScrollMode ScrollMode { get; set; }
    }

    public class AxisY : AxisXYBase
    {
        public AxisY(ViewXY owner) : base(owner)
        {
        }

        protected override bool Horizontal { get { return false; } }
    }

    public class GridOptions
    {
        public bool Visible { get; set; } = true;
        public Color Color { get; set; }
    }

    public class Axis3DBase : AxisBase
    {
        public AxisUnits Units { get; } = new AxisUnits();
        public bool DivisionReduction { get; set; }
    }

    public class AxisX3D : Axis3DBase
    {
    }

    public class AxisY3D : Axis3DBase
    {
    }

    public class AxisZ3D : Axis3DBase
    {
    }

    public class AxisUnits
    {
        public string Text { get; set; } = "";
    }
}
