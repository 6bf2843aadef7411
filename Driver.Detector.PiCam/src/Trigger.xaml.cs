/*
 * Groups ten trigger controls for one detector. Seven deal with the incoming trigger (source,
 * response, frequency, threshold, determination, coupling and termination) and three with the
 * outputs (sync master, aux output and output signal). Init hands this panel to all ten only when
 * the detector is open, and Update refreshes them in the same order. Init does not call Update
 * itself.
 */
using ActiproSoftware.Collections.ObjectModel;
using DetectorPiCam.Controls.TriggerIn;
using DetectorPiCam.Controls.TriggerOut;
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
    /// Interaction logic for Trigger.xaml
    /// </summary>
    public partial class Trigger : UserControl
    {
        public IApplication Application => Global.application;

        public Detector detector = null;
        public Settings parent = null;

        public Trigger()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }


        public void Init(Detector detector, Settings parentControl)
        {
            // Detector and parent are stored before the open check, so they are set even when the
            // children are left unset.
            parent = parentControl;
            this.detector = detector;

            if (this.detector == null || !this.detector.IsOpen)
                return;

            ctrlTriggerSource.Init(this);
            ctrlTriggerResponse.Init(this);
            ctrlTriggerFrequency.Init(this);
            ctrlTriggerThreshold.Init(this);
            ctrlTriggerDetermination.Init(this);
            ctrlTriggerCoupling.Init(this);
            ctrlTriggerTermination.Init(this);

            ctrlTriggerOutSyncMASTER.Init(this);
            ctrlTriggerAuxOutput.Init(this);
            ctrlTriggerOutputSignal.Init(this);
        }

        public void Update()
        {
            // Has no detector check, so the children must already have been given this panel by
            // Init.
            ctrlTriggerSource.Update();
            ctrlTriggerResponse.Update();
            ctrlTriggerFrequency.Update();
            ctrlTriggerThreshold.Update();
            ctrlTriggerDetermination.Update();
            ctrlTriggerCoupling.Update();
            ctrlTriggerTermination.Update();

            ctrlTriggerOutSyncMASTER.Update();
            ctrlTriggerAuxOutput.Update();
            ctrlTriggerOutputSignal.Update();
        }

        public void SaveSettings()
        {
            if (detector == null || !detector.IsOpen)
                return;
        }
    }
}
