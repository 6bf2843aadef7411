/*
 * Binds a detector's stored settings to a WPF settings panel and pushes edits to the hardware
 * through the wrapper calls. Init copies each setting into its control, fills the resolution list
 * from the device's base resolution, and starts a one-second timer that polls count rates and
 * warnings. Most edit handlers first write the new value into detector.Settings, then send it to
 * the device and show any error code on the error indicator. SaveSettings copies every control
 * back in one pass. Exit stops polling before saving, and IsAcquisitionActive locks the panel and
 * pauses polling while an acquisition runs.
 */
using System;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using PeldaRa.Hardware;
using PeldaRa.Hardware.Detector;
using PeldaRa.Controls;
using PeldaRa.Controls.General;
using PeldaRa.Controls.General.Editors;
using ComboBoxItem = System.Windows.Controls.ComboBoxItem;

namespace Detector.PicoHarp300
{
    /// <summary>
    /// Interaction logic for SettingsControl.xaml
    /// </summary>
    public partial class SettingsControl : SettingsUIBase
    {
        /// <summary>
        /// Stays null until Init succeeds. SaveSettings checks for this and returns early, but the
        /// handlers dereference it inside try blocks.
        /// </summary>
        private Detector detector = null;
        /// <summary>
        /// Created with the control, so its ticks run on the UI thread and can update controls
        /// directly.
        /// </summary>
        private DispatcherTimer dispatcherTimer = new DispatcherTimer();

        #region Construct
        /// <summary>
        /// Constructor
        /// </summary>
        public SettingsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initialization of controls and preferences
        /// </summary>
        /// <param name="detector">Detector description object</param>
        public override bool Init(DetectorBase detector)
        {
            // The cast happens before the null test. A null argument passes through as null and
            // Init returns false with no control touched. A detector of another type throws
            // InvalidCastException instead.
            this.detector = (Detector) detector;
            if (detector == null)
                return false;

            // Both indicators start hidden and become visible only when a later device call
            // reports an error or the warning poll finds warnings.
            ctrlError.Visibility = System.Windows.Visibility.Hidden;
            ctrlWarning.Visibility = System.Windows.Visibility.Hidden;

            // acquisition tab
            ctrlAcqTime.Unit = this.detector.Settings.ExposureTimeUnit;
            // Copies stored settings into the controls, so the panel opens showing the last saved
            // state.
            ctrlNumberOfAccumulations.Value = this.detector.Settings.NumberOfAccumulations;
            ctrlAccumulationsBackground.IsChecked = this.detector.Settings.AccumulationsInBackground;
            ctrlAccumulationsAverage.IsChecked = this.detector.Settings.AccumulationsCalcAverage;
            ctrlGeneralAccumulationsViewAverage.IsChecked = this.detector.Settings.View.UseMultiplicationFactor;
            ctrlNumberOfFrames.Value = this.detector.Settings.NumberOfFrames;
            ctrlFramesBackground.IsChecked = this.detector.Settings.FramesInBackground;
            ctrlNumberOfFramesDelay.ValueInMilliseconds = this.detector.Settings.NumberOfFramesDelay;
            ctrlNumberOfFramesDelay.Unit = this.detector.Settings.NumberOfFramesDelayUnit;
            ctrlCh0Zero.Value = this.detector.Settings.CH0ZeroCross;
            ctrlCh0Discr.Value = this.detector.Settings.CH0Discriminator;
            ctrlCh0Divider.SelectedIndex = this.detector.Settings.CH0DividerIndex;
            ctrlCh0Offset.Value = this.detector.Settings.CH0Offset;
            ctrlCh1Zero.Value = this.detector.Settings.CH1ZeroCross;
            ctrlCh1Discr.Value = this.detector.Settings.CH1Discriminator;
            ctrlAcqOffset.Value = this.detector.Settings.AcqOffset;
            ctrlAcqTime.ValueInMilliseconds = this.detector.Settings.ExposureTimeMilliseconds;
            ctrlAcqStopAt.Value = this.detector.Settings.AcqStopAt;
            ctrlAcqStopOverflow.IsChecked = this.detector.Settings.AcqStopOnOverflow;
            double resNear = 1.0;
            int resnumNear = 0;
            // Asks the device for its base resolution and its number of binning steps. On a
            // non-zero return the resolution list keeps its existing items and the stored index is
            // not applied.
            int Errcode = wrapper.PH_GetBaseResolution(this.detector.deviceIndex, ref resNear, ref resnumNear);
            if (Errcode == 0)
            {
                // Clears the list first so that a repeated Init does not append a second set of
                // entries.
                ctrlAcqResolution.Items.Clear();
                for (int i = 0; i < resnumNear; i++)
                {
                    ComboBoxItem item = new ComboBoxItem();
                    // Each step doubles the width. For example, a base of 4 with three steps gives
                    // the items "4", "8" and "16".
                    item.Content = (Math.Pow(2.0, i) * resNear).ToString();
                    // The Tag holds the binning step as a string.
                    // ctrlAcqResolution_SelectionChanged parses it and passes it to PH_SetBinning.
                    item.Tag = i.ToString();
                    ctrlAcqResolution.Items.Add(item);
                }
                ctrlAcqResolution.SelectedIndex = this.detector.Settings.AcqResolutionIndex;
            }

            // Starts the one-second polling of count rates and warnings.
            startTimer();

            // Removing the handler before adding it keeps exactly one subscription when Init runs
            // more than once.
            ctrlModeSelection.SelectionChanged -= new SelectionChangedEventHandler(ctrlModeSelection_SelectionChanged);
            ctrlModeSelection.SelectionChanged += new SelectionChangedEventHandler(ctrlModeSelection_SelectionChanged);

            ctrlChannelSelection.SelectedIndex = this.detector.Settings.T2ModeSettings.ActiveChannelIndex;
            ctrlTTTRReduceData.IsChecked = this.detector.Settings.T2ModeSettings.ReduceDataTo1Period;
            // Raises ctrlDetectorMode_SelectionChanged, which stores the mode and shows the channel
            // and standard-mode panels, because index 0 makes them visible.
            ctrlDetectorMode.SelectedIndex = 0;
            return true;
        }

