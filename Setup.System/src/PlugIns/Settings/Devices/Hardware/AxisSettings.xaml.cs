/*
 * Exposes one axis's settings as typed properties that read and write the controls built from the
 * markup, keeping no state of its own.
 */
using System.Windows.Controls;

namespace PeldaRa.PlugIns.Settings.Devices.Hardware {

	public partial class AxisSettings : UserControl {

		#region » Properties

		public bool IsAvailable {
			// If the checkbox is in the null (indeterminate) state, reading this throws
			// InvalidOperationException.
			get => ctrlAvailable.IsChecked.Value;
			set => ctrlAvailable.IsChecked = value;
		}

		public bool ClosedLoopMode {
			get => ctrlClosedLoopMode.IsChecked.Value;
			set => ctrlClosedLoopMode.IsChecked = value;
		}

		public double Factor {
			get => ctrlFactor.Value;
			set => ctrlFactor.Value = value;
		}

		public double Range1 {
			get => ctrlRange1.Value;
			// The cast drops the fraction toward zero, so setting 2.7 stores 2 and reading back
			// returns 2.0.
			set => ctrlRange1.Value = (int)value;
		}

		public double Range2 {
			get => ctrlRange2.Value;
			set => ctrlRange2.Value = (int)value;
		}

		public int LimitSwitchMode {
			// This is the position in the list rather than a stored code: -1 means nothing is
			// selected, and setting -1 clears the selection.
			get => comboLimit.SelectedIndex;
			set => comboLimit.SelectedIndex = value;
		}

		public int Unit {
			get => comboUnit.SelectedIndex;
			set => comboUnit.SelectedIndex = value;
		}

		public double SpeedNormal {
			get => ctrlSpeedNormal.Value;
			set => ctrlSpeedNormal.Value = value;
		}

		public double SpeedFast {
			get => ctrlSpeedFast.Value;
			set => ctrlSpeedFast.Value = value;
		}

		public double SpeedJoystick {
			get => ctrlSpeedJoystick.Value;
			set => ctrlSpeedJoystick.Value = value;
		}

		#endregion

		#region » Construction and Initialization

		public AxisSettings() {
			InitializeComponent();
		}

		#endregion

	}

}
