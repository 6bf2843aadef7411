/*
 * A list entry control that shows a text line and starts with its success image collapsed. Text is
 * copied into the text block only when the control loads, so it must be set before then.
 */
using System.Windows;
using System.Windows.Controls;

namespace Setup.AutoAlignment
{
    /// <summary>
    /// Interactions logic für AutomaticListBoxItem.xaml
    /// </summary>
    public partial class AutomaticListBoxItem : UserControl
    {
        public string Text;

        public AutomaticListBoxItem()
        {
            InitializeComponent();
            CtrlImageSuccess.Visibility = Visibility.Collapsed;
            Loaded += AutomaticListBoxItem_Loaded;
        }

        private void AutomaticListBoxItem_Loaded(object sender, RoutedEventArgs e)
        {
            CtrlText.Text = Text;
        }
    }
}
