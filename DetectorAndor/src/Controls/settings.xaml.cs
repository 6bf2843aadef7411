using System;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.General;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;

namespace DetectorAndor.Controls
{
    /// <summary>
    /// Interaction logic for settings.xaml
    /// </summary>
    public partial class Settings : SettingsUIBase
    {
        #region Globals

        /// <summary>
        /// Resolved on every access from the library's global, so it always reflects the current
        /// application instance.
        /// </summary>
        public IApplication Application => PeldaRa.Library.Global.application;

        /// <summary>
        /// Stays null until Init receives a DetectorBase that is a Detector; SaveSettings relies on
        /// that null check.
        /// </summary>
        public Detector detector = null;

        #endregion

        #region Default Constructor

        public Settings()
        {
            InitializeComponent();

            // Readout stays collapsed here and in UpdateControls in every user mode, so it is
            // never shown.
            this.expanderReadout.Visibility = Visibility.Collapsed;

            PeldaRa.Library.Global.UserModeChanged += Global_UserModeChanged;
            // The static UserModeChanged event would otherwise keep this control alive and keep
            // updating it after it leaves the tree.
            this.Unloaded += SettingsControl_Unloaded;
        }

        #endregion

        #region Control's Events

        /// <summary>
        /// Called when the control is loaded.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Called when the user mode changes.
        /// </summary>
        private void Global_UserModeChanged(object sender, RoutedEventArgs e)
        {
            UpdateControls();
        }

