// Stand-in for LightningChart namespaces that callers import but take no member from: each holds only an internal marker.

namespace LightningChartLib.WPF.Charting.Cursors
{
    internal static class NamespaceMarker
    {
    }
}

namespace LightningChartLib.WPF.Charting.Editors
{
    internal static class NamespaceMarker
    {
    }
}

namespace LightningChartLib.WPF.Charting.LegendBox
{
    internal static class NamespaceMarker
    {
    }
}

namespace LightningChartLib.WPF.Charting.Markers
{
    internal static class NamespaceMarker
    {
    }
}

namespace LightningChartLib.WPF.Charting.Palettes
{
    internal static class NamespaceMarker
    {
    }
}

namespace LightningChartLib.WPF.Charting.Series
{
    internal static class NamespaceMarker
    {
    }
}

namespace LightningChartLib.WPF.Charting.Shapes
{
    internal static class NamespaceMarker
    {
    }
}

namespace LightningChartLib.WPF.Charting.Views.View2D
{
    internal static class NamespaceMarker
    {
    }
}

namespace LightningChartLib.WPF.Charting.Views.View2D.Tools
{
    internal static class NamespaceMarker
    {
    }
}

namespace LightningChartLib.WPF.ChartingWPF.Axes
{
    internal static class NamespaceMarker
    {
    }
}
