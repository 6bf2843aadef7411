/*
 * Binds the Syvator settings panel to one Detector. Init copies that detector's DetectorSettings
 * into the WPF controls, and SaveSettings copies the control values back, while Exit saves as the
 * panel closes. Both directions work on the detector's own Settings object, so saving changes it
 * in place. InitGammaValuesOnly can also be called on its own, refreshing just the per-color gamma
 * sliders and the white-balance box.
 */
using PeldaRa.Hardware.Detector;

namespace DetectorSyvator
{
    /// <summary>
    /// Settings panel of the Syvator detector.
    /// </summary>
    public partial class SettingsControl : SettingsUIBase
    {
        private Detector detector = null;

        public SettingsControl()
        {
            InitializeComponent();
        }

        public override bool Init(DetectorBase detector)
        {
            // A detector of another type leaves this field null, so Init returns false, and
            // SaveSettings and InitGammaValuesOnly then do nothing.
            this.detector = detector as Detector;
            if (this.detector == null)
                return false;

            DetectorSettings s = this.detector.Settings;
            ctrlBinnings.ItemsSource = this.detector.Binnings;
            // This is set after ItemsSource so the index points into the detector's binning list;
            // a BinningIndex of -1 leaves the combo with no selection.
            ctrlBinnings.SelectedIndex = s.BinningIndex;
            ctrlFlipHorizontal.IsChecked = s.FlipHorizontal;
            ctrlFlipVertical.IsChecked = s.FlipVertical;
            ctrlRotateLeft.IsChecked = s.RotateImageLeft;
            ctrlRotateRight.IsChecked = s.RotateImageRight;
            ctrlGrayscale.IsChecked = s.Grayscale;
            // The bounds go in before Value so the slider does not clamp the stored exposure to
            // its old range.
            ctrlExposureTime.Minimum = s.ExposureTime.MinValue;
            ctrlExposureTime.Maximum = s.ExposureTime.MaxValue;
            ctrlExposureTime.Value = s.ExposureTime.Value;
            ctrlExposureAutomatic.IsChecked = s.UseAutomaticExposureTime;
            ctrlGain.ItemsSource = s.GainList;
            ctrlGain.SelectedIndex = s.GainIndex;
            ctrlGammaEnabled.IsChecked = s.GammaCorrection.isEnabled;
            ctrlGammaValue.Value = s.GammaCorrection.Value;
            ctrlGammaUseSeperateColors.IsChecked = s.GammaCorrection.useSeperateColors;
            ctrlWhiteBalance.IsChecked = s.UseWhiteBalance;
            // This runs after the white-balance box is set and sets that box again from the same
            // setting, besides filling the R, G and B sliders.
            InitGammaValuesOnly();
            ctrlFlatfieldEnabled.IsChecked = s.Flatfield.isEnabled;
            ctrlFlatfieldFilename.Text = s.Flatfield.Filename;
            return true;
        }

        /// <summary>Shows the per-color gamma values, which the white balance changes.</summary>
        public void InitGammaValuesOnly()
        {
            if (detector == null)
                return;
            ctrlGammaValueR.Value = detector.Settings.GammaCorrection.ValueRed;
            ctrlGammaValueG.Value = detector.Settings.GammaCorrection.ValueGreen;
            ctrlGammaValueB.Value = detector.Settings.GammaCorrection.ValueBlue;
            ctrlWhiteBalance.IsChecked = detector.Settings.UseWhiteBalance;
        }

        public override void SaveSettings()
        {
            if (detector == null)
                return;

            DetectorSettings s = detector.Settings;
            // An empty binning selection stores -1, which matches the unset default.
            s.BinningIndex = ctrlBinnings.SelectedIndex;
            // IsChecked is nullable, so comparing it with true turns an indeterminate state into
            // false.
            s.FlipHorizontal = ctrlFlipHorizontal.IsChecked == true;
            s.FlipVertical = ctrlFlipVertical.IsChecked == true;
            s.RotateImageLeft = ctrlRotateLeft.IsChecked == true;
            s.RotateImageRight = ctrlRotateRight.IsChecked == true;
            s.Grayscale = ctrlGrayscale.IsChecked == true;
            s.ExposureTime.Value = ctrlExposureTime.Value;
            s.UseAutomaticExposureTime = ctrlExposureAutomatic.IsChecked == true;
            // Max keeps the gain index at 0 or above when no gain is selected.
            s.GainIndex = System.Math.Max(0, ctrlGain.SelectedIndex);
            s.GammaCorrection.isEnabled = ctrlGammaEnabled.IsChecked == true;
            s.GammaCorrection.Value = ctrlGammaValue.Value;
            s.GammaCorrection.useSeperateColors = ctrlGammaUseSeperateColors.IsChecked == true;
            s.GammaCorrection.ValueRed = ctrlGammaValueR.Value;
            s.GammaCorrection.ValueGreen = ctrlGammaValueG.Value;
            s.GammaCorrection.ValueBlue = ctrlGammaValueB.Value;
            s.UseWhiteBalance = ctrlWhiteBalance.IsChecked == true;
            s.Flatfield.isEnabled = ctrlFlatfieldEnabled.IsChecked == true;
            s.Flatfield.Filename = ctrlFlatfieldFilename.Text;
        }

        public override void Exit()
        {
            SaveSettings();
        }
    }
}
