/*
 * Binds one lock-in Detector's DetectorSettings to the controls of this panel. Init copies each
 * setting into its control and builds the time-constant list from the detector, and SaveSettings
 * copies the controls back into the same settings object, also filling the text fields used for
 * display. Exit saves, and the readout button reloads the settings from the instrument and then
 * runs Init again to refresh the controls.
 */
using System.Windows;
using PeldaRa.Hardware.Detector;

namespace Detector
{
    /// <summary>
    /// Settings panel of the SR8xx lock-in detector.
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
            // A DetectorBase of any other type gives null here. Init then returns false, and
            // SaveSettings and the readout button do nothing.
            this.detector = detector as Detector;
            if (this.detector == null)
                return false;

            DetectorSettings s = this.detector.Settings;
            ctrlAcquisitionMode.SelectedIndex = s.AcquisitionMode;
            ctrlScanningFrom.Value = s.AcquistionScanningFrom;
            ctrlScanningTo.Value = s.AcquistionScanningTo;
            ctrlScanningStep.Value = s.AcquistionScanningStep;
            ctrlAccumulations.Value = s.NoOfAccumulations;
            ctrlChannel.ItemsSource = this.detector.ChannelEnum;
            ctrlChannel.SelectedIndex = s.ChannelIndex;
            ctrlSource.Value = s.SignalInputSource;
            ctrlCouple.Value = s.SignalInputCouple;
            ctrlGround.Value = s.SignalInputGround;
            // Clearing first keeps a repeated Init, as run by the readout button, from appending a
            // second set of entries. Entry i is built from index i, so TimingTimeConstant selects
            // its entry directly.
            ctrlTimeConstant.Items.Clear();
            for (int i = 0; i < 20; i++)
                ctrlTimeConstant.Items.Add(this.detector.GetTimeConstantInMilliSeconds(i) + " ms");
            ctrlTimeConstant.SelectedIndex = s.TimingTimeConstant;
            ctrlSensitivity.Value = s.TimingSensitivity;
            ctrlLowPassFilter.Value = s.TimingLowPassFilter;
            ctrlSyncFilter.IsChecked = s.TimingSyncFilter;
            ctrlChannel1Display.Value = s.Channel1Display;
            ctrlChannel1Ratio.Value = s.Channel1Ratio;
            ctrlChannel2Display.Value = s.Channel2Display;
            ctrlChannel2Ratio.Value = s.Channel2Ratio;
            return true;
        }

        public override void SaveSettings()
        {
            if (detector == null)
                return;

            DetectorSettings s = detector.Settings;
            // SelectedIndex is -1 when nothing is selected. Math.Max turns that into 0 so the
            // stored index is never negative.
            s.AcquisitionMode = System.Math.Max(0, ctrlAcquisitionMode.SelectedIndex);
            s.AcquistionScanningFrom = ctrlScanningFrom.Value;
            s.AcquistionScanningTo = ctrlScanningTo.Value;
            s.AcquistionScanningStep = ctrlScanningStep.Value;
            s.NoOfAccumulations = ctrlAccumulations.Value;
            s.ChannelIndex = System.Math.Max(0, ctrlChannel.SelectedIndex);
            // ChannelIndex is used as an index into ChannelEnum. The clamp above keeps it from
            // being -1 here.
            s.ChannelIndexString = detector.ChannelEnum[s.ChannelIndex];
            s.SignalInputSource = ctrlSource.Value;
            s.SignalInputCouple = ctrlCouple.Value;
            s.SignalInputGround = ctrlGround.Value;
            s.TimingTimeConstant = System.Math.Max(0, ctrlTimeConstant.SelectedIndex);
            s.TimingSensitivity = ctrlSensitivity.Value;
            s.TimingLowPassFilter = ctrlLowPassFilter.Value;
            // IsChecked is a nullable bool, so an unset checkbox counts as false.
            s.TimingSyncFilter = ctrlSyncFilter.IsChecked == true;
            s.Channel1Display = ctrlChannel1Display.Value;
            s.Channel1Ratio = ctrlChannel1Ratio.Value;
            s.Channel2Display = ctrlChannel2Display.Value;
            s.Channel2Ratio = ctrlChannel2Ratio.Value;
            // For these settings the display text is just the number, unlike the channel and time
            // constant, which take the text of the selected entry.
            s.SignalInputSourceString = s.SignalInputSource.ToString();
            s.SignalInputCoupleString = s.SignalInputCouple.ToString();
            s.SignalInputGroundString = s.SignalInputGround.ToString();
            // The result is null if no entry is selected.
            s.TimingTimeConstantString = ctrlTimeConstant.SelectedItem as string;
            s.TimingLowPassFilterString = s.TimingLowPassFilter.ToString();
            s.TimingSyncFilterString = s.TimingSyncFilter ? "On" : "Off";
            s.Channel1DisplayString = s.Channel1Display.ToString();
            s.Channel1RatioString = s.Channel1Ratio.ToString();
            s.Channel2DisplayString = s.Channel2Display.ToString();
            s.Channel2RatioString = s.Channel2Ratio.ToString();
        }

        public override void Exit()
        {
            SaveSettings();
        }

        private void ctrlReadout_Click(object sender, RoutedEventArgs e)
        {
            if (detector == null)
                return;
            // The hardware values are read into Settings first, and Init then shows them. In the
            // other order the panel would show the old values.
            detector.ReadoutFromHardware();
            Init(detector);
        }
    }
}
