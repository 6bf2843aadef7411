/*
 * Sensor panel for a detector. It shows the cooling temperature setpoint within the detector's
 * allowed range, the cooling fan mode and the current temperature, and it hosts the custom sensor
 * and sensor cleaning sub-controls. Init stores the detector, fills the editors from its settings
 * and passes the detector to both sub-controls; it stops after storing the detector if that
 * detector is missing or closed. Confirming the setpoint with Return, or changing the fan mode,
 * sends the value to the hardware at once and persists the detector settings. The sub-controls
 * save their own settings when their popups close.
 */
using ActiproSoftware.Windows.Controls;
using ActiproSoftware.Windows.Controls.Docking;
using System.Windows;
using System.Windows.Controls;
using ATMCD64CS;
using PeldaRa.Hardware.Detector;
using PeldaRa.Hardware;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;

namespace DetectorAndor.Controls
{
    public partial class Sensor : UserControl
    {
        #region IDE generated properties (XAML creator)

        public IApplication Application => PeldaRa.Library.Global.application;

        #endregion

        #region Member variables

        public Detector detector = null;

        #endregion

        #region Constructors / Destructor

        public Sensor()
        {
            InitializeComponent();
        }

        #endregion

        #region Loaded events

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        #endregion

        #region Control initialise

        public void Init(Detector detector)
        {
            this.detector = detector;
            if ((this.detector == null) || (!this.detector.IsOpen)) return;

            // The limits are cast to int, so a fractional limit is truncated toward zero; for
            // example, -80.5 becomes -80.
            ctrlTemperatureSetpoint.Minimum = (int)detector.Properties.TemperatureMinValue;
            ctrlTemperatureSetpoint.Maximum = (int)detector.Properties.TemperatureMaxValue;

            ctrlTemperatureSetpoint.Value = (int)detector.Settings.General.TemperatureSetPoint;
            ctrlGeneralCoolingFanMode.SelectedIndex = detector.Settings.General.CoolingFanModeIndex;

            ctrlCustomSensor.Init(this.detector);
            // The custom sensor button is shown only when the sub-control reports that it is
            // editable. UpdateAdvancedControls later sets the same button from the global advanced
            // flag alone.
            if (ctrlCustomSensor.IsEditable) buttonCustomSensor.Visibility = Visibility.Visible;
                else buttonCustomSensor.Visibility = Visibility.Collapsed;

            ctrlSensorCleaning.Init(this.detector);

            UpdateCurrentTemperature();
        }

        internal void UpdateAdvancedControls()
        {
            dockFanMode.Visibility = PeldaRa.Library.Global.ShowAdvancedControls ? Visibility.Visible : Visibility.Collapsed;
            buttonCustomSensor.Visibility = PeldaRa.Library.Global.ShowAdvancedControls ? Visibility.Visible : Visibility.Collapsed;
        }

        public void SaveSettings()
        {
            if ((detector == null) || (!detector.IsOpen)) return;

            detector.Settings.General.TemperatureSetPoint = ctrlTemperatureSetpoint.Value;
            detector.Settings.General.CoolingFanModeIndex = ctrlGeneralCoolingFanMode.SelectedIndex;
        }

        #endregion

        #region General events

        private void UpdateCurrentTemperature()
        {
            float? AmbTemp = detector.GetTemperature();
            // When the detector returns no reading, the text keeps its previous value. A reading
            // of 12.34 is shown as "12.3 °C".
            if (AmbTemp.HasValue) ctrlCurrentTemp.Text = AmbTemp.Value.ToString("#0.0") + " °C";
        }

        private void ctrlCustomSensor_PopupClosed(object sender, RoutedEventArgs e)
        {
            ctrlCustomSensor.SaveSettings();
        }

        private void ctrlSensorCleaning_PopupClosed(object sender, RoutedEventArgs e)
        {
            ctrlSensorCleaning.SaveSettings();
        }

        #endregion

        #region Temperature control

        private void ctrlTemperatureSetpoint_ValueChangedByReturnKey(object sender, PeldaRa.Controls.General.Editors.IntegerValueChangedEventArgs e)
        {
            if (detector == null) return;

            detector.Settings.General.TemperatureSetPoint = ctrlTemperatureSetpoint.Value;
            // The setpoint goes into the settings first and is then sent to the detector from
            // those settings. Only after that is the displayed temperature refreshed and the
            // settings saved.
            detector.SetTemperature((float)detector.Settings.General.TemperatureSetPoint);

            UpdateCurrentTemperature();

            detector.SaveSettings();
        }

        private void btnTempUpdate_Click(object sender, RoutedEventArgs e)
        {
            if (detector == null) return;

            UpdateCurrentTemperature();
        }
        private void ctrlGeneralCoolingFanMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (detector == null) return;

            // SaveSettings copies both the setpoint and the fan index into the settings before
            // they are persisted and the fan mode is sent to the detector.
            SaveSettings();
            detector.SaveSettings();
            detector.SetCoolingFanMode(ctrlGeneralCoolingFanMode.SelectedIndex);
        }

        #endregion
    }
}
