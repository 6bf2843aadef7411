/*
 * Shows the camera's frames-per-readout count as read-only integer text. Init stores the parent
 * ReadoutControl, hides the panel and calls Update. Update shows the panel only while the kinetics
 * window height parameter is relevant, then reads the count into the text.
 */
using System.Windows;
using System.Windows.Controls;

namespace DetectorPiCam.Controls.Readout
{
    /// <summary>
    /// Interaction logic for ReadoutFramesPerReadout.xaml
    /// </summary>
    public partial class ReadoutFramesPerReadout : UserControl
    {

        internal ReadoutControl parentControl = null;
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_FramesPerReadout;

        public ReadoutFramesPerReadout()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Reads or writes the readout mode index in the detector settings held by the parent.
        /// </summary>
        public int SettingsValueReadoutControlMode
        {
            set
            {
                this.parentControl.detector.Settings.Readout.ModeIndex = value;
            }
            get
            {
                return this.parentControl.detector.Settings.Readout.ModeIndex;
            }
        }


        public void Init(ReadoutControl parentControl)
        {
            this.parentControl = parentControl;
            // Hidden until Update decides.
            this.stack.Visibility = Visibility.Hidden;
            if (PiCam.DoesParameterExist(this.parentControl.detector.handle, this.parameter))
            {

            }

            this.Update();
        }

        public void Update()
        {
            if (this.parentControl == null)
                return;

            // Visibility follows the kinetics window height parameter's relevance, not that of the
            // frames-per-readout parameter.
            this.stack.Visibility = PiCam.IsParameterRelevant(this.parentControl.detector.handle, PiCam.PicamParameter.PicamParameter_KineticsWindowHeight) ? Visibility.Visible : Visibility.Collapsed;
            if (this.stack.Visibility == Visibility.Visible)
            {
                // With "#0" a count of 5 is shown as "5".
                this.ctrlInfo.Text = PiCam.GetParameterIntegerValue(this.parentControl.detector.handle, this.parameter).Value.ToString("#0");
            }
        }
    }
}
