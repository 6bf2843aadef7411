/*
 * Mirrors a boolean camera parameter in a check box, keeping the detector's saved sensor setting,
 * the box and the camera in step. When the parameter exists, Init copies the setting into the box
 * and pushes it to the camera. Init then calls Update in every case to set visibility. The check
 * box handler stores the box state in the settings and pushes again.
 */
using DetectorPiCam.Classes;
using static DetectorPiCam.PiCam;
using System.Windows;
using System.Windows.Controls;

namespace DetectorPiCam.Controls.Sensor.Cleaning
{
    /// <summary>
    /// Interaction logic for CleanSerialRegister.xaml
    /// </summary>
    public partial class CleanSerialRegister : UserControl
    {
        internal SensorCleaning parentControl = null;
        internal PicamParameter parameter = PicamParameter.PicamParameter_CleanSerialRegister;

        public CleanSerialRegister()
        {
            InitializeComponent();
        }

        public bool SettingsIsEnabled
        {
            get
            {
                return parentControl.detector.Settings.Sensor.CleanSerialRegister;
            }
            set
            {
                parentControl.detector.Settings.Sensor.CleanSerialRegister = value;
            }
        }

        public bool IsChecked
        {
            set
            {
                ctrlCheckBox.IsChecked = value;
            }
            get
            {
                // The nullable .Value throws InvalidOperationException if the box is left in the
                // indeterminate (null) state.
                return ctrlCheckBox.IsChecked.Value;
            }
        }

        public void Init(SensorCleaning parentControl)
        {
            this.parentControl = parentControl;
            this.Visibility = Visibility.Collapsed;
            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter) == true)
            {
                ctrlCheckBox.IsChecked = SettingsIsEnabled;
                SetParameter1InDetector();
            }
            // This call sits outside the existence check, so visibility depends only on what
            // IsParameterRelevant reports.
            Update();
        }

        public void Update()
        {
            if (parentControl == null)
                return;

            this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? Visibility.Visible : Visibility.Collapsed;
        }

        public void SetDefault()
        {
            int? val = PiCam.GetParameterIntegerDefaultValue(parentControl.detector.handle, parameter);
            // The camera reports this default as an integer. Only 1 maps to true, so 0 or 2 both
            // give false.
            if (val != null)
                SettingsIsEnabled = ((int)val) == 1;

            ctrlCheckBox.IsChecked = SettingsIsEnabled;
            Update();
        }

        public void SetParameter1InDetector()
        {
            parentControl.detector.SetParameterValue(parameter, SettingsIsEnabled);
            bool retValue = parentControl.detector.CommitParameters();
            parentControl.Update();
        }

        private void ctrlCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // The settings are written first because SetParameter1InDetector sends the settings
            // copy, not the box state.
            SettingsIsEnabled = ctrlCheckBox.IsChecked.Value;
            SetParameter1InDetector();
        }
    }
}
