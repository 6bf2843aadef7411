/*
 * Edits one integer camera parameter through a numeric box under a Trigger parent, and Init must
 * run before anything else. Init hides the control. If the camera has the parameter, Init bounds
 * the box by the capable range, replaces a SettingsValue of -1 with the camera default, shows the
 * value and writes it. Later writes go through the same SetParameterInDetector path, which commits
 * and has the parent refresh. Update shows the control only while the parameter is relevant.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.General.Editors;

namespace DetectorPiCam.Controls.Base
{
	public partial class ParamInteger : UserControl
	{
		internal Trigger parentControl = null;
		internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_MaskedHeight;

		public ParamInteger()
        {
			this.InitializeComponent();
        }

		public PiCam.PicamParameter Parameter
        {
			set { parameter = value; }
			get { return parameter; }
        }

		/// <summary>
		/// Virtual so an override can store the value; this version reads 0 and discards writes.
		/// </summary>
		public virtual int SettingsValue
        {
			get { return 0; }
			set { }
        }

		public int Value
        {
			get { return ctrlValue.Value; }
			set { ctrlValue.Value = value; }
		}

		public void Init(Trigger parentControl)
        {
			this.parentControl = parentControl;
			this.Visibility = Visibility.Collapsed;

			if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter))
            {
				PiCam.PicamRangeConstraintNet parameterRange = PiCam.GetParameterRangeConstraint(parentControl.detector.handle, parameter, PiCam.PicamConstraintCategory.PicamConstraintCategory_Capable);

				if (parameterRange != null)
				{
					// The casts truncate the bounds, e.g. 10.9 becomes 10.
					ctrlValue.Minimum = (int)parameterRange.minimum;
					ctrlValue.Maximum = (int)parameterRange.maximum;
				}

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
			parentControl.detector.SetParameterValue(this.parameter, this.SettingsValue);
			bool success = parentControl.detector.CommitParameters();
			parentControl.Update();
		}

		private void ctrlValue_ValueChangedByReturnKey(object sender, DoubleValueChangedEventArgs e)
		{
			this.SettingsValue = ctrlValue.Value;
			this.SetParameterInDetector();
		}
	}
}
