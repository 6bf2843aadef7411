using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

using DetectorPiCam.Classes;
using PeldaRa.Controls.General.Editors;

namespace DetectorPiCam.Controls.Sensor
{
    /// <summary>
    /// Interaction logic for TemperatureSet.xaml
    /// </summary>
    public partial class TemperatureSet : UserControl
    {
        //
        // Object Creation
        //
        internal SensorControl parentControl = null;

        //
        // Properties
        //
        // Properties
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_SensorTemperatureSetPoint;
        internal EnumerationString[] items = null;

        public double SettingsValue
        {
            // The stored set point is the source of what gets sent to the hardware; the editor
            // only mirrors it.
            get { return parentControl.detector.Settings.Sensor.TemperatureSetPoint; }
            set { parentControl.detector.Settings.Sensor.TemperatureSetPoint = value; }
        }

        public double Value
        {
            get { return ctrlValue.Value; }
            set { ctrlValue.Value = value; }
        }

        //
        // Constructor
        //
        public TemperatureSet()
        {
            InitializeComponent();
        }

        //
        // Initialize
        //
        public void Init(SensorControl parentControl)
        {
            // Init values
            this.parentControl = parentControl;
            // Hide
            this.Visibility = Visibility.Hidden;

            // Initialize if the parameter exists
            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter))
            {
                // No stored value, use the default value of the hardware
                if (SettingsValue == -1)
                {
                    // -1 in the settings means no set point has been stored, so the hardware
                    // default is used. A stored set point of exactly -1 is therefore replaced by
                    // the default.
                    double? parameterValue = PiCam.GetParameterFloatingPointDefaultValue(parentControl.detector.handle, parameter);
                    if (parameterValue != null)
                        SettingsValue = (double)parameterValue;
                }

                // Show the value
                ctrlValue.Value = SettingsValue;
                // The stored set point is pushed at start-up. It is sent only if the parameter is
                // currently relevant.
                SetParameterInDetector();
            }
        }


        //
        // Update
        //
        public void Update()
        {
            // Parent control not known, leave
            if (parentControl == null)
                return;

            // Enable/Disable (Visible/Collapsed)
            this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? Visibility.Visible : Visibility.Collapsed;
        }


        //
        // Set parameter in detector
        //
        public void SetParameterInDetector()
        {
            // Receives the result of the commit.
            bool connected;

            // Check if parameter is relevant
            if (PiCam.IsParameterRelevant(parentControl.detector.handle, parameter))
            {
                // Set the value
                parentControl.detector.SetParameterValue(parameter, SettingsValue);
                // Commit parameters to the hardware
                connected = parentControl.detector.CommitParameters();
                // Update the parent part of the ui
                parentControl.Update();
            }
        }

        /// <summary>
        /// The value is taken only when Return is pressed. The settings are written before sending,
        /// because SetParameterInDetector reads SettingsValue and not the editor.
        /// </summary>
        private void ctrlValue_ValueChangedByReturnKey(object sender, DoubleValueChangedEventArgs e)
        {
            SettingsValue = ctrlValue.Value;
            SetParameterInDetector();
        }

    }
}
