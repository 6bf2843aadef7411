/*
 * WPF settings panel for one SpectraHub detector. Init must run first: it stores the detector and
 * loads its DetectorSettings into the controls. Exit and SaveSettings copy the control values back
 * and call detector.SaveSettings, and they do nothing while no detector is set. The selection
 * handlers show, hide or enable groups of inputs, and the chart check box sets
 * detector.updateChart.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library;
using PeldaRa.Document;
using System.Windows.Threading;

namespace DetectorSpectraHub
{
    public partial class SettingsControl : SettingsUIBase
    {
        private bool isAcquisitionActive = false;
        private Detector detector = null;
        public override bool IsAcquisitionActive
        {
            get { return isAcquisitionActive; }
            set
            {
                isAcquisitionActive = value;
                // An empty Invoke at ApplicationIdle priority returns only after the dispatcher
                // has worked through its queued higher-priority items, so the setter waits for
                // pending UI work to finish.
                Dispatcher.Invoke(() => {  }, DispatcherPriority.ApplicationIdle);
            }
        }

        private PeldaRa.Document.Document document = null;

        public SettingsControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initializes the CustomUI for the current camera.
        /// </summary>
        /// <param name="detector">The current camera.</param>
        /// <returns>True, if success, otherwise false.</returns>
        public override bool Init(DetectorBase detector)
        {
            // The cast comes before the null check. A null argument casts to null and returns
            // false, while a DetectorBase that is not a Detector throws InvalidCastException.
            this.detector = (Detector)detector;
            if (detector == null) return false;

            // Only numeric values, indexes and check states are restored; the stored combo-box
            // strings are not read back.
            ctrlNoOfAccum.Value = this.detector.Settings.NoOfAccumulations;
            ctrlAcquisitionMode.SelectedIndex = this.detector.Settings.AcquisitionMode;
            ctrlExperimentWavelengthFrom.Value = this.detector.Settings.AcquistionScanningFrom;
            ctrlExperimentWavelengthTo.Value = this.detector.Settings.AcquistionScanningTo;
            ctrlWavelengthStep.Value = this.detector.Settings.AcquistionScanningStep;
            ctrlInputSignal.SelectedIndex = this.detector.Settings.InputSignalIndex;
            ctrlPolarity.SelectedIndex = this.detector.Settings.PolarityIndex;
            ctrlInputRange.SelectedIndex = this.detector.Settings.RangeIndex;
            ctrlIntegrationTime.Value = this.detector.Settings.IntegrationTime;
            ctrlVoltage.Value = this.detector.Settings.Voltage;
            ctrlVoltageInitTime.Value = this.detector.Settings.VoltageInitTime;
            ctrlVoltageEnabled.IsChecked = this.detector.Settings.UseHighVoltage;
            ctrlTriggered.IsChecked = this.detector.Settings.TriggerMode;
            ctrlTriggerModeTime.Value = this.detector.Settings.TriggerModeTimeout;
            return true;
        }

        /// <summary>
        /// Going out of live view ->> Event handler
        /// </summary>
        public override void Exit()
        {
            if (detector == null) return;

            // Copies every control value back into the detector's settings, in the same order Init
            // read them, then persists them.
            detector.Settings.NoOfAccumulations = ctrlNoOfAccum.Value;
            detector.Settings.AcquisitionMode = ctrlAcquisitionMode.SelectedIndex;
            detector.Settings.AcquistionScanningFrom = ctrlExperimentWavelengthFrom.Value;
            detector.Settings.AcquistionScanningTo = ctrlExperimentWavelengthTo.Value;
            detector.Settings.AcquistionScanningStep = ctrlWavelengthStep.Value;
            detector.Settings.InputSignalIndex = ctrlInputSignal.SelectedIndex;
            detector.Settings.InputSignalString = ctrlInputSignal.Text;
            detector.Settings.PolarityIndex = ctrlPolarity.SelectedIndex;
            detector.Settings.PolarityString = ctrlPolarity.Text;
            detector.Settings.RangeIndex = ctrlInputRange.SelectedIndex;
            detector.Settings.RangeString = ctrlInputRange.Text;
            detector.Settings.IntegrationTime = ctrlIntegrationTime.Value;
            detector.Settings.Voltage = ctrlVoltage.Value;
            detector.Settings.VoltageInitTime = ctrlVoltageInitTime.Value;
            detector.Settings.UseHighVoltage = ctrlVoltageEnabled.IsChecked.Value;
            detector.Settings.TriggerMode = ctrlTriggered.IsChecked.Value;
            detector.Settings.TriggerModeTimeout = ctrlTriggerModeTime.Value;
            detector.SaveSettings();
        }

        public override void SaveSettings()
        {
            if (detector == null) return;

            // Delegates to Exit, so saving and leaving the panel write the same values.
            Exit();
        }

        private void ctrlInputSignal_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Guards against the handler running during InitializeComponent, before
            // stackCurrentVoltage exists.
            if (stackCurrentVoltage == null) return;

            // Indexes 0 and 1 show the voltage panel and 2 collapses it. Any other index,
            // including -1 for no selection, leaves it unchanged.
            switch (ctrlInputSignal.SelectedIndex)
            {
                case 0:
                    stackCurrentVoltage.Visibility= Visibility.Visible; break;
                case 1:
                    stackCurrentVoltage.Visibility = Visibility.Visible; break;
                case 2:
                    stackCurrentVoltage.Visibility = Visibility.Collapsed; break;
            }
        }
        private void ctrlAcquisitionMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same guard against the handler running before the named elements are created.
            if (stackAcquisitionScanning == null) return;

            // Only mode index 1 enables the scanning inputs and shows the chart; index 0, for
            // example, disables the inputs and collapses the chart.
            stackAcquisitionScanning.IsEnabled = (ctrlAcquisitionMode.SelectedIndex == 1);
            ctrlChartMain.Visibility = (ctrlAcquisitionMode.SelectedIndex == 1) ? Visibility.Visible : Visibility.Collapsed;

        }
        private void ctrlScanningChartUpdate_Click(object sender, RoutedEventArgs e)
        {
            // Before Init there is no detector, so toggling the box has no effect.
            if (detector == null) return;

            detector.updateChart = ctrlScanningChartUpdate.IsChecked.Value;
        }
    }
}
