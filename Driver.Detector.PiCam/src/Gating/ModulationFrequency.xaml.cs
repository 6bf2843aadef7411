/*
 * Binds an editor to one floating-point gating parameter of the camera and mirrors it in the
 * detector's stored gating settings. Init has to be called before anything else. It sets the
 * parent, applies the camera's capable range to the editor, replaces an unset stored value with
 * the camera default when there is one, and commits the result. Later edits flow from the editor
 * into the settings and on to the camera. Update only decides whether the control is shown.
 */
using PeldaRa.Controls.General.Editors;
using DetectorPiCam.Controls;
using System.Windows;
using System.Windows.Controls;

namespace DetectorPiCam.Controls.Gating
{
    /// <summary>
    /// Interaction logic for ModulationFrequency.xaml
    /// </summary>
    public partial class ModulationFrequency : UserControl
    {
        // ------------------------------------------------------------------
        // Properties and Functions that are same or similar in all controls
        // ------------------------------------------------------------------
        internal GatingControl parentControl = null;
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_ModulationFrequency;

        public ModulationFrequency()
        {
            InitializeComponent();
        }

        public PiCam.PicamParameter Parameter
        {
            get { return parameter; }
            set { parameter = value; }
        }

        /// <summary>
        /// Backed by the parent's detector settings, so any access before Init sets parentControl
        /// fails with a null reference.
        /// </summary>
        public double SettingsValue  // property
        {
            get { return parentControl.detector.Settings.Gating.ModulationFrequency;  }
            set { parentControl.detector.Settings.Gating.ModulationFrequency = value; }
        }

        public double Value  // property
        {
            get { return ctrlValue.Value; }
            set { ctrlValue.Value = value; }
        }

        public void Init(GatingControl parentControl)
        {
            this.parentControl = parentControl;
            // If the camera lacks this parameter, Init returns with the control hidden and the
            // stored value untouched.
            this.Visibility = Visibility.Hidden;
            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter) == true)
            {
                var range = PiCam.GetParameterRangeConstraint(parentControl.detector.handle, parameter, PiCam.PicamConstraintCategory.PicamConstraintCategory_Capable);
                if (range != null )
                {
                    // Casting to int drops the fractional part toward zero, for example a maximum
                    // of 1000.8 becomes 1000.
                    ctrlValue.Minimum = (int)range.minimum;
                    ctrlValue.Maximum = (int)range.maximum;
                }

                // -1 stands for an unset value; the camera's default is used if it reports one,
                // else -1 is shown and committed.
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

            // Collapsed removes the control from layout, while the Hidden state from Init still
            // reserves its space.
            this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        public void SetParameterInDetector()
        {
            parentControl.detector.SetParameterValue(parameter, SettingsValue);
            // The returned response is ignored, and the parent refresh follows in every case.
            var response = parentControl.detector.CommitParameters();

            parentControl.Update();
        }

        /// <summary>
        /// The editor value is stored first because the commit path reads SettingsValue, not the
        /// editor.
        /// </summary>
        private void ctrlValue_ValueChangedByReturnKey(object sender, DoubleValueChangedEventArgs e)
        {
            SettingsValue = ctrlValue.Value;
            SetParameterInDetector();
        }
    }
}
