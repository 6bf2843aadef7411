/*
 * Presents the trigger-determination enumeration of a PiCam detector as a combo box inside the
 * Trigger control. Init fetches the enumeration items from the camera handle, fills the combo box
 * and, if the stored setting is still -1, picks the camera's default. After that, every selection
 * change stores the combo box index in the trigger settings, writes the matching enumeration value
 * to the detector, commits, and asks the parent to refresh. Update only toggles visibility, based
 * on whether the parameter is currently relevant.
 */
using System.Windows;
using System.Windows.Controls;

using PeldaRa.Library;

namespace DetectorPiCam.Controls.TriggerIn
{
    /// <summary>
    /// Interaction logic for TriggerDeterminedBy.xaml
    /// </summary>
    public partial class TriggerDeterminedBy : UserControl
    {
        // Local variables
        internal Trigger parentControl = null;
        /// <summary>
        /// Holds the enumeration entries in combo box order, so an index into the combo box is also
        /// an index into this array.
        /// </summary>
        internal Classes.EnumerationString[] items = null;
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_TriggerDetermination;

        public TriggerDeterminedBy()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Property to get the TriggerDetermination index from the settings. 
        /// </summary>
        public int SettingsValue 
        { 
            // The setting stores the combo box index, not the enumeration value; -1 means it has
            // never been set.
            get { return parentControl.detector.Settings.Trigger.TriggerDeterminationIndex; } 
            set { parentControl.detector.Settings.Trigger.TriggerDeterminationIndex = value; }
        }
        
        /// <summary>
        /// Works in enumeration values. The getter returns the selected item's value, or -1 when
        /// nothing usable is selected. The setter selects the first item whose value matches and
        /// leaves the selection unchanged if none does.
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

                // The handler is detached while the list is rebuilt, so clearing and refilling do
                // not write an index to the settings and the detector.
                ctrlComboBox.SelectionChanged -= ctrlComboBox_SelectionChanged;
                ctrlComboBox.Items.Clear();
                foreach (Classes.EnumerationString item in items)
                {
                    ctrlComboBox.Items.Add(new ComboBoxItem() { Content = item.Name, Tag = item });
                }
                ctrlComboBox.SelectionChanged += ctrlComboBox_SelectionChanged;
                // The handler is attached again here, so choosing the default raises
                // SelectionChanged, which stores that item's index. For example, with values 1, 2,
                // 4 and default 2, index 1 is selected, 1 is stored and 2 is sent to the detector.
                // Without a default, index 0 is stored.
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
                
                // Reselects the stored index; if it equals the current selection, WPF raises no
                // change event and nothing is committed again.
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
            int index = ctrlComboBox.SelectedIndex;
            SettingsValue = index;
            parentControl.detector.SetParameterValue(parameter, items[index].Value);
            bool ok = parentControl.detector.CommitParameters();

            parentControl.Update();
        }
    }
}
