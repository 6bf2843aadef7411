/*
 * Offers the camera's readout control modes in a combo box and keeps the chosen combo index in the
 * readout settings. Init rebuilds the list from the camera's enumeration. It then resolves an
 * index of -1 from the camera default, or to 0 without one, and selects the stored index. Each
 * selection change stores the index and writes the item's enumeration value to the detector.
 * Update shows the mode panel only while the parameter is relevant.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.General.Editors;

using DetectorPiCam.Classes;


namespace DetectorPiCam.Controls.Readout
{
	public partial class ReadoutControlMode : UserControl
	{
		internal ReadoutControl parentControl = null;
		internal EnumerationString[] items = null;
		internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_ReadoutControlMode;

		public ReadoutControlMode()
		{
			this.InitializeComponent();
		}

		public int SettingsValueReadoutControlMode
		{
			// This is a combo index, not the mode value; SelectedValueReadoutControlMode maps
			// between the two.
			get { return parentControl.detector.Settings.Readout.ModeIndex; }
			set { parentControl.detector.Settings.Readout.ModeIndex = value; }
		}

		public int SelectedValueReadoutControlMode
		{
			get
			{
				if (ctrlMode.SelectedItem is ComboBoxItem item)
				{
					EnumerationString s = (EnumerationString)item.Tag;
					return s.Value;
				}

				return -1;
			}
			set
			{
				// A linear scan selects the first item whose value matches; with no match the
				// selection stays as it was.
				int index = 0;

				foreach (ComboBoxItem item in ctrlMode.Items)
				{
					EnumerationString s = (EnumerationString)item.Tag;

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
				items = PiCam.GetEnumerationObjects(parentControl.detector.handle, parameter);

				// Returning here skips the Update call at the end, so the panel stays collapsed.
				if (items == null || items.Length < 1)
					return;

				// Detached while the list is rebuilt so that clearing and adding items neither
				// store an index nor write to the detector.
				this.ctrlMode.SelectionChanged -= this.ctrlMode_SelectionChanged;

				ctrlMode.Items.Clear();

				foreach (EnumerationString s in items)
				{
					ctrlMode.Items.Add(new ComboBoxItem { Content = s.Name, Tag = s });
				}

				this.ctrlMode.SelectionChanged += this.ctrlMode_SelectionChanged;

				if (this.SettingsValueReadoutControlMode == -1)
				{
					int? parameterDefaultValueMode = PiCam.GetParameterIntegerDefaultValue(parentControl.detector.handle, parameter);

					if (parameterDefaultValueMode != null)
					{
						// Selecting fires the handler, which stores the index: with values 1, 2, 4
						// and default 2, index 1 is stored and 2 is sent.
						SelectedValueReadoutControlMode = (int)parameterDefaultValueMode;
					}
					else
						this.SettingsValueReadoutControlMode = 0;
				}

				ctrlMode.SelectedIndex = this.SettingsValueReadoutControlMode;
			}
			Update();
		}
		public void Update()
		{
			if (parentControl == null)
				return;

			stackMode.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter)
					? Visibility.Visible : Visibility.Collapsed;
		}
		private void ctrlMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			this.SettingsValueReadoutControlMode = this.ctrlMode.SelectedIndex;
			parentControl.detector.SetParameterValue(this.parameter, this.SelectedValueReadoutControlMode);
			bool success = parentControl.detector.CommitParameters();
			parentControl.Update();
		}
	}
}
