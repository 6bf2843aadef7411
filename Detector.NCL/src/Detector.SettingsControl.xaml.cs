/*
 * WPF panel for one detector's settings. Init copies the detector's Settings into the controls,
 * and Exit writes them back, sets demo mode and saves through Detector.SaveSettings. SaveSettings
 * simply calls Exit, and the input-signal selection shows or hides the voltage and current
 * options.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Document;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library;
using PeldaRa.Library.IO.ArduinoPort;

namespace Detector
{
	/// <summary>
	/// Interaction logic for SettingsControl.xaml
	/// </summary>
	public partial class SettingsControl : SettingsUIBase
	{
		Detector detector = null;

		Document document = null;

		private bool isAcquisitionActive = false;

        public SettingsControl()
        {
            InitializeComponent();
        }

		public override bool IsAcquisitionActive
		{
			get { return isAcquisitionActive; }
			set
			{
				isAcquisitionActive = value;

				// Dispatcher.Invoke is synchronous, so the setter waits until the UI thread
				// reaches idle priority.
				Dispatcher.Invoke(new VoidDelegate(delegate
				{
				})
				, System.Windows.Threading.DispatcherPriority.ApplicationIdle
				);
			}
		}

        public override Boolean Init(DetectorBase detector)
        {
            // A null detector makes Init return false without touching the controls.
            this.detector = (Detector)detector;

            if (detector == null) return false;

			// Show the demo mode check box only at administrator level
			if (Application.UserLevel == PeldaRa.Library.PlugInSystem.UserLevels.System)
				ctrlCheckDemoMode.Visibility = Visibility.Visible;

			ctrlChannel.SelectedIndex = this.detector.Settings.ChannelIndex;
			ctrlInputSignal.SelectedIndex = this.detector.Settings.InputSignalIndex;
			ctrlPolarity.SelectedIndex = this.detector.Settings.PolarityIndex;
			ctrlInputRange.SelectedIndex = this.detector.Settings.RangeIndex;

            ctrlIntegrationTime.Value = this.detector.Settings.IntegrationTime;
            ctrlNoOfAccum.Value = this.detector.Settings.NoOfAccumulations;

            ctrlVoltage.Value = this.detector.Settings.Voltage;
            ctrlVoltageEnabled.IsChecked = this.detector.Settings.UseHighVoltage;

            return true;
        }

        public override void Exit()
        {
            if (detector == null) return;
			detector.Settings.ChannelIndex = ctrlChannel.SelectedIndex;
			detector.Settings.InputSignalIndex = ctrlInputSignal.SelectedIndex;
			detector.Settings.InputSignalString = ctrlInputSignal.Text;
			detector.Settings.PolarityIndex = ctrlPolarity.SelectedIndex;
			detector.Settings.PolarityString = ctrlPolarity.Text;
			detector.Settings.RangeIndex = ctrlInputRange.SelectedIndex;
			detector.Settings.RangeString = ctrlInputRange.Text;
			detector.Settings.IntegrationTime = ctrlIntegrationTime.Value;
            detector.Settings.NoOfAccumulations = ctrlNoOfAccum.Value;
            detector.Settings.Voltage = ctrlVoltage.Value;
            detector.Settings.UseHighVoltage = (bool)ctrlVoltageEnabled.IsChecked;
			detector.DemoMode = (bool)ctrlCheckDemoMode.IsChecked;

            // This write happens only when the detector is open.
            detector.SaveSettings();
        }

        public override void SaveSettings()
        {
            if (detector == null) return;
            Exit();
        }

        private void ctrlInputSignal_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The handler can fire while the XAML is still loading, before this panel exists.
            if (stackCurrentVoltage == null)
                return;

            switch (ctrlInputSignal.SelectedIndex)
            {
                case 0: // voltage
                case 1: // current
                    stackCurrentVoltage.Visibility = Visibility.Visible;
                    break;
                // This matches Detector, which sends polarity and range only for voltage and
                // current input.
                case 2: // photon, no other parameter available
                    stackCurrentVoltage.Visibility = Visibility.Collapsed;
                    break;
            }
        }

		private void ctrlChannel_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{

		}
	}
}
