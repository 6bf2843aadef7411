/*
 * Groups the gating and modulation settings of the PiCam panel. Init stores the parent and the
 * detector and, when the detector is open, initialises the gate mode, repetitive and sequential
 * gate controls and the modulation duration, frequency, phase and custom controls. It then calls
 * Update, which refreshes the same children in order and then the parent's ROI control.
 * SaveSettings pushes the detector's Settings without raising a setup flag.
 */
using System;
using System.Windows;
using System.Windows.Controls;


using static DetectorPiCam.PiCam;
using DetectorPiCam.Classes;

using PeldaRa.Library.PlugInSystem;

using PeldaRa.Hardware.Detector;

using PeldaRa.Library;

namespace DetectorPiCam.Controls
{
    /// <summary>
    /// Interaction logic for gating.xaml
    /// </summary>
    public partial class GatingControl : UserControl
    {
        #region Constructor/Destructor
        public GatingControl()
        {
            this.InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns our application reference
        /// </summary>
        public IApplication Application
        {
            get
            {
                return Global.application;
            }
        }
        #endregion

        #region Member Variables
        public global::DetectorPiCam.Detector detector = null;
        public global::DetectorPiCam.Controls.Settings parent = null;
        #endregion

        #region Methods
        /// <summary>
        /// With a missing or closed detector, only the two fields are set; no child is initialised
        /// and Update is not called.
        /// </summary>
        public void Init(global::DetectorPiCam.Detector detector, global::DetectorPiCam.Controls.Settings parentControl)
        {
            this.parent = parentControl;
            this.detector = detector;

            if ((this.detector == null) || (!this.detector.IsOpen))
                return;

            // Each child is handed this control, so the detector and parent fields must already be
            // assigned, as they are above.
            this.ctrlMode.Init(this);

            this.ctrlRepetitiveGate.Init(this);

            this.ctrlSequentialStartGate.Init(this);

            this.ctrlSequentialEndGate.Init(this);
            this.ctrlModulationDuration.Init(this);
            this.ctrlModulationFrequency.Init(this);
            this.ctrlModulationPhase.Init(this);
            this.ctrlSequentialStartingModulationPhase.Init(this);
            this.ctrlSequentialEndingModulationPhase.Init(this);
            this.ctrlCustomModulation.Init(this);

            // Update runs at the end of Init so that the children and the parent's ROI display
            // reflect the current settings straight away.
            this.Update();
        }

        public void Update()
        {
            // A single try covers every refresh. An exception in, say, ctrlRepetitiveGate skips
            // all later children and the ROI refresh, and is then caught.
            try
            {
                this.ctrlMode.Update();
                this.ctrlRepetitiveGate.Update();
                this.ctrlSequentialStartGate.Update();
                this.ctrlSequentialEndGate.Update();

                this.ctrlModulationDuration.Update();
                this.ctrlModulationFrequency.Update();
                this.ctrlModulationPhase.Update();
                this.ctrlSequentialStartingModulationPhase.Update();
                this.ctrlSequentialEndingModulationPhase.Update();
                this.ctrlCustomModulation.Update();

                // Also update the ROI
                this.parent.ctrlROI.Update();
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// When the detector is open, the detector's own Settings object is sent unchanged to
        /// SetupDetectorParameters.
        /// </summary>
        public void SaveSettings()
        {
            if ((this.detector == null) || (!this.detector.IsOpen))
                return;

            this.detector.SetupDetectorParameters(this.detector.Settings);
        }
        #endregion
    }
}
