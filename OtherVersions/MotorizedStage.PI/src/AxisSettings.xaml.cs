/*
 * Code-behind for an axis settings control: IsAvailable mirrors the ctrlAvailable check box,
 * IsZAxis is a plain flag, and UpdateControls runs once the control has loaded and again whenever
 * the controller combo box selection changes.
 */
using System.Windows;
using System.Windows.Controls;

namespace MotorizedStage.PI
{
    public partial class AxisSettings : System.Windows.Controls.UserControl
    {
        public bool IsAvailable
        {
            // Reading requires the check box to hold true or false; an indeterminate null state
            // makes .Value throw.
            get { return ctrlAvailable.IsChecked.Value; }
            set { ctrlAvailable.IsChecked = value; }
        }

        public bool IsZAxis { get { return isZAxis; } set { isZAxis = value; } }
        private bool isZAxis = false;

        public AxisSettings()
        {
            InitializeComponent();
            this.Loaded += AxisSettings_Loaded;
        }

        private void AxisSettings_Loaded(object sender, RoutedEventArgs e)
        {
            UpdateControls();
        }

        private void UpdateControls()
        {
        }

        private void ctrlComboController_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            UpdateControls();
        }
    }
}
