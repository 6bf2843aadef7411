/*
 * Declares a display-mode-changed handler delegate that receives only its event arguments, without
 * a sender.
 */
using LightningChartUltimate.Charting.ViewXY;
using LightningChartUltimate.Charting.ViewXY.Tools;
using LightningChartUltimate.Common;
using PeldaRa.Resources.Strings;

namespace PeldaRa.Controls.Document.Views
{
    public delegate void DisplayModeChangedEventHandler(DisplayModeChangedEventArgs e);
}
