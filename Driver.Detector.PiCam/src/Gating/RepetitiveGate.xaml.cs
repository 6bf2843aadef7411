/*
 * Edits the camera's repetitive gate pulse, a delay and width pair mirrored in the detector's
 * stored gating settings. Init must run first. It links the parent, fills either stored value
 * still at -1 from the camera's default pulse, loads both nanosecond editors and commits the
 * pulse. Any later change in either editor copies both editor values into the settings and commits
 * them together. Update only sets visibility from the parameter's relevance.
 */
using PeldaRa.Controls.General.Editors;
using DetectorPiCam.Controls;
using System.Windows;
using System.Windows.Controls;

namespace DetectorPiCam.Controls.Gating
{
    /// <summary>
    /// Interaction logic for RepetitiveGate.xaml
    /// </summary>
    public partial class RepetitiveGate : UserControl
    {
        // ------------------------------------------------------------------
        // Properties and Functions that are same or similar in all controls
        // ------------------------------------------------------------------
        internal GatingControl parentControl = null;
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_RepetitiveGate;
        internal Classes.EnumerationString[] items = null;

        public RepetitiveGate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Reads through parentControl.detector, so it is usable only after Init; the width
        /// property below works the same way.
        /// </summary>
        public double SettingsValueDelay  // property
        {
            get { return parentControl.detector.Settings.Gating.RepetitiveGateDelay;  }
            set { parentControl.detector.Settings.Gating.RepetitiveGateDelay = value; }
        }

        public double SettingsValueWidth  // property
        {
            get { return parentControl.detector.Settings.Gating.RepetitiveGateWidth;  }
            set { parentControl.detector.Settings.Gating.RepetitiveGateWidth = value; }
        }

        public double ValueDelay  // property
        {
            get { return ctrlDelay.ValueInNanoSeconds; }
            set { ctrlDelay.ValueInNanoSeconds = value; }
        }

        public double ValueWidth  // property
        {
            get { return ctrlWidth.ValueInNanoSeconds; }
            set { ctrlWidth.ValueInNanoSeconds = value; }
        }

        public void Init(GatingControl parentControl)
        {
            this.parentControl = parentControl;
            this.Visibility = Visibility.Hidden;
            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter) == true)
            {
                // Holds the camera's default pulse, not a range; when it is null, any -1 values
                // stay at -1.
                var range = PiCam.GetParameterPulseDefaultValue(parentControl.detector.handle, parameter);

                // Delay and width are defaulted independently. For example, a stored delay of 25
                // and width of -1, with a default pulse of delay 10 and width 50, give a delay of
                // 25 and a width of 50.
                if (SettingsValueDelay == -1)
                {
                    if (range != null)
                        SettingsValueDelay = ((PiCam.PicamPulse)range).delay;
                }
                if (SettingsValueWidth == -1)
                {
                    if (range != null)
                        SettingsValueWidth = ((PiCam.PicamPulse)range).width;
                }
                ctrlDelay.ValueInNanoSeconds = SettingsValueDelay;
                ctrlWidth.ValueInNanoSeconds = SettingsValueWidth;
                // Both values are committed as one pulse, even if only one of them was defaulted.
                SetParameterInDetector();
            }
        }

        public void Update()
        {
            if (parentControl == null)
                return;

            this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        public void SetParameterInDetector()
        {
            // The pulse is written directly to the camera handle instead of through the detector's
            // single-value setter, and the commit result goes unchecked.
            PiCam.SetParameterPulseValue(parentControl.detector.handle, parameter, new PiCam.PicamPulse() { delay = SettingsValueDelay, width = SettingsValueWidth});
            var response = parentControl.detector.CommitParameters();

            parentControl.Update();
        }

        /// <summary>
        /// Reads both editors, so editing either one re-sends the whole pulse with the other's
        /// current value.
        /// </summary>
        private void ctrlValue_ValueChanged(object sender, DoubleValueChangedEventArgs e)
        {
            SettingsValueDelay = ctrlDelay.ValueInNanoSeconds;
            SettingsValueWidth = ctrlWidth.ValueInNanoSeconds;
            SetParameterInDetector();
        }
    }
}
