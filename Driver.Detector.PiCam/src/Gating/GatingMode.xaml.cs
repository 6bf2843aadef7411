/*
 * Shows the camera's gating modes in a combo box and keeps the selection in step with the saved
 * settings and the detector. Init must run first: it stores the parent, fills the list from the
 * camera's enumeration, and restores or defaults the saved index. Each selection change then saves
 * the index, sends the item's enumeration value, commits and has the parent refresh. Update only
 * shows or hides the panel by relevance, and does nothing before Init.
 */
using System.Windows;
using System.Windows.Controls;

namespace DetectorPiCam.Controls.Gating
{
	public partial class GatingMode : UserControl
	{
		internal GatingControl parentControl = null;
		internal DetectorPiCam.Classes.EnumerationString[] items = null;
		internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_GatingMode;

		public GatingMode()
		{
			this.InitializeComponent();
		}

		/// <summary>
		/// Holds the list position of the chosen item, not its enumeration value; -1 means unset.
		/// </summary>
		public int SettingsValue
		{
			get { return parentControl.detector.Settings.Gating.ModeIndex; }
			set { parentControl.detector.Settings.Gating.ModeIndex = value; }
		}

		/// <summary>
		/// Reads the enumeration value stored in the selected item's Tag, or -1 when nothing is
		/// selected. Setting it selects the first item with that value and leaves the selection
		/// unchanged when none matches.
		/// </summary>
		public int SelectedValue
		{
			get
			{
				if (ctrlMode.SelectedItem is ComboBoxItem item)
				{
					Classes.EnumerationString s = (Classes.EnumerationString)item.Tag;
					return s.Value;
				}

				return -1;
			}
			set
			{
				// index advances with the loop, so at a match it equals that item's position in
				// the list.
				int index = 0;

				foreach (ComboBoxItem item in ctrlMode.Items)
				{
					Classes.EnumerationString s = (Classes.EnumerationString)item.Tag;

					if (s.Value == value)
					{
						ctrlMode.SelectedIndex = index;
						break;
					}

					index++;
				}
			}
		}

		public void Init(GatingControl parentControl)
		{
			this.parentControl = parentControl;
			this.stackMode.Visibility = Visibility.Collapsed;

			if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter))
			{
				items = PiCam.GetEnumerationObjects(parentControl.detector.handle, parameter);

				// An empty or missing list returns before Update, so the panel stays collapsed.
				if (items == null || items.Length < 1)
					return;

				// Detached while the list is rebuilt so refilling it does not commit a mode.
				this.ctrlMode.SelectionChanged -= this.ctrlMode_SelectionChanged;

				ctrlMode.Items.Clear();

				foreach (Classes.EnumerationString s in items)
				{
					ctrlMode.Items.Add(new ComboBoxItem { Content = s.Name, Tag = s });
				}

				this.ctrlMode.SelectionChanged += this.ctrlMode_SelectionChanged;

				// -1 marks an unset mode; the camera default is selected by value, and
				// SelectionChanged stores its index.
				if (this.SettingsValue == -1)
				{
					// Without a camera default, index 0 is saved, so the first item is selected
					// below.
					int? parameterDefaultValueMode = PiCam.GetParameterIntegerDefaultValue(parentControl.detector.handle, parameter);

					if (parameterDefaultValueMode != null)
					{
						this.SelectedValue = (int)parameterDefaultValueMode;
					}
					else
						this.SettingsValue = 0;
				}

				// Restores the saved index, raising SelectionChanged, which commits the mode.
				ctrlMode.SelectedIndex = this.SettingsValue;
			}
			this.Update();
		}
		public void Update()
		{
			if (parentControl == null)
				return;

			this.stackMode.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter)
					? Visibility.Visible : Visibility.Collapsed;
		}
		private void ctrlMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Index is saved, enumeration value is sent.
			this.SettingsValue = this.ctrlMode.SelectedIndex;
			parentControl.detector.SetParameterValue(this.parameter, this.SelectedValue);
			bool success = parentControl.detector.CommitParameters();
			parentControl.Update();
		}
	}
}
