/*
 * Edits the sensor temperature set point. The settings property mirrors TemperatureSetPoint in the
 * detector settings, while SetParameterInDetector sends the editor's current value, not the stored
 * one, to the device. Init loads the stored set point into the editor and sends it straight away,
 * so the device follows the saved setting as soon as the panel is initialised. Pressing Return
 * stores the new value in settings first and then sends it.
 */
using GalneTec.Raptor.Classes;
using System.Runtime.CompilerServices;
using System.Windows;
using PeldaRa.Controls.General.Editors;
using PeldaRa.Hardware.Detector;

namespace GalneTec.Controls.Sensor
{
    public partial class TemperatureSet : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        internal SensorControl parentControl = null;

        public TemperatureSet() => this.InitializeComponent();

        public double SettingsValue
        {
            get => this.parentControl.detector.Settings.Sensor.TemperatureSetPoint;
            set => this.parentControl.detector.Settings.Sensor.TemperatureSetPoint = value;
        }

        public double Value
        {
            get => this.ctrlValue.Value;
            set => this.ctrlValue.Value = value;
        }

        public void Init(SensorControl parentControl)
        {
            this.parentControl = parentControl;
            this.ctrlValue.Value = this.SettingsValue;
            this.SetParameterInDetector();
        }

        public void Update()
        {
            if (this.parentControl == null)
                return;
        }

        /// <summary>
        /// Throws if called before Init, since parentControl is still null.
        /// </summary>
        public void SetParameterInDetector() => this.parentControl.detector.device.SetTemperature(this.Value);

        private void ctrlValue_ValueChangedByReturnKey(object sender, DoubleValueChangedEventArgs e)
        {
            this.SettingsValue = this.ctrlValue.Value;
            this.SetParameterInDetector();
        }
    }
}
