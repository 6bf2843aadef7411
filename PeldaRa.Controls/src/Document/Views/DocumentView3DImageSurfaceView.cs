using LightningChartUltimate.Charting.ViewXZ;
using PeldaRa.Resources.Strings;

namespace PeldaRa.Controls.Document.Views
{
}
