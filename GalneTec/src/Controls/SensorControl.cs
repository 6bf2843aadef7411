/*
 * Groups the sensor temperature controls for a detector: a set-point editor and a
 * current-temperature readout, each given this control as parent so they can reach the detector.
 * Init initialises them only when the detector is open, and initialising the set-point child also
 * sends the stored set point to the device. The refresh button and the set-point Return-key
 * handler re-read the current temperature.
 */
using GalneTec.Controls.Sensor;
using GalneTec.Raptor.Classes;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using PeldaRa.Controls;
using PeldaRa.Controls.General;
using PeldaRa.Controls.General.Editors;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library;

namespace GalneTec.Controls
{
    public partial class SensorControl : System.Windows.Controls.UserControl, System.Windows.Markup.IComponentConnector
    {
        ///<summary>
        /// Global access to the application.
        ///</summary>
        public PeldaRa.Library.PlugInSystem.IApplication Application => PeldaRa.Library.Global.application;

        public GalneTec.Raptor.Detector detector = null;
        public Settings parent = null;

        public SensorControl()
        {
            this.InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public void Init(GalneTec.Raptor.Detector detector, Settings parentControl)
        {
            this.parent = parentControl;
            this.detector = detector;
            if (this.detector == null || !this.detector.IsOpen)
                return;
            this.ctrlTemperatureSetpoint.Init(this);
            this.ctrlCurrentTemp.Init(this);
            this.UpdateCurrentTemperature();
        }

        public void Update()
        {
            // Runs even when Init returned early; both children's Update methods return at once
            // while their parent is unset.
            this.ctrlTemperatureSetpoint.Update();
            this.ctrlCurrentTemp.Update();
        }

        public void SaveSettings()
        {
            if (this.detector == null || !this.detector.IsOpen)
                return;
        }

        private void UpdateCurrentTemperature() => this.ctrlCurrentTemp.Update();

        private void ctrlTemperatureSetpoint_ValueChangedByReturnKey(object sender, IntegerValueChangedEventArgs e)
        {
            // Writes the set point to settings, refreshes the reading, then persists settings
            // through the detector; this handler itself makes no SetTemperature call.
            this.detector.Settings.Sensor.TemperatureSetPoint = this.ctrlTemperatureSetpoint.Value;
            this.UpdateCurrentTemperature();
            this.detector.SaveSettings();
        }

        private void btnTempUpdate_Click(object sender, RoutedEventArgs e) => this.UpdateCurrentTemperature();
    }
}
