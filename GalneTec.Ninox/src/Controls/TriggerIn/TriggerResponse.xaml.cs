/*
 * Binds a combo box to the detector's trigger response index. Init stores the owning Trigger
 * control and selects the stored index. Every later selection change writes the new index straight
 * into the settings, so there is no separate save step.
 */
using System.Windows;
using System.Windows.Controls;

using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Controls;
using GalneTec.Ninox.Controls.TriggerIn;

namespace GalneTec.Ninox.Controls.TriggerIn
{
    /// <summary>
    /// Interaction logic for TriggerResponse.xaml
    /// </summary>
    public partial class TriggerResponse : UserControl
    {
        internal Trigger parentControl = null;

        //**************************************************************************************

        public int SettingsValue
        {
            // Reaches through the parent's detector, so it is valid only after Init.
            get { return parentControl.detector.Settings.Trigger.TriggerResponseIndex; }
            set { parentControl.detector.Settings.Trigger.TriggerResponseIndex = value; }
        }

        public int SelectedValue
        {
            // The stored value is the item's position, so the order of the combo items defines
            // what gets saved.
            get { return ctrlComboBox.SelectedIndex; }
            set { ctrlComboBox.SelectedIndex = value; }
        }

        //**************************************************************************************

        public TriggerResponse()
        {
            InitializeComponent();
        }

        //**************************************************************************************

        public void Init(Trigger parentControl)
        {
            this.parentControl = parentControl;

            // Selecting the index raises SelectionChanged if it differs from the current one,
            // which writes the same value back.
            ctrlComboBox.SelectedIndex = SettingsValue;
        }

        //**************************************************************************************

        public void Update()
        {
            if (parentControl == null) return;
        }

        //**************************************************************************************

        private void ctrlComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectedIndex is -1 when nothing is selected, and that value is stored unchanged.
            int indexValue = ctrlComboBox.SelectedIndex;
            SettingsValue = indexValue;
        }

        //**************************************************************************************
    }
}
