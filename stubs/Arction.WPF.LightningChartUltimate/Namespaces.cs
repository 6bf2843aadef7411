// Stand-in for older LightningChart Ultimate namespaces that callers import but take no member from: each holds only an internal marker.

namespace Arction.WPF.LightningChartUltimate.Annotations
{
    internal static class NamespaceMarker
    {
    }
}

namespace Arction.WPF.LightningChartUltimate.Axes
{
    internal static class NamespaceMarker
    {
    }
}

namespace Arction.WPF.LightningChartUltimate.SeriesXY
{
    internal static class NamespaceMarker
    {
    }
}

namespace Arction.WPF.LightningChartUltimate.Views.ViewXY
{
    internal static class NamespaceMarker
    {
    }
}

namespace LightningChartUltimate.Common
{
    internal static class NamespaceMarker
    {
    }
}

namespace LightningChartUltimate.Charting.View3D
{
    internal static class NamespaceMarker
    {
    }
}

namespace LightningChartUltimate.Charting.ViewXY
{
    internal static class NamespaceMarker
    {
    }
}

namespace LightningChartUltimate.Charting.ViewXY.Tools
{
    internal static class NamespaceMarker
    {
    }
}

namespace LightningChartUltimate.Charting.ViewXZ
{
    internal static class NamespaceMarker
    {
    }
}
