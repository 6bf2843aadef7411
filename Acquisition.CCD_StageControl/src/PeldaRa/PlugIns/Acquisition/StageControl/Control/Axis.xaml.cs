/*
 * Connects one motorized stage axis to a position editor. Init stores the stage and axis, sets the
 * unit, step sizes and button visibility, then reads the position; until Init succeeds, every
 * handler returns early. Each button press or value change sends one command to the axis and then
 * calls UpdatePosition to refresh the editor.
 */
using System.Windows;
using System.Windows.Controls;

using PeldaRa.Controls.General.Editors;
using PeldaRa.Library.PlugInSystem.MotorizedStage;

namespace PeldaRa.PlugIns.Acquisition.StageControl.Control
{
	public partial class Axis : UserControl
	{
		public StageBase stage = null;
		public StageAxisBase axis = null;
		public Axis()
		{
			InitializeComponent();
		}
		public bool Init(StageBase stage, StageAxisBase stageAxis)
		{
			if (stage == null || stageAxis == null) return false;
			this.stage = stage;
			axis = stageAxis;
			ctrlPosition.Unit = stageAxis.UsedUnit;
			if (axis.IsLimitSwitchAvailable) btnHome.Visibility = Visibility.Visible;
			else btnHome.Visibility = Visibility.Collapsed;
			ctrlPosition.Step1 = stageAxis.StepValue1;
			ctrlPosition.Step2 = stageAxis.StepValue2;
			ctrlPosition.Step3 = stageAxis.StepValue3;
			if (!axis.CanSetToZero)
				btnSetToZero.Visibility = Visibility.Collapsed;
			UpdatePosition();
			return true;

		}

		public double UpdatePosition()
		{
			// Skips the read while the editor has focus or its move popup is open, so a refresh
			// does not overwrite what the user is entering; returns NaN then, and also when the
			// axis reports no position.
			if (stage == null || axis == null || ctrlPosition.HasFocus || ctrlPosition.IsPopupMoveButtonsOpen) return double.NaN;
			ctrlPosition.AreMoveButtonsEnabled = !axis.IsAxisMoving;
			double? position = axis.PositionInMillimeter;
			if (position.HasValue)
			{
				ctrlPosition.PositionInMillimeter = position.Value;
				return position.Value;
			}
			return double.NaN;

		}

		private void ctrlPosition_ValueChanged(object sender, DoubleValueChangedEventArgs e)
		{
			if (stage == null || axis == null) return;
			axis.PositionInMillimeter = ctrlPosition.PositionInMillimeter;
			// Focus is cleared first, because otherwise UpdatePosition would skip the refresh.
			ctrlPosition.HasFocus = false;
			UpdatePosition();

		}

		private void btn_Home_Click(object sender, RoutedEventArgs e)
		{
			if (stage == null || axis == null || !axis.IsLimitSwitchAvailable) return;
			axis.Home();
			UpdatePosition();
		}

		private void btn_Stop_Click(object sender, RoutedEventArgs e)
		{
			if (stage == null || axis == null) return;
			axis.Stop();
			UpdatePosition();
		}

		private void btn_Zero_Click(object sender, RoutedEventArgs e)
		{
			if (stage == null || axis == null) return;
			axis.Here(0d);
			UpdatePosition();
		}
	}
}
