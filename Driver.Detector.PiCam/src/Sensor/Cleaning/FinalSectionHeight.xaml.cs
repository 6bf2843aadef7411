/*
 * Keeps the final cleaning-section height in step across the stored settings, a numeric editor and
 * the camera. On Init, a stored value of -1 means unset and is replaced by the camera's default.
 * The value is then shown, written and committed, and Update sets visibility and editor bounds
 * from the capable range. After that, only a Return key press in the editor or a SetDefault call
 * writes the value again, and each write ends by refreshing the parent.
 */
using DetectorPiCam.Classes;
using System.Windows;
using System.Windows.Controls;
using static DetectorPiCam.PiCam;

namespace DetectorPiCam.Controls.Sensor.Cleaning
{
    /// <summary>
    /// Interaction logic for FinalSectionHeight.xaml
    /// </summary>
    public partial class FinalSectionHeight : UserControl
    {
        /// <summary>
        /// Null until Init. All members but Update use it unchecked, so Init has to come first.
        /// </summary>
        internal SensorCleaning parentControl = null;
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_CleanSectionFinalHeight;

        public FinalSectionHeight()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Settings and resources
        /// </summary>
        #region PROPERTIES
        public int SettingsValue
        {
            get
            {
                return parentControl.detector.Settings.Sensor.CleanFinalSectionHeight;
            }
            set
            {
                parentControl.detector.Settings.Sensor.CleanFinalSectionHeight = value;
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
            // Stays Hidden when the camera lacks the parameter, since Update is only reached
            // inside the branch below.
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
                // The editor gets the value before Update sets its minimum and maximum.
                ctrlValue.Value = SettingsValue;
                SetParameterInDetector();
                Update();
            }
        }

        public void Update()
        {
            if (parentControl == null) { return; }

            this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            // Uses the capable range rather than the recommended one, and leaves the editor's
            // bounds as they were when no constraint is returned.
            PicamRangeConstraintNet constraint = PiCam.GetParameterRangeConstraint(parentControl.detector.handle, parameter, PiCam.PicamConstraintCategory.PicamConstraintCategory_Capable);
            if (constraint != null)
            {
                // The int casts truncate, so bounds of 1.9 and 64.0 become 1 and 64.
                ctrlValue.Minimum = (int)constraint.minimum;
                ctrlValue.Maximum = (int)constraint.maximum;
            }
        }

        public void SetDefault()
        {
            int? defaultValue = PiCam.GetParameterIntegerDefaultValue(parentControl.detector.handle, parameter);

            // A null default leaves the stored height as it was, and that height is still written
            // again below.
            if (defaultValue != null)
                SettingsValue = defaultValue.Value;

            ctrlValue.Value = SettingsValue;
            SetParameterInDetector();
            Update();
        }

        public void SetParameterInDetector()
        {
            parentControl.detector.SetParameterValue(parameter, SettingsValue);
            // Commits the pending values, then lets the parent refresh its other controls.
            bool error = parentControl.detector.CommitParameters();
            parentControl.Update();
        }
        #endregion METHODS

        #region WINDOW CONTROLS

        private void ctrlValue_ValueChangedByReturnKey(object sender, PeldaRa.Controls.General.Editors.DoubleValueChangedEventArgs e)
        {
            // Settings are updated before the write because SetParameterInDetector reads the value
            // from settings, not from the editor.
            SettingsValue = ctrlValue.Value;
            SetParameterInDetector();
        }
        #endregion WINDOW CONTROLS
    }
}
