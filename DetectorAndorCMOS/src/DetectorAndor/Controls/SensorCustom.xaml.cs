/*
 * Copies four custom-sensor settings between detector.Settings.General and the form controls: Init
 * loads them into the controls, SaveSettings writes them back, and the button resets the masked
 * area to cover the whole chip. Init must run first, since SaveSettings and the button return
 * early while detector is null. SaveSettings also does nothing while the detector is not open.
 * Errors while loading or saving are swallowed, so a failing line skips every field after it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Hardware.Detector;

namespace DetectorAndor.Controls
{
    /// <summary>
    /// Interaction logic for SensorCustom.xaml
    /// </summary>
    public partial class SensorCustom : UserControl
    {
        public IApplication Application
        {
            get
            {
                return Global.application;
            }
        }
        public bool IsEditable
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Set only by Init; stays null until then.
        /// </summary>
        public DetectorAndorCMOS.Detector detector = null;

        public SensorCustom()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        public void Init(DetectorAndorCMOS.Detector detector)
        {
            this.detector = detector;

            // A null detector or a failing read throws here and is caught silently, so this
            // control and the ones after it keep their XAML defaults.
            try
            {
                ctrlCustomTimingVerticalShiftTime.SelectedIndex = detector.Settings.General.SelectedVerticalShiftRateIndex;
                ctrlMaskedAreaHeight.Value = detector.Settings.General.SensorCustomMaskedHeight;
                ctrlMaskedAreaTopMargin.Value = detector.Settings.General.SensorCustomMaskedTop;
                ctrlUseCroppedMode.IsChecked = detector.Settings.General.SensorUseCroppedMode;
            }
            catch (Exception)
            {
            }
        }

        public void SaveSettings()
        {
            if (detector == null) return;
            if (!detector.IsOpen) return;

            try
            {
                detector.Settings.General.SelectedVerticalShiftRateIndex = ctrlCustomTimingVerticalShiftTime.SelectedIndex;
                detector.Settings.General.SensorCustomMaskedHeight = ctrlMaskedAreaHeight.Value;
                detector.Settings.General.SensorCustomMaskedTop = ctrlMaskedAreaTopMargin.Value;
                // If the checkbox is indeterminate, .Value throws and the catch drops this field.
                detector.Settings.General.SensorUseCroppedMode = ctrlUseCroppedMode.IsChecked.Value;
            }
            catch (Exception)
            {
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (detector == null) return;

            // Resets the masked area to the full chip height, with top margin 1 and cropped mode
            // off. For example, a chip height of 2160.0 gives a masked height of 2160. Only the
            // controls change; the detector settings follow on the next SaveSettings.
            ctrlMaskedAreaHeight.Value = (int)detector.Properties.ChipInfo.Size.Height;
            ctrlMaskedAreaTopMargin.Value = 1;
            ctrlUseCroppedMode.IsChecked = false;
        }
    }
}
