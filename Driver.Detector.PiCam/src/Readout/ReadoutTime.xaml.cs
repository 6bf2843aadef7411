/*
 * Shows the camera's calculated readout time as read-only text rounded to a whole number. Init
 * stores the parent ReadoutControl, hides the panel and calls Update. Update shows the panel only
 * while the readout-time parameter is relevant and then fills in its value.
 */
using System.Windows;
using System.Windows.Controls;

namespace DetectorPiCam.Controls.Readout
{
    /// <summary>
    /// Interaction logic for ReadoutTime.xaml
    /// </summary>
    public partial class ReadoutTime : UserControl
    {
        internal ReadoutControl parentControl = null;
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_ReadoutTimeCalculation;

        public ReadoutTime()
        {
            this.InitializeComponent();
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

            // Collapsed when not relevant, so the panel takes no layout space.
            this.stack.Visibility = PiCam.IsParameterRelevant(this.parentControl.detector.handle, this.parameter) ? Visibility.Visible : Visibility.Collapsed;
            if (this.stack.Visibility == Visibility.Visible)
            {
                // With "#0" the value is rounded, e.g. 12.6 is shown as "13".
                this.ctrlInfo.Text = PiCam.GetParameterFloatingPointValue(this.parentControl.detector.handle, this.parameter).Value.ToString("#0");
            }
        }
    }
}
