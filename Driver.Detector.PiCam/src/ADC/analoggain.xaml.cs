/*
 * Lets the user pick the detector's analog gain from the camera's own enumeration and keeps the
 * choice in the shared detector settings. Init takes the parent ADC control, fills the combo box
 * from the camera, restores or defaults the stored index, and shows the row only while the camera
 * reports the gain as relevant. Each selection change stores the index, writes the tagged
 * enumeration value to the detector, commits and asks the parent to refresh.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.General.Editors;

using DetectorPiCam.Classes;

namespace DetectorPiCam.Controls.ADC
{
    /// <summary>
    /// Interaction logic for AnalogGain.xaml
    /// </summary>
    public partial class AnalogGain : UserControl
    {
        internal AnalogToDigitalConversion parentControl = null;
        internal EnumerationString[] items = null;
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_AdcAnalogGain;
        
        public AnalogGain()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Holds the combo box index, not the camera value; -1 marks that no gain has been stored
        /// yet.
        /// </summary>
        public int SettingsValueGainIndex
        {
            get { return parentControl.detector.Settings.ADC.GainIndex; }
            set { parentControl.detector.Settings.ADC.GainIndex = value; }
        }

        /// <summary>
        /// The getter reads the camera value from the selected item's EnumerationString tag, or
        /// returns -1 with no selection; the setter selects the first item whose tag holds the
        /// value and leaves the selection alone when none matches.
        /// </summary>
        public int SelectedValue
        {
            get
            {
                ComboBoxItem item = this.ctrlMode.SelectedItem as ComboBoxItem;
                if (item != null)
                {
                    EnumerationString tag = item.Tag as EnumerationString;
                    return tag.Value;
                }
                else
                    return -1;
            }
            set
            {
                int i = 0;
                foreach (ComboBoxItem item in this.ctrlMode.Items)
                {
                    if ((item.Tag as EnumerationString).Value == value)
                    {
                        this.ctrlMode.SelectedIndex = i;
                        break;
                    }
                    i++;
                }
            }
        }

        // initialize part
        public void Init(AnalogToDigitalConversion parentControl)
        {
            this.parentControl = parentControl;

            // The gain row starts hidden and Update decides whether to show it.
            this.stackMode.Visibility = Visibility.Collapsed;

            
            
            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter))
            {
                this.items = PiCam.GetEnumerationObjects(parentControl.detector.handle, parameter);
                if (this.items == null || this.items.Length < 1)
                    return;

                // The handler is detached while the items are rebuilt, so clearing and refilling
                // the list sends nothing to the detector.
                this.ctrlMode.SelectionChanged -= this.ctrlMode_SelectionChanged;
                this.ctrlMode.Items.Clear();
                foreach (EnumerationString item in this.items)
                {
                    this.ctrlMode.Items.Add(new ComboBoxItem()
                    {
                        Content = item.Name,
                        Tag = item
                    });
                }
                this.ctrlMode.SelectionChanged += this.ctrlMode_SelectionChanged;

                // Example: with no stored index and a camera default of 3 held by the third item,
                // SelectedValue selects index 2, the handler stores 2 and commits, and the next
                // line reassigns 2 without raising a new event.
                if (this.SettingsValueGainIndex == -1)
                {
                    int? defaultValue = PiCam.GetParameterIntegerDefaultValue(parentControl.detector.handle, parameter);
                    if (defaultValue != null)
                    {
                        SelectedValue = defaultValue.Value;
                    }
                    else
                        this.SettingsValueGainIndex = 0;
                }
                // When this index differs from the current selection the handler fires, so a
                // restored setting is also written and committed.
                this.ctrlMode.SelectedIndex = this.SettingsValueGainIndex;
            }
            Update();
        }

        public void Update()
        {
            if(this.parentControl == null)
                return;
            
            stackMode.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ctrlMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.SettingsValueGainIndex = this.ctrlMode.SelectedIndex;
            this.parentControl.detector.SetParameterValue(parameter, this.SelectedValue);
            bool res = this.parentControl.detector.CommitParameters();

            parentControl.Update();
        }
    }
}
