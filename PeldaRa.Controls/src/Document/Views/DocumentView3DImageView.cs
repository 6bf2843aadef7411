using LightningChartUltimate.Charting.View3D;
using PeldaRa.Resources.Strings;

namespace PeldaRa.Controls.Document.Views
{
}
