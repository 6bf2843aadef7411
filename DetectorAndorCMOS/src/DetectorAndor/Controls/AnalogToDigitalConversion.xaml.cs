/*
 * Fills the readout-mode and pixel-readout-rate combo boxes from a detector's enumerated features
 * and writes the chosen indices back into its ADC settings. Init must run first with an open
 * detector: it stores the detector, hands it to the advanced sub-control and selects each box from
 * the stored index. SaveSettings later copies the selection back, and closing the advanced popup
 * triggers that save.
 */
using System.Windows;
using System.Windows.Controls;

namespace DetectorAndor.Controls
{
    /// <summary>
    /// Interaction logic for AnalogToDigitalConversion.xaml
    /// </summary>
    public partial class AnalogToDigitalConversion : UserControl
    {
        public PeldaRa.Library.PlugInSystem.IApplication Application
        {
            get
            {
                return PeldaRa.Library.Global.application;
            }
        }

        /// <summary>
        /// Assigned by Init even when the detector turns out to be closed; SaveSettings does
        /// nothing while it is null or closed.
        /// </summary>
        public DetectorAndorCMOS.Detector detector = null;

        public AnalogToDigitalConversion()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Initializes the combo boxes
        /// </summary>
        public void Init(DetectorAndorCMOS.Detector detector)
        {
            this.detector = detector;
            if (this.detector == null || !this.detector.IsOpen)
                return;

            // Advanced
            ctrlAdvanced.Init(detector);

            // Quality (Readout Mode)
            try
            {
                ctrlQuality.Items.Clear();
                // Each item shows the enumeration name and keeps the EnumerationObject in Tag, but
                // the setting stores only the position in this list, so it depends on the
                // enumeration order staying the same.
                foreach (DetectorAndorCMOS.EnumerationObject o in detector.Properties.FeatureSimplePreAmpGainControl.Enumerations)
                {
                    ctrlQuality.Items.Add(new ComboBoxItem() { Content = o.Name, VerticalContentAlignment = VerticalAlignment.Center, Tag = o });
                }
                // A stored index outside the list leaves no selection, so fall back to the first
                // entry.
                ctrlQuality.SelectedIndex = detector.Settings.ADC.SelectedReadoutIndex;
                if (ctrlQuality.SelectedIndex < 0 && ctrlQuality.Items.Count > 0)
                    ctrlQuality.SelectedIndex = 0;
            }
            catch
            {
                // Any failure while filling, such as a missing enumeration array, keeps whatever
                // items were already added and selects the first one if there is any.
                if (ctrlQuality.Items.Count > 0)
                    ctrlQuality.SelectedIndex = 0;
            }

            // Speed (Pixel Readout Rate)
            try
            {
                ctrlSpeed.Items.Clear();
                foreach (DetectorAndorCMOS.EnumerationObject o in detector.Properties.FeaturePixelReadoutRate.Enumerations)
                {
                    ctrlSpeed.Items.Add(new ComboBoxItem() { Content = o.Name, VerticalContentAlignment = VerticalAlignment.Center, Tag = o });
                }
                ctrlSpeed.SelectedIndex = detector.Settings.ADC.SelectedSpeedIndex;
                if (ctrlSpeed.SelectedIndex < 0 && ctrlSpeed.Items.Count > 0)
                    ctrlSpeed.SelectedIndex = 0;
            }
            catch
            {
                if (ctrlSpeed.Items.Count > 0)
                    ctrlSpeed.SelectedIndex = 0;
            }
        }

        public void SaveSettings()
        {
            // Without an open detector nothing is saved; otherwise each combo's SelectedIndex is
            // stored unchanged, including -1 when nothing is selected.
            if (detector == null || !detector.IsOpen)
                return;

            // Quality (Readout Mode)
            detector.Settings.ADC.SelectedReadoutIndex = ctrlQuality.SelectedIndex;

            // Speed (Pixel Readout Rate)
            detector.Settings.ADC.SelectedSpeedIndex = ctrlSpeed.SelectedIndex;

            // Advanced
            ctrlAdvanced.SaveSettings();
        }

        /// <summary>
        /// Closing the advanced popup persists both the advanced options and this control's readout
        /// and speed choices into the detector settings.
        /// </summary>
        private void ctrlAdvanced_PopupClosed(object sender, RoutedEventArgs e)
        {
            ctrlAdvanced.SaveSettings();
            SaveSettings();
        }
    }
}
