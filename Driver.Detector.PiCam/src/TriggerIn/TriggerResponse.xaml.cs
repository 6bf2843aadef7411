/*
 * Presents the trigger-response enumeration of a PiCam detector as a combo box inside the Trigger
 * control. Init reads the enumeration entries from the camera handle, builds one combo box item
 * per entry, and resolves a never-set setting (-1) from the camera default or to index 0. From
 * then on, each selection change stores the combo box index in the trigger settings, sends the
 * matching enumeration value to the detector, commits, and refreshes the parent. Update only shows
 * or hides the control by parameter relevance.
 */
using System.Windows;
using System.Windows.Controls;

namespace DetectorPiCam.Controls.TriggerIn
{
    /// <summary>
    /// Interaction logic for TriggerResponse.xaml
    /// </summary>
    public partial class TriggerResponse : UserControl
    {
        // Local variables
        internal Trigger parentControl = null;
        /// <summary>
        /// Entries are kept in the same order as the combo box items, which lets the selection
        /// handler map an index straight to an enumeration value.
        /// </summary>
        internal Classes.EnumerationString[] items = null;
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_TriggerResponse;

        public TriggerResponse()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Property to get the TriggerResponse index from the settings. 
        /// </summary>
        public int SettingsValue 
        { 
            // Holds a combo box index rather than an enumeration value; -1 marks a setting never
            // resolved against the camera.
            get { return parentControl.detector.Settings.Trigger.TriggerResponseIndex; } 
            set { parentControl.detector.Settings.Trigger.TriggerResponseIndex = value; }
        }
        
        /// <summary>
        /// Translates between enumeration values and the selection. Reading yields -1 when no
        /// tagged item is selected. Writing picks the first item with a matching value and does
        /// nothing if no item matches.
        /// </summary>
        public int SelectedValue
        {
            get 
            {
                if (ctrlComboBox.SelectedItem is ComboBoxItem)
                {
                    Classes.EnumerationString info = (ctrlComboBox.SelectedItem as ComboBoxItem).Tag as Classes.EnumerationString;
                    if (info != null)
                        return info.Value;
                }
                return -1;
            }
            set
            {
                int i = 0;
                foreach (ComboBoxItem item in ctrlComboBox.Items)
                {
                    if ((item.Tag as Classes.EnumerationString).Value == value)
                    {
                        ctrlComboBox.SelectedIndex = i;
                        break;
                    }
                    i++;
                }
            }
        }

        /// <summary>
        /// Initialise 
        /// </summary>
        public void Init(Trigger parentControl)
        {
            this.parentControl = parentControl;
            
            // hide, until we know the parameter is available
            stackCoupling.Visibility = Visibility.Collapsed; 

            // check if the parameter is available
            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter))
            {
                items = PiCam.GetEnumerationObjects(parentControl.detector.handle, parameter);

                if (items == null || items.Length < 1) return;

                stackCoupling.Visibility = Visibility.Visible; // now we know it is available

                // Detaching the handler during the rebuild keeps Clear and Add from pushing an
                // intermediate index to the settings and the detector.
                ctrlComboBox.SelectionChanged -= ctrlComboBox_SelectionChanged;
                ctrlComboBox.Items.Clear();
                foreach (Classes.EnumerationString item in items)
                {
                    ctrlComboBox.Items.Add(new ComboBoxItem() { Content = item.Name, Tag = item });
                }
                ctrlComboBox.SelectionChanged += ctrlComboBox_SelectionChanged;
                // Setting SelectedValue raises SelectionChanged through the reattached handler,
                // which stores the index. For example, if the default value 4 is the third entry,
                // index 2 is stored and 4 is sent to the detector. With no default, index 0 is
                // stored instead.
                if (SettingsValue == -1) // never updated
                {
                    int? defValue = PiCam.GetParameterIntegerDefaultValue(parentControl.detector.handle, parameter);
                    if (defValue != null)
                    {
                        SelectedValue = (int)defValue;
                    }
                    else
                        SettingsValue = 0;
                }
                
                // Applies the stored index to the combo box; reselecting the already-selected
                // index raises no new change event in WPF.
                ctrlComboBox.SelectedIndex = SettingsValue;
            }
        }
        /// <summary>
        /// Update 
        /// </summary>
        public void Update()
        {
            if (parentControl == null) return;
            this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? Visibility.Visible : Visibility.Collapsed;

        }
        /// <summary>
        /// ctrlComboBox_SelectionChanged
        /// </summary>
        private void ctrlComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stores the new index, then sends the enumeration value at that index (not the index
            // itself) to the detector, commits, and refreshes the parent Trigger control. The
            // commit result is not acted on.
            int index = ctrlComboBox.SelectedIndex;
            SettingsValue = index;
            parentControl.detector.SetParameterValue(parameter, items[index].Value);
            bool ok = parentControl.detector.CommitParameters();

            parentControl.Update();
        }
    }
}
