/*
 * Edits the camera's floating-point sequential starting modulation phase and keeps it mirrored in
 * the detector's stored gating settings. Init must be called before use. It connects the parent,
 * limits the editor to the camera's capable range, replaces an unset stored value with the camera
 * default if one is reported, and commits. Subsequent editor entries are saved to the settings and
 * committed. Update only controls whether the control is visible.
 */
using PeldaRa.Controls.General.Editors;
using DetectorPiCam.Controls;
using System.Windows;
using System.Windows.Controls;

namespace DetectorPiCam.Controls.Gating
{
    /// <summary>
    /// Interaction logic for SequentialStartingModulationPhase.xaml
    /// </summary>
    public partial class SequentialStartingModulationPhase : UserControl
    {
        // ------------------------------------------------------------------
        // Properties and Functions that are same or similar in all controls
        // ------------------------------------------------------------------
        internal GatingControl parentControl = null;
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_SequentialStartingModulationPhase;

        public SequentialStartingModulationPhase()
        {
            InitializeComponent();
        }

        public PiCam.PicamParameter Parameter
        {
            get { return parameter; }
            set { parameter = value; }
        }

        /// <summary>
        /// Uses parentControl.detector for storage, so it fails with a null reference until Init
        /// has run.
        /// </summary>
        public double SettingsValue  // property
        {
            get { return parentControl.detector.Settings.Gating.SequentialStartingModulationPhase;  }
            set { parentControl.detector.Settings.Gating.SequentialStartingModulationPhase = value; }
        }

        public double Value  // property
        {
            get { return ctrlValue.Value; }
            set { ctrlValue.Value = value; }
        }

        public void Init(GatingControl parentControl)
        {
            this.parentControl = parentControl;
            // Remains hidden when the camera does not report the parameter; visibility is restored
            // only through Update.
            this.Visibility = Visibility.Hidden;
            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter) == true)
            {
                var range = PiCam.GetParameterRangeConstraint(parentControl.detector.handle, parameter, PiCam.PicamConstraintCategory.PicamConstraintCategory_Capable);
                if (range != null )
                {
                    // The int cast truncates, so a capable range of 0.25 to 360.75 gives editor
                    // limits of 0 and 360.
                    ctrlValue.Minimum = (int)range.minimum;
                    ctrlValue.Maximum = (int)range.maximum;
                }

                // A stored -1 means no value yet; the camera's default then replaces it, and if
                // there is none the -1 is still shown and sent.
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

            // Collapsed drops the control from layout, unlike the Hidden state from Init.
            this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        public void SetParameterInDetector()
        {
            parentControl.detector.SetParameterValue(parameter, SettingsValue);
            // The response is not examined, so the parent's Update runs after every commit.
            var response = parentControl.detector.CommitParameters();

            parentControl.Update();
        }

        /// <summary>
        /// The settings are updated first because the commit sends SettingsValue rather than
        /// reading the editor.
        /// </summary>
        private void ctrlValue_ValueChangedByReturnKey(object sender, DoubleValueChangedEventArgs e)
        {
            SettingsValue = ctrlValue.Value;
            SetParameterInDetector();
        }
    }
}
