// Stand-in for the older LightningChart Ultimate WPF chart control that the Graph view of PeldaRa.Controls names in XAML: a plain control that draws nothing.
using System.Windows.Controls;

namespace Arction.WPF.LightningChartUltimate
{
    public class LightningChartUltimate : UserControl
    {
    }
}
