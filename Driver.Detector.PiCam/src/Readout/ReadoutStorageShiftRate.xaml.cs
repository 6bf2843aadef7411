/*
 * Offers the camera's allowed vertical shift rates in a combo box and keeps the chosen rate itself
 * in the readout settings' kinetics storage shift rate. Init rebuilds the list from the
 * parameter's value collection and replaces a rate of zero or below with the camera default, or
 * with 0. It then selects the item matching the stored rate. A selection change stores the rate
 * and, while the parameter is relevant, writes and commits it.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.General.Editors;

using DetectorPiCam.Classes;

namespace DetectorPiCam.Controls.Readout
{
	public partial class ReadoutStorageShiftRate : UserControl
	{
		internal ReadoutControl parentControl = null;
		internal EnumerationStringDouble[] items = null;
		internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_VerticalShiftRate;

		public ReadoutStorageShiftRate()
		{
			this.InitializeComponent();
		}

		public double SettingsValue
        {
			get { return parentControl.detector.Settings.Readout.KineticsStorageShiftRate; }
			set { parentControl.detector.Settings.Readout.KineticsStorageShiftRate = value; }
        }

		public double SelectedValue
        {
			get
            {
				if (ctrlMode.SelectedItem is ComboBoxItem item)
                {
					EnumerationStringDouble s = (EnumerationStringDouble)item.Tag;
					return s.Value;
				}

				return -1;
            }
			set
            {
				int index = 0;

				foreach (ComboBoxItem item in ctrlMode.Items)
				{
					EnumerationStringDouble s = (EnumerationStringDouble)item.Tag;

					// Exact double equality: a stored rate not in the list, such as 0 when no
					// default exists, selects nothing.
					if (s.Value == value)
                    {
						ctrlMode.SelectedIndex = index;
						break;
                    }

					index++;
				}
			}
        }

		public void Init(ReadoutControl parentControl)
        {
			this.parentControl = parentControl;
			this.stackMode.Visibility = Visibility.Collapsed;

			if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter))
            {
				items = PiCam.GetEnumerationFromCollection(parentControl.detector.handle, parameter);

				if (items == null || items.Length < 1)
                    return;

				this.ctrlMode.SelectionChanged -= this.ctrlMode_SelectionChanged;

				ctrlMode.Items.Clear();

				foreach (EnumerationStringDouble s in items)
				{
					ctrlMode.Items.Add(new ComboBoxItem { Content = s.Name, Tag = s });
				}

				this.ctrlMode.SelectionChanged += this.ctrlMode_SelectionChanged;

				// Zero or below counts as unset here, not only -1.
				if (this.SettingsValue <= 0)
                {
					double? parameterDefaultValueMode = PiCam.GetParameterFloatingPointDefaultValue(parentControl.detector.handle, parameter);

					if (parameterDefaultValueMode != null)
                    {
						this.SettingsValue = (double)parameterDefaultValueMode;
                    }
					else
						this.SettingsValue = 0;
				}
			
				// The handler is attached by now, so a selection change made here stores the rate
				// and writes it to the detector.
				this.SelectedValue = this.SettingsValue;
			}
			this.Update();
		}
		public void Update()
		{
			if (parentControl == null)
				return;

			// Visibility follows the kinetics window height parameter, not this control's own
			// parameter.
			this.stackMode.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, PiCam.PicamParameter.PicamParameter_KineticsWindowHeight)
					? Visibility.Visible : Visibility.Collapsed;
		}
		private void ctrlMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The setting is updated even when the write below is skipped.
			this.SettingsValue = this.SelectedValue;

			if (PiCam.IsParameterRelevant(parentControl.detector.handle, parameter))
			{
				parentControl.detector.SetParameterValue(this.parameter, this.SelectedValue);
				bool success = parentControl.detector.CommitParameters();
				parentControl.Update();
			}
		}
	}
}
