/*
 * Provides the settings panel for the detector's general acquisition values (exposure time,
 * accumulations, frames and frame delay) and hosts the per-topic child panels. Init receives the
 * detector, keeps it in the internal detector field that the Corrections panel reads through its
 * parent lookup, and fills the editors from its settings. Edits stay in the editors until
 * SaveSettings copies them into the settings and calls Exit on each child panel. An exposure time
 * change is the exception: it is copied and sent to the device at once through SetConfiguration.
 * The overriding properties let base class callers read and set the editor values directly.
 */
using System.Windows.Controls;
using System.Windows;
using PeldaRa.Controls.General;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library;
using PeldaRa.Library.Tools;
using PeldaRa.Controls.Editors;
using PeldaRa.Controls.General.Editors;

namespace DetectorSYSALIO
{
    /// <summary>
    /// Interaction logic for SettingsControl.xaml
    /// </summary>
    public partial class SettingsControl : SettingsUIBase
    {
        /// <summary>
        /// Read by child panels such as Corrections, which find this control through the visual
        /// tree; null until Init runs.
        /// </summary>
        internal Detector detector = null;
        public SettingsControl()
        {
            InitializeComponent();
            // This is a subscription to a static application event, so it is removed in Unloaded
            // to release this control.
            Global.UserModeChanged += Global_UserModeChanged;
            this.Unloaded += SettingsControl_Unloaded;
            ctrlRecordingControl.Visibility = Visibility.Collapsed;
        }
        public override bool Init(DetectorBase detector)
        {
            // The field is assigned before the null check, so a null argument also clears it and
            // turns later SaveSettings and SetValues calls into no-ops.
            this.detector = (Detector)detector;
            if (detector == null) return false;

            // Detached while the editors are filled, so that loading the stored exposure time does
            // not fire the handler, which would write the settings and reconfigure the device.
            ctrlGeneralExposureTime.ValueChanged -= CtrlGeneralExposureTime_ValueChanged;

            ctrlGeneralExposureTime.Unit = this.detector.Settings.General.ExposureTimeUnit;
            ctrlGeneralExposureTime.ValueInMilliseconds = this.detector.Settings.General.ExposureTimeMilliseconds;

            ctrlGeneralNumberOfAccumulations.Value = this.detector.Settings.General.NumberOfAccumulations;
            ctrlGeneralAccumulationsBackground.IsChecked = this.detector.Settings.General.AccumulationsInBackground;
            ctrlGeneralAccumulationsAverage.IsChecked = this.detector.Settings.General.AccumulationsCalcAverage;
            ctrlGeneralNumberOfFrames.Value = this.detector.Settings.General.NumberOfFrames;
            ctrlGeneralNumberOfFramesDelay.ValueInMilliseconds = this.detector.Settings.General.NumberOfFramesDelay;
            ctrlGeneralNumberOfFramesDelay.Unit = this.detector.Settings.General.NumberOfFramesDelayUnit;

            // Shows or hides the intensifier panel depending on whether the detector reports an
            // intensifier.
            UpdateControls();

            ctrlGeneralExposureTime.ValueChanged += CtrlGeneralExposureTime_ValueChanged;
            return true;
        }
        public override void Exit()
        {
            SaveSettings();
        }
        /// <summary>
        /// Copies every general editor into the settings object without touching the device;
        /// SetValues is what pushes the settings to the hardware.
        /// </summary>
        internal void SaveValues()
        {
            detector.Settings.General.ExposureTimeMilliseconds = this.ctrlGeneralExposureTime.ValueInMilliseconds;
            detector.Settings.General.ExposureTimeUnit = this.ctrlGeneralExposureTime.Unit;
            detector.Settings.General.NumberOfAccumulations = this.ctrlGeneralNumberOfAccumulations.Value;
            detector.Settings.General.AccumulationsInBackground = this.ctrlGeneralAccumulationsBackground.IsChecked.Value;
            detector.Settings.General.AccumulationsCalcAverage = this.ctrlGeneralAccumulationsAverage.IsChecked.Value;
            detector.Settings.General.NumberOfFrames = this.ctrlGeneralNumberOfFrames.Value;
            detector.Settings.General.NumberOfFramesDelay = this.ctrlGeneralNumberOfFramesDelay.ValueInMilliseconds;
            detector.Settings.General.NumberOfFramesDelayUnit = this.ctrlGeneralNumberOfFramesDelay.Unit;
        }
        internal void SetValues()
        {
            if (detector == null) return;
            detector.SetConfiguration();
        }
        public override void SaveSettings()
        {
            if (detector == null) return;

            // General values are stored first, then each child panel writes its own section. The
            // intensifier panel is skipped when no intensifier is present, which matches the
            // hidden state UpdateControls gives it.
            SaveValues();
            ((Controls.Timing)(ctrlTiming.Content)).Exit();
            ((Controls.RoiControl)(ctrlROI.Content)).Exit();
            ((Controls.SensorControl)(ctrlSensorControl.Content)).Exit();
            if (detector.IsIntensifierAvailable()) ((Controls.IntensifierControl)(ctrlIntensifierControl.Content)).Exit();
            ((Controls.RecordingControl)(ctrlRecordingControl.Content)).Exit();
            ((Controls.HardwareControl)(ctrlHardwareIOControl.Content)).Exit();
            ((Controls.Corrections)(ctrlCorrections.Content)).Exit();
        }
        private void UpdateControls()
        {
            if (detector == null) return;
            ctrlIntensifierControl.Visibility = detector.IsIntensifierAvailable() ? Visibility.Visible : Visibility.Collapsed;
        }
        private void Global_UserModeChanged(object sender, RoutedEventArgs e)
        {
            UpdateControls();
        }
        private void SettingsControl_Unloaded(object sender, RoutedEventArgs e)
        {
            Global.UserModeChanged -= Global_UserModeChanged;
        }
        /// <summary>
        /// Writes all general values, not just the exposure time, and then applies the whole
        /// configuration, so other pending edits in this panel reach the device along with the new
        /// exposure.
        /// </summary>
        private void CtrlGeneralExposureTime_ValueChanged(object sender, DoubleValueChangedEventArgs e)
        {
            SaveValues();
            SetValues();
        }
        /// <summary>
        /// These overrides read and write the editors rather than the settings object, so a value
        /// set here reaches the settings only after SaveValues or SaveSettings copies it.
        /// </summary>
        public override double ExposureTimeInMilliseconds { get => ctrlGeneralExposureTime.ValueInMilliseconds; set => ctrlGeneralExposureTime.ValueInMilliseconds = value; }
        public override int NoOfFrames { get => ctrlGeneralNumberOfFrames.Value; set => ctrlGeneralNumberOfFrames.Value = value; }
        public override double NoOfFramesTime { get => ctrlGeneralNumberOfFramesDelay.ValueInMilliseconds; set => ctrlGeneralNumberOfFramesDelay.ValueInMilliseconds = value; }
        public override int NoOfAccumulations { get => ctrlGeneralNumberOfAccumulations.Value; set => ctrlGeneralNumberOfAccumulations.Value = value; }
        public override bool AccumulationsInBackground { get => ctrlGeneralAccumulationsBackground.IsChecked.Value; set => ctrlGeneralAccumulationsBackground.IsChecked = value; }
        public override bool AccumulationsCalcAverage { get => ctrlGeneralAccumulationsAverage.IsChecked.Value; set => ctrlGeneralAccumulationsAverage.IsChecked = value; }
    }
}
