/*
 * Edits one integer camera parameter in a numeric editor and keeps three copies in step: the
 * detector's saved sensor setting, the value the editor shows, and the value committed to the
 * camera. Init must run first, because every member except Update reaches the settings through the
 * parent. On Init and SetDefault, values flow from the settings to the editor. On the return-key
 * event they flow from the editor to the settings. Each path then pushes the setting to the
 * camera, commits, and calls the parent's Update.
 */
using DetectorPiCam.Classes;
using static DetectorPiCam.PiCam;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.General.Editors;

namespace DetectorPiCam.Controls.Sensor.Cleaning
{
    /// <summary>
    /// Interaction logic for CleanCycleHeight.xaml
    /// </summary>
    public partial class CleanCycleHeight : UserControl
    {
        /// <summary>
        /// Null until Init runs. Update checks for null, but SettingsValue, SetDefault and
        /// SetParameterInDetector dereference it directly.
        /// </summary>
        internal SensorCleaning parentControl = null;
        internal PicamParameter parameter = PicamParameter.PicamParameter_CleanCycleHeight;

        public CleanCycleHeight()
        {
            InitializeComponent();
        }

        public int SettingsValue
        {
            get
            {
                return parentControl.detector.Settings.Sensor.CleanCycleHeight;
            }
            set
            {
                parentControl.detector.Settings.Sensor.CleanCycleHeight = value;
            }
        }

        public int Value
        {
            set
            {
                ctrlValue.Value = value;
            }
            get
            {
                return ctrlValue.Value;
            }
        }

        public void Init(SensorCleaning parentControl)
        {
            this.parentControl = parentControl;
            // Collapsed up front, so the control stays hidden when the camera lacks the parameter,
            // because Update is reached only inside the branch.
            this.Visibility = Visibility.Collapsed;
            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter) == true)
            {
                // A stored -1 counts as unset and is replaced by the camera default. If no default
                // is returned, -1 remains and is what gets shown and sent.
                if (SettingsValue == -1)
                {
                    int? val = PiCam.GetParameterIntegerDefaultValue(parentControl.detector.handle, parameter);
                    if (val != null)
                        SettingsValue = (int)val;
                }

                ctrlValue.Value = SettingsValue;
                SetParameterInDetector();
                Update();
            }
        }

        public void Update()
        {
            if (parentControl == null)
                return;

            this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? Visibility.Visible : Visibility.Collapsed;
            // The Capable range bounds the editor. The int casts truncate toward zero, so a range
            // of 1.0 to 2048.9 becomes Minimum 1 and Maximum 2048. A null range leaves the
            // previous bounds in place.
            var range = PiCam.GetParameterRangeConstraint(parentControl.detector.handle, parameter, PiCam.PicamConstraintCategory.PicamConstraintCategory_Capable);
            if (range != null)
            {
                ctrlValue.Minimum = (int)range.minimum;
                ctrlValue.Maximum = (int)range.maximum;
            }
        }
        
        public void SetDefault()
        {
            int? val = PiCam.GetParameterIntegerDefaultValue(parentControl.detector.handle, parameter);
            if (val != null)
                SettingsValue = (int)val;

            ctrlValue.Value = SettingsValue;
            SetParameterInDetector();
            Update();
        }
        public void SetParameterInDetector()
        {
            // Sends the settings copy, not the editor value, which is why callers write the
            // settings first. The commit follows the set, and the parent's Update follows the
            // commit.
            parentControl.detector.SetParameterValue(parameter, SettingsValue);
            bool retValue = parentControl.detector.CommitParameters();
            parentControl.Update();
        }

        private void ctrlValue_ValueChangedByReturnKey(object sender, DoubleValueChangedEventArgs e)
        {
            SettingsValue = ctrlValue.Value;
            SetParameterInDetector();
        }
    }
}
