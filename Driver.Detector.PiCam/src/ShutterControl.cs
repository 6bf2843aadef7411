/*
 * Groups the shutter mode, opening delay and closing delay controls for one detector. Init hands
 * this panel to the three children only when the detector is open, and Update refreshes them.
 * Unlike the readout and region panels, Init here does not call Update. SaveSettings sets the
 * shutter flag and applies the detector's settings.
 */
using ActiproSoftware.Collections.ObjectModel;
using DetectorPiCam.Controls.Shutter;
using PeldaRa.Controls;
using PeldaRa.Controls.Acquisition;
using PeldaRa.Controls.Document;
using PeldaRa.Controls.General;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using System.Windows;
using System.Windows.Controls;

namespace DetectorPiCam.Controls
{
    /// <summary>
    /// Interaction logic for ShutterControl.xaml
    /// </summary>
    public partial class ShutterControl : UserControl
    {
        public IApplication Application => Global.application;

        public Detector detector = null;
        public Settings parent = null;

        public ShutterControl()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
        

        public void Init(Detector detector, Settings parentControl)
        {
            parent = parentControl;
            this.detector = detector;

            if (this.detector == null || !this.detector.IsOpen)
                return;

            ctrlMode.Init(this);
            ctrlOpeningDelay.Init(this);
            ctrlClosingDelay.Init(this);
        }

        /// <summary>
        /// Has no detector check and no exception handling, so it relies on Init having given the
        /// children this panel.
        /// </summary>
        public void Update()
        {
            ctrlMode.Update();
            ctrlOpeningDelay.Update();
            ctrlClosingDelay.Update();
        }

        public void SaveSettings()
        {
            if (detector == null || !detector.IsOpen)
                return;

            // Only the shutter flag is set, in the same way the readout and region panels set
            // their own flags before SetupDetectorParameters.
            detector.setupShutter = true;
            detector.SetupDetectorParameters(detector.Settings);
        }
    }
}