        /// <summary>
        /// Called when the control is unloaded.
        /// </summary>
        private void SettingsControl_Unloaded(object sender, RoutedEventArgs e)
        {
            PeldaRa.Library.Global.UserModeChanged -= Global_UserModeChanged;
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Updates the controls visibility based on user mode.
        /// </summary>
        private void UpdateControls()
        {
            // Show all the expanders
            expanderADC.Visibility = Visibility.Visible;
            // Readout is collapsed even in expert mode, unlike the other expanders reset to
            // Visible here.
            expanderReadout.Visibility = Visibility.Collapsed;
            expanderROI.Visibility = Visibility.Visible;
            expanderShutter.Visibility = Visibility.Visible;
            expanderTrigger.Visibility = Visibility.Visible;
            separatorCorrections.Visibility = Visibility.Visible;
            expanderCorrections.Visibility = Visibility.Visible;

            // If not expert mode, collapse the expanders
            if (PeldaRa.Library.Global.UseBeginnerExpertMode && PeldaRa.Library.Global.CurrentUserMode == UserMode.Beginner)
            {
                // The panel is only reduced when the beginner/expert feature is enabled and the
                // user is Basic; with the feature off, everything listed above stays visible.
                expanderADC.Visibility = Visibility.Collapsed;
                expanderReadout.Visibility = Visibility.Collapsed;
                expanderROI.Visibility = Visibility.Collapsed;
                expanderShutter.Visibility = Visibility.Collapsed;
                expanderTrigger.Visibility = Visibility.Collapsed;
                separatorCorrections.Visibility = Visibility.Collapsed;
                expanderCorrections.Visibility = Visibility.Collapsed;
            }

            // Sensor controls manage their own advanced items, so the mode change is passed on to
            // them.
            ctrlSensor.UpdateAdvancedControls();
        }

        #endregion

        #region Public Function

        /// <summary>
        /// Initializes the control.
        /// </summary>
        public override bool Init(DetectorBase detector)
        {
            // Get hold of the detector
            this.detector = detector as Detector;
            // A detector of another type is rejected, and no child control is initialised.
            if (this.detector == null)
                return false;

            // An exception from any child Init is swallowed, so the children after it stay
            // uninitialised while Init still returns true.
            try
            {
                ctrlCommonAcqSettings.Init(this.detector);
                ctrlADC.Init(this.detector);
                ctrlReadout.Init(this.detector);
                ctrlROI.Init(this.detector);
                ctrlSensor.Init(this.detector);
                ctrlShutter.Init(this.detector);
                ctrlTrigger.Init(this.detector);
                ctrlCorrections.Init(this.detector);
            }
            catch (Exception)
            {
            }
            finally
            {
                // Visibility is applied even if a child Init throws, so the user mode is respected
                // in every case.
                UpdateControls();
            }

            return true;
        }

        /// <summary>
        /// Saves persistent settings not handled via configuration items.
        /// </summary>
        public override void SaveSettings()
        {
            // Nothing is written unless the camera is connected and open.
            if (detector == null || !detector.IsOpen)
                return;

            // Each child saves its own section; the children check the detector again themselves.
            ctrlCommonAcqSettings.SaveSettings();
            ctrlADC.SaveSettings();
            ctrlReadout.SaveSettings();
            ctrlROI.SaveSettings();
            ctrlSensor.SaveSettings();
            ctrlShutter.SaveSettings();
            ctrlTrigger.SaveSettings();
            ctrlCorrections.SaveSettings();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets and sets the exposure time used in data acquisition.
        /// </summary>
        public override double ExposureTimeInMilliseconds
        {
            get { return ctrlCommonAcqSettings.ctrlExposureTime.ValueInMilliseconds; }
            set { ctrlCommonAcqSettings.ctrlExposureTime.ValueInMilliseconds = value; }
        }

        /// <summary>
        /// Gets a value indicating whether closed shutter measurements should be taken.
        /// </summary>
        public override bool UseClosedShutter
        {
            get
            {
                if (ctrlShutter.ctrlMode.SelectedIndex < 0)
                    return false;

                // Index 2 is the "Closed" item of the shutter combo box (0 Auto, 1 Open, 2 Closed).
                return ctrlShutter.ctrlMode.SelectedIndex == 2;  // 2 = Closed, 1 = Open
            }
            set
            {
                // True selects Closed (index 2); false selects Open (index 1).
                ctrlShutter.ctrlMode.SelectedIndex = value ? 2 : 1;  // 2 = Closed, 1 = Open
            }
        }

        /// <summary>
        /// Gets a value indicating whether software/internal or external triggering should be used.
        /// </summary>
        public override bool UseTriggerMode
        {
            get
            {
                if (ctrlTrigger.ctrlSource.SelectedIndex < 0)
                    return false;

                // The Source index looks up Timing_Modes, the list that fills the Source combo box.
                EnumerationObject mode = detector.Properties.Timing_Modes[ctrlTrigger.ctrlSource.SelectedIndex];
                // A mode counts as external when its lower-cased name contains "ext".
                return mode.Name.ToLower().Contains("ext");
            }
            set
            {
                // False moves off an external mode to the first mode and keeps any other mode
                // already selected.
                if (!value)
                {
                    if (UseTriggerMode)
                        ctrlTrigger.ctrlSource.SelectedIndex = 0;
                    return;
                }
                // Every match overwrites the selection, so the last mode containing "ext" wins;
                // with no match the selection stays as it was.
                for (int i = 0; i < detector.Properties.Timing_Modes.Length; ++i)
                {
                    EnumerationObject mode = detector.Properties.Timing_Modes[i];
                    if (mode.Name.ToLower().Contains("ext"))
                        ctrlTrigger.ctrlSource.SelectedIndex = i;
                }
            }
        }

        /// <summary>
        /// Returns the number of frames.
        /// </summary>
        public override int NoOfFrames
        {
            get { return ctrlCommonAcqSettings.ctrlNumberOfFrames.Value; }
            set { ctrlCommonAcqSettings.ctrlNumberOfFrames.Value = value; }
        }

        /// <summary>
        /// Returns the time for a number of frames.
        /// </summary>
        public override double NoOfFramesTime
        {
            get { return ctrlCommonAcqSettings.ctrlNumberOfFramesDelay.ValueInMilliseconds; }
            set { ctrlCommonAcqSettings.ctrlNumberOfFramesDelay.ValueInMilliseconds = value; }
        }

        /// <summary>
        /// Returns the number of accumulations.
        /// </summary>
        public override int NoOfAccumulations
        {
            get { return ctrlCommonAcqSettings.ctrlNumberOfAccumulations.Value; }
            set { ctrlCommonAcqSettings.ctrlNumberOfAccumulations.Value = value; }
        }

        /// <summary>
        /// Returns true if accumulations are to be handled in the background.
        /// </summary>
        public override bool AccumulationsInBackground
        {
            // IsChecked.Value throws if the check box is in its indeterminate (null) state.
            get { return ctrlCommonAcqSettings.ctrlAccumulationsBackground.IsChecked.Value; }
            set { ctrlCommonAcqSettings.ctrlAccumulationsBackground.IsChecked = value; }
        }

        /// <summary>
        /// Determines if accumulations are to be averaged.
        /// </summary>
        public override bool AccumulationsCalcAverage
        {
            // IsChecked.Value throws if the check box is in its indeterminate (null) state.
            get { return ctrlCommonAcqSettings.ctrlAccumulationsAverage.IsChecked.Value; }
            set { ctrlCommonAcqSettings.ctrlAccumulationsAverage.IsChecked = value; }
        }

        /// <summary>
        /// Sets/Gets whether a data acquisition is underway.
        /// </summary>
        public override bool IsAcquisitionActive
        {
            get { return (base.IsAcquisitionActive); }
            set
            {
                // The base state is updated first, on the caller's thread, before the controls are
                // locked.
                base.IsAcquisitionActive = value;
                // Acquisition may change this from a worker thread; control state can only be set
                // on the UI thread, so the caller blocks until it is done.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    // For these two children only the inner stackMain is disabled, not the whole
                    // control.
                    ctrlCommonAcqSettings.stackMain.IsEnabled = !value;
                    ctrlADC.IsEnabled = !value;
                    ctrlReadout.IsEnabled = !value;
                    ctrlROI.IsEnabled = !value;
                    ctrlSensor.IsEnabled = !value;
                    ctrlShutter.IsEnabled = !value;
                    ctrlTrigger.IsEnabled = !value;
                    ctrlCorrections.stackMain.IsEnabled = !value;
                });
            }
        }

        #endregion
    }
}
