/*
 * Shows the camera's trigger coupling choice as a combo box tied to the coupling index stored in
 * the detector's trigger settings. Init builds the list from the camera's enumeration entries and
 * restores the stored index, using the camera default when the index is unset. Each selection
 * stores the new index, writes that entry's enumeration value, commits and refreshes the parent.
 * Update controls visibility by the camera's relevance flag for the parameter.
 */
using System.Windows;
using System.Windows.Controls;

using DetectorPiCam.Classes;

namespace DetectorPiCam.Controls.TriggerIn
{
    /// <summary>
    /// Interaction logic for TriggerCoupling.xaml
    /// </summary>
    public partial class TriggerCoupling : UserControl
    {
        public TriggerCoupling()
        {
            InitializeComponent();
        }




        #region Member variables

        /// <summary>
        /// Assigned in Init; the settings properties and the selection handler all read through it.
        /// </summary>
        internal Trigger parentControl = null;
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_TriggerCoupling;
        /// <summary>
        /// Filled in the same order as the list items, which lets the handler index it with the
        /// combo's SelectedIndex.
        /// </summary>
        internal EnumerationString[] items = null;

        #endregion




        #region Main methods

        /// <summary>
        /// List position, not enumeration value; -1 marks an unset choice.
        /// </summary>
        public int SettingsValue
        {
            get
            {
                return parentControl.detector.Settings.Trigger.TriggerCouplingIndex;
            }
            set
            {
                parentControl.detector.Settings.Trigger.TriggerCouplingIndex = value;
            }
        }

        /// <summary>
        /// Reading returns the selected entry's enumeration value, or -1 when nothing is selected.
        /// </summary>
        public int SelectedValue
        {
            get
            {
                var selectedItem = ctrlComboBox.SelectedItem as ComboBoxItem;
                if(selectedItem != null)
                {
                    EnumerationString s = selectedItem.Tag as EnumerationString;
                    return s.Value;
                }
                else return -1;
            }
            // Linear search by enumeration value. The first match becomes selected, and an unknown
            // value changes nothing. For values 0, 1, writing 1 selects index 1.
            set
            {
                int index = 0;
                foreach(ComboBoxItem item in ctrlComboBox.Items)
                {
                    if((item.Tag as EnumerationString).Value == value)
                    {
                        ctrlComboBox.SelectedIndex = index;
                        break;
                    }
                    index++;
                }
            }
        }

        public void Init(Trigger parentControl)
        {
            this.parentControl = parentControl;

            // Hidden until Update finds the parameter relevant; a missing parameter or an empty
            // entry list ends Init here.
            this.Visibility = Visibility.Collapsed;

            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter))
            {
                items = PiCam.GetEnumerationObjects(parentControl.detector.handle, parameter);
                if (items == null || items.Length < 1) return;

                stackCoupling.Visibility = Visibility.Visible;
                // Detaching first keeps the clear-and-refill from raising selection events that
                // would write to the camera.
                ctrlComboBox.SelectionChanged -= new System.Windows.Controls.SelectionChangedEventHandler(ctrlComboBox_SelectionChanged);
                ctrlComboBox.Items.Clear();
                foreach (EnumerationString s in items) ctrlComboBox.Items.Add(new ComboBoxItem() { Content = s.Name, Tag = s });
                ctrlComboBox.SelectionChanged += new System.Windows.Controls.SelectionChangedEventHandler(ctrlComboBox_SelectionChanged);

                // With no stored index, the camera default is selected, and its SelectionChanged
                // records the index; without a default the first entry is taken.
                if (SettingsValue == -1)
                {
                    int? value = PiCam.GetParameterIntegerDefaultValue(parentControl.detector.handle, parameter);
                    if (value.HasValue) SelectedValue = value.Value;
                    else SettingsValue = 0;
                }
                // After the clear there is no selection, so this assignment normally fires the
                // handler and writes the value; it does not fire again if the default already
                // selected the same index.
                ctrlComboBox.SelectedIndex = SettingsValue;
            }
        }

        public void Update()
        {
            if (parentControl == null) return;
            this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? Visibility.Visible : Visibility.Collapsed;
        }

        #endregion




        /// <summary>
        /// Stores first, then sets and commits, then lets the parent refresh against the committed
        /// state.
        /// </summary>
        private void ctrlComboBox_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            int index = ctrlComboBox.SelectedIndex;
            SettingsValue = index;
            parentControl.detector.SetParameterValue(parameter, items[index].Value);
            bool success = parentControl.detector.CommitParameters();
            parentControl.Update();
        }        
    }
}