        /// <summary>
        /// The timer stops first, so no poll reaches the device after the panel closes. The current
        /// control values are then saved.
        /// </summary>
        public override void Exit()
        {
            dispatcherTimer.Stop();
            SaveSettings();
        }

        /// <summary>
        /// Copies every control into detector.Settings without sending anything to the device. Each
        /// checkbox is read with IsChecked.Value, which throws if a box is in its null
        /// (indeterminate) state. ctrlModeSelection_SelectionChanged also calls this before it
        /// reinitializes the device.
        /// </summary>
        public override void SaveSettings()
        {
            if (detector == null)
                return;

            // The acquisition mode comes from ctrlModeSelection, which is separate from the
            // detector mode that ctrlDetectorMode_SelectionChanged stores.
            detector.Settings.ModeIndex                 = ctrlModeSelection.SelectedIndex;

            detector.Settings.ExposureTimeMilliseconds  = ctrlAcqTime.ValueInMilliseconds;
            detector.Settings.ExposureTimeUnit          = ctrlAcqTime.Unit;
            detector.Settings.NumberOfAccumulations     = ctrlNumberOfAccumulations.Value;
            detector.Settings.AccumulationsInBackground = ctrlAccumulationsBackground.IsChecked.Value ;
            detector.Settings.AccumulationsCalcAverage  = ctrlAccumulationsAverage.IsChecked.Value;
            detector.Settings.View.UseMultiplicationFactor = ctrlGeneralAccumulationsViewAverage.IsChecked.Value;
            detector.Settings.NumberOfFrames            = ctrlNumberOfFrames.Value;
            detector.Settings.FramesInBackground        = ctrlFramesBackground.IsChecked.Value;
            detector.Settings.NumberOfFramesDelay       = ctrlNumberOfFramesDelay.ValueInMilliseconds;
            detector.Settings.NumberOfFramesDelayUnit   = ctrlNumberOfFramesDelay.Unit;
            detector.Settings.CH0ZeroCross              = ctrlCh0Zero.Value;
            detector.Settings.CH0Discriminator          = ctrlCh0Discr.Value;
            detector.Settings.CH0DividerIndex           = ctrlCh0Divider.SelectedIndex;
            detector.Settings.CH0Offset                 = ctrlCh0Offset.Value;
            detector.Settings.CH1ZeroCross              = ctrlCh1Zero.Value;
            detector.Settings.CH1Discriminator          = ctrlCh1Discr.Value;
            // The item's Content is the width text built in Init, and SelectedIndex is the binning
            // step.
            ComboBoxItem resolutionItem = ctrlAcqResolution.SelectedItem as ComboBoxItem;
            if (resolutionItem != null)
            {
                detector.Settings.AcqResolutionIndex        = ctrlAcqResolution.SelectedIndex;
                // This depends on the Content being a whole-number string. A fractional width such as
                // "4.5" makes int.Parse throw. With no item selected, the stored resolution is kept.
                detector.Settings.AcqResolutionInPS         = int.Parse(resolutionItem.Content as string);
            }
            detector.Settings.AcqOffset                 = ctrlAcqOffset.Value;
            detector.Settings.AcqStopAt                 = ctrlAcqStopAt.Value;
            detector.Settings.AcqStopOnOverflow         = ctrlAcqStopOverflow.IsChecked.Value;
            detector.Settings.T2ModeSettings.ReduceDataTo1Period    = ctrlTTTRReduceData.IsChecked.Value;
        }

