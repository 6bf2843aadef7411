using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace DetectorPiCam.Controls.Sensor
{
    /// <summary>
    /// Interaction logic for CoolingFan.xaml
    /// </summary>
    public partial class DisableCoolingFan : UserControl
    {
        //
        // Object Creation
        //
        internal SensorControl parentControl = null;

        //
        // Properties
        //
        // Properties
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_DisableCoolingFan;


        public bool SettingsIsEnabled
        {
            // True means the fan is disabled. The checkbox state maps directly onto this flag.
            get { return parentControl.detector.Settings.Sensor.DisableCoolingFan; }
            set { parentControl.detector.Settings.Sensor.DisableCoolingFan = value; }
        }

        public bool IsChecked
        {
            // This assumes the checkbox is never in its indeterminate state; a null IsChecked
            // would throw here.
            get { return ctrlCheckBox.IsChecked.Value; }
            set { ctrlCheckBox.IsChecked = value; }
        }


        //
        // Constructor
        //
        public DisableCoolingFan()
        {
            // Unlike the numeric controls, this one has no "not stored" marker. The stored flag is
            // always sent as it is.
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
                // Initial value from the settings
                ctrlCheckBox.IsChecked = SettingsIsEnabled;
                // Set the parameter
                SetParameter1InDetector();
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
            if (parentControl == null)
            {
                // Init has not run yet, so there is no detector to ask about relevance.
                return;
            }

            // Enable/Disable (Visible/Collapsed)
            this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? Visibility.Visible : Visibility.Collapsed;
        }

        //
        // Set parameter in detector
        //
        public void SetParameter1InDetector()
        {
            // Receives the result of the commit.
            bool connected;

            // Set the value
            parentControl.detector.SetParameterValue(parameter, SettingsIsEnabled);
            // Commit parameters to the hardware
            connected = parentControl.detector.CommitParameters();
            // Update the parent part of the ui
            parentControl.Update();
        }

        /// <summary>
        /// Checked and Unchecked also fire when IsChecked is set from code in Init. Doing nothing
        /// here keeps that programmatic change from writing to the detector a second time.
        /// </summary>
        private void ctrlCheckBox_Checked(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Click fires only on user interaction, so this is the single path by which an operator's
        /// change reaches the settings and the hardware.
        /// </summary>
        private void ctrlCheckBox_Click(object sender, RoutedEventArgs e)
        {
            SettingsIsEnabled = ctrlCheckBox.IsChecked.Value;
            SetParameter1InDetector();
        }
    }
}
