/*
 * Shows the detector's ADC bit depth as read-only text, visible only while the camera reports the
 * bit-depth parameter as relevant. Init stores the parent ADC control and hides the view, and each
 * Update rechecks relevance and, when the view is shown, rereads the current integer value.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.General.Editors;

namespace DetectorPiCam.Controls.ADC
{
    /// <summary>
    /// Interaction logic for BitDepth.xaml
    /// </summary>
    public partial class BitDepth : UserControl
    {
        internal AnalogToDigitalConversion parentControl = null;
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_AdcBitDepth;
        
        public BitDepth()
        {
            this.InitializeComponent();
        }

        // initialize part
        public void Init(AnalogToDigitalConversion parentControl)
        {
            this.parentControl = parentControl;
            this.Visibility = Visibility.Collapsed;
            
            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter))
            {
            }
            Update();
        }

        public void Update()
        {
            if (this.parentControl == null)
                return;
            this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? Visibility.Visible : Visibility.Collapsed;
            if (this.Visibility == Visibility.Visible)
            {
                // Formats the value without decimals, so 16 becomes "16 bits".
                this.ctrlInfo.Text = PiCam.GetParameterIntegerValue(parentControl.detector.handle, parameter).Value.ToString("#0") + " bits";
            }
        }
    }
}
