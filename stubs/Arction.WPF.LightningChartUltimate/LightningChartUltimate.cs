// Stand-in for the older LightningChart Ultimate WPF chart control that 056's Graph view names in XAML: a plain control that draws nothing.
using System.Windows.Controls;

namespace Arction.WPF.LightningChartUltimate
{
    public class LightningChartUltimate : UserControl
    {
    }
}
