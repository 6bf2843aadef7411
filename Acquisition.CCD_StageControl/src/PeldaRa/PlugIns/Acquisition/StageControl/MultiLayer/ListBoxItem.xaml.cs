/*
 * WPF user control code-behind whose visual content comes entirely from its XAML markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace PeldaRa.PlugIns.Acquisition.StageControl.MultiLayer
{
    /// <summary>
    /// ListBoxItem.xaml 的交互逻辑
    /// </summary>
    public partial class ListBoxItem : UserControl
    {
        public ListBoxItem()
        {
            // Builds the markup-defined elements; without this call the control stays empty.
            InitializeComponent();
        }
    }
}
