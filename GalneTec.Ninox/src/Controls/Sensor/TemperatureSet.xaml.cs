/*
 * Edits the sensor temperature set point and sends it to the detector. Init loads the stored set
 * point into the editor and sends it to the detector at once. Pressing Return in the editor stores
 * the new value in the settings, sends it to the detector, and raises the change again as an
 * integer event.
 */
using System.Windows;
using System.Windows.Controls;

using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Controls;
using PeldaRa.Controls.General.Editors;

namespace GalneTec.Ninox.Controls.Sensor
{
    /// <summary>
    /// Interaction logic for TemperatureSet.xaml
    /// </summary>
    public partial class TemperatureSet : UserControl
    {
        internal SensorControl parentControl = null;
        /// <summary>
        /// Carries the new set point truncated to an integer.
        /// </summary>
        public event IntegerValueChangedEventHandler ValueChangedByReturnKey;

        //**************************************************************************************

        public double SettingsValue
        {
            get { return parentControl.detector.Settings.Sensor.TemperatureSetPoint; }
            set { parentControl.detector.Settings.Sensor.TemperatureSetPoint = value; }
        }

        /// <summary>
        /// Editor value, which can differ from SettingsValue until Return is pressed.
        /// </summary>
        public double Value
        {
            get { return ctrlValue.Value; }
            set { ctrlValue.Value = value; }
        }

        //**************************************************************************************

        public TemperatureSet()
        {
            InitializeComponent();
        }

        //**************************************************************************************

        public void Init(SensorControl parentControl)
        {
            this.parentControl = parentControl;
            ctrlValue.Value = SettingsValue;
            // Sends the stored set point straight away, so initialising the panel also applies it
            // to the detector again.
            SetParameterInDetector();
        }

        //**************************************************************************************

        public void Update()
        {
            if (parentControl == null) return;
        }

        //**************************************************************************************

        public void SetParameterInDetector()
        {
            // Sends the editor value, not SettingsValue.
            parentControl.detector.SetTemperature(Value);
        }

        //**************************************************************************************

        private void ctrlValue_ValueChangedByReturnKey(object sender, DoubleValueChangedEventArgs e)
        {
            SettingsValue = ctrlValue.Value;
            SetParameterInDetector();
            // The cast truncates toward zero, so -12.7 is reported as -12, and subscribers receive
            // only that integer.
            ValueChangedByReturnKey?.Invoke(this, new IntegerValueChangedEventArgs((int)Value));
        }
    }
}
