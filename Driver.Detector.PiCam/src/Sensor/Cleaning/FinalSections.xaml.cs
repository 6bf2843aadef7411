/*
 * Keeps the number of final cleaning sections in step across the stored settings, a numeric editor
 * and the camera. Init treats a stored -1 as unset and replaces it with the camera default, if one
 * exists. It then shows the value, writes and commits it, and calls Update for visibility and the
 * editor's capable-range bounds. Later writes come only from a Return key press or from
 * SetDefault, and each write refreshes the parent afterwards.
 */
using DetectorPiCam.Classes;
using System.Windows;
using System.Windows.Controls;
using static DetectorPiCam.PiCam;

namespace DetectorPiCam.Controls.Sensor.Cleaning
{
    /// <summary>
    /// Interaction logic for FinalSections.xaml
    /// </summary>
    public partial class FinalSections : UserControl
    {
        /// <summary>
        /// Remains null until Init assigns it. Only Update guards against null, so the other
        /// members need Init to have run.
        /// </summary>
        internal SensorCleaning parentControl = null;
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_CleanSectionFinalHeightCount;

        public FinalSections()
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
                return parentControl.detector.Settings.Sensor.CleanFinalSections;
            }
            set
            {
                parentControl.detector.Settings.Sensor.CleanFinalSections = value;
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
            // Hidden persists when the parameter does not exist, because Update is called only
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
                // The value is set in the editor before Update narrows the editor's minimum and
                // maximum.
                ctrlValue.Value = SettingsValue;
                SetParameterInDetector();
                Update();
            }
        }

        public void Update()
        {
            if (parentControl == null) { return; }

            this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
            // Bounds come from the capable range. When no constraint is returned, the editor keeps
            // its previous limits.
            PicamRangeConstraintNet constraint = PiCam.GetParameterRangeConstraint(parentControl.detector.handle, parameter, PiCam.PicamConstraintCategory.PicamConstraintCategory_Capable);
            if (constraint != null)
            {
                // The casts to int drop fractions, so a range of 0.0 to 3.7 turns into 0 to 3.
                ctrlValue.Minimum = (int)constraint.minimum;
                ctrlValue.Maximum = (int)constraint.maximum;
            }
        }

        public void SetDefault()
        {
            int? defaultValue = PiCam.GetParameterIntegerDefaultValue(parentControl.detector.handle, parameter);

            // With no default available, the current stored count remains and is written again
            // regardless.
            if (defaultValue != null)
                SettingsValue = defaultValue.Value;

            ctrlValue.Value = SettingsValue;
            SetParameterInDetector();
            Update();
        }

        public void SetParameterInDetector()
        {
            parentControl.detector.SetParameterValue(parameter, SettingsValue);
            // All pending parameter values are committed here before the parent updates its
            // controls.
            bool error = parentControl.detector.CommitParameters();
            parentControl.Update();
        }
        #endregion METHODS

        #region WINDOW CONTROLS

        private void ctrlValue_ValueChangedByReturnKey(object sender, PeldaRa.Controls.General.Editors.DoubleValueChangedEventArgs e)
        {
            // The count is stored before the write, since SetParameterInDetector takes it from
            // settings rather than from the editor.
            SettingsValue = ctrlValue.Value;
            SetParameterInDetector();
        }
        #endregion WINDOW CONTROLS
    }
}
