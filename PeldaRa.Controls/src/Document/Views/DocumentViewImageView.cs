/*
 * Declares the cursor types, the graph scaling modes and the rendering states for views. Only
 * ViewState relies on implicit numbering.
 */
using LightningChartUltimate.Charting.ViewXY;
using LightningChartUltimate.Common;
using System.Windows.Media.Media3D;
using PeldaRa.Resources.Strings;

namespace PeldaRa.Controls.Document.Views
{
    public enum CursorType
    {
        Crosshair = 0,
        SelectionHorizontal = 1
    }

    public enum ViewGraphMode
    {
        autoscale = 0,
        minmax = 1
    }

    public enum ViewState { None, Idle, IsRendering };

}