        /// <summary>
        /// The setter disables the whole panel, and pauses polling, while an acquisition is active,
        /// then re-enables both afterwards. The getter only reads the base property.
        /// </summary>
        public override bool IsAcquisitionActive
        {
            set
            {
                base.IsEnabled = !value;
                dispatcherTimer.IsEnabled = !value;
            }
            get { return base.IsAcquisitionActive; }
        }
        #endregion

        /// <summary>
        /// Each call adds another Tick subscription to the same timer before starting it.
        /// </summary>
        private void startTimer()
        {
            dispatcherTimer.Tick += new EventHandler(dispatcherTimer_Tick);
            dispatcherTimer.Interval = new TimeSpan(0, 0, 1);
            dispatcherTimer.Start();
        }

        /// <summary>
        ///  Dispather Timer Tick event handler
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Count rates are refreshed before the warning indicator on each one-second tick.
            UpdateCountRate();
            HandleWarning();
        }

        /// <summary>
        /// A zero code counts as success and hides the error indicator. Any other code shows it,
        /// with the title followed by the wrapper's text for that code. The indicator therefore
        /// reflects only the most recent call that reports through here.
        /// </summary>
        private void HandleError(int errcode, string title)
        {
            try
            {
                if (errcode != 0)
                {
                    ctrlError.Visibility = System.Windows.Visibility.Visible;
                    ctrlError.ToolTip = title + wrapper.GetErrorString(errcode);
                }
                else
                    ctrlError.Visibility = System.Windows.Visibility.Hidden;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows the indicator only when both device queries succeed and the warnings value is
        /// non-zero. If the first query fails, the indicator keeps its current state. Exceptions
        /// are swallowed, so a failing poll cannot break the timer loop.
        /// </summary>
        private void HandleWarning()
        {
            try
            {
                int warnings = 0;
                int ret = wrapper.PH_GetWarnings(detector.deviceIndex, ref warnings);
                if (ret == 0)
                {
                    // Reserves 20000 characters of capacity for the text that PH_GetWarningsText
                    // writes.
                    StringBuilder warningstext = new StringBuilder(20000);
                    ret = wrapper.PH_GetWarningsText(detector.deviceIndex, warningstext, warnings);
                    if (ret == 0 && warnings != 0)
                    {
                        ctrlWarning.Visibility = System.Windows.Visibility.Visible;
                        ctrlWarning.ToolTip = warningstext.ToString();
                    }
                    else
                        ctrlWarning.Visibility = System.Windows.Visibility.Hidden;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows the count rate of channels 0 and 1. Any exception leaves the previous text in
        /// place.
        /// </summary>
        public void UpdateCountRate()
        {
            try
            {
                ctrlCH0_InfoCountrate.Text = detector.GetCountRate(0).ToString();
                ctrlCH1_InfoCountrate.Text = detector.GetCountRate(1).ToString();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Sends a calibration request to the device and reports its result on the error indicator.
        /// </summary>
        private void btnCalibrate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                int Errcode = wrapper.PH_Calibrate(detector.deviceIndex);
                HandleError(Errcode, "Calibration: ");
            }
            catch (Exception) {}
        }

        private void ctrlAcqResolution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ComboBoxItem item = ctrlAcqResolution.SelectedItem as ComboBoxItem;
                if (item == null)
                    return;

                // For example, the item with Tag "2" sends binning step 2, which is four times the
                // base width.
                int mode = int.Parse(item.Tag as string);
                int Errcode = wrapper.PH_SetBinning(detector.deviceIndex, mode);
                HandleError(Errcode, "Resolution: ");
                // The index is stored even when PH_SetBinning returns an error.
                detector.Settings.AcqResolutionIndex = ctrlAcqResolution.SelectedIndex;
            }
            catch (Exception) {}
        }

        private void ctrlAcqOffset_ValueChangedByReturnKey(object sender, IntegerValueChangedEventArgs e)
        {
            try
            {
                // The device receives the value multiplied by 1000 (5 becomes 5000), while the
                // setting keeps the unscaled value.
                int Errcode = wrapper.PH_SetOffset(detector.deviceIndex, ctrlAcqOffset.Value * 1000);
                HandleError(Errcode, "Acq Offset: ");
                detector.Settings.AcqOffset = ctrlAcqOffset.Value;
            }
            catch (Exception) {}
        }

        /// <summary>
        /// Updates only the setting on every change. No device call is made here.
        /// </summary>
        private void ctrlAcqTime_ValueChanged(object sender, DoubleValueChangedEventArgs e)
        {
            detector.Settings.ExposureTimeMilliseconds = ctrlAcqTime.ValueInMilliseconds;
        }

        /// <summary>
        /// Intentionally empty, because ctrlAcqTime_ValueChanged already stores each change.
        /// </summary>
        private void ctrlAcqTime_ValueChangedByReturnKey(object sender, DoubleValueChangedEventArgs e)
        {
        }

        private void ctrlAcqStopAt_ValueChangedByReturnKey(object sender, IntegerValueChangedEventArgs e)
        {
            try
            {
                detector.Settings.AcqStopAt = ctrlAcqStopAt.Value;
                // The stop-at count and the overflow flag travel in one call, so this handler and
                // ctrlAcqStopOverflow_Click both send the current pair. The uint cast wraps
                // negatives, so -1 becomes 4294967295.
                int Errcode = wrapper.PH_SetStopOverflow(detector.deviceIndex, detector.Settings.AcqStopOnOverflow ? 1 : 0, (uint)detector.Settings.AcqStopAt);
                HandleError(Errcode, "Acq Stop at: ");
            }
            catch (Exception) { }
        }

        private void ctrlAcqStopOverflow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                detector.Settings.AcqStopOnOverflow = ctrlAcqStopOverflow.IsChecked.Value;
                // Sends the new flag together with the stored stop-at count.
                int Errcode = wrapper.PH_SetStopOverflow(detector.deviceIndex, detector.Settings.AcqStopOnOverflow ? 1 : 0, (uint)detector.Settings.AcqStopAt);
                HandleError(Errcode, "Acq Stop on Overflow: ");
            }
            catch (Exception) { }
        }

        private void ctrlCh0Zero_ValueChangedByReturnKey(object sender, IntegerValueChangedEventArgs e)
        {
            try
            {
                detector.Settings.CH0ZeroCross = ctrlCh0Zero.Value;
                // The discriminator and zero-cross levels share one call, so this sends the new
                // zero cross along with the stored discriminator of channel 0.
                int Errcode = wrapper.PH_SetInputCFD(detector.deviceIndex, 0, detector.Settings.CH0Discriminator, detector.Settings.CH0ZeroCross);
                HandleError(Errcode, "Channel0 Zero Cross: ");
            }
            catch (Exception) { }
        }

        private void ctrlCh0Discr_ValueChangedByReturnKey(object sender, IntegerValueChangedEventArgs e)
        {
            try
            {
                detector.Settings.CH0Discriminator = ctrlCh0Discr.Value;
                // Sends the new discriminator along with the stored zero cross of channel 0.
                int Errcode = wrapper.PH_SetInputCFD(detector.deviceIndex, 0, detector.Settings.CH0Discriminator, detector.Settings.CH0ZeroCross);
                HandleError(Errcode, "Channel0 Discriminator: ");
            }
            catch (Exception) { }
        }

        private void ctrlCh0Divider_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                detector.Settings.CH0DividerIndex = ctrlCh0Divider.SelectedIndex;
                // The divider index is an exponent of two. For example, index 3 sends a divider of
                // 8.
                int Errcode = wrapper.PH_SetSyncDiv(detector.deviceIndex, (int)(Math.Pow(2.0, detector.Settings.CH0DividerIndex)));
                HandleError(Errcode, "Sync Divider: ");
            }
            catch (Exception) { }
        }

        private void ctrlCh0Offset_ValueChangedByReturnKey(object sender, IntegerValueChangedEventArgs e)
        {
            try
            {
                detector.Settings.CH0Offset = ctrlCh0Offset.Value;
                // Sends the offset to the device unscaled, unlike the acquisition offset.
                int Errcode = wrapper.PH_SetSyncOffset(detector.deviceIndex, detector.Settings.CH0Offset);
                HandleError(Errcode, "Sync Offset: ");
            }
            catch (Exception) { }
        }

        private void ctrlCh1Zero_ValueChangedByReturnKey(object sender, IntegerValueChangedEventArgs e)
        {
            try
            {
                detector.Settings.CH1ZeroCross = ctrlCh1Zero.Value;
                // Same paired call as channel 0, with input 1.
                int Errcode = wrapper.PH_SetInputCFD(detector.deviceIndex, 1, detector.Settings.CH1Discriminator, detector.Settings.CH1ZeroCross);
                HandleError(Errcode, "Channel1 Zero Cross: ");
            }
            catch (Exception) { }
        }

        private void ctrlCh1Discr_ValueChangedByReturnKey(object sender, IntegerValueChangedEventArgs e)
        {
            try
            {
                detector.Settings.CH1Discriminator = ctrlCh1Discr.Value;
                // Sends the new discriminator along with the stored zero cross of channel 1.
                int Errcode = wrapper.PH_SetInputCFD(detector.deviceIndex, 1, detector.Settings.CH1Discriminator, detector.Settings.CH1ZeroCross);
                HandleError(Errcode, "Channel1 Discriminator: ");
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Empty. The value is read only when SaveSettings runs.
        /// </summary>
        private void ctrlNumberOfAccumulations_ValueChanged(object sender, IntegerValueChangedEventArgs e)
        {

        }

        /// <summary>
        /// Empty. The value is read only when SaveSettings runs.
        /// </summary>
        private void ctrlNumberOfFrames_ValueChanged(object sender, IntegerValueChangedEventArgs e)
        {

        }

        /// <summary>
        /// Attached in Init. It saves every control value first, so InitializeDevice applies the
        /// newly chosen mode together with the current settings. Index 0 hides the T2 panel, and
        /// any other index shows it.
        /// </summary>
        private void ctrlModeSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            SaveSettings();
            detector.InitializeDevice();
            stackT2Mode.Visibility = ctrlModeSelection.SelectedIndex == 0 ? Visibility.Collapsed : Visibility.Visible;
        }

        private void ctrlChannelSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Stored only in the settings, without a device call.
            detector.Settings.T2ModeSettings.ActiveChannelIndex = ctrlChannelSelection.SelectedIndex;
        }

        /// <summary>
        /// Only index 0 shows the sync, channel-1 and standard-mode panels. Every other index
        /// collapses all three.
        /// </summary>
        private void ctrlDetectorMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            detector.Settings.DetecorModeIndex = ctrlDetectorMode.SelectedIndex;
            Visibility visibility = ctrlDetectorMode.SelectedIndex == 0 ? Visibility.Visible : Visibility.Collapsed;
            stackSyncChannel.Visibility = visibility;
            stackChannel1.Visibility = visibility;
            stackStandardMode.Visibility = visibility;
        }

        /// <summary>
        /// Only toggles the T2 panel and never saves. stackT2Mode is null-checked because the
        /// selection can change before that field has been set.
        /// </summary>
        private void ctrlModeSelection_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (stackT2Mode == null)
                    return;
                stackT2Mode.Visibility = ctrlModeSelection.SelectedIndex == 0 ? System.Windows.Visibility.Collapsed : System.Windows.Visibility.Visible;
            }
            catch (Exception) {}
        }
    }
}
