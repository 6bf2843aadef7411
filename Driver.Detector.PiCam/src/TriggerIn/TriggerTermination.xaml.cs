/*
 * Presents the trigger-termination enumeration of a PiCam detector as a combo box within the
 * Trigger control. When the parameter exists and has at least one entry, Init fills the combo box,
 * makes the panel visible and, for a setting still at -1, selects the camera default or falls back
 * to index 0. Every later selection is saved as an index in the trigger settings, written to the
 * detector as its enumeration value, committed, and followed by a parent refresh. Update toggles
 * visibility on relevance.
 */
using System.Windows;
using System.Windows.Controls;

namespace DetectorPiCam.Controls.TriggerIn
{
    /// <summary>
    /// Interaction logic for TriggerTermination.xaml
    /// </summary>
    public partial class TriggerTermination : UserControl
    {
        // Local variables
        internal Trigger parentControl = null;
        /// <summary>
        /// Same order as the combo box items, so the selected index can be used directly to look up
        /// the value sent to the detector.
        /// </summary>
        internal Classes.EnumerationString[] items = null;
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_TriggerTermination;

        public TriggerTermination()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Property to get the TriggerTermination index from the settings. 
        /// </summary>
        public int SettingsValue 
        { 
            // Index into the combo box, not an enumeration value; -1 means no selection has been
            // stored yet.
            get { return parentControl.detector.Settings.Trigger.TriggerTerminationIndex; } 
            set { parentControl.detector.Settings.Trigger.TriggerTerminationIndex = value; }
        }
        
        /// <summary>
        /// Converts between an enumeration value and a combo box position. The getter gives -1 with
        /// no tagged selection. The setter stops at the first item with a matching value and leaves
        /// the selection as it is if none matches.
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
                // get enumeration items
                items = PiCam.GetEnumerationObjects(parentControl.detector.handle, parameter);

                if (items == null || items.Length < 1) return;

                stackCoupling.Visibility = Visibility.Visible; // now we know it is available

                // The handler is off while the items are replaced, so emptying and refilling the
                // list cannot store an index or touch the detector.
                ctrlComboBox.SelectionChanged -= ctrlComboBox_SelectionChanged;
                ctrlComboBox.Items.Clear();
                foreach (Classes.EnumerationString item in items)
                {
                    ctrlComboBox.Items.Add(new ComboBoxItem() { Content = item.Name, Tag = item });
                }
                ctrlComboBox.SelectionChanged += ctrlComboBox_SelectionChanged;
                // The handler is active again, so selecting the default fires SelectionChanged and
                // stores its index. For example, with values 0, 1 and default 1, index 1 is stored
                // and 1 is committed. Lacking a default, index 0 is stored.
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
                
                // Shows the stored index; when it matches the current selection, no further change
                // event or commit occurs.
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
            // Writes the index to settings and the enumeration value at that index to the
            // detector, commits, then lets the parent Trigger control refresh.
            int index = ctrlComboBox.SelectedIndex;
            SettingsValue = index;
            parentControl.detector.SetParameterValue(parameter, items[index].Value);
            bool ok = parentControl.detector.CommitParameters();
            parentControl.Update();
        }
    }
}
