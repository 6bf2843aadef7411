/*
 * Hosts the analog-to-digital conversion section of the PiCam settings. Init stores the detector
 * and parent, initialises the quality, speed, gain, bit depth, readout-port and EM gain child
 * controls with this control as their owner, and shows the advanced panel when the camera offers
 * pixel-bias correction or ADC EM gain. Update refreshes most of those children and then the
 * parent's readout time control. SaveSettings saves the advanced panel when it applies, raises the
 * ADC setup flag and pushes the detector's Settings to the hardware. Update and SaveSettings rely
 * on the fields that Init sets.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq;


using static DetectorPiCam.PiCam;

using PeldaRa.Library.PlugInSystem;

using PeldaRa.Hardware.Detector;

using PeldaRa.Library;

namespace DetectorPiCam.Controls
{
    /// <summary>
    /// Interaction logic for adc.xaml
    /// </summary>
    public partial class AnalogToDigitalConversion : UserControl
    {
        #region Constructor/Destructor
        public AnalogToDigitalConversion()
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
        /// With a missing or closed detector no child is initialised, and the advanced panel keeps
        /// the visibility given in XAML.
        /// </summary>
        public void Init(global::DetectorPiCam.Detector detector, global::DetectorPiCam.Controls.Settings parentControl)
        {
            this.detector = detector;
            this.parent = parentControl;

            if ((this.detector == null) || (!this.detector.IsOpen))
                return;

            // Each child receives this control, whose detector and parent fields are already set
            // at this point.
            this.ctrlQuality.Init(this);
            this.ctrlSpeed.Init(this);
            this.ctrlGain.Init(this);
            this.ctrlBitDepth.Init(this);
            this.ctrlReadoutPortsUsed.Init(this);
            this.ctrlEMGain.Init(this);

            // Either parameter is enough to show the panel. For example, a camera that lists only
            // AdcEMGain still gets the advanced section.
            if (this.detector.Properties.AvailableParameters.Contains(PicamParameter.PicamParameter_CorrectPixelBias) ||
                this.detector.Properties.AvailableParameters.Contains(PicamParameter.PicamParameter_AdcEMGain))
            {
                this.stackAdvanced.Visibility = Visibility.Visible;
                this.ctrlAdvanced.Init(this.detector, this.parent);
            }
            else
                this.stackAdvanced.Visibility = Visibility.Collapsed;
        }

        public void Update()
        {
            this.ctrlQuality.Update();
            this.ctrlSpeed.Update();
            this.ctrlGain.Update();
            this.ctrlBitDepth.Update();
            this.ctrlReadoutPortsUsed.Update();

            // Any exception raised while reaching the parent's readout time control, such as a
            // null parent before Init, is caught here. This keeps Update from throwing after the
            // ADC children have refreshed.
            try
            {
                // Also need to update exposure time limits on the UI
                this.parent.ctrlReadout.ctrlTime.Update();
            }
            catch (Exception ex)
            {
            }
        }

        public void SaveSettings()
        {
            if ((this.detector == null) || (!this.detector.IsOpen))
                return;

            // This repeats the availability test from Init, so the advanced panel is saved only
            // when Init set it up.
            if (this.detector.Properties.AvailableParameters.Contains(PicamParameter.PicamParameter_CorrectPixelBias) ||
                this.detector.Properties.AvailableParameters.Contains(PicamParameter.PicamParameter_AdcEMGain))
            {
                this.ctrlAdvanced.SaveSettings();
            }

            // The ADC setup flag is raised before the detector's current Settings object is
            // pushed.
            this.detector.setupADC = true;
            this.detector.SetupDetectorParameters(this.detector.Settings);
        }
        #endregion

        /// <summary>
        /// Closing the advanced popup saves that panel at once. Unlike SaveSettings, there is no
        /// open check and no push to the detector here.
        /// </summary>
        private void ctrlAdvanced_PopupClosed(object sender, RoutedEventArgs e)
        {
            if (this.detector.Properties.AvailableParameters.Contains(PicamParameter.PicamParameter_CorrectPixelBias) ||
                this.detector.Properties.AvailableParameters.Contains(PicamParameter.PicamParameter_AdcEMGain))
            {
                this.ctrlAdvanced.SaveSettings();
            }
        }
    }
}
