/*
 * Editor control for one motor axis's settings. Each property reads or writes a named XAML control
 * directly, with no backing fields, so a value lives only in the control. The constructor loads
 * the control tree, and it must run before any property is touched.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library.PlugInSystem.MotorizedStage;

namespace MotorizedStage
{
    /// <summary>
    /// Interaction logic for SettingsAxis.xaml
    /// </summary>
    public partial class AxisSettings : UserControl
    {
        public AxisSettings()
        {
            InitializeComponent();
        }

        #region IAxisSettings

        public bool IsAvailable
        {
            get
            {
                // IsChecked is a nullable bool, and reading .Value throws
                // InvalidOperationException when it is null (the indeterminate state). This
                // getter, like the closed-loop one, therefore assumes two-state use.
                return ctrlAvailable.IsChecked.Value;
            }

            set
            {
                ctrlAvailable.IsChecked = value;
            }
        }

        public bool ClosedLoopMode
        {
            get
            {
                return ctrlClosedLoopMode.IsChecked.Value;
            }

            set
            {
                ctrlClosedLoopMode.IsChecked = value;
            }
        }

        /// <summary>
        /// The numeric properties pass values straight through to the input controls' Value, so
        /// whatever the control stores is what the getter returns.
        /// </summary>
        public double Factor
        {
            get
            {
                return ctrlFactor.Value;
            }

            set
            {
                ctrlFactor.Value = value;
            }
        }

        public int LimitSwitchMode
        {
            get
            {
                // The limit-switch mode and the unit travel as the combo's zero-based item index,
                // so their meaning depends on the item order in the XAML. When nothing is
                // selected, WPF reports -1.
                return comboLimit.SelectedIndex;
            }

            set
            {
                comboLimit.SelectedIndex = value;
            }
        }

        public int Unit
        {
            get
            {
                return comboUnit.SelectedIndex;
            }

            set
            {
                comboUnit.SelectedIndex = value;
            }
        }

        public double SpeedNormal
        {
            get
            {
                return ctrlSpeedNormal.Value;
            }

            set
            {
                ctrlSpeedNormal.Value = value;
            }
        }

        public double SpeedFast
        {
            get
            {
                return ctrlSpeedFast.Value;
            }

            set
            {
                ctrlSpeedFast.Value = value;
            }
        }

        public double SpeedJoystick
        {
            get
            {
                return ctrlSpeedJoystick.Value;
            }

            set
            {
                ctrlSpeedJoystick.Value = value;
            }
        }
        #endregion

    }
}
