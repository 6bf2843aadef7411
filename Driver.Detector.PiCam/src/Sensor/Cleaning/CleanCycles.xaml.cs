/*
 * Keeps the sensor clean-cycle count in step across the stored settings, a numeric editor and the
 * camera. Init loads the stored count into the editor and writes it to the camera. When the stored
 * value is -1, Init first replaces it with the camera's default. Update then shows or collapses
 * the control and bounds the editor by the camera's capable range. Pressing Return stores and
 * writes a new value, and every write commits and then refreshes the parent.
 */
using DetectorPiCam.Classes;
using System.Windows;
using System.Windows.Controls;
using static DetectorPiCam.PiCam;

namespace DetectorPiCam.Controls.Sensor.Cleaning
{
    /// <summary>
    /// Interaction logic for CleanCycles.xaml
    /// </summary>
    public partial class CleanCycles : UserControl
    {
        /// <summary>
        /// Assigned in Init. Every member except Update dereferences it without a check, so Init
        /// must run first.
        /// </summary>
        internal SensorCleaning parentControl = null;
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_CleanCycleCount;

        public CleanCycles()
        {
            InitializeComponent();
        }

        #region PROPERTIES

        /// <summary>
        /// Settings and resources
        /// </summary>
        public int SettingsValue
        {
            get
            {
                return parentControl.detector.Settings.Sensor.CleanCycles;
            }
            set
            {
                parentControl.detector.Settings.Sensor.CleanCycles = value;
            }
        }

        public int Value
        {
            get
            {
                return ctrlValue.Value;
            }
            set
            {
                ctrlValue.Value = value;
            }
        }

        #endregion PROPERTIES

        #region METHODS

        /// <summary>
        /// Initializes the parameter.
        /// </summary>
        /// <param name="parentControl">The parent control.</param>
        public void Init(SensorCleaning parentControl)
        {
            this.parentControl = parentControl;
            // Hidden keeps the control invisible when the camera lacks the parameter, because Init
            // then never calls Update.
            this.Visibility = System.Windows.Visibility.Hidden;

            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter))
            {
                // Set parameter values from settings
                if (SettingsValue == -1)
                {
                    int? defaultValue = PiCam.GetParameterIntegerDefaultValue(parentControl.detector.handle, parameter);
                    if (defaultValue != null)
                        SettingsValue = defaultValue.Value;
                }
                // The value is placed in the editor before Update applies the range limits.
                ctrlValue.Value = SettingsValue;
                SetParameterInDetector();
                Update();
            }
        }

        public void Update()
        {
            if (parentControl == null) { return; }

            this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            PicamRangeConstraintNet constraint = PiCam.GetParameterRangeConstraint(parentControl.detector.handle, parameter, PiCam.PicamConstraintCategory.PicamConstraintCategory_Capable);
            if (constraint != null)
            {
                // The limits are cast to int, which drops any fraction: a range of 0.0 to 10.5
                // becomes 0 to 10.
                ctrlValue.Minimum = (int)constraint.minimum;
                ctrlValue.Maximum = (int)constraint.maximum;
            }
        }

        public void SetDefault()
        {
            // When no default is returned, the stored value is kept, but it is still shown and
            // written again.
            int? defaultValue = PiCam.GetParameterIntegerDefaultValue(parentControl.detector.handle, parameter);

            if (defaultValue != null)
                SettingsValue = defaultValue.Value;

            ctrlValue.Value = SettingsValue;
            SetParameterInDetector();
            Update();
        }

        public void SetParameterInDetector()
        {
            parentControl.detector.SetParameterValue(parameter, SettingsValue);
            // The values are committed together here, after which the parent refreshes its
            // controls.
            bool error = parentControl.detector.CommitParameters();
            parentControl.Update();
        }

        #endregion METHODS

        #region WINDOW CONTROLS

        private void ctrlValue_ValueChangedByReturnKey(object sender, PeldaRa.Controls.General.Editors.DoubleValueChangedEventArgs e)
        {
            // Only a Return key press commits. The editor value goes into settings first, because
            // the write reads it back from there.
            SettingsValue = ctrlValue.Value;
            SetParameterInDetector();
        }
        #endregion WINDOW CONTROLS
    }
}
