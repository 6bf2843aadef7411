/*
 * Edits the sequential ending modulation phase of a gating parent through one box, keeping the
 * value in the detector's gating settings. Init stores the parent and hides the control. When the
 * camera has the parameter, Init bounds the box by the capable range, fills an unset value from
 * the floating-point default, shows it and writes it to the detector. The Return-key handler
 * writes each later change, and Update shows the control only while the parameter is relevant.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.General.Editors;

namespace DetectorPiCam.Controls.Gating
{
	public partial class SequentialEndingModulationPhase : UserControl
	{
		internal GatingControl parentControl = null;
		internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_SequentialEndingModulationPhase;

		public SequentialEndingModulationPhase()
        {
			this.InitializeComponent();
        }

		public PiCam.PicamParameter Parameter
        {
			set { parameter = value; }
			get { return parameter; }
        }

		/// <summary>
		/// Goes through parentControl, so it is only usable after Init.
		/// </summary>
		public double SettingsValue
        {
			get { return parentControl.detector.Settings.Gating.SequentialEndingModulationPhase; }
			set { parentControl.detector.Settings.Gating.SequentialEndingModulationPhase = value; }
		}

		public double Value
        {
			get { return ctrlValue.Value; }
			set { ctrlValue.Value = value; }
        }


		public void Init(GatingControl parentControl)
        {
			this.parentControl = parentControl;
			this.Visibility = Visibility.Collapsed;

			if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter))
            {
				PiCam.PicamRangeConstraintNet parameterRange = PiCam.GetParameterRangeConstraint(parentControl.detector.handle, parameter, PiCam.PicamConstraintCategory.PicamConstraintCategory_Capable);

				if (parameterRange != null)
				{
					// Bounds are truncated to int while the value stays double, e.g. a maximum of
					// 359.5 is set as 359.
					ctrlValue.Minimum = (int)parameterRange.minimum;
					ctrlValue.Maximum = (int)parameterRange.maximum;
				}

				// -1 marks an unset phase; it is replaced by the camera's default when one exists.
				if (this.SettingsValue == -1)
				{
					double? parameterDefaultValueMode = PiCam.GetParameterFloatingPointDefaultValue(parentControl.detector.handle, parameter);

					if (parameterDefaultValueMode != null)
						this.SettingsValue = (double)parameterDefaultValueMode;
				}

				ctrlValue.Value = this.SettingsValue;
				this.SetParameterInDetector();
			}
        }

		public void Update()
        {
			if (parentControl == null)
				return;

			this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter)
					? Visibility.Visible : Visibility.Collapsed;
		}

		public void SetParameterInDetector()
		{
			// Commits right after setting, then has the parent refresh.
			parentControl.detector.SetParameterValue(this.parameter, this.SettingsValue);
			bool success = parentControl.detector.CommitParameters();
			parentControl.Update();
		}
		private void ctrlValue_ValueChangedByReturnKey(object sender, DoubleValueChangedEventArgs e)
		{
			// Copies the box into settings first, since SetParameterInDetector reads the settings,
			// not the box.
			this.SettingsValue = ctrlValue.Value;
			this.SetParameterInDetector();
		}
		
	}
}
