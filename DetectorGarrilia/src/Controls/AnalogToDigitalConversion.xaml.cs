/*
 * Two WPF user controls copy the analog-to-digital conversion choices between a Detector's
 * settings and their controls. Init fills the controls from detector.Settings and SaveSettings
 * writes them back; both do nothing for a null or closed detector. AnalogToDigitalConversion
 * passes both calls on to its nested AdcAdvanced (ctrlAdvanced), which holds the bias-correction
 * flag. Capacity mode, speed and gain are stored as combo box indices, so the item order in the
 * XAML decides what a saved value means.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using DetectorGarrilia.Windows;
using PeldaRa.Controls.General.Editors;
using PeldaRa.Document;


namespace DetectorGarrilia.Controls
{
    public partial class AnalogToDigitalConversion : UserControl
    {
        public IApplication Application {
            get {
                return Global.application;
            }
        }
        public Detector detector = null;        

        public AnalogToDigitalConversion()
        {            
            InitializeComponent();
            
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            
        }

        /// <summary>
        /// Init must run before SaveSettings, because SaveSettings works on the detector stored
        /// here; until then detector is null and saving is skipped.
        /// </summary>
        public void Init(Detector detector) {
            this.detector = detector;
            // The detector reference is kept even when it is closed. In that case the controls are
            // left untouched.
            if (this.detector == null || !this.detector.IsOpen)
                return;

            ctrlAdvanced.Init(detector);
            
            // Capacity-mode and gain rows are only hidden when the detector lacks the feature;
            // their saved indices are still loaded and saved below.
            if(!detector.Properties.Features.CapacityModeAvailable)
                stackCapacityMode.Visibility = Visibility.Collapsed;
            if(!detector.Properties.Features.GainAvailable)
                stackGain.Visibility = Visibility.Collapsed;

            try {
                // Each item's Tag must be a readout speed as an integer string. Unsupported speeds
                // are collapsed rather than removed, so item indices still match the saved speed
                // index.
                foreach(ComboBoxItem item in ctrlSpeed.Items){
                    // A null or non-numeric Tag makes int.Parse throw, which jumps to the catch
                    // before any saved selection is restored.
                    int speedValue = int.Parse(item.Tag as string);
                    item.Visibility = (detector.IsReadoutSpeedAvailable(speedValue) ? Visibility.Visible : Visibility.Collapsed);
                }

                // A saved speed index that points at a collapsed item is still selected, since
                // visibility is not checked here.
                ctrlCapacityMode.SelectedIndex = detector.Settings.ADC.SelectedCapacityIndex;
                ctrlSpeed.SelectedIndex = detector.Settings.ADC.SelectedSpeedIndex;
                ctrlGain.SelectedIndex = detector.Settings.ADC.SelectedGainIndex;
            }
            catch{
                // Any exception in the block resets speed and gain to the first item when there is
                // one; capacity mode is left as it was.
                if(ctrlSpeed.Items.Count > 0)
                    ctrlSpeed.SelectedIndex = 0;
                if(ctrlGain.Items.Count > 0)
                    ctrlGain.SelectedIndex = 0;
            }
        }

        public void SaveSettings() {
            // Nothing is written unless the detector is open.
            if (detector == null || !detector.IsOpen)
                return;

            detector.Settings.ADC.SelectedCapacityIndex = ctrlCapacityMode.SelectedIndex;
            detector.Settings.ADC.SelectedSpeedIndex = ctrlSpeed.SelectedIndex;
            detector.Settings.ADC.SelectedGainIndex = ctrlGain.SelectedIndex;

            // The advanced popup's bias flag is written along with the three indices.
            ctrlAdvanced.SaveSettings();
        }

        private void ctrl_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            
        }

        private void ctrlAdvanced_PopupClosed(object sender, RoutedEventArgs e)
        {
            // The advanced settings are saved here and again inside SaveSettings.
            ctrlAdvanced.SaveSettings();
            SaveSettings();
        }
    }
    public partial class AdcAdvanced : UserControl
    {
        public IApplication Application {
            get {
                return Global.application;
            }
        }
        public Detector detector = null;

        public AdcAdvanced()
        {            
            InitializeComponent();            
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        public void Init(Detector detector) {
            this.detector = detector;

            if (this.detector == null || !this.detector.IsOpen)
                return;

            // Assigning a bool here keeps the check box out of its null state, which SaveSettings
            // reads with .Value.
            ctrlCorrectPixelBias.IsChecked = this.detector.Settings.General.CorrectBias;
        }

        public void SaveSettings()
        {
            if (detector == null || !detector.IsOpen)
                return;

            // IsChecked must not be null here, because .Value is read directly.
            detector.Settings.General.CorrectBias = ctrlCorrectPixelBias.IsChecked.Value;
        }
    }
}
