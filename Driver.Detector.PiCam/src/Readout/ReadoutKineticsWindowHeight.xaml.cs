/*
 * Edits the kinetics window height of a readout parent in one box, keeping the value in the
 * detector's readout settings. Init hides the control. If the camera has the parameter, Init fills
 * an unset value from the integer default, shows it and writes it. The Return-key handler writes
 * each later change. No range is set on the box, and writes happen only while the parameter is
 * relevant.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.General.Editors;

namespace DetectorPiCam.Controls.Readout
{
	public partial class ReadoutKineticsWindowHeight : UserControl
	{
		internal ReadoutControl parentControl = null;
		internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_KineticsWindowHeight;
		internal Classes.EnumerationString[] items = null;

		public ReadoutKineticsWindowHeight()
		{
			this.InitializeComponent();
		}

		public int SettingsValue
        {
			get { return parentControl.detector.Settings.Readout.KineticsWindowHeight; }
			set { parentControl.detector.Settings.Readout.KineticsWindowHeight = value; }
        }

		public int Value
        {
			get { return ctrlValue.Value; }
			set { ctrlValue.Value = value; }
        }

		public void Init(ReadoutControl parentControl)
        {
			this.parentControl = parentControl;
			this.Visibility = Visibility.Collapsed;

			if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter))
            {
				// -1 marks unset; without a camera default it stays -1, and -1 is shown.
				if (this.SettingsValue == -1)
				{
					int? parameterDefaultValueMode = PiCam.GetParameterIntegerDefaultValue(parentControl.detector.handle, parameter);
				
					if (parameterDefaultValueMode != null)
						this.SettingsValue = (int)parameterDefaultValueMode;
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
			// When the camera reports the parameter not relevant, nothing is written or committed
			// and the parent is not refreshed.
			if (PiCam.IsParameterRelevant(parentControl.detector.handle, parameter))
			{
				parentControl.detector.SetParameterValue(this.parameter, this.SettingsValue);
				bool success = parentControl.detector.CommitParameters();
				parentControl.Update();
			}
		}
		private void ctrlValue_ValueChangedByReturnKey(object sender, IntegerValueChangedEventArgs e)
		{
			this.SettingsValue = ctrlValue.Value;
			this.SetParameterInDetector();
		}
	}
}
