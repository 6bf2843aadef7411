using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using PeldaRa;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Hardware.Detector;

namespace DetectorAndor.Controls
{
    /// <summary>
    /// An UserControl for accessing the detector parameters
    /// </summary>
    public partial class Settings : SettingsUIBase
    {
        #region Properties

        public IApplication Application
        {
            get
            {
                return Global.application;
            }
        }

        public DetectorAndorCMOS.Detector detector = null;
        #endregion

        #region Constructor

        /// <summary>
        /// Default Constructor
        /// </summary>
        public Settings()
        {
            InitializeComponent();

            // Hide for the moment
            expanderReadout.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Called when the control is loaded in the user interface
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }
        #endregion

        #region Abstract properties/methods

        /// <summary>
        /// Initializes the control with detector parameters
        /// </summary>
        /// <param name="detector">the detector parameters</param>
        /// <returns>True if control could be initialized</returns>
        public override bool Init(DetectorBase detector)
        {
            // Any detector that is not a DetectorAndorCMOS.Detector becomes null here, and Init
            // reports false.
            this.detector = detector as DetectorAndorCMOS.Detector;

            if (this.detector == null) return false;

            // The sub-editors are initialised in sequence inside one try. An exception stops the
            // rest of the sequence, so later editors stay uninitialised.
            try
            {
                ctrlCommonAcqSettings.Init(this.detector);
                ctrlADC.Init(this.detector);
                ctrlReadout.Init(this.detector);
                ctrlROI.Init(this.detector);
                ctrlSensor.Init(this.detector);
                ctrlShutter.Init(this.detector);
                ctrlTrigger.Init(this.detector);

                // The gating editor is only initialised when the camera reports gate mode.
                // Otherwise it is hidden, and SaveSettings skips it under the same condition.
                if (this.detector.Properties.FeatureGateMode.IsAvailable)
                {
                    ctrlGating.Init(this.detector);
                }
                else
                    ctrlGating.Visibility = Visibility.Collapsed;

                ctrlCorrections.Init(this.detector);
            }
            catch (Exception e)
            {
                // Logs the message and stack trace when one exists, otherwise just the message.
                if (e.StackTrace != null) Logfile.AddString("andor_logfile.txt", $"Error: Settings.Init(): {e.Message} - {e.StackTrace}");
                else Logfile.AddString("andor_logfile.txt", $"Error: Settings.Init(): {e.Message}");
            }

            // Returns true even when a sub-editor threw above. False only means the detector had
            // the wrong type.
            return true;
        }

        /// <summary>
        /// Saves all user settings
        /// </summary>
        public override void SaveSettings()
        {
            if (detector == null) return;
            if (!detector.IsOpen) return;

            ctrlCommonAcqSettings.SaveSettings();
            ctrlADC.SaveSettings();
            ctrlReadout.SaveSettings();
            ctrlROI.SaveSettings();
            ctrlSensor.SaveSettings();
            ctrlShutter.SaveSettings();
            ctrlTrigger.SaveSettings();
            if (detector.Properties.FeatureGateMode.IsAvailable) ctrlGating.SaveSettings();
            ctrlCorrections.SaveSettings();
        }

        /// <summary>
        /// Gets or sets the exposure time
        /// </summary>
        public override double ExposureTimeInMilliseconds
        {
            get
            {
                return ctrlCommonAcqSettings.ctrlExposureTime.ValueInMilliseconds;
            }
            set
            {
                ctrlCommonAcqSettings.ctrlExposureTime.ValueInMilliseconds = value;
            }
        }

