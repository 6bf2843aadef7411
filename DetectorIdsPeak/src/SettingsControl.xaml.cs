/*
 * Settings panel for a camera detector that loads the detector's stored settings and limits into
 * WPF editors in Init, then writes user edits back to the settings object and, for some controls,
 * straight to the hardware. The isInit flag blocks save handlers while Init fills the editors.
 * Event handlers are detached and reattached around programmatic value changes so they do not feed
 * back into each other. Flatfield capture builds a normalised reference image and stores it under
 * a file name derived from the selected objective; CheckFlatfieldFile sets that name and shows a
 * warning when the file is missing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library;
using PeldaRa.Document;
using PeldaRa.Hardware.Detector;
using PeldaRa.Controls.General.Editors;
using System.Threading;

namespace DetectorIdsPeak
{
    public partial class SettingsControl : PeldaRa.Hardware.Detector.SettingsUIBase
    {
        /// <summary>
        /// Set by Init; most handlers assume it is non-null once the panel is live.
        /// </summary>
        Detector detector = null;
        /// <summary>
        /// True only while Init fills the editors, so handlers that check it skip saving values
        /// that are only being loaded.
        /// </summary>
        bool isInit = false;
        /// <summary>
        /// White-balance mode seen on the previous UpdateWhiteBalance call; the button handler also
        /// sets it to Once so the next update reads the resulting gains back.
        /// </summary>
        WhiteBalanceMode oldWhiteBalanceMode = WhiteBalanceMode.Off;

        public SettingsControl()
        {
            InitializeComponent();

        }

        public override bool Init(DetectorBase detector)
        {
            this.detector = (Detector)detector;
            if (detector == null) return false;
            isInit = true;

            // Detach the two selection handlers before setting SelectedIndex below, since each one
            // resets the other list and would overwrite the stored choice.
            ctrlBinnings.SelectionChanged -= ctrlBinnings_SelectionChanged;
            ctrlSubsamplings.SelectionChanged -= ctrlSubsamplings_SelectionChanged;

            // The stored binning is read first and written back after the detector binning is
            // reset to 1, so the saved choice survives whatever those setters do to
            // Settings.Binning.
            int storedBinning = this.detector.Settings.Binning;
            this.detector.BinningHorizontal = 1;
            this.detector.BinningVertical = 1;
            this.detector.Settings.Binning = storedBinning;

            ctrlBinnings.Items.Clear();
            // "None" sits at index 0, so a list index maps directly to Settings.Binning; index i
            // selects factor BinningHorizontalMinimum + i - 1.
            ctrlBinnings.Items.Add(new ComboBoxItem() { Content = "None", Tag = -1 });
            for (int i = this.detector.BinningHorizontalMinimum; i <= this.detector.BinningHorizontalMaximum; i++)
            {
                // Each entry shows the factor and the resulting image size, e.g. factor 2 on a
                // 1920x1080 sensor gives "2x (960x540)"; the division is integer, so odd sizes
                // round down.
                ctrlBinnings.Items.Add(new ComboBoxItem() { Content = string.Format("{0}x ({1}x{2})", i, this.detector.SensorWidth / i, this.detector.SensorHeight / i), Tag = i });
            }
            ctrlBinnings.SelectedIndex = this.detector.Settings.Binning;

            ctrlSubsamplings.Items.Clear();
            ctrlSubsamplings.Items.Add(new ComboBoxItem() { Content = "None", Tag = -1 });
            for (int i = this.detector.SubsamplingHorizontalMinimum; i <= this.detector.SubsamplingHorizontalMaximum; i++)
            {
                ctrlSubsamplings.Items.Add(new ComboBoxItem() { Content = string.Format("{0}x ({1}x{2})", i, this.detector.SensorWidth / i, this.detector.SensorHeight / i), Tag = i });
            }
            ctrlSubsamplings.SelectedIndex = this.detector.Settings.Subsampling;


            ctrlExposureTime.StepValue = this.detector.ExposureTimeIncrement;

            ctrlExposureTime.Minimum = this.detector.ExposureTimeMinimum;
            ctrlExposureTime.Maximum = this.detector.ExposureTimeMaximum;
            ctrlExposureTime.Value = this.detector.Settings.ExposureTime.Value;

            ctrlExposureAutomatic.IsChecked = this.detector.Settings.UseAutomaticExposureTime;

            ctrlGain.Value = this.detector.Settings.GainValue;

            ctrlGain.Minimum = this.detector.GainMinimum;
            ctrlGain.Maximum = this.detector.GainMaximum;
            // Removing before adding keeps a single subscription when Init runs more than once.
            ctrlGain.ValueChanged -= ctrlGainValue_ValueChanged;
            ctrlGain.ValueChanged += ctrlGainValue_ValueChanged;

            ctrlImageFlipHorizontal.IsChecked = this.detector.Settings.FlipHorizontal;
            ctrlImageFlipVertical.IsChecked = this.detector.Settings.FlipVertical;

            ctrlGammaValueR.Minimum = this.detector.DigitalGainMinimumValue;
            ctrlGammaValueG.Minimum = this.detector.DigitalGainMinimumValue;
            ctrlGammaValueB.Minimum = this.detector.DigitalGainMinimumValue;
            ctrlGammaValueR.Maximum = this.detector.DigitalGainMaximumValue;
            ctrlGammaValueG.Maximum = this.detector.DigitalGainMaximumValue;
            ctrlGammaValueB.Maximum = this.detector.DigitalGainMaximumValue;

            ctrlGammaValueR.Value = this.detector.Settings.GammaCorrection.ValueRed;
            ctrlGammaValueG.Value = this.detector.Settings.GammaCorrection.ValueGreen;
            ctrlGammaValueB.Value = this.detector.Settings.GammaCorrection.ValueBlue;

            ctrlBinnings.SelectionChanged += ctrlBinnings_SelectionChanged;
            ctrlSubsamplings.SelectionChanged += ctrlSubsamplings_SelectionChanged;

            ctrlFlatfieldEnabled.IsChecked = this.detector.Settings.Flatfield.isEnabled;

            if (Global.Hardware.SelectedObjective != null) ctrlFlatfieldSelectedObjective.Text = Global.Hardware.SelectedObjective.ToString();
            else ctrlFlatfieldSelectedObjective.Text = "None";

            if (Global.Hardware.ControlSelectedObjective != null)
            {
                // Same remove-then-add pattern, so repeated Init calls do not stack handlers on
                // the shared objective selector.
                Global.Hardware.ControlSelectedObjective.SelectionChanged -= controlSelectedObjective_SelectionChanged;
                Global.Hardware.ControlSelectedObjective.SelectionChanged += controlSelectedObjective_SelectionChanged;
            }
            CheckFlatfieldFile();
            isInit = false;
            return true;
        }

        public override void Exit()
        {
            SaveSettings();
        }

        /// <summary>
        /// Compares the previous mode with the current detector mode: switching on white balance
        /// disables the manual channel editors, switching back to Off enables them. After a Once or
        /// Continuous phase, the gains the camera settled on are copied into the editors.
        /// </summary>
        public void UpdateWhiteBalance()
        {
            if (detector == null) return;
            WhiteBalanceMode currentMode = detector.WhiteBalanceMode;

            if (oldWhiteBalanceMode == WhiteBalanceMode.Once)
            {

            }
            // Invoke runs synchronously on the UI thread, so the caller may be on another thread;
            // oldWhiteBalanceMode is updated only after the editors are changed.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                if (oldWhiteBalanceMode == WhiteBalanceMode.Off && currentMode != WhiteBalanceMode.Off)
                {
                    stackWhiteBalanceChannels.IsEnabled = false;

                }
                else if (oldWhiteBalanceMode != WhiteBalanceMode.Off && currentMode == WhiteBalanceMode.Off)
                {
                    stackWhiteBalanceChannels.IsEnabled = true;
                }

                if (oldWhiteBalanceMode == WhiteBalanceMode.Once || oldWhiteBalanceMode == WhiteBalanceMode.Continuous)
                {
                    double valueRed, valueGreen, valueBlue;
                    detector.GetDigitalGainValues(out valueRed, out valueGreen, out valueBlue);

                    // The handler is detached while the editors are filled, so values read from
                    // the device are not written back through SetDigitalGainValues.
                    ctrlGammaValueR.ValueChanged -= ctrlGammaValue_ValueChanged;
                    ctrlGammaValueG.ValueChanged -= ctrlGammaValue_ValueChanged;
                    ctrlGammaValueB.ValueChanged -= ctrlGammaValue_ValueChanged;

                    ctrlGammaValueR.Value = valueRed;
                    ctrlGammaValueG.Value = valueGreen;
                    ctrlGammaValueB.Value = valueBlue;

                    ctrlGammaValueR.ValueChanged += ctrlGammaValue_ValueChanged;
                    ctrlGammaValueG.ValueChanged += ctrlGammaValue_ValueChanged;
                    ctrlGammaValueB.ValueChanged += ctrlGammaValue_ValueChanged;
                }
            }   );
            oldWhiteBalanceMode = currentMode;
        }

        public void InitGammaValuesOnly()
        {
            // Skipped during Init because Init sets these editors itself; any exception while
            // copying is ignored.
            if (isInit) return;
            try
            {
                ctrlGammaValueR.Value = detector.Settings.GammaCorrection.ValueRed;
                ctrlGammaValueG.Value = detector.Settings.GammaCorrection.ValueGreen;
                ctrlGammaValueB.Value = detector.Settings.GammaCorrection.ValueBlue;
            }
            catch (Exception) { }
        }



        /// <summary>
        /// Copies editor values into the settings object only, without touching the hardware;
        /// binning and subsampling are not included because their handlers write them directly.
        /// </summary>
        public override void SaveSettings()
        {
            if (detector == null) return;
            // Gain is truncated toward zero, e.g. 3.7 is stored as 3.
            detector.Settings.GainValue = (int)ctrlGain.Value;
            detector.Settings.ExposureTime.Value = ctrlExposureTime.Value;
            detector.Settings.UseAutomaticExposureTime = ctrlExposureAutomatic.IsChecked.Value;
            detector.Settings.FlipHorizontal = ctrlImageFlipHorizontal.IsChecked.Value;
            detector.Settings.FlipVertical = ctrlImageFlipVertical.IsChecked.Value;

            detector.Settings.GammaCorrection.ValueRed = ctrlGammaValueR.Value;
            detector.Settings.GammaCorrection.ValueGreen = ctrlGammaValueG.Value;
            detector.Settings.GammaCorrection.ValueBlue = ctrlGammaValueB.Value;
        }

        /// <summary>
        /// Sets the flatfield file name as a side effect, using the objective text with semicolons
        /// turned into underscores. Returns true and hides the warning only if that file exists. A
        /// missing file, or any other exception, shows the warning and returns false.
        /// </summary>
        public bool CheckFlatfieldFile()
        {
            try
            {
                if (Global.Hardware.SelectedObjective != null) detector.Settings.Flatfield.Filename = Global.SettingsCamerasPath + "IDS_Flatfield_" + Global.Hardware.SelectedObjective.ToString().Replace(";", "_") + ".tvb";
                else detector.Settings.Flatfield.Filename = Global.SettingsCamerasPath + "IDS_Flatfield.tvb";
                // Throwing sends the missing-file case through the same catch path that shows the
                // warning.
                if (!System.IO.File.Exists(detector.Settings.Flatfield.Filename)) throw new Exception();
                ctrlFlatfieldWarning.Visibility = Visibility.Collapsed;
                return true;
            }
            catch (Exception)
            {
                ctrlFlatfieldWarning.Visibility = Visibility.Visible;
                return false;
            }
        }

        /// <summary>
        /// Persists both the panel values and the detector's own settings; exceptions are ignored
        /// so a failed save does not break the click.
        /// </summary>
        private void ctrlWhiteBalanceEnabled_Click(object sender, RoutedEventArgs e)
        {
            if (isInit) return;
            try
            {

                SaveSettings();
                detector.SaveSettings();
            }
            catch { }
        }


        private void ctrlWhiteBalance_ValueChanged(object sender, DoubleValueChangedEventArgs e)
        {
            if (detector == null || isInit) return;
            // Values are saved only while automatic white balance is off; otherwise changes are
            // left unsaved.
            if (!detector.Settings.DoWhiteBalance)
            {
                try
                {

                    SaveSettings();
                    detector.SaveSettings();
                }
                catch { }
            }
        }

        /// <summary>
        /// Each gain change is applied to the hardware immediately and then saved, with no isInit
        /// guard.
        /// </summary>
        void ctrlGainValue_ValueChanged(object sender, DoubleValueChangedEventArgs e)
        {
            if (detector == null) return;
            detector.Gain = ctrlGain.Value;

            SaveSettings();
            detector.SaveSettings();
        }

        /// <summary>
        /// Binning and subsampling are mutually exclusive: picking one resets the other list to
        /// "None" (index 0) and stores 0 for it. Handlers are detached so that reset does not fire
        /// the other handler and undo this choice.
        /// </summary>
        void ctrlBinnings_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ctrlBinnings.SelectionChanged -= ctrlBinnings_SelectionChanged;
            ctrlSubsamplings.SelectionChanged -= ctrlSubsamplings_SelectionChanged;
            ctrlSubsamplings.SelectedIndex = 0;
            detector.Settings.Subsampling = 0;
            detector.Settings.Binning = ctrlBinnings.SelectedIndex;
            ctrlBinnings.SelectionChanged += ctrlBinnings_SelectionChanged;
            ctrlSubsamplings.SelectionChanged += ctrlSubsamplings_SelectionChanged;
        }

        void ctrlSubsamplings_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            ctrlBinnings.SelectionChanged -= ctrlBinnings_SelectionChanged;
            ctrlSubsamplings.SelectionChanged -= ctrlSubsamplings_SelectionChanged;
            ctrlBinnings.SelectedIndex = 0;
            detector.Settings.Binning = 0;
            detector.Settings.Subsampling = ctrlSubsamplings.SelectedIndex;
            ctrlBinnings.SelectionChanged += ctrlBinnings_SelectionChanged;
            ctrlSubsamplings.SelectionChanged += ctrlSubsamplings_SelectionChanged;
        }

        private void btnWhiteBalance_Click(object sender, RoutedEventArgs e)
        {
            // Start triggers a single white-balance run and records Once, so the next
            // UpdateWhiteBalance reads back the resulting gains.
            if (sender == btnWhiteBalanceStart)
            {
                detector.WhiteBalanceMode = WhiteBalanceMode.Once;
                oldWhiteBalanceMode = WhiteBalanceMode.Once;
            }
            else if (sender == btnWhiteBalanceReset)
            {
                detector.WhiteBalanceReset();
            }
        }

        private void ctrlWhiteBalance_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A null selection throws inside the try and is ignored; a tag that matches none
                // of the cases leaves the mode unchanged.
                string tag = (ctrlWhiteBalance.SelectedItem as ComboBoxItem).Tag as string;
                switch (tag)
                {
                    case "Off":
                        detector.WhiteBalanceMode = WhiteBalanceMode.Off;
                        break;
                    case "Once":
                        detector.WhiteBalanceMode = WhiteBalanceMode.Once;
                        break;
                    case "Continious":
                        detector.WhiteBalanceMode = WhiteBalanceMode.Continuous;
                        break;
                }
            }
            catch (Exception)
            { }
        }

        private void ctrlGammaValue_ValueChanged(object sender, DoubleValueChangedEventArgs e)
        {
            // Editors can raise ValueChanged while the XAML is still loading, before every named
            // field is assigned, so all three are checked first.
            if (ctrlGammaValueR == null || ctrlGammaValueG == null || ctrlGammaValueB == null) return;
            if (detector == null) return;

            ctrlGammaValueR.ValueChanged -= ctrlGammaValue_ValueChanged;
            ctrlGammaValueG.ValueChanged -= ctrlGammaValue_ValueChanged;
            ctrlGammaValueB.ValueChanged -= ctrlGammaValue_ValueChanged;

            // All three channel values are sent together whenever any one changes; handlers are
            // detached during the call in case the detector side changes the editor values.
            detector.SetDigitalGainValues(ctrlGammaValueR.Value, ctrlGammaValueG.Value, ctrlGammaValueB.Value);

            ctrlGammaValueR.ValueChanged += ctrlGammaValue_ValueChanged;
            ctrlGammaValueG.ValueChanged += ctrlGammaValue_ValueChanged;
            ctrlGammaValueB.ValueChanged += ctrlGammaValue_ValueChanged;
        }

        private void ctrlFlatfieldEnabled_Click(object sender, RoutedEventArgs e)
        {
            // Updates the enabled flag and rechecks the file so the warning reflects the current
            // objective.
            detector.Settings.Flatfield.isEnabled = ctrlFlatfieldEnabled.IsChecked.Value;
            CheckFlatfieldFile();
        }

        /// <summary>
        /// A different objective means a different flatfield file, so the displayed name and
        /// warning are refreshed and detector.widthFlatfield is reset to 0.
        /// </summary>
        void controlSelectedObjective_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (Global.Hardware.SelectedObjective != null) ctrlFlatfieldSelectedObjective.Text = Global.Hardware.SelectedObjective.ToString();
            else ctrlFlatfieldSelectedObjective.Text = "None";
            CheckFlatfieldFile();
            detector.widthFlatfield = 0;
        }

        /// <summary>
        /// Captures a flatfield reference at full resolution: binning and subsampling are set to 0
        /// for the acquisition and restored afterwards, whether or not setup succeeds. The file is
        /// written to the name CheckFlatfieldFile last set.
        /// </summary>
        private void ctrlFlatfield_Click(object sender, RoutedEventArgs e)
        {
            SaveSettings();
            var oldBinning = detector.Settings.Binning;
            var oldSubsampling = detector.Settings.Subsampling;
            detector.Settings.Binning = 0;
            detector.Settings.Subsampling = 0;
            if (detector.SetupAcquisition(false, false))
            {
                // Short pause after setup before the frame is taken.
                Thread.Sleep(200);
                PeldaRa.Document.Frame flatfield = detector.AcquireFrame();

                flatfield.Data = flatfield.GetDataAsGrayscale(ColorMode.Blue);
                int w = flatfield.xDim;
                int h = flatfield.yDim;
                // Picks the largest block size of 8, 4, 2 or 1 that divides both dimensions
                // evenly. For 1920x1080 that is 8; for 1280x1022, 1022 fails at 8 and 4, so size
                // becomes 2.
                int size = 8;
                while (size != 1)
                {
                    if (w % size == 0 && h % size == 0) break;
                    size >>= 1;
                }

                flatfield.Binning(size, size);
                // Smoothing, then dividing by the maximum, scales the reference so its brightest
                // value becomes 1.
                flatfield.Smoothing(null, detector.Settings.Flatfield.SmoothingRadius, detector.Settings.Flatfield.SmoothingIterations, true);
                flatfield.DivideValue(flatfield.MaxValue);

                PeldaRa.Document.Document doc = new PeldaRa.Document.Document(flatfield);
                doc.WriteBinaryFile(detector.Settings.Flatfield.Filename);
                CheckFlatfieldFile();
            }
            detector.Settings.Binning = oldBinning;
            detector.Settings.Subsampling = oldSubsampling;
        }




        /// <summary>
        /// Only a Return key press commits the exposure, writing it both to the settings and to the
        /// hardware.
        /// </summary>
        private void ctrlExposureTime_ValueChangedByReturnKey(object sender, DoubleValueChangedEventArgs e)
        {
            detector.Settings.ExposureTime.Value = ctrlExposureTime.Value;
            detector.ExposureTime = ctrlExposureTime.Value;
        }

        private void ctrlExposureAutomatic_Click(object sender, RoutedEventArgs e)
        {
            // Only toggles the manual editor here; the automatic flag reaches the settings through
            // SaveSettings.
            ctrlExposureTime.IsEnabled = !ctrlExposureAutomatic.IsChecked.Value;

        }
    }

    public enum GainChannel
    {
        /// <summary>
        /// Explicit values fix All at 0 and the colour channels at 1 to 3.
        /// </summary>
        All = 0,
        Red = 1,
        Green = 2,
        Blue = 3,
    }
    public enum WhiteBalanceMode
    {
        /// <summary>
        /// Off is the first member and therefore the default value, which matches the initial
        /// oldWhiteBalanceMode.
        /// </summary>
        Off,
        Once,
        Continuous
    }
}
