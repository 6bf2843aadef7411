/*
 * Shows and edits sensor cooling settings. Init fills the fan-mode list from the detector's
 * FeatureFanSpeed enumerations, selects the stored index, initialises the sensor cleaning and
 * custom sensor children, and shows the current temperature. Choosing a fan mode saves the index
 * into the settings, persists them and applies the mode to the detector at once. The child
 * controls save themselves when their popups close.
 */
using ActiproSoftware.Windows.Controls;
using DetectorAndor.Windows;
using DetectorAndorCMOS;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.General.Editors;
using PeldaRa.Library.PlugInSystem;

namespace DetectorAndor.Controls
{
    /// <summary>
    /// Interaction logic for Sensor.xaml
    /// </summary>
    public partial class Sensor : UserControl
    {
        public IApplication Application
        {
            get
            {
                return PeldaRa.Library.Global.application;
            }
        }

        public Detector detector = null;

        public Sensor()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public void Init(Detector detector)
        {
            this.detector = detector;

            if (this.detector == null || (!this.detector.IsOpen))
                return;
     
			try
			{
				ctrlGeneralCoolingFanMode.Items.Clear();
				// Because detector is assigned before the list is filled, setting SelectedIndex
				// can raise SelectionChanged, which already saves and applies the fan mode during
				// Init.
				foreach (EnumerationObject s in detector.Properties.FeatureFanSpeed.Enumerations)
				{
					ctrlGeneralCoolingFanMode.Items.Add(new ComboBoxItem() { Content = s.Name, VerticalContentAlignment = VerticalAlignment.Center, Tag = s });
				}

				ctrlGeneralCoolingFanMode.SelectedIndex = detector.Settings.General.CoolingFanModeIndex;
            }
            catch
            { 
				// If filling or selecting fails, the first available mode is selected instead; the
				// selection stays empty when no item was added.
				if (ctrlGeneralCoolingFanMode.Items.Count > 0)
					ctrlGeneralCoolingFanMode.SelectedIndex = 0;     
            }

            ctrlSensorCleaning.Init(this.detector);
            ctrlCustomSensor.Init(this.detector);

            UpdateCurrentTemperature();
        }

        public void SaveSettings()
        {
            if (detector == null || (!detector.IsOpen))
                return;

            // An index of -1 means nothing is selected, and the stored index is then kept.
            if (ctrlGeneralCoolingFanMode.SelectedIndex != -1)
                detector.Settings.General.CoolingFanModeIndex = ctrlGeneralCoolingFanMode.SelectedIndex;
        }

        /// <summary>
        /// Requires a non-null detector. A null reading leaves the last shown text; otherwise one
        /// decimal is shown, so -12.34 becomes "-12.3 °C".
        /// </summary>
        private void UpdateCurrentTemperature()
        {
            float? temp = detector.GetTemperature();
            if (temp.HasValue)
                ctrlCurrentTemp.Text = temp.Value.ToString("#0.0") + " °C";
        }

        private void ctrlCustomSensor_PopupClosed(object sender, RoutedEventArgs e)
        {
            ctrlCustomSensor.SaveSettings();
        }

        private void ctrlSensorCleaning_PopupClosed(object sender, RoutedEventArgs e)
        {
            ctrlSensorCleaning.SaveSettings();
        }

        /// <summary>
        /// Refreshes the displayed temperature, then persists the detector's settings.
        /// </summary>
        private void ctrlTemperatureSetpoint_ValueChangedByReturnKey(object sender, IntegerValueChangedEventArgs e)
        {
            UpdateCurrentTemperature();
            detector.SaveSettings();
        }

        private void btnTempUpdate_Click(object sender, RoutedEventArgs e)
        {
            UpdateCurrentTemperature();
        }

        /// <summary>
        /// Order matters here: the index is first copied into the settings and persisted, then sent
        /// to the detector with SetCoolingFanMode.
        /// </summary>
        private void ctrlGeneralCoolingFanMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (detector == null)
                return;
            
            SaveSettings();
            detector.SaveSettings();

            detector.SetCoolingFanMode(ctrlGeneralCoolingFanMode.SelectedIndex);
        }
    }
}
