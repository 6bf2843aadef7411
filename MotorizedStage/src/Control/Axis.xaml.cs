using System.Windows.Controls;

namespace MotorizedStage.Control
{
	using System.Windows;
	using System.Windows.Controls;
	using PeldaRa.Controls.General.Editors;
	using PeldaRa.Library.PlugInSystem.MotorizedStage;

	/// <summary>
	/// Interaktionslogik für CtrlAxis.xaml
	/// </summary>
	public partial class Axis : UserControl
	{
		/// <summary>
		/// Set the stage.
		/// </summary>
		public StageBase stage = null;

		/// <summary>
		/// Set axis.
		/// </summary>
		public StageAxisBase axis = null;


        /// <summary>
        /// Rechange auf das Einschalten/Ausschalten der Home-Taste.
        /// </summary>
        public bool IsHomeButtonEnabled
        {
            get { return btnHome.IsEnabled; }
            set { btnHome.IsEnabled = value; }
        }


        /// <summary>
        /// Rechange auf das Einschalten/Ausschalten der Null-Taste.
        /// </summary>
        public bool IsZeroButtonEnabled
        {
            get { return btnSetToZero.IsEnabled; }
            set { btnSetToZero.IsEnabled = value; }
        }


		/// <summary>
		/// Default constructor, called by the application.
		/// </summary>
		public Axis()
		{
			this.InitializeComponent();
		}


		/// <summary>
		/// Init the Axis.
		/// </summary>
		/// <param name="stage"></param>
		/// <param name="stageAxis"></param>
		/// <returns></returns>
		public bool Init(StageBase stage, StageAxisBase stageAxis)
		{
			// Returns false and leaves the previous stage and axis in place when either argument
			// is null.
			if (stage == null || stageAxis == null)
			{
				return false;
			}

			// Initialize the stage and axis.
			this.stage = stage;
			this.axis = stageAxis;

			// Set axis' units according to stage axis.
			ctrlPosition.Unit = (PeldaRa.Controls.Editors.PositionUnit)stageAxis.UsedUnit;

			// set "Home"-button only to visible, if axis has a limit switch. Otherwise no absolute positioning is possible.
			if (axis.IsLimitSwitchAvailable == true)
				btnHome.Visibility = Visibility.Visible;
			else
				btnHome.Visibility = Visibility.Collapsed;

			// Only hidden, never made visible again, so a control reused for another axis keeps
			// the button collapsed.
			if (axis.CanSetToZero == false)
				btnSetToZero.Visibility = Visibility.Collapsed;

			// Read out the position const from stage and display it.
			UpdatePosition();

			// Evrything is ok.
			return true;
		}


		/// <summary>
		/// Update the position from stage axis and display it.
		/// </summary>
		/// <returns>Position in millimeters or NaN.</returns>
		public double UpdatePosition()
		{
			// Skipped while the position box has focus, so a periodic refresh cannot overwrite a
			// value the user is still typing; callers then get NaN.
			if (stage == null || axis == null || ctrlPosition.HasFocus == true)
			{
				return double.NaN;
			}

			// A null position from the axis leaves the displayed value unchanged and returns NaN.
			double? position = axis.PositionInMillimeter;
			if (position.HasValue)
			{
				ctrlPosition.PositionInMillimeter = position.Value;

				return position.Value;
			}

			return double.NaN;
		}


		/// <summary>
		/// Controll entered changes in position text box.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ctrlPosition_ValueChanged(object sender, DoubleValueChangedEventArgs e)
		{
			if (stage == null || axis == null)
			{
				return;
			}

			// The typed target is written to the axis; focus is dropped first in the next step so
			// that the following UpdatePosition is not skipped.
			axis.PositionInMillimeter = ctrlPosition.PositionInMillimeter;

			// Must precede UpdatePosition, which returns without reading the axis while HasFocus
			// is true.
			ctrlPosition.HasFocus = false;

			UpdatePosition();
		}


		/// <summary>
		/// This is a relative positioning so the homing-button (touching the limit switch) is the only possibility to create a reference point (zero position).
		/// The limit switch is defined as zero position. So the position is only redefined (the axis has not moved under normal circumstances, only a minor drift is possible).
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btn_Home_Click(object sender, RoutedEventArgs e)
		{
			// Homing needs a limit switch; Init collapses the button for such axes, and this check
			// also covers calls made while it is hidden.
			if (stage == null || axis == null || axis.IsLimitSwitchAvailable == false)
			{
				return;
			}

			axis.Home();
			UpdatePosition();
		}


		/// <summary>
		/// Stop the axis, e.g. in case of a connection problem.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void btn_Stop_Click(object sender, RoutedEventArgs e)
		{
			if (stage == null || axis == null)
			{
				return;
			}

			axis.Stop();
			UpdatePosition();
		}


		private void btn_Zero_Click(object sender, RoutedEventArgs e)
		{
			if (stage == null || axis == null)
			{
				return;
			}

			// Redefines the current position as zero without moving, unlike Home, which references
			// against the limit switch.
			axis.Here(0);
			UpdatePosition();
		}
	}
}
