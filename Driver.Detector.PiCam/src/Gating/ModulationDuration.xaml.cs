/*
 * Edits one floating-point gating parameter of the camera and keeps it in step with the detector's
 * stored gating settings. Init must run first. It links the gating parent, sizes the editor from
 * the camera's capable range, fills an unset stored value from the camera default and commits it.
 * After that, a value entered in the editor is written to the settings and committed the same way.
 * Update only switches visibility according to whether the parameter is relevant.
 */
using PeldaRa.Controls.General.Editors;
using DetectorPiCam.Controls;
using System.Windows;
using System.Windows.Controls;

namespace DetectorPiCam.Controls.Gating
{
    /// <summary>
    /// Interaction logic for ModulationDuration.xaml
    /// </summary>
    public partial class ModulationDuration : UserControl
    {
        // ------------------------------------------------------------------
        // Properties and Functions that are same or similar in all controls
        // ------------------------------------------------------------------
        internal GatingControl parentControl = null;
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_ModulationDuration;

        public ModulationDuration()
        {
            InitializeComponent();
        }

        public PiCam.PicamParameter Parameter
        {
            get { return parameter; }
            set { parameter = value; }
        }

        /// <summary>
        /// Reads and writes the stored setting through the parent's detector, so it throws if used
        /// before Init has assigned parentControl.
        /// </summary>
        public double SettingsValue  // property
        {
            get { return parentControl.detector.Settings.Gating.ModulationDuration;  }
            set { parentControl.detector.Settings.Gating.ModulationDuration = value; }
        }

        public double Value  // property
        {
            get { return ctrlValue.Value; }
            set { ctrlValue.Value = value; }
        }

        public void Init(GatingControl parentControl)
        {
            this.parentControl = parentControl;
            // The control stays hidden unless the camera has this parameter; only Update can make
            // it visible again.
            this.Visibility = Visibility.Hidden;
            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter) == true)
            {
                var range = PiCam.GetParameterRangeConstraint(parentControl.detector.handle, parameter, PiCam.PicamConstraintCategory.PicamConstraintCategory_Capable);
                if (range != null )
                {
                    // The int cast truncates the limits toward zero, so a range of 0.5 to 99.9
                    // becomes 0 to 99.
                    ctrlValue.Minimum = (int)range.minimum;
                    ctrlValue.Maximum = (int)range.maximum;
                }

                // -1 means unset; the camera's default replaces it if available, otherwise -1 is
                // sent as is.
                if (SettingsValue == -1)
                {
                    double? val = PiCam.GetParameterFloatingPointDefaultValue(parentControl.detector.handle, parameter);
                    if (val != null)
                        SettingsValue = (double)val;
                }
                ctrlValue.Value = SettingsValue;
                SetParameterInDetector();
            }
        }

        public void Update()
        {
            if (parentControl == null)
                return;

            // Collapsed, unlike the Hidden state set in Init, also releases the control's layout
            // space.
            this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        public void SetParameterInDetector()
        {
            parentControl.detector.SetParameterValue(parameter, SettingsValue);
            // The commit result is not inspected, so the parent refresh runs whether or not the
            // camera accepted the value.
            var response = parentControl.detector.CommitParameters();

            parentControl.Update();
        }

        /// <summary>
        /// Copies the editor value into the settings before committing, because
        /// SetParameterInDetector sends the stored setting rather than the editor value.
        /// </summary>
        private void ctrlValue_ValueChangedByReturnKey(object sender, DoubleValueChangedEventArgs e)
        {
            SettingsValue = ctrlValue.Value;
            SetParameterInDetector();
        }
    }
}
