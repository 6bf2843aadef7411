/*
 * Binds a detector's general acquisition settings to this control's editors: exposure time and
 * unit, accumulations, frame count and inter-frame delay, and EM gain. Init copies values from
 * detector.Settings and detector.Properties into the editors, and SaveSettings writes them back
 * into the settings. Both do nothing unless a detector is set and open, so Init must run first.
 * Two handlers send edits to the camera at once: pressing Return in the exposure editor and
 * changing the EM gain. The file buttons import or export a settings file through the detector,
 * and after an import the detector's settings control is re-initialised.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Controls.General.Editors;
using PeldaRa.Library;
using PeldaRa.Library.File;
using PeldaRa.Controls.General;
using Button = System.Windows.Controls.Button;

namespace DetectorAndor.Controls
{
    /// <summary>
    /// Interaktionslogik für CommonAcquisitionSettings.xaml
    /// </summary>
    public partial class CommonAcquisitionSettings : UserControl
    {
        public IApplication Application
        {
            get { return PeldaRa.Library.Global.application; }
        }

        /// <summary>
        /// Detector whose settings are shown; it is set by Init and used by every handler, so it
        /// stays null until Init runs.
        /// </summary>
        public Detector detector = null;

        public CommonAcquisitionSettings()
        {
            InitializeComponent();
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
        }

        public void Init(Detector detector)
        {
            this.detector = detector;

            // The detector is stored before this check, so a closed detector is still remembered
            // but the editors keep their previous values.
            if (this.detector == null || !this.detector.IsOpen)
                return;

            // The setting holds milliseconds and the unit is stored separately, so a display unit
            // can be restored without changing the stored value.
            ctrlExposureTime.ValueInMilliseconds = this.detector.Settings.General.ExposureTime;
            ctrlExposureTime.Unit = this.detector.Settings.General.ExposureTimeUnit;
            ctrlNumberOfAccumulations.Value = this.detector.Settings.General.NumberOfAccumulations;
            ctrlAccumulationsBackground.IsChecked = this.detector.Settings.General.AccumulationsInBackground;
            ctrlAccumulationsAverage.IsChecked = this.detector.Settings.General.AccumulationsCalcAverage;
            // This averaging checkbox is backed by the View flag UseMultiplicationFactor, not by a
            // General setting.
            ctrlGeneralAccumulationsViewAverage.IsChecked = this.detector.Settings.View.UseMultiplicationFactor;
            ctrlNumberOfFrames.Value = this.detector.Settings.General.NumberOfFrames;
            ctrlNumberOfFramesDelay.ValueInMilliseconds = this.detector.Settings.General.NumberOfFramesDelay;
            ctrlNumberOfFramesDelay.Unit = this.detector.Settings.General.NumberOfFramesDelayUnit;
            
            // Without EM mode the panel is only collapsed, so the gain values below are still
            // loaded into the hidden editors.
            if (this.detector.IsEMModeAvailable)
                stackEMGain.Visibility = Visibility.Visible;
            else
                stackEMGain.Visibility = Visibility.Collapsed;



            ctrlEMGainEnable.IsChecked = this.detector.Settings.General.EMGainIsEnabled;

            // The editor range is taken from the detector's EMGainMin and EMGainMax before the
            // stored gain is assigned.
            ctrlEMGain.Minimum = this.detector.Properties.EMGainMin;
            ctrlEMGain.Maximum = this.detector.Properties.EMGainMax;
            ctrlEMGain.Value = this.detector.Settings.General.EMGainValue;

        }

        /// <summary>
        /// Writes editor values into detector.Settings only and sends nothing to the camera.
        /// IsChecked.Value requires each checkbox to hold true or false, not null.
        /// </summary>
        public void SaveSettings()
        {
            if (detector == null || !detector.IsOpen)
                return;

            detector.Settings.General.ExposureTime = ctrlExposureTime.ValueInMilliseconds;
            detector.Settings.General.ExposureTimeUnit = ctrlExposureTime.Unit;
            detector.Settings.General.NumberOfAccumulations = ctrlNumberOfAccumulations.Value;
            detector.Settings.General.AccumulationsInBackground = ctrlAccumulationsBackground.IsChecked.Value;
            detector.Settings.General.AccumulationsCalcAverage = ctrlAccumulationsAverage.IsChecked.Value;
            detector.Settings.View.UseMultiplicationFactor = ctrlGeneralAccumulationsViewAverage.IsChecked.Value;
            detector.Settings.General.NumberOfFrames = ctrlNumberOfFrames.Value;
            detector.Settings.General.NumberOfFramesDelay = ctrlNumberOfFramesDelay.ValueInMilliseconds;
            detector.Settings.General.NumberOfFramesDelayUnit = ctrlNumberOfFramesDelay.Unit;

            detector.Settings.General.EMGainIsEnabled = ctrlEMGainEnable.IsChecked.Value;
            detector.Settings.General.EMGainValue = ctrlEMGain.Value;
        }

        /// <summary>
        /// Return stores the new exposure time and sends it to the camera at once as
        /// ExposureTimeMilliseconds, without waiting for SaveSettings.
        /// </summary>
        private void ctrlExposureTime_OnKeyReturn(object sender, DoubleValueChangedEventArgs e)
        {
            detector.Settings.General.ExposureTime = ctrlExposureTime.ValueInMilliseconds;
            detector.SetParameterValue(PeldaRa.Hardware.Detector.eParameters.ExposureTimeMilliseconds, detector.Settings.General.ExposureTime, true);
        }

        /// <summary>
        /// The frame delay only applies with more than one frame, so 1 disables the delay panel and
        /// 2 enables it. stackDeltaT can still be null if this event fires before that field is
        /// assigned.
        /// </summary>
        private void ctrlNumberOfFrames_ValueChanged(object sender, IntegerValueChangedEventArgs e)
        {
            if (stackDeltaT == null)
                return;

            if (ctrlNumberOfFrames.Value > 1)
                stackDeltaT.IsEnabled = true;
            else
                stackDeltaT.IsEnabled = false;
        }

        /// <summary>
        /// Import and export share this handler and are told apart by their Tag string; any other
        /// tag returns without action.
        /// </summary>
        private void btnFile_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button == null)
                return;

            string filename;
            // Builds a per-detector default name: for a plugin named Plugin.dll and detector Cam1
            // this gives a name ending in Plugin_Cam1.settings. Colons are removed, the extension
            // is stripped, .settings is appended, and the result is placed under
            // SettingsCamerasPath.
            string settingsFile = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + detector.Name + ".settings");
            settingsFile = settingsFile.Replace(":", "");
            string filenameWithoutExtension = PeldaRa.Library.File.Tools.GetFilenameWithoutExtension(settingsFile, false) + ".settings";
            settingsFile = PeldaRa.Library.Global.SettingsCamerasPath + filenameWithoutExtension;

            switch ((string)button.Tag)
            {
                case "import":
                    // Import opens at the per-detector default file; an empty result means the
                    // dialog was cancelled.
                    filename = PeldaRa.Library.Tools.FileDialogs.OpenFileDialog(settingsFile, "*.settings", "Settings-File", PeldaRa.Library.Global.SettingsCamerasPath);
                    if (string.IsNullOrEmpty(filename))
                        return;
                    try
                    {
                        // After loading, the detector's own settings control is re-initialised so
                        // that its pages show the loaded values. An exception from either step
                        // only shows a message.
                        detector.LoadSettings(filename);
                        detector.SettingsControl.Init(detector);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Failed to load settings!");
                    }

                    break;
                case "export":
                    // Export suggests no file name and starts in the cameras settings folder.
                    filename = PeldaRa.Library.Tools.FileDialogs.SaveFileDialog("", "*.settings", "Settings-File", PeldaRa.Library.Global.SettingsCamerasPath);
                    if (string.IsNullOrEmpty(filename))
                        return;
                    try
                    {
                        detector.SaveSettings(filename);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show("Failed to save settings!");
                    }

                    break;
                default:
                    return;
            }

        }

        /// <summary>
        /// Each gain change is stored and sent straight to the camera through SetEMCCDGain.
        /// </summary>
        private void ctrlEMGain_ValueChanged(object sender, IntegerValueChangedEventArgs e)
        {
            if (detector == null)
                return;

            detector.Settings.General.EMGainValue = ctrlEMGain.Value;
            detector.andor.SetEMCCDGain(detector.Settings.General.EMGainValue);
        }
    }
}