        /// <summary>
        /// Gets or sets the entrance slit is shut or open while camera is not exposed.
        /// This can be combined with 'UseTriggerMode' e.g. to exclude light while the detector reads out data
        /// </summary>
        public override bool UseClosedShutter
        {
            // Shutter mode index 1 is taken to mean a closed shutter. No selection counts as open.
            get
            {
                if (ctrlShutter.ctrlMode.SelectedIndex < 0) return false;
                return (ctrlShutter.ctrlMode.SelectedIndex == 1);
            }
            set
            {
                // True selects index 1; false moves off index 1 to the first mode and keeps any
                // other mode already selected.
                if (value) ctrlShutter.ctrlMode.SelectedIndex = 1;
                else if (ctrlShutter.ctrlMode.SelectedIndex == 1) ctrlShutter.ctrlMode.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Gets or sets if the detector is triggered through an external trigger signal
        /// </summary>
        public override bool UseTriggerMode
        {
            // A trigger mode counts as external when its name contains "ext", ignoring case. The
            // selected Source index is used directly as a position in the detector's TriggerModes list.
            get
            {
                if (ctrlTrigger.ctrlSource.SelectedIndex < 0) return false;

                DetectorAndorCMOS.EnumerationObject selObj = detector.Properties.TriggerModes.Enumerations[ctrlTrigger.ctrlSource.SelectedIndex];
                return (selObj.Name.ToLower().Contains("ext"));
            }
            set
            {
                // True visits every matching mode, so the last one whose name contains "ext" ends
                // up selected; if none match, the selection is left unchanged. False moves off an
                // external mode to the first mode and keeps any other mode already selected.
                if (!value)
                {
                    if (UseTriggerMode) ctrlTrigger.ctrlSource.SelectedIndex = 0;
                    return;
                }
                for (int i = 0; i < detector.Properties.TriggerModes.Enumerations.Length; i++)
                {
                    DetectorAndorCMOS.EnumerationObject selObj = detector.Properties.TriggerModes.Enumerations[i];

                    if (selObj.Name.ToLower().Contains("ext"))
                        ctrlTrigger.ctrlSource.SelectedIndex = i;
                }
            }
        }

        /// <summary>
        /// Gets or sets the number of frames
        /// </summary>
        public override int NoOfFrames
        {
            get
            {
                return ctrlCommonAcqSettings.ctrlNumberOfFrames.Value;
            }
            set
            {
                ctrlCommonAcqSettings.ctrlNumberOfFrames.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets the delay after each frame acquisition in milliseconds
        /// </summary>
        public override double NoOfFramesTime
        {
            get
            {
                return ctrlCommonAcqSettings.ctrlNumberOfFramesDelay.ValueInMilliseconds;
            }
            set
            {
                ctrlCommonAcqSettings.ctrlNumberOfFramesDelay.ValueInMilliseconds = value;
            }
        }

        /// <summary>
        /// Gets or sets the number of accumulations
        /// </summary>
        public override int NoOfAccumulations
        {
            get
            {
                return ctrlCommonAcqSettings.ctrlNumberOfAccumulations.Value;
            }
            set
            {
                ctrlCommonAcqSettings.ctrlNumberOfAccumulations.Value = value;
            }
        }

        /// <summary>
        /// Gets or sets if accumulations that should be taken during an exposure should be done in background
        /// </summary>
        public override bool AccumulationsInBackground
        {
            get
            {
                // This cast throws if IsChecked is null (indeterminate).
                return (bool)ctrlCommonAcqSettings.ctrlAccumulationsBackground.IsChecked;
            }
            set
            {
                ctrlCommonAcqSettings.ctrlAccumulationsBackground.IsChecked = value;
            }
        }

        /// <summary>
        /// Gets or sets the average calculation used to combine exposures.
        /// If false, the combination will be just done by plane additions
        /// </summary>
        public override bool AccumulationsCalcAverage
        {
            get
            {
                return (bool)ctrlCommonAcqSettings.ctrlAccumulationsAverage.IsChecked;
            }
            set
            {
                ctrlCommonAcqSettings.ctrlAccumulationsAverage.IsChecked = value;
            }
        }

        /// <summary>
        /// Gets or sets the acquisition state.
        /// If an acquisition is active, the user should get feedback by greying out the inactive controls
        /// of the control
        /// </summary>
        public override bool IsAcquisitionActive
        {
            get
            {
                return base.IsAcquisitionActive;
            }
            // The base state is updated first. The controls are then toggled through the
            // application dispatcher, so this setter can be called from a non-UI thread.
            set
            {
                base.IsAcquisitionActive = value;

                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    // Only stackMain is disabled on the common-settings and corrections editors,
                    // which leaves their other parts usable. The gating editor is not disabled
                    // here.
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
