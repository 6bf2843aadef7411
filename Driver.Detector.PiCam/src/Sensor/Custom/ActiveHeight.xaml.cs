/*
 * Binds an integer camera parameter to a numeric editor, using the detector's saved sensor setting
 * as the value that is shown, edited and sent. Init fills the editor from the settings, falling
 * back to the camera default, and pushes the value. SetDefault reloads the default the same way.
 * The return-key handler copies the edit into the settings before pushing. Each push sets the
 * parameter, commits, then calls the parent's Update.
 */
using DetectorPiCam.Classes;
using static DetectorPiCam.PiCam;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.General.Editors;

namespace DetectorPiCam.Controls.Sensor.Custom
{
    /// <summary>
    /// Interaction logic for ActiveHeight.xaml
    /// </summary>
    public partial class ActiveHeight : UserControl
    {
        /// <summary>
        /// Assigned by Init. Every member except Update assumes it is non-null.
        /// </summary>
        internal SensorCustom parentControl = null;
        internal PicamParameter parameter = PicamParameter.PicamParameter_ActiveHeight;

        public ActiveHeight()
        {
            InitializeComponent();
        }

        public int SettingsValue
        {
            get
            {
                return parentControl.detector.Settings.Sensor.ActiveAreaHeight;
            }
            set
            {
                parentControl.detector.Settings.Sensor.ActiveAreaHeight = value;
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

        public void Init(SensorCustom parentControl)
        {
            this.parentControl = parentControl;
            this.Visibility = Visibility.Collapsed;
            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter) == true)
            {
                // A stored -1 means no saved value yet, so the camera default is used. For
                // example, -1 with a default of 1024 stores, shows and sends 1024.
                if (SettingsValue == -1)
                {
                    int? val = PiCam.GetParameterIntegerDefaultValue(parentControl.detector.handle, parameter);
                    if (val != null)
                        SettingsValue = (int)val;
                }

                ctrlValue.Value = SettingsValue;
                SetParameterInDetector();
                // Runs after the commit, so visibility and editor bounds are read from the camera
                // state just committed.
                Update();
            }
        }

        public void Update()
        {
            if (parentControl == null)
                return;

            this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? Visibility.Visible : Visibility.Collapsed;
            // Bounds come from the Capable range and are cast to int, so fractional limits are
            // truncated. A null range leaves the editor's bounds unchanged.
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
            parentControl.detector.SetParameterValue(parameter, SettingsValue);
            bool retValue = parentControl.detector.CommitParameters();
            parentControl.Update();
        }

        private void ctrlValue_ValueChangedByReturnKey(object sender, DoubleValueChangedEventArgs e)
        {
            // The settings must be written before the push, because SetParameterInDetector reads
            // SettingsValue rather than the editor.
            SettingsValue = ctrlValue.Value;
            SetParameterInDetector();
        }
    }
}
