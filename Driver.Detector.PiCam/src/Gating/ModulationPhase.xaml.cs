/*
 * Lets the user edit one floating-point gating parameter of the camera while keeping the
 * detector's stored gating settings in sync. Call Init first. It attaches the parent, bounds the
 * editor by the camera's capable range, fills a stored -1 from the camera default where one
 * exists, and commits. From then on, values entered in the editor go into the settings and are
 * committed. Update only sets visibility from the parameter's relevance.
 */
using PeldaRa.Controls.General.Editors;
using DetectorPiCam.Controls;
using System.Windows;
using System.Windows.Controls;

namespace DetectorPiCam.Controls.Gating
{
    /// <summary>
    /// Interaction logic for ModulationPhase.xaml
    /// </summary>
    public partial class ModulationPhase : UserControl
    {
        // ------------------------------------------------------------------
        // Properties and Functions that are same or similar in all controls
        // ------------------------------------------------------------------
        internal GatingControl parentControl = null;
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_RepetitiveModulationPhase;

        public ModulationPhase()
        {
            InitializeComponent();
        }

        public PiCam.PicamParameter Parameter
        {
            get { return parameter; }
            set { parameter = value; }
        }

        /// <summary>
        /// Goes through parentControl.detector, so it requires Init to have run; before that,
        /// parentControl is null.
        /// </summary>
        public double SettingsValue  // property
        {
            get { return parentControl.detector.Settings.Gating.ModulationPhase;  }
            set { parentControl.detector.Settings.Gating.ModulationPhase = value; }
        }

        public double Value  // property
        {
            get { return ctrlValue.Value; }
            set { ctrlValue.Value = value; }
        }

        public void Init(GatingControl parentControl)
        {
            this.parentControl = parentControl;
            // Starts hidden and remains so when the camera does not have the parameter; Update is
            // what reveals it.
            this.Visibility = Visibility.Hidden;
            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter) == true)
            {
                var range = PiCam.GetParameterRangeConstraint(parentControl.detector.handle, parameter, PiCam.PicamConstraintCategory.PicamConstraintCategory_Capable);
                if (range != null )
                {
                    // The int conversion truncates toward zero, so limits of -179.5 and 179.5
                    // become -179 and 179.
                    ctrlValue.Minimum = (int)range.minimum;
                    ctrlValue.Maximum = (int)range.maximum;
                }

                // -1 marks an unset value; it is replaced by the camera's default when one exists,
                // otherwise -1 is kept and sent.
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

            // Collapsed gives up the layout slot, unlike the Hidden state chosen in Init.
            this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        public void SetParameterInDetector()
        {
            parentControl.detector.SetParameterValue(parameter, SettingsValue);
            // Nothing checks the commit response before the parent's Update is called.
            var response = parentControl.detector.CommitParameters();

            parentControl.Update();
        }

        /// <summary>
        /// Stores the editor value first, since SetParameterInDetector commits whatever
        /// SettingsValue holds.
        /// </summary>
        private void ctrlValue_ValueChangedByReturnKey(object sender, DoubleValueChangedEventArgs e)
        {
            SettingsValue = ctrlValue.Value;
            SetParameterInDetector();
        }
    }
}
