/*
 * Edits two trigger output parameters: which signal drives the output, chosen from the camera's
 * enumeration entries in a combo box, and whether that signal is inverted, set with a check box.
 * The combo index and the invert flag are stored in the detector's trigger settings. Init rebuilds
 * the list, restores the stored index or the camera default, and writes the selected entry's
 * value, then loads and writes the invert flag. Each editor change stores its value, writes and
 * commits it, and refreshes the parent. Update shows each row by its parameter's relevance.
 */
using System.Windows;
using System.Windows.Controls;
using DetectorPiCam.Classes;

namespace DetectorPiCam.Controls.TriggerOut
{
    /// <summary>
    /// Interaction logic for TriggerOutputSignal.xaml
    /// </summary>
    public partial class TriggerOutputSignal : UserControl
    {
        public TriggerOutputSignal()
        {
            InitializeComponent();
        }




        #region Member variables

        internal Trigger parentControl = null;
        /// <summary>
        /// Camera entries for the output signal in list order.
        /// </summary>
        internal EnumerationString[] items = null;        
        internal PiCam.PicamParameter parameterOutputSignal = PiCam.PicamParameter.PicamParameter_OutputSignal;
        internal PiCam.PicamParameter parameterInvertOutputSignal = PiCam.PicamParameter.PicamParameter_InvertOutputSignal;

        #endregion




        #region Main methods

        /// <summary>
        /// Stores the list position, not the enumeration value; -1 means nothing stored.
        /// </summary>
        public int SettingsValueOutputSignal
        {
            get
            {
                return parentControl.detector.Settings.Trigger.TriggerOutputSignalIndex;
            }
            set
            {
                parentControl.detector.Settings.Trigger.TriggerOutputSignalIndex = value;
            }
        }

        /// <summary>
        /// Reading gives the selected entry's enumeration value, or -1 with no selection; this is
        /// the value SetParameter1InDetector sends to the camera.
        /// </summary>
        public int SelectedValueOutputSignal
        {
            get
            {
                var selectedItem = ctrlComboBox.SelectedItem as ComboBoxItem;
                if (selectedItem != null)
                {
                    EnumerationString s = selectedItem.Tag as EnumerationString;
                    return s.Value;
                }
                else return -1;
            }
            // Selects the first entry with the given value; an unmatched value leaves the
            // selection alone.
            set
            {
                int index = 0;
                foreach (ComboBoxItem item in ctrlComboBox.Items)
                {
                    if ((item.Tag as EnumerationString).Value == value)
                    {
                        ctrlComboBox.SelectedIndex = index;
                        break;
                    }
                    index++;
                }
            }
        }

        /// <summary>
        /// Stored invert flag, loaded into the check box and written to the camera.
        /// </summary>
        public bool SettingsValueInvertOutputSignal
        {
            get
            {
                return parentControl.detector.Settings.Trigger.TriggerInvertOutputSignal;
            }
            set
            {
                parentControl.detector.Settings.Trigger.TriggerInvertOutputSignal = value;
            }
        }

        /// <summary>
        /// Wraps the check box directly and does not touch the stored setting.
        /// </summary>
        public bool IsChecked { get { return ctrlCheckBox.IsChecked.Value; } set { ctrlCheckBox.IsChecked = value; } }        

        public void Init(Trigger parentControl)
        {
            this.parentControl = parentControl;

            // Both rows start hidden, and only Update can show them again.
            stackOutputSignal.Visibility = Visibility.Collapsed;
            stackInvert.Visibility = Visibility.Collapsed;

            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameterOutputSignal))
            {
                items = PiCam.GetEnumerationObjects(parentControl.detector.handle, parameterOutputSignal);
                // An empty entry list returns here, before the invert parameter is loaded and
                // before Update runs.
                if (items == null || items.Length < 1) return;

                // The handler is detached during the rebuild so clearing and refilling send
                // nothing to the camera.
                ctrlComboBox.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(ctrlComboBox_SelectionChanged);
                ctrlComboBox.Items.Clear();
                foreach (EnumerationString s in items) ctrlComboBox.Items.Add(new ComboBoxItem() { Content = s.Name, Tag = s });
                ctrlComboBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(ctrlComboBox_SelectionChanged);

                // Unset index: the camera default is selected, and its selection event stores the
                // index; without a default, index 0 is stored.
                if (SettingsValueOutputSignal == -1)
                {
                    int? value = PiCam.GetParameterIntegerDefaultValue(parentControl.detector.handle, parameterOutputSignal);
                    if (value.HasValue) SelectedValueOutputSignal = value.Value;
                    else
                    {
                        SettingsValueOutputSignal = 0;
                    }
                }
                ctrlComboBox.SelectedIndex = SettingsValueOutputSignal;
                // Written explicitly because the SelectedIndex assignment raises no event when the
                // index is already selected.
                SetParameter1InDetector();
            }

            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameterInvertOutputSignal))
            {
                // The control's own Visibility is set only here, so it is made visible only when
                // the invert parameter exists.
                this.Visibility = Visibility.Visible;

                ctrlCheckBox.IsChecked = SettingsValueInvertOutputSignal;
                // The stored flag is written even when the check state did not change.
                SetParameter2InDetector();
            }

            Update();
        }

        public void Update()
        {
            if (parentControl == null) return;

            stackOutputSignal.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameterOutputSignal) ? Visibility.Visible : Visibility.Collapsed;
            stackInvert.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameterInvertOutputSignal) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Sends the selected entry's enumeration value rather than the stored index; for entries
        /// with values 3 and 5, index 1 sends 5.
        /// </summary>
        public void SetParameter1InDetector()
        {
            parentControl.detector.SetParameterValue(parameterOutputSignal, SelectedValueOutputSignal);
            bool success = parentControl.detector.CommitParameters();
            parentControl.Update();
        }

        /// <summary>
        /// Writes the stored flag, so callers must update settings first.
        /// </summary>
        public void SetParameter2InDetector()
        {
            parentControl.detector.SetParameterValue(parameterInvertOutputSignal, SettingsValueInvertOutputSignal);
            bool success = parentControl.detector.CommitParameters();
            parentControl.Update();
        }
        #endregion




        /// <summary>
        /// The index is stored before writing; the value itself comes from the current selection.
        /// </summary>
        private void ctrlComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            SettingsValueOutputSignal = ctrlComboBox.SelectedIndex;
            SetParameter1InDetector();
        }

        /// <summary>
        /// Stores the actual check state, then writes and commits it.
        /// </summary>
        private void ctrlCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            SettingsValueInvertOutputSignal = ctrlCheckBox.IsChecked.Value;
            SetParameter2InDetector();
        }        
    }
}
