/*
 * Keeps a checkbox and the shared Global.Settings.FastBoot flag in step: the flag is copied into
 * the box on load and copied back from the box in the check handler.
 */
using System.Windows;
using System.Windows.Controls;

namespace DetectorGarrilia
{
    /// <summary>
    /// Interaction logic for DriverSettingsControl.xaml
    /// </summary>
    public partial class DriverSettingsControl : UserControl
    {
        public DriverSettingsControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            CtrlFastBoot.IsChecked = Global.Settings.FastBoot;
        }

        private void CheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, so .Value throws if the box is ever in its
            // indeterminate (null) state.
            Global.Settings.FastBoot = CtrlFastBoot.IsChecked.Value;
        }
    }
}
