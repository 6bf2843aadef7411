/*
 * Edits the custom modulation sequence of a gating parent with a duration box and a frequency box,
 * keeping both values in the detector's gating settings. Init stores the parent and hides the
 * control. If the camera has the parameter, Init bounds both boxes by the capable modulation
 * constraint, fills -1 settings from the constraint minimums, shows them and writes to the
 * detector. Update sets visibility from relevance and refreshes the phase range labels. The
 * Return-key handler copies the duration box back into settings and writes again.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.General.Editors;

using DetectorPiCam.Classes;


namespace DetectorPiCam.Controls.Gating
{
	public partial class CustomModulationSequence : UserControl
	{
		internal GatingControl parentControl = null;
		internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_CustomModulationSequence;

		public CustomModulationSequence()
        {
			this.InitializeComponent();
        }

		public PiCam.PicamParameter Parameter
        {
			set { parameter = value; }
			get { return parameter; }
		}

		public double SettingsValueDuration
        {
			// Reads through parentControl, so these settings accessors only work after Init.
			get { return parentControl.detector.Settings.Gating.CustomDuration; }
			set { parentControl.detector.Settings.Gating.CustomDuration = value; }
		}

		public double SettingsValueFrequency
		{
			get { return parentControl.detector.Settings.Gating.CustomFrequency; }
			set { parentControl.detector.Settings.Gating.CustomFrequency = value; }
		}

		public double ValueDuration
        {
			get { return ctrlValueDuration.Value; }
			// The cast truncates, e.g. 2.7 is shown as 2.
			set { ctrlValueDuration.Value = (int)value; }
        }
		public double ValueFrequency
		{
			get { return ctrlValueFrequency.Value; }
			set { ctrlValueFrequency.Value = (int)value; }
		}

		public void Init(GatingControl parentControl)
        {
			this.parentControl = parentControl;
			this.Visibility = Visibility.Collapsed;

			if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter))
            {
				// Nullable: null means the camera gave no constraint, which leaves the box limits
				// and any -1 settings untouched.
				PiCam.PicamModulationsConstraint? parameterConstraint = PiCam.GetParameterModulationsConstraint(parentControl.detector.handle, parameter, PiCam.PicamConstraintCategory.PicamConstraintCategory_Capable);

				if (parameterConstraint != null)
				{
					ctrlValueDuration.Minimum = (int)parameterConstraint.Value.duration_constraint.minimum;
					ctrlValueDuration.Maximum = (int)parameterConstraint.Value.duration_constraint.maximum;
					ctrlValueFrequency.Minimum = (int)parameterConstraint.Value.frequency_constraint.minimum;
					ctrlValueFrequency.Maximum = (int)parameterConstraint.Value.frequency_constraint.maximum;
				}

				// -1 marks an unset duration, which then takes the constraint minimum when a
				// constraint is available.
				if (this.SettingsValueDuration == -1 && parameterConstraint != null)
				{
					// The minimum is truncated before it is stored, e.g. 0.5 becomes 0.
					int? parameterDefaultValueMode = (int)parameterConstraint.Value.duration_constraint.minimum;
					if (parameterDefaultValueMode != null) this.SettingsValueDuration = (int)parameterDefaultValueMode;
				}
				if (this.SettingsValueFrequency == -1 && parameterConstraint != null)
				{
					int? parameterDefaultValueMode = (int)parameterConstraint.Value.frequency_constraint.minimum;
					if (parameterDefaultValueMode != null) this.SettingsValueFrequency = (int)parameterDefaultValueMode;
				}

				// The duration and frequency boxes are filled from the settings.
				ctrlValueDuration.Value = (int)this.SettingsValueDuration;
				ctrlValueFrequency.Value = (int)this.SettingsValueFrequency;
				this.SetParameterInDetector();
			}
        }

		public void Update()
        {
			if (parentControl == null)
				return;

			this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter)
					? Visibility.Visible : Visibility.Collapsed;

			// Queried on each Update, so the phase labels follow the current constraint.
			PiCam.PicamModulationsConstraint? parameterConstraint 
				= PiCam.GetParameterModulationsConstraint(parentControl.detector.handle, parameter, PiCam.PicamConstraintCategory.PicamConstraintCategory_Capable);
			if (parameterConstraint != null)
            {
				// The "#0" format rounds to a whole number, e.g. 359.6 shows as "360".
				ctrlMinimumPhase.Text = parameterConstraint.Value.phase_constraint.minimum.ToString("#0");
				ctrlMaximumPhase.Text = parameterConstraint.Value.phase_constraint.maximum.ToString("#0");
			}

		}
		public void SetParameterInDetector()
		{
			// The duration setting is the value passed; the commit applies it and the parent then
			// refreshes.
			parentControl.detector.SetParameterValue(this.parameter, this.SettingsValueDuration);
			bool success = parentControl.detector.CommitParameters();
			parentControl.Update();
		}
		private void ctrlValue_ValueChangedByReturnKey(object sender, DoubleValueChangedEventArgs e)
		{
			// Only the duration box is copied back; the frequency setting keeps the value Init
			// gave it.
			this.SettingsValueDuration = ctrlValueDuration.Value;
			this.SetParameterInDetector();
		}
	}
}
