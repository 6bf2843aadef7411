/*
 * A panel for the detector's cooling temperature. Init bounds the setpoint editor by the
 * detector's temperature limits, loads the stored setpoint and shows the current reading. Pressing
 * Return in the editor stores the setpoint, sends it to the detector, refreshes the reading and
 * persists the settings. SaveSettings only copies the setpoint into the settings object without
 * sending it to the detector.
 */
using System.Windows;
using System.Windows.Controls;

using PeldaRa.Controls.General;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;

namespace DetectorGarrilia.Controls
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
                return Global.application;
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
            if (this.detector == null || this.detector.IsOpen == false)
                return;

            // The casts to int cut off any fraction, so limits of -20.5 and 30.9 become -20 and
            // 30.
            ctrlTemperatureSetpoint.Minimum = (int)detector.Properties.TemperatureMinValue;
            ctrlTemperatureSetpoint.Maximum = (int)detector.Properties.TemperatureMaxValue;
            ctrlTemperatureSetpoint.Value = (int)detector.Settings.General.TemperatureSetPoint;

            this.UpdateCurrentTemperature();
        }

        public void SaveSettings()
        {
            if (detector == null || detector.IsOpen == false)
                return;

            detector.Settings.General.TemperatureSetPoint = ctrlTemperatureSetpoint.Value;
        }

        private void UpdateCurrentTemperature()
        {
            // A null reading leaves the previous text in place; a reading of 12.345 shows as "12.3
            // °C" and -5.04 as "-5.0 °C".
            float? temp = detector.GetTemperature();
            if(temp.HasValue)
                ctrlCurrentTemp.Text = temp.Value.ToString("#0.0") + " °C";
        }

        private void ctrlTemperatureSetpoint_ValueChangedByReturnKey(object sender, PeldaRa.Controls.General.Editors.IntegerValueChangedEventArgs e)
        {
            // The settings value is updated first because it is the value passed to SetTemperature
            // on the next line.
            detector.Settings.General.TemperatureSetPoint = this.ctrlTemperatureSetpoint.Value;

            detector.SetTemperature((float)detector.Settings.General.TemperatureSetPoint);

            UpdateCurrentTemperature();

            // Settings are saved after the hardware call, so a change made with Return is
            // persisted without calling SaveSettings on this panel.
            detector.SaveSettings();
        }

        private void btnTempUpdate_Click(object sender, RoutedEventArgs e)
        {
            UpdateCurrentTemperature();
        }
    }
}
