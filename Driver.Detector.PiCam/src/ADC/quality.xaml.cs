/*
 * Selects the ADC quality from the camera's enumeration and keeps the chosen combo index in the
 * shared detector settings. Init fills the list and restores or defaults the index; when the
 * camera lacks the parameter it writes the camera's default value straight to the detector. A
 * selection change sets the value without committing, then rebuilds the speed list, picks its
 * lowest speed, refreshes the parent and reinitialises the common acquisition settings, so those
 * views are rebuilt for the new quality.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.General.Editors;

using DetectorPiCam.Classes;

namespace DetectorPiCam.Controls.ADC
{
    /// <summary>
    /// Interaction logic for Quality.xaml
    /// </summary>
    public partial class Quality : UserControl
    {
        internal AnalogToDigitalConversion parentControl = null;
        internal EnumerationString[] items = null;
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_AdcQuality;
        
        public Quality()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Holds the combo index, not the camera value; -1 means none stored, and the index is
        /// reapplied on the next Init.
        /// </summary>
        public int SettingsValueAdcIndex
        {
            get { return parentControl.detector.Settings.ADC.AdcIndex; }
            set { parentControl.detector.Settings.ADC.AdcIndex = value; }
        }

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
            // Selects the first item whose tag holds the camera value; no match leaves the
            // selection as it was.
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
            this.Visibility = Visibility.Collapsed;
            
            
            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter))
            {
                this.items = PiCam.GetEnumerationObjects(parentControl.detector.handle, parameter);
                if (this.items == null || this.items.Length < 1)
                    return;

                // Detached during the rebuild so clearing and refilling the list sends nothing to
                // the detector.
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

                // Example: a stored -1 and a default held by the second item select index 1
                // through SelectedValue, and the handler stores 1; with no default, index 0 is
                // used.
                if (this.SettingsValueAdcIndex == -1)
                {
                    int? defaultValue = PiCam.GetParameterIntegerDefaultValue(parentControl.detector.handle, parameter);
                    if (defaultValue != null)
                    {
                        SelectedValue = defaultValue.Value;
                    }
                    else
                        this.SettingsValueAdcIndex = 0;
                }
                this.ctrlMode.SelectedIndex = this.SettingsValueAdcIndex;
            }
            else
            {
                // Written without a commit.
                int? defaultValue = PiCam.GetParameterIntegerDefaultValue(parentControl.detector.handle, parameter);
                if (defaultValue != null)
                    parentControl.detector.SetParameterValue(parameter, defaultValue.Value);
            }
            Update();
        }

        public void Update()
        {
            if(this.parentControl == null)
                return;

            this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? Visibility.Visible : Visibility.Collapsed;
        }

        private void ctrlMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.SettingsValueAdcIndex = this.ctrlMode.SelectedIndex;
            // No commit here; the speed control commits when SelectLowestSpeed changes its
            // selection.
            this.parentControl.detector.SetParameterValue(parameter, this.SelectedValue);

            parentControl.ctrlSpeed.Init(parentControl);
            parentControl.ctrlSpeed.SelectLowestSpeed();

            parentControl.Update();
            // Reinitialises the common acquisition settings with the same detector and parent so
            // they reflect the new ADC setup.
            parentControl.parent.ctrlCommonAcqSettings.Init(parentControl.detector, parentControl.parent);
        }
    }
}
