/*
 * Shows the camera's trigger source as a combo box tied to the source index in the detector's
 * trigger settings. Init fills the list from the camera's enumeration entries, shows the source
 * row only when entries exist, and restores the stored index or the camera default. A selection
 * change stores the index and goes through SetParameterInDetector, which looks up the entry's
 * value by the stored index, writes and commits it, and refreshes the parent. Update toggles the
 * whole control by the parameter's relevance.
 */
using System.Windows;
using System.Windows.Controls;

using DetectorPiCam.Classes;

namespace DetectorPiCam.Controls.TriggerIn
{
    /// <summary>
    /// Interaction logic for TriggerSource.xaml
    /// </summary>
    public partial class TriggerSource : UserControl
    {
        public TriggerSource()
        {
            InitializeComponent();
        }




        #region Member variables

        /// <summary>
        /// Assigned in Init; the settings properties and SetParameterInDetector all go through it.
        /// </summary>
        internal Trigger parentControl = null;
        /// <summary>
        /// Camera entries in list order; SetParameterInDetector indexes it with the stored settings
        /// index.
        /// </summary>
        internal EnumerationString[] items = null;
        internal PiCam.PicamParameter parameterTriggerSource = PiCam.PicamParameter.PicamParameter_TriggerSource;

        #endregion




        #region Main methods

        /// <summary>
        /// Holds a list position; -1 means nothing stored yet.
        /// </summary>
        public int SettingsValue
        {
            get
            {
                return parentControl.detector.Settings.Trigger.TriggerSourceIndex;
            }
            set
            {
                parentControl.detector.Settings.Trigger.TriggerSourceIndex = value;
            }
        }

        /// <summary>
        /// Returns the selected entry's enumeration value, or -1 without a selection.
        /// </summary>
        public int SelectedValue
        {
            get
            {
                var selectedItem = ctrlSource.SelectedItem as ComboBoxItem;
                if (selectedItem != null)
                {
                    EnumerationString s = selectedItem.Tag as EnumerationString;
                    return s.Value;
                }
                else return -1;
            }
            // Selects the first entry carrying the given value; if no entry matches, the selection
            // stays as it was.
            set
            {
                int index = 0;
                foreach (ComboBoxItem item in ctrlSource.Items)
                {
                    if ((item.Tag as EnumerationString).Value == value)
                    {
                        ctrlSource.SelectedIndex = index;
                        break;
                    }
                    index++;
                }
            }
        }

        public void Init(Trigger parentControl)
        {
            this.parentControl = parentControl;

            // Only the inner source row is collapsed here, and it stays hidden if the parameter is
            // missing or has no entries; the control's own visibility is left to Update.
            stackSource.Visibility = Visibility.Collapsed;

            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameterTriggerSource))
            {
                items = PiCam.GetEnumerationObjects(parentControl.detector.handle, parameterTriggerSource);
                if (items == null || items.Length < 1) return;

                stackSource.Visibility = Visibility.Visible;
                // Rebuilt with the handler detached so clearing and refilling do not write to the
                // camera.
                ctrlSource.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(ctrlSource_SelectionChanged);
                ctrlSource.Items.Clear();
                foreach (EnumerationString s in items) ctrlSource.Items.Add(new ComboBoxItem() { Content = s.Name, Tag = s });
                ctrlSource.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(ctrlSource_SelectionChanged);

                // Unset index: select the camera default, whose selection event stores its index,
                // or fall back to index 0.
                if (SettingsValue == -1)
                {
                    int? value = PiCam.GetParameterIntegerDefaultValue(parentControl.detector.handle, parameterTriggerSource);
                    if (value.HasValue) SelectedValue = value.Value;
                    else SettingsValue = 0;
                }
                // With the list just cleared, this normally raises SelectionChanged and writes the
                // choice to the camera.
                ctrlSource.SelectedIndex = SettingsValue;
            }
        }

        public void Update()
        {
            if (parentControl == null) return;
            this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameterTriggerSource) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Uses the stored settings index rather than the list selection, so SettingsValue must
        /// already hold a valid position into items.
        /// </summary>
        public void SetParameterInDetector()
        {
            parentControl.detector.SetParameterValue(parameterTriggerSource, items[SettingsValue].Value);
            bool success = parentControl.detector.CommitParameters();
            parentControl.Update();
        }

        #endregion




        /// <summary>
        /// Stores the index before writing, because SetParameterInDetector reads it from settings.
        /// </summary>
        private void ctrlSource_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            int index = ctrlSource.SelectedIndex;
            SettingsValue = index;
            SetParameterInDetector();
        }
    }
}
