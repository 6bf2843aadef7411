// Stand-in for the Actipro circular gauge: scales, tick sets and ranges that hold the values callers set (nothing is drawn).
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Gauge
{
    public class CircularGauge : Control
    {
        public Collection<CircularScale> Scales { get; } = new Collection<CircularScale>();
    }

    public class CircularScale : FrameworkElement
    {
        public Collection<CircularTickSet> TickSets { get; } = new Collection<CircularTickSet>();
    }

    public class CircularTickSet : FrameworkElement
    {
        public double Minimum { get; set; }
        public double Maximum { get; set; }
        public Collection<CircularRange> Ranges { get; } = new Collection<CircularRange>();
    }

    public class CircularRange : Control
    {
        public double StartValue { get; set; }
        public double EndValue { get; set; }
    }
}
