// Stand-in for the Actipro XY chart: the chart lists its series, a line series holds its items and value paths (nothing is drawn).
using System.Collections;
using System.Windows;
using System.Windows.Controls;

namespace ActiproSoftware.Windows.Controls.Charts
{
    public class XYChart : ItemsControl
    {
    }

    public class LineSeries : FrameworkElement
    {
        public IEnumerable ItemsSource { get; set; }
        public string XPath { get; set; }
        public string YPath { get; set; }
    }
}
