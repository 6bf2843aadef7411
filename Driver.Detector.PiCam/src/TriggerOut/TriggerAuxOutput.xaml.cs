/*
 * Edits the camera's auxiliary output pulse, a delay and a width that are written together as one
 * pulse value. Both numbers live in the detector's trigger settings, and -1 marks each one as
 * unset. Init fills unset values from the camera's pulse default, loads both editors and writes
 * the pulse to the camera. Confirming a value with the Return key copies both editors into
 * settings and writes again. Update toggles visibility by the parameter's relevance.
 */
using System.Windows;
using System.Windows.Controls;

using PeldaRa.Controls.General.Editors;

namespace DetectorPiCam.Controls.TriggerOut
{
    /// <summary>
    /// Interaction logic for TriggerAuxOutput.xaml
    /// </summary>
    public partial class TriggerAuxOutput : UserControl
    {
        public TriggerAuxOutput()
        {
            InitializeComponent();
        }




        #region Member variables

        internal Trigger parentControl = null;
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_AuxOutput;
        internal Classes.EnumerationString[] items = null;

        #endregion




        #region Main methods

        /// <summary>
        /// Stored delay; -1 means unset and is replaced by the camera default in Init when one
        /// exists.
        /// </summary>
        public double SettingsValueDelay
        {
            get
            {
                return parentControl.detector.Settings.Trigger.AuxOutputGateDelay;
            }
            set
            {
                parentControl.detector.Settings.Trigger.AuxOutputGateDelay = value;
            }
        }

        /// <summary>
        /// Stored width, with the same -1 convention as the delay.
        /// </summary>
        public double SettingsValueWidth
        {
            get
            {
                return parentControl.detector.Settings.Trigger.AuxOutputGateWidth;
            }
            set
            {
                parentControl.detector.Settings.Trigger.AuxOutputGateWidth = value;
            }
        }

        /// <summary>
        /// These read and write the editors directly, without touching the stored settings.
        /// </summary>
        public double ValueDelay { get { return ctrlDelay.Value; } set { ctrlDelay.Value = value; } }
        public double ValueWidth { get { return ctrlWidth.Value; } set { ctrlWidth.Value = value; } }        

        public void Init(Trigger parentControl)
        {
            this.parentControl = parentControl;

            this.Visibility = Visibility.Collapsed;

            if(PiCam.DoesParameterExist(parentControl.detector.handle, parameter))
            {
                // The default pulse is read once and used separately for whichever of delay and
                // width is still -1; without a default, a -1 stays stored.
                var p = PiCam.GetParameterPulseDefaultValue(parentControl.detector.handle, parameter);

                if(SettingsValueDelay == -1)
                {
                    if (p.HasValue) SettingsValueDelay = p.Value.delay;
                }
                if (SettingsValueWidth == -1)
                {
                    if (p.HasValue) SettingsValueWidth = p.Value.width;
                }

                ctrlDelay.Value = SettingsValueDelay;
                ctrlWidth.Value = SettingsValueWidth;
                // The stored pulse is written on every Init where the parameter exists, not only
                // when defaults were applied.
                SetParameterInDetector();
            }
        }

        public void Update()
        {
            if (parentControl == null) return;
            this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Builds the pulse from the stored settings, not the editors, so settings must be updated
        /// before calling this.
        /// </summary>
        public void SetParameterInDetector()
        {
            PiCam.SetParameterPulseValue(parentControl.detector.handle, parameter, new PiCam.PicamPulse() { delay = this.SettingsValueDelay, width = this.SettingsValueWidth });
            bool success = parentControl.detector.CommitParameters();
            parentControl.Update();
        }

        #endregion




        /// <summary>
        /// Reads both editors whichever one raised the event, so the pulse sent always pairs the
        /// current delay and width.
        /// </summary>
        private void ctrlValue_ValueChangedByReturnKey(object sender, PeldaRa.Controls.General.Editors.DoubleValueChangedEventArgs e)
        {
            SettingsValueDelay = ctrlDelay.Value;
            SettingsValueWidth = ctrlWidth.Value;
            SetParameterInDetector();
        }        
    }
}
