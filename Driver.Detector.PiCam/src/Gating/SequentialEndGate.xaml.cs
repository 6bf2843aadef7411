/*
 * Edits the camera's sequential ending gate pulse as a delay and width pair stored in the
 * detector's gating settings. Init comes first. It attaches the parent, replaces any stored -1
 * with the matching part of the camera's default pulse, shows both values in nanosecond editors
 * and commits the pulse. Afterwards, a change in either editor stores both editor values and
 * commits them as one pulse. Update only toggles visibility.
 */
using PeldaRa.Controls.General.Editors;
using DetectorPiCam.Controls;
using System.Windows;
using System.Windows.Controls;

namespace DetectorPiCam.Controls.Gating
{
    /// <summary>
    /// Interaction logic for SequentialEndGate.xaml
    /// </summary>
    public partial class SequentialEndGate : UserControl
    {
        // ------------------------------------------------------------------
        // Properties and Functions that are same or similar in all controls
        // ------------------------------------------------------------------
        internal GatingControl parentControl = null;
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_SequentialEndingGate;
        internal Classes.EnumerationString[] items = null;

        public SequentialEndGate()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Depends on parentControl being set by Init; the matching width property has the same
        /// requirement.
        /// </summary>
        public double SettingsValueDelay  // property
        {
            get { return parentControl.detector.Settings.Gating.SequentialEndGateDelay;  }
            set { parentControl.detector.Settings.Gating.SequentialEndGateDelay = value; }
        }

        public double SettingsValueWidth  // property
        {
            get { return parentControl.detector.Settings.Gating.SequentialEndGateWidth;  }
            set { parentControl.detector.Settings.Gating.SequentialEndGateWidth = value; }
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
                // This is the default pulse rather than a range constraint, and it may be null,
                // which leaves -1 settings unchanged.
                var range = PiCam.GetParameterPulseDefaultValue(parentControl.detector.handle, parameter);

                // Each half is checked on its own. With a stored width of 40 and a delay of -1,
                // and a default of delay 5 and width 20, the result is delay 5 and width 40.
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
                // Sends the complete pulse even when neither value needed a default.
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
            // Uses the raw handle and pulse setter rather than the detector's scalar setter, and
            // refreshes the parent without inspecting the commit response.
            PiCam.SetParameterPulseValue(parentControl.detector.handle, parameter, new PiCam.PicamPulse() { delay = SettingsValueDelay, width = SettingsValueWidth});
            var response = parentControl.detector.CommitParameters();

            parentControl.Update();
        }

        /// <summary>
        /// Both editors are read on every change, so the untouched value is committed again along
        /// with the edited one.
        /// </summary>
        private void ctrlValue_ValueChanged(object sender, DoubleValueChangedEventArgs e)
        {
            SettingsValueDelay = ctrlDelay.ValueInNanoSeconds;
            SettingsValueWidth = ctrlWidth.ValueInNanoSeconds;
            SetParameterInDetector();
        }
    }
}
