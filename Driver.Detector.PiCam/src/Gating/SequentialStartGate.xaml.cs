/*
 * Edits the camera's sequential starting gate pulse, whose delay and width live in the detector's
 * stored gating settings. Init is required first. It links the parent, fills any -1 delay or width
 * from the camera's default pulse, puts both into nanosecond editors and commits them as a single
 * pulse. Later edits in either editor write both values back to the settings and recommit. Update
 * only sets the control's visibility.
 */
using PeldaRa.Controls.General.Editors;
using DetectorPiCam.Controls;
using System.Windows;
using System.Windows.Controls;

namespace DetectorPiCam.Controls.Gating
{
    /// <summary>
    /// Interaction logic for SequentialStartGate.xaml
    /// </summary>
    public partial class SequentialStartGate : UserControl
    {
        // ------------------------------------------------------------------
        // Properties and Functions that are same or similar in all controls
        // ------------------------------------------------------------------
        internal GatingControl parentControl = null;
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_SequentialStartingGate;
        internal Classes.EnumerationString[] items = null;

        public SequentialStartGate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Accessible only once Init has set parentControl, as is the width property that follows.
        /// </summary>
        public double SettingsValueDelay  // property
        {
            get { return parentControl.detector.Settings.Gating.SequentialStartGateDelay;  }
            set { parentControl.detector.Settings.Gating.SequentialStartGateDelay = value; }
        }

        public double SettingsValueWidth  // property
        {
            get { return parentControl.detector.Settings.Gating.SequentialStartGateWidth;  }
            set { parentControl.detector.Settings.Gating.SequentialStartGateWidth = value; }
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
                // Despite the variable name, this is the camera's default pulse; a null result
                // keeps any -1 stored values as they are.
                var range = PiCam.GetParameterPulseDefaultValue(parentControl.detector.handle, parameter);

                // Delay and width fall back separately. A stored delay of -1 and width of 30, with
                // a default of delay 15 and width 60, become delay 15 and width 30.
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
                // Commits both parts together, whether or not either one was replaced by a
                // default.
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
            // Writes the pulse through the camera handle directly, and the parent refresh runs
            // without any check of the commit result.
            PiCam.SetParameterPulseValue(parentControl.detector.handle, parameter, new PiCam.PicamPulse() { delay = SettingsValueDelay, width = SettingsValueWidth});
            var response = parentControl.detector.CommitParameters();

            parentControl.Update();
        }

        /// <summary>
        /// Taking both editor values on each change means the whole pulse is resent, even when only
        /// one editor was edited.
        /// </summary>
        private void ctrlValue_ValueChanged(object sender, DoubleValueChangedEventArgs e)
        {
            SettingsValueDelay = ctrlDelay.ValueInNanoSeconds;
            SettingsValueWidth = ctrlWidth.ValueInNanoSeconds;
            SetParameterInDetector();
        }
    }
}
