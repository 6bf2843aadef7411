/*
 * Groups the readout settings of an open detector. Init gives each of the six child controls this
 * panel, so they can reach the detector and the parent Settings, then refreshes them. Update
 * refreshes the children and then the parent's region panel, whose choices depend on the readout
 * mode. SaveSettings sets the readout flag and applies the detector's settings.
 */
using System;
using ActiproSoftware.Collections.ObjectModel;
using DetectorPiCam.Controls.Readout;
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
    /// Interaction logic for Readout.xaml
    /// </summary>
    public partial class ReadoutControl : UserControl
    {
        public IApplication Application => Global.application;

        public Detector detector = null;
        public Settings parent = null;

        public ReadoutControl()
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

            // Children are set up only for an open detector; for a closed one they are never given
            // this panel.
            ctrlReadoutControlMode.Init(this);
            ctrlKineticsWindowHeight.Init(this);
            ctrlKineticsStorageShiftRate.Init(this);
            ctrlFramesPerReadout.Init(this);
            ctrlEstimatedFrameRate.Init(this);
            ctrlTime.Init(this);

            Update();
        }

        public void Update()
        {
            // Any exception from a child or from the region panel is caught and dropped, so a
            // refresh that fails partway leaves the later controls unrefreshed without any notice.
            try
            {
                ctrlReadoutControlMode.Update();
                ctrlKineticsWindowHeight.Update();
                ctrlKineticsStorageShiftRate.Update();
                ctrlFramesPerReadout.Update();
                ctrlEstimatedFrameRate.Update();
                ctrlTime.Update();

                // RegionOfInterest.Update reads the current readout mode and hides some of its
                // choices in Kinetics mode, so it has to run after a mode change.
                this.parent.ctrlROI.Update();

            }
            catch (Exception e)
            {
            }
        }

        public void SaveSettings()
        {
            if (detector == null || !detector.IsOpen)
                return;

            // The flag is set before the call, in the same way the region and shutter panels set
            // setupRegionOfInterest and setupShutter before calling SetupDetectorParameters.
            detector.setupReadout = true;
            detector.SetupDetectorParameters(detector.Settings);
        }
    }
}
