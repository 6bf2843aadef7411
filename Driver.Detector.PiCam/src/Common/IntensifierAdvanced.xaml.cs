/*
 * Groups the phosphor decay delay and its resolution editors into one panel and relays setup and
 * refresh calls to both of them. Init records the detector and the parent settings control, then
 * hands the parent to each child only when the detector is present and open. Update refreshes the
 * two children in the same order.
 */
using PeldaRa.Library.PlugInSystem;
using DetectorPiCam.Controls.Gating;
using System.Windows;
using System.Windows.Controls;
using DetectorPiCam.Controls.Common;


namespace DetectorPiCam.Controls.Common
{
    /// <summary>
    /// Interaction logic for IntensifierAdvanced.xaml
    /// </summary>
    public partial class IntensifierAdvanced : UserControl
    {
        public IApplication Application
        {
            get { return PeldaRa.Library.Global.application; }
        }

        // Common properties/functions
        public Detector detector = null;
        public CommonAcquisitionSettings parent = null;

        public IntensifierAdvanced()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        //----------------------------------
        // Common functions for controls 
        //----------------------------------
        public void Init(Detector detector, CommonAcquisitionSettings parentControl)
        {
            this.detector = detector;
            this.parent = parentControl;

            // The fields are assigned before this check, so they keep the given references even
            // when the children are left uninitialized.
            if (this.detector == null || this.detector.IsOpen == false)
                return;

            ctrlPhosphorDecayDelay.Init(parent);
            ctrlPhosphorDecayDelayResolution.Init(parent);
        }

        public void Update()
        {
            ctrlPhosphorDecayDelay.Update();
            ctrlPhosphorDecayDelayResolution.Update();
        }

        public void SaveSettings()
        {
            if (detector == null || detector.IsOpen == false)
                return;
        }
    }
}
