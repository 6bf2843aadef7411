/*
 * Top-level PiCam settings panel that the detector host drives through SettingsUIBase. Init casts
 * the generic detector to the PiCam detector, initialises every section with itself as parent (ROI
 * first), and hides the gating and shutter sections the camera lacks. Update and SaveSettings call
 * each section in a fixed order. The overridden properties map the host's generic acquisition
 * settings onto specific child controls. IsAcquisitionActive enables or disables the sections on
 * the UI thread, while Temperature and RegionOfInterest work on the detector and its Settings
 * directly.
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
    /// Interaction logic for settings.xaml
    /// </summary>
    public partial class Settings : PeldaRa.Hardware.Detector.SettingsUIBase
    {
        #region Constructor/Destructor
        public Settings()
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
        #endregion

        #region Methods
        /// <summary>
        /// The cast yields null for any other detector type, and Init then returns false. Sections
        /// are initialised even when the camera is closed; the sections that take a detector check
        /// IsOpen themselves.
        /// </summary>
        public override bool Init(PeldaRa.Hardware.Detector.DetectorBase detector)
        {

            // This needs to be set up for all sub-controls.
            this.detector = detector as global::DetectorPiCam.Detector;

            if (this.detector == null)
                return false;

            // ROI First - other controls depend on it
            this.ctrlROI.Init(this.detector, this);

            this.ctrlCommonAcqSettings.Init(this.detector, this);

            this.ctrlADC.Init(this.detector, this);
            this.ctrlReadout.Init(this.detector, this);
            this.ctrlGating.Init(this.detector, this);
            this.ctrlSensor.Init(this.detector, this);
            this.ctrlShutter.Init(this.detector, this);
            this.ctrlTrigger.Init(this.detector, this);
            this.ctrlCorrections.Init(this.detector, this);

            // Hide the sections the detector does not support
            this.expanderGating.Visibility = PiCam.DoesParameterExist(this.detector.handle, PicamParameter.PicamParameter_GatingMode) ? Visibility.Visible : Visibility.Collapsed;
            // Gating appears only when GatingMode exists and the shutter section only when
            // ShutterTimingMode exists; every other section stays visible.
            this.expanderShutter.Visibility = PiCam.DoesParameterExist(this.detector.handle, PicamParameter.PicamParameter_ShutterTimingMode) ? Visibility.Visible : Visibility.Collapsed;

            return true;
        }

        /// <summary>
        /// ROI is refreshed here after Gating, and the gating section's own Update also refreshes
        /// ROI, so it is updated twice.
        /// </summary>
        public void Update()
        {
            this.ctrlCommonAcqSettings.Update();
            this.ctrlADC.Update();
            this.ctrlReadout.Update();
            this.ctrlGating.Update();
            this.ctrlROI.Update();
            this.ctrlSensor.Update();
            this.ctrlShutter.Update();
            this.ctrlTrigger.Update();
        }

        /// <summary>
        /// Nothing is saved unless the detector is open. Sections then save in a fixed order,
        /// ending with corrections.
        /// </summary>
        public override void SaveSettings()
        {
            if ((this.detector == null) || (!this.detector.IsOpen))
                return;

            this.ctrlCommonAcqSettings.SaveSettings();
            this.ctrlADC.SaveSettings();
            this.ctrlReadout.SaveSettings();
            this.ctrlGating.SaveSettings();
            this.ctrlROI.SaveSettings();
            this.ctrlSensor.SaveSettings();
            this.ctrlShutter.SaveSettings();
            this.ctrlTrigger.SaveSettings();
            this.ctrlCorrections.SaveSettings();
        }

        public override double ExposureTimeInMilliseconds
        {
            get { return (this.ctrlCommonAcqSettings.ctrlExposureTime.ValueInMilliseconds); }
            set { this.ctrlCommonAcqSettings.ctrlExposureTime.ValueInMilliseconds = value; }
        }
        public override bool UseClosedShutter
        {
            // True maps to mode value 2 and false to 1. Any other selected value, for example 3,
            // reads back as false.
            get { return ((this.ctrlShutter.ctrlMode.SelectedValue == 2) ? true : false); }
            set { if (value) this.ctrlShutter.ctrlMode.SelectedValue = 2; else this.ctrlShutter.ctrlMode.SelectedValue = 1; }
        }
        public override bool UseTriggerMode
        {
            // This uses the same 2/1 mapping on the trigger response selector, so only value 2
            // reads as true.
            get { return ((this.ctrlTrigger.ctrlTriggerResponse.SelectedValue == 2) ? true : false); }
            set { if (value) this.ctrlTrigger.ctrlTriggerResponse.SelectedValue = 2; else this.ctrlTrigger.ctrlTriggerResponse.SelectedValue = 1; }
        }
        public override int NoOfFrames
        {
            get { return (this.ctrlCommonAcqSettings.ctrlNumberOfFrames.Value); }
            set { this.ctrlCommonAcqSettings.ctrlNumberOfFrames.Value = value; }
        }
        public override double NoOfFramesTime
        {
            // The delay between frames is exposed in milliseconds.
            get { return (this.ctrlCommonAcqSettings.ctrlNumberOfFramesDelay.ValueInMilliseconds); }
            set { this.ctrlCommonAcqSettings.ctrlNumberOfFramesDelay.ValueInMilliseconds = value; }
        }
        public override int NoOfAccumulations
        {
            get { return (this.ctrlCommonAcqSettings.ctrlNumberOfAccumulations.Value); }
            set { this.ctrlCommonAcqSettings.ctrlNumberOfAccumulations.Value = value; }
        }
        public override bool AccumulationsInBackground
        {
            get { return ((bool)this.ctrlCommonAcqSettings.ctrlAccumulationsBackground.IsChecked); }
            set { this.ctrlCommonAcqSettings.ctrlAccumulationsBackground.IsChecked = value; }
        }
        public override bool AccumulationsCalcAverage
        {
            get { return ((bool)this.ctrlCommonAcqSettings.ctrlAccumulationsAverage.IsChecked); }
            set { this.ctrlCommonAcqSettings.ctrlAccumulationsAverage.IsChecked = value; }
        }

        public override bool IsAcquisitionActive
        {
            get
            {
                return base.IsAcquisitionActive;
            }

            // The base state is updated first. Dispatcher.Invoke then runs the lambda on the UI
            // thread and waits for it, so the setter can be called from another thread.
            set
            {
                base.IsAcquisitionActive = value;

                //Enable/disable all controls based on the value
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    // Common acquisition settings and corrections disable only their stackMain
                    // panel, while the other sections are disabled as a whole.
                    this.ctrlCommonAcqSettings.stackMain.IsEnabled = !value;
                    this.ctrlADC.IsEnabled = !value;
                    this.ctrlReadout.IsEnabled = !value;
                    this.ctrlGating.IsEnabled = !value;
                    this.ctrlROI.IsEnabled = !value;
                    this.ctrlSensor.IsEnabled = !value;
                    this.ctrlShutter.IsEnabled = !value;
                    this.ctrlTrigger.IsEnabled = !value;
                    this.ctrlCorrections.stackMain.IsEnabled = !value;
                }));
            }
        }

        /// <summary>
        /// Returns or sets the sensor temperature
        /// </summary>
        public override double Temperature
        {
            get
            {
                // If reading the temperature fails, the getter returns 0.0.
                try
                {
                    return this.detector.ReadTemperature();
                }
                catch (Exception ex)
                {
                    return 0.0;
                }
            }

            set
            {
                // The on-screen setpoint is set before the detector is written. If
                // WriteTemperature throws, the control still shows the new value.
                try
                {
                    this.ctrlSensor.ctrlTemperatureSetpoint.ctrlValue.Value = value;
                    this.detector.WriteTemperature(value);
                }
                catch (Exception ex)
                {
                }
            }
        }

        public override RegionDefinition RegionOfInterest
        {
            get
            {
                try
                {
                    // Only the first region is returned. If the list is empty or the lookup fails,
                    // a default RegionDefinition is returned instead.
                    var regions = this.detector.GetRegionDefinitionsFromSettings(this.detector.Settings, false);
                    return regions[0];
                }
                catch (Exception ex)
                {
                    return new RegionDefinition();
                }
            }

            set
            {
                // The custom region list is replaced by the single value, the mode is switched to
                // Custom and the custom tab is selected. This setter does not call
                // SetupDetectorParameters.
                try
                {
                    // Select custom region and show it
                    this.detector.Settings.RegionOfInterest.CustomRegionOfInterests.Clear();
                    this.detector.Settings.RegionOfInterest.CustomRegionOfInterests.Add(value);
                    this.detector.Settings.RegionOfInterest.Mode = RegionOfInterestMode.Custom;
                    this.ctrlROI.ctrlCustom.IsSelected = true;
                }
                catch (Exception ex)
                {
                }
            }
        }
        #endregion
    }
}
