/*
 * Shows the sensor's current temperature as read from the detector. Init only stores
 * parentControl, hides the control and calls Update; Update shows or collapses the control
 * depending on whether the reading parameter is relevant and refreshes the text, so the display
 * changes only when something calls Update again. The reading happens only while the inner stack
 * element is visible.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

using DetectorPiCam.Classes;
using PeldaRa.Controls.General.Editors;

namespace DetectorPiCam.Controls.Sensor
{
    /// <summary>
    /// Interaction logic for TemperatureReading.xaml
    /// </summary>

    public partial class TemperatureReading : UserControl
    {

        //
        // Object Creation
        //
        internal SensorControl parentControl = null;

        //
        // Properties
        //
        // Properties
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_SensorTemperatureReading;


        //
        // Constructor
        //
        public TemperatureReading()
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
            }

            // Leave
            Update();
        }

        //
        // Update
        //
        public void Update()
        {
            // Parent control not known, leave
            if(parentControl == null)
                return;

            // Any exception from the relevance check or the temperature read is caught and
            // ignored, so the text keeps its last value.
            try
            {
                // Enable/Disable (Visible/Collapsed)
                this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? Visibility.Visible : Visibility.Collapsed;

                // Update the temperature
                if (stack.Visibility == Visibility.Visible)
                {
                    // Read and update
                    double currentValue = parentControl.detector.ReadTemperature();
                    // The format gives at least one integer digit and one decimal, for example
                    // -74.96 shows as "-75.0" and 0.04 as "0.0".
                    ctrlInfo.Text = currentValue.ToString("#0.0");
                }
            }
            catch (Exception exp)
            {
            }
        }
    }
}
