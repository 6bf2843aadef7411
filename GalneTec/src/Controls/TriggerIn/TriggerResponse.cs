/*
 * Maps the combo box's selected index straight to TriggerResponseIndex in the detector's trigger
 * settings. Init loads the stored index into the combo box and each selection change writes it
 * back, so the combo items' order must match the index values the settings use.
 */
using GalneTec.Raptor.Classes;
using System.Windows;
using System.Windows.Controls;

namespace GalneTec.Controls.TriggerIn
{
    public partial class TriggerResponse : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        internal Trigger parentControl = null;

        public TriggerResponse() => this.InitializeComponent();

        public int SettingsValue
        {
            get => this.parentControl.detector.Settings.Trigger.TriggerResponseIndex;
            set => this.parentControl.detector.Settings.Trigger.TriggerResponseIndex = value;
        }

        public int SelectedValue
        {
            get => this.ctrlComboBox.SelectedIndex;
            set => this.ctrlComboBox.SelectedIndex = value;
        }

        public void Init(Trigger parentControl)
        {
            this.parentControl = parentControl;
            // If this changes the selection, SelectionChanged fires and writes the same index
            // back; parentControl is already set, so that write can reach the detector.
            this.ctrlComboBox.SelectedIndex = this.SettingsValue;
        }

        public void Update()
        {
            if (this.parentControl == null)
                return;
        }

        private void ctrlComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection gives -1, which is stored as the index unchanged.
            int selectedIndex = this.ctrlComboBox.SelectedIndex;
            this.SettingsValue = selectedIndex;
        }
    }
}
