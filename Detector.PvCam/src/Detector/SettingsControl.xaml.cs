/*
 * Shows a camera detector's settings in the panel's controls and writes the edited values back.
 * Init copies the stored values and device capabilities into the editors, fills the trigger and
 * readout-port combo boxes, and hides rows the camera does not report. SaveSettings copies control
 * values back into the same Settings object, and Exit calls it. Readout-port selection rebuilds
 * the speed list, and speed selection rebuilds the gain list, through SelectionChanged handlers. A
 * few handlers act on the hardware at once (temperature, cooling fan, vertical shift index), and
 * group visibility follows global flags edited in a popup toolbar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PeldaRa.Hardware.Detector;
using SettingsControls;


namespace Detector
{
    /// <summary>
    /// Interaction logic for SettingsControl.xaml
    /// </summary>
    public partial class SettingsControl : PeldaRa.Hardware.Detector.SettingsUIBase
    {
        /// <summary>
        /// Assigned only by Init and null until then. SaveSettings and
        /// UpdateCustomTimingVerticalShift return early on null, but the other handlers and the
        /// overridden property accessors dereference it directly, so Init must run before they are
        /// used.
        /// </summary>
        Detector detector = null;
        public SettingsControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Reads a live temperature from the device into the readout editor. The null test skips
        /// the update when the named control has not been created yet.
        /// </summary>
        private void UpdateTemperature()
        {
            if (ctrlGeneralTempGet != null)
                ctrlGeneralTempGet.Value = detector.ReadTemperature();
        }

        /// <summary>
        /// Maps each of the five global group flags to its expander. Collapsed, rather than Hidden,
        /// removes a switched-off group from the layout. Runs at the end of Init and again whenever
        /// the popup toolbar closes.
        /// </summary>
        internal void HandlePopupInfo()
        {
            if (Global.Settings.ShowTimingGroup)
                expanderTiming.Visibility = Visibility.Visible;
            else
                expanderTiming.Visibility = Visibility.Collapsed;

            if (Global.Settings.ShowADCGroup)
                expanderADC.Visibility = Visibility.Visible;
            else
                expanderADC.Visibility = Visibility.Collapsed;

            if (Global.Settings.ShowImagingGroup)
                expanderImage.Visibility = Visibility.Visible;
            else
                expanderImage.Visibility = Visibility.Collapsed;

            if (Global.Settings.ShowRegionGroup)
                expanderROI.Visibility = Visibility.Visible;
            else
                expanderROI.Visibility = Visibility.Collapsed;

            if (Global.Settings.ShowCustomTimingGroup)
                expanderCustomTiming.Visibility = Visibility.Visible;
            else
                expanderCustomTiming.Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// Only the vertical shift index row depends on IsVerticalShiftIndexAvailable. The vertical
        /// shift row is visible in both branches, and the custom timing value fields appear only
        /// when custom timing is available. The result never depends on the custom timing checkbox.
        /// </summary>
        void UpdateCustomTimingUI()
        {
            if (detector.Settings.CustomTiming.IsVerticalShiftIndexAvailable)
                stackVerticalShiftIndex.Visibility = Visibility.Visible;
            else
                stackVerticalShiftIndex.Visibility = Visibility.Collapsed;

            if (detector.Settings.CustomTiming.IsAvailable)
            {
                stackVerticalShift.Visibility = Visibility.Visible;
                stackCustomTimingValues.Visibility = Visibility.Visible;
            }
            else
            {
                stackVerticalShift.Visibility = Visibility.Visible;
                stackCustomTimingValues.Visibility = Visibility.Collapsed;
            }
        }

        /// <summary>
        /// The index editor's ValueChanged handler calls this, so it returns when Init has not yet
        /// assigned the detector.
        /// </summary>
        void UpdateCustomTimingVerticalShift()
        {
            if (detector == null)
                return;

            // With index support, the index is written to the camera at once and the shift time is
            // read back. The shown time is then what the device derived from the index. Without
            // it, the stored vertical shift time is shown.
            if (detector.Settings.CustomTiming.IsVerticalShiftIndexAvailable)
            {
                detector.SetPvCamParamValue(PvCam32.eParameters.PARAM_PAR_SHIFT_INDEX, ctrlCustomTimingVerticalShiftIndex.Value);
                // The cast to double unboxes the returned object, so that object must hold a
                // double. The fraction is then truncated, so a read-back of 12.7 displays as 12.
                int val = (int)(double)detector.GetPvCamParamValue(PvCam32.eParameters.PARAM_PAR_SHIFT_TIME);
                ctrlCustomTimingVerticalShiftTime.Value = val;
            }
            else
                ctrlCustomTimingVerticalShiftTime.Value = detector.Settings.CustomTiming.ShiftTimeVertical;
        }

        /// <summary>
        /// Loads every section from the detector's Settings and its reported Properties, then
        /// applies the global group visibility. Returns false only for a null argument and true
        /// otherwise.
        /// </summary>
        public override bool Init(DetectorBase detector)
        {
            // This is a direct cast, so a DetectorBase of another type throws InvalidCastException
            // instead of reaching the null check below.
            this.detector = (Detector)detector;

            if (this.detector == null)
                return false;

            // ROI
            ctrlROI.detector = this.detector;
            // The ROI control gets the same detector instance and loads itself. Its values are
            // saved later by SaveSettings.
            ctrlROI.Init();

            // General
            ctrlGeneralExposureTime.ValueInMilliseconds = this.detector.Settings.General.ExposureTime;
            ctrlGeneralExposureTime.Unit = this.detector.Settings.General.ExposureTimeUnit;
            ctrlGeneralNumberOfAccumulations.Value = this.detector.Settings.General.NumberOfAccumulations;
            ctrlGeneralAccumulationsBackground.IsChecked = this.detector.Settings.General.AccumulationsInBackground;
            ctrlGeneralAccumulationsAverage.IsChecked = this.detector.Settings.General.AccumulationsCalcAverage;
            ctrlGeneralNumberOfFrames.Value = this.detector.Settings.General.NumberOfFrames;
            ctrlGeneralNumberOfFramesDelay.ValueInMilliseconds = this.detector.Settings.General.NumberOfFramesDelay;
            ctrlGeneralNumberOfFramesDelay.Unit = this.detector.Settings.General.NumberOfFramesDelayUnit;
            // These labels mirror the frame and accumulation counts.
            // ctrlGeneralNumberOfFrames_ValueChanged refreshes them afterwards.
            labelNoOfFrames.Content = ctrlGeneralNumberOfFrames.Value;
            labelNoOfAccums.Content = ctrlGeneralNumberOfAccumulations.Value;
            
            // The EM gain row appears only when the camera lists PARAM_GAIN_MULT_FACTOR. The
            // editor's range and step then come from the device's EMGainRange.
            if (this.detector.Settings.Properties.AvailableParameters.Contains(PvCam32.eParameters.PARAM_GAIN_MULT_FACTOR))
            {
                stackGeneralAvalancheGain.Visibility = Visibility.Visible;

                // EM Gain
                ctrlGeneralAvalancheGain.Value = (double)this.detector.Settings.ADC.EMGain;
                ctrlGeneralAvalancheGain.Minimum = this.detector.Settings.Properties.ADC.EMGainRange.Minimum;
                ctrlGeneralAvalancheGain.Maximum = this.detector.Settings.Properties.ADC.EMGainRange.Maximum;
                ctrlGeneralAvalancheGain.StepValue = this.detector.Settings.Properties.ADC.EMGainRange.Increment;
            }
            else
                stackGeneralAvalancheGain.Visibility = Visibility.Collapsed;

            ctrlGeneralTempSet.Value = this.detector.Settings.General.TemperatureSetPoint;
            ctrlGeneralTempGet.Value = this.detector.Settings.General.TemperatureLastValue;
            ctrlGeneralCoolingFan.IsChecked = this.detector.Settings.General.IsCoolingFanEnabled;
            ctrlGeneralSafeMode.IsChecked = this.detector.Settings.General.UseSafeMode;

            // The frame delay panel is enabled only for more than one frame: 1 frame disables it,
            // and 2 or more enable it. The ValueChanged handler applies the same rule.
            if (this.detector.Settings.General.NumberOfFrames > 1)
                this.stackDeltaT.IsEnabled = true;
            else
                this.stackDeltaT.IsEnabled = false;

            if (this.detector.Settings.Properties.AvailableParameters.Contains(PvCam32.eParameters.PARAM_COOLING_FAN_CTRL))
                stackCoolingFan.Visibility = Visibility.Visible;
            else
                stackCoolingFan.Visibility = Visibility.Collapsed;

            // Runs right after TemperatureLastValue was loaded, so the editor ends up with a live
            // device reading instead of the stored value.
            UpdateTemperature();

            // Timing
            // Mode
            if (EnumerationString.IsValidArray(this.detector.Settings.Properties.Trigger.Source))
            {
                this.dockTimingMode.Visibility = Visibility.Visible;

                // The list is cleared before refilling, so repeated Init calls do not add
                // duplicate entries. Each item keeps its EnumerationString in Tag.
                ctrlTimingMode.Items.Clear();
                foreach (EnumerationString name in this.detector.Settings.Properties.Trigger.Source)
                {
                    ctrlTimingMode.Items.Add(new ComboBoxItem()
                    {
                        Content = name.Name,
                        Tag = name,
                    });
                }

                // A stored index of -1 means nothing was saved, so the first entry is chosen. Any
                // other value is used as the position in the Source array, which matches the combo
                // order.
                if (this.detector.Settings.Timing.TriggerSourceIndex == -1)
                    this.ctrlTimingMode.SelectedIndex = 0;
                else
                    this.ctrlTimingMode.SelectedIndex = this.detector.Settings.Timing.TriggerSourceIndex;
            }
            else
                this.dockTimingMode.Visibility = Visibility.Collapsed;
            // Behavior
            if (EnumerationString.IsValidArray(this.detector.Settings.Properties.Trigger.Response))
            {
                this.dockTimingBehavior.Visibility = Visibility.Visible;

                ctrlTimingBehavior.Items.Clear();
                if (this.detector.Settings.Properties.Trigger.Response != null)
                {
                    foreach (EnumerationString name in this.detector.Settings.Properties.Trigger.Response)
                    {
                        ctrlTimingBehavior.Items.Add(new ComboBoxItem()
                        {
                            Content = name.Name,
                            Tag = name,
                        });
                    }

                    // Unlike the trigger mode list, a stored index is applied only when it is not
                    // -1. If nothing ends up selected, the first entry is used.
                    if (this.detector.Settings.Timing.TriggerResponseIndex != -1)
                        this.ctrlTimingBehavior.SelectedIndex = this.detector.Settings.Timing.TriggerResponseIndex;

                    if (this.ctrlTimingBehavior.SelectedIndex == -1)
                        this.ctrlTimingBehavior.SelectedIndex = 0;
                }
            }
            else
                this.dockTimingBehavior.Visibility = Visibility.Collapsed;

            // Edge trigger :
            if (EnumerationString.IsValidArray(this.detector.Settings.Properties.Trigger.Determination))
            {
                this.dockTimingEdgeTrigger.Visibility = Visibility.Visible;

                ctrlTimingEdgeTrigger.Items.Clear();
                if (this.detector.Settings.Properties.Trigger.Determination != null)
                {
                    foreach (EnumerationString name in this.detector.Settings.Properties.Trigger.Determination)
                    {
                        ctrlTimingEdgeTrigger.Items.Add(new ComboBoxItem()
                        {
                            Content = name.Name,
                            Tag = name,
                        });
                    }

                    // Uses the same selection rule as the behavior list: the stored index if
                    // present, otherwise the first entry when nothing is selected.
                    if (this.detector.Settings.Timing.TriggerDeterminationIndex != -1)
                        this.ctrlTimingEdgeTrigger.SelectedIndex = this.detector.Settings.Timing.TriggerDeterminationIndex;

                    if (this.ctrlTimingEdgeTrigger.SelectedIndex == -1)
                        this.ctrlTimingEdgeTrigger.SelectedIndex = 0;
                }
            }
            else
                this.dockTimingEdgeTrigger.Visibility = Visibility.Collapsed;

            ctrlClearCounts.Value = this.detector.Settings.Timing.ClearCounts;
            ctrlClearUntilTrigger.IsChecked = this.detector.Settings.Timing.CleanUntilTrigger;
            
            // Only visibility depends on PARAM_CLEAR_MODE. The checkbox state is still loaded on
            // the next line and saved by SaveSettings whether or not it is shown.
            if (this.detector.Settings.Properties.AvailableParameters.Contains(PvCam32.eParameters.PARAM_CLEAR_MODE))
                ctrlClearBeforeExposure.Visibility = Visibility.Visible;
            else
                ctrlClearBeforeExposure.Visibility = Visibility.Collapsed;

            ctrlClearBeforeExposure.IsChecked = this.detector.Settings.Timing.ClearBeforeExposure;

            // The shutter mode items are not built in this method. UseClosedShutter reads
            // Properties.Shutter.Modes at the combo's selected position, so the combo entries must
            // follow that array's order.
            if (this.detector.Settings.Shutter.ModeIndex == -1)
                this.ctrlTimingShutterModes.SelectedIndex = 0;
            else
                this.ctrlTimingShutterModes.SelectedIndex = this.detector.Settings.Shutter.ModeIndex;

            // Custom Timing
            if (this.detector.Settings.CustomTiming.IsAvailable)
                stackCustomTiming.Visibility = Visibility.Visible;
            else
                stackCustomTiming.Visibility = Visibility.Collapsed;

            ctrlCustomTimingIsChecked.IsChecked = this.detector.Settings.CustomTiming.IsEnabled;

            ctrlCustomTimingVerticalShiftIndex.Value = this.detector.Settings.CustomTiming.VerticalShiftIndex;
            ctrlCustomTimingVerticalShiftIndex.Minimum = this.detector.Settings.CustomTiming.VerticalShiftIndexMin;
            ctrlCustomTimingVerticalShiftIndex.Maximum = this.detector.Settings.CustomTiming.VerticalShiftIndexMax;

            ctrlCustomTimingVerticalShiftTime.Value = this.detector.Settings.CustomTiming.ShiftTimeVertical;
            ctrlCustomTimingVerticalShiftTime.Minimum = this.detector.Settings.CustomTiming.ShiftTimeVerticalMin;
            ctrlCustomTimingVerticalShiftTime.Maximum = this.detector.Settings.CustomTiming.ShiftTimeVerticalMax;
            ctrlCustomTimingVerticalShiftTime.StepValue = this.detector.Settings.CustomTiming.ShiftTimeVerticalIncrement;

            ctrlCustomTimingHorizontalShiftTime.Value = this.detector.Settings.CustomTiming.ShiftTimeHorizontal;
            ctrlCustomTimingHorizontalShiftTime.Minimum = this.detector.Settings.CustomTiming.ShiftTimeHorizontalMin;
            ctrlCustomTimingHorizontalShiftTime.Maximum = this.detector.Settings.CustomTiming.ShiftTimeHorizontalMax;
            ctrlCustomTimingHorizontalShiftTime.StepValue = this.detector.Settings.CustomTiming.ShiftTimeHorizontalIncrement;

            ctrlCustomTimingCorrectFirstPixel.IsChecked = this.detector.Settings.CustomTiming.CorrectFirstPixel;

            // The visibility update and vertical shift sync run after every custom timing editor
            // has its range. With index support, the sync writes the index to the camera and
            // replaces the vertical time loaded above with the device's value.
            UpdateCustomTimingUI();
            UpdateCustomTimingVerticalShift();

            // ADC
            if (this.detector.Settings.IsArrayValid(this.detector.Settings.Properties.ADC.Modes))
            {
                this.dockPanelReadoutPort.Visibility = Visibility.Visible;
                this.ctrlADCReadoutPort.Items.Clear();

                foreach (Mode mode in this.detector.Settings.Properties.ADC.Modes)
                {
                    this.ctrlADCReadoutPort.Items.Add(new ComboBoxItem()
                    {
                        Content = mode.Name,
                        Tag = mode,
                    });
                }

                if (this.detector.Settings.ADC.AdcIndex != -1)
                    this.ctrlADCReadoutPort.SelectedIndex = this.detector.Settings.ADC.AdcIndex;

                // If the stored AdcIndex was -1 or left no selection, the first port is chosen.
                if (this.ctrlADCReadoutPort.SelectedIndex == -1)
                    if (this.detector.Settings.Properties.ADC.Modes != null)
                        this.ctrlADCReadoutPort.SelectedIndex = 0;

            }
            else
                this.dockPanelReadoutPort.Visibility = Visibility.Collapsed;

            // The bias stabilization group is shown and loaded only when the camera lists
            // PARAM_PBC. SaveSettings still writes the checkbox back when the group is hidden.
            if (this.detector.Settings.Properties.AvailableParameters.Contains(PvCam32.eParameters.PARAM_PBC))
            {
                groupBIAS.Visibility = Visibility.Visible;
                ctrlUseBiasStabilization.IsChecked = this.detector.Settings.ADC.UseBiasStabilization;
            }
            else
                groupBIAS.Visibility = Visibility.Collapsed;

            // Image
            ctrlImageFlipHorizontal.IsChecked = this.detector.Settings.Image.FlipHorizontal;
            ctrlImageFlipVertical.IsChecked = this.detector.Settings.Image.FlipVertical;
            ctrlImageRotate.IsChecked = this.detector.Settings.Image.Rotate;

            // Runs last, so the global group flags decide final expander visibility over anything
            // set above.
            this.HandlePopupInfo();

            return true;
        }

        public override void Exit()
        {
            this.SaveSettings();
        }

        /// <summary>
        /// Returns when Init has not run. Each IsChecked.Value needs the checkbox to hold true or
        /// false; a null check state throws InvalidOperationException.
        /// </summary>
        public override void SaveSettings()
        {
            if (detector == null)
                return;

            // General
            detector.Settings.General.ExposureTime = ctrlGeneralExposureTime.ValueInMilliseconds;
            detector.Settings.General.ExposureTimeUnit = ctrlGeneralExposureTime.Unit;
            detector.Settings.General.NumberOfAccumulations = ctrlGeneralNumberOfAccumulations.Value;
            detector.Settings.General.AccumulationsInBackground = ctrlGeneralAccumulationsBackground.IsChecked.Value;
            detector.Settings.General.AccumulationsCalcAverage = ctrlGeneralAccumulationsAverage.IsChecked.Value;
            detector.Settings.General.NumberOfFrames = ctrlGeneralNumberOfFrames.Value;
            detector.Settings.General.NumberOfFramesDelay = ctrlGeneralNumberOfFramesDelay.ValueInMilliseconds;
            detector.Settings.General.NumberOfFramesDelayUnit = ctrlGeneralNumberOfFramesDelay.Unit;
            // The gain editor value is truncated to int, so 12.9 is stored as 12. It is written
            // even when the gain row is collapsed.
            detector.Settings.ADC.EMGain = (int)ctrlGeneralAvalancheGain.Value;
            detector.Settings.General.TemperatureSetPoint = ctrlGeneralTempSet.Value;
            // Stores the last shown reading, which UpdateTemperature may have refreshed from the
            // device.
            detector.Settings.General.TemperatureLastValue = ctrlGeneralTempGet.Value;
            detector.Settings.General.IsCoolingFanEnabled = ctrlGeneralCoolingFan.IsChecked.Value;
            detector.Settings.General.UseSafeMode = ctrlGeneralSafeMode.IsChecked.Value;

            // Timing
            if (EnumerationString.IsValidArray(detector.Settings.Properties.Trigger.Source))
                detector.Settings.Timing.TriggerSourceIndex = ctrlTimingMode.SelectedIndex;
            if (EnumerationString.IsValidArray(detector.Settings.Properties.Trigger.Response))
                detector.Settings.Timing.TriggerResponseIndex = ctrlTimingBehavior.SelectedIndex;
            if (EnumerationString.IsValidArray(detector.Settings.Properties.Trigger.Determination))
                detector.Settings.Timing.TriggerDeterminationIndex = ctrlTimingEdgeTrigger.SelectedIndex;

            detector.Settings.Timing.ClearCounts = ctrlClearCounts.Value;
            detector.Settings.Timing.CleanUntilTrigger = ctrlClearUntilTrigger.IsChecked.Value;
            detector.Settings.Timing.ClearBeforeExposure = ctrlClearBeforeExposure.IsChecked.Value;

            detector.Settings.Shutter.ModeIndex = ctrlTimingShutterModes.SelectedIndex;

            // Custom Timing
            detector.Settings.CustomTiming.IsEnabled = ctrlCustomTimingIsChecked.IsChecked.Value;
            detector.Settings.CustomTiming.VerticalShiftIndex = ctrlCustomTimingVerticalShiftIndex.Value;
            detector.Settings.CustomTiming.ShiftTimeVertical = ctrlCustomTimingVerticalShiftTime.Value;
            detector.Settings.CustomTiming.ShiftTimeHorizontal = ctrlCustomTimingHorizontalShiftTime.Value;
            detector.Settings.CustomTiming.CorrectFirstPixel = ctrlCustomTimingCorrectFirstPixel.IsChecked.Value;

            // ADC
            detector.Settings.ADC.AdcIndex = ctrlADCReadoutPort.SelectedIndex;
            detector.Settings.ADC.SpeedIndex = ctrlADCSpeed.SelectedIndex;
            detector.Settings.ADC.GainIndex = ctrlADCSpeedGain.SelectedIndex;
            detector.Settings.ADC.UseBiasStabilization = ctrlUseBiasStabilization.IsChecked.Value;

            // Imaging
            detector.Settings.Image.FlipHorizontal = ctrlImageFlipHorizontal.IsChecked.Value;
            detector.Settings.Image.FlipVertical = ctrlImageFlipVertical.IsChecked.Value;            
            detector.Settings.Image.Rotate = ctrlImageRotate.IsChecked.Value;

            // ROI
            ctrlROI.SaveSettings();
        }

        /// <summary>
        /// Reads and writes only the exposure editor. detector.Settings receives the value when
        /// SaveSettings runs.
        /// </summary>
        public override double ExposureTimeInMilliseconds
        {
            set
            {
                ctrlGeneralExposureTime.ValueInMilliseconds = value;
            }
            get
            {
                return ctrlGeneralExposureTime.ValueInMilliseconds;
            }
        }

        /// <summary>
        /// Each accessor uses the detector without a null test, so Init must have run first.
        /// </summary>
        public override bool UseClosedShutter
        {
            set
            {
                // With no shutter modes the selection is left as is.
                if (detector.Settings.Properties.Shutter.Modes == null)
                    return;

                // The first mode equal to Closed (value true) or Flash (value false) selects the
                // combo entry at the same position, but only if the combo has that many items.
                // Scanning stops at that match either way. For example, Modes [Flash, Closed] with
                // true gives index 1 and with false gives index 0. With no match the selection is
                // unchanged.
                for (int i = 0; i < detector.Settings.Properties.Shutter.Modes.Length; i++)
                    if (value && detector.Settings.Properties.Shutter.Modes[i].Value == (uint)Shutter.Mode.Closed)
                    {
                        if (this.ctrlTimingShutterModes.Items.Count >= i + 1)
                            this.ctrlTimingShutterModes.SelectedIndex = i;
                        return;
                    }
                    else if (!value && detector.Settings.Properties.Shutter.Modes[i].Value == (uint)Shutter.Mode.Flash)
                    {
                        if (this.ctrlTimingShutterModes.Items.Count >= i + 1)
                            this.ctrlTimingShutterModes.SelectedIndex = i;
                        return;
                    }
            }
            get
            {
                // Returns false when nothing is selected or the camera lists no shutter modes.
                // Otherwise it compares the mode at the selected position with Closed.
                if (this.ctrlTimingShutterModes.SelectedIndex < 0 || detector.Settings.Properties.Shutter.Modes == null)
                    return false;

                return detector.Settings.Properties.Shutter.Modes[this.ctrlTimingShutterModes.SelectedIndex].Value == (uint)Shutter.Mode.Closed;
            }
        }

        /// <summary>
        /// Mirrors UseClosedShutter on the trigger response list. TriggerFirst is selected for true
        /// and Timed for false, using the same first-match and item-count rules.
        /// </summary>
        public override bool UseTriggerMode
        {
            set
            {
                if (detector.Settings.Properties.Trigger.Response == null)
                    return;

                for (int i = 0; i < detector.Settings.Properties.Trigger.Response.Length; i++)
                    if (value && detector.Settings.Properties.Trigger.Response[i].Value == (uint)Timing.ExposureMode.TriggerFirst)
                    {
                        if (this.ctrlTimingBehavior.Items.Count >= i + 1)
                            this.ctrlTimingBehavior.SelectedIndex = i;
                        return;
                    }
                    else if (!value && detector.Settings.Properties.Trigger.Response[i].Value == (uint)Timing.ExposureMode.Timed)
                    {
                        if (this.ctrlTimingBehavior.Items.Count >= i + 1)
                            this.ctrlTimingBehavior.SelectedIndex = i;
                        return;
                    }
            }
            get
            {
                // Returns false when no behavior is selected. Otherwise it compares the response
                // at the selected position with TriggerFirst, relying on the combo order matching
                // Trigger.Response.
                if (this.ctrlTimingBehavior.SelectedIndex < 0 )
                    return false;

                return (detector.Settings.Properties.Trigger.Response[this.ctrlTimingBehavior.SelectedIndex].Value == (uint)Timing.ExposureMode.TriggerFirst);
            }
        }

        /// <summary>
        /// This property and those below pass through to their editors only. The Settings object is
        /// updated by SaveSettings.
        /// </summary>
        public override int NoOfFrames
        {
            set
            {
                ctrlGeneralNumberOfFrames.Value = value;
            }
            get
            {
                return ctrlGeneralNumberOfFrames.Value;
            }
        }

        public override double NoOfFramesTime
        {
            set
            {
                ctrlGeneralNumberOfFramesDelay.ValueInMilliseconds = value;
            }
            get
            {
                return ctrlGeneralNumberOfFramesDelay.ValueInMilliseconds;
            }
        }

        public override int NoOfAccumulations
        {
            set
            {
                ctrlGeneralNumberOfAccumulations.Value = value;
            }
            get
            {
                return ctrlGeneralNumberOfAccumulations.Value;
            }
        }
        /// <summary>
        /// The getter uses IsChecked.Value, so a null check state throws.
        /// </summary>
        public override bool AccumulationsInBackground
        {
            set
            {
                ctrlGeneralAccumulationsBackground.IsChecked = value;
            }
            get
            {
                return ctrlGeneralAccumulationsBackground.IsChecked.Value;
            }
        }

        public override bool AccumulationsCalcAverage
        {
            set
            {
                ctrlGeneralAccumulationsAverage.IsChecked = value;
            }
            get
            {
                return ctrlGeneralAccumulationsAverage.IsChecked.Value;
            }
        }

        /// <summary>
        /// Copies the global flags into the popup's checkboxes so the popup opens showing the
        /// current visibility.
        /// </summary>
        private void PopupButtonToolBar_OnPopupOpened(object sender, RoutedEventArgs e)
        {
            cbTiming.IsChecked = Global.Settings.ShowTimingGroup;
            cbADC.IsChecked = Global.Settings.ShowADCGroup;
            cbImage.IsChecked = Global.Settings.ShowImagingGroup;
            cbROI.IsChecked = Global.Settings.ShowRegionGroup;
            cbCustomTiming.IsChecked = Global.Settings.ShowCustomTimingGroup;
        }

        /// <summary>
        /// Changes take effect only when the popup closes. The flags are written, persisted through
        /// Global.SaveSettings and then applied to the expanders. Each (bool) cast throws if a
        /// checkbox is in the null state.
        /// </summary>
        private void PopupButtonToolBar_OnPopupClosed(object sender, RoutedEventArgs e)
        {
            Global.Settings.ShowTimingGroup = (bool)cbTiming.IsChecked;
            Global.Settings.ShowADCGroup = (bool)cbADC.IsChecked;
            Global.Settings.ShowImagingGroup = (bool)cbImage.IsChecked;
            Global.Settings.ShowRegionGroup = (bool)cbROI.IsChecked;
            Global.Settings.ShowCustomTimingGroup = (bool)cbCustomTiming.IsChecked;
            Global.SaveSettings();
            HandlePopupInfo();
        }

        private void ctrlGeneralExposureTime_OnKeyReturn(object sender, PeldaRa.Controls.General.Editors.DoubleValueChangedEventArgs e)
        {
        }

        /// <summary>
        /// Sends the set point to the device and then reads back the current temperature. The set
        /// point reaches Settings only when SaveSettings runs.
        /// </summary>
        private void btnPanelTempSet_Click(object sender, RoutedEventArgs e)
        {
            detector.WriteTemperature(ctrlGeneralTempSet.Value);
            UpdateTemperature();
        }

        private void btnPanelTempGet_Click(object sender, RoutedEventArgs e)
        {
            UpdateTemperature();
        }

        /// <summary>
        /// Availability is queried from the device at click time instead of the cached
        /// AvailableParameters list. The setting is updated here as well, so it holds the last
        /// value sent to the camera. A null check state counts as unchecked.
        /// </summary>
        private void GeneralCoolingFan_Click(object sender, RoutedEventArgs e)
        {
            if (detector.IsPvCamParamAvailable(PvCam32.eParameters.PARAM_COOLING_FAN_CTRL))
            {
                if (ctrlGeneralCoolingFan.IsChecked.GetValueOrDefault())
                {
                    // Sends 1.0 when the box is checked and 2.0 when it is unchecked. Nothing is
                    // sent when the parameter is unavailable.
                    detector.SetPvCamParamValue(PvCam32.eParameters.PARAM_COOLING_FAN_CTRL, 1.0);
                    detector.Settings.General.IsCoolingFanEnabled = true;
                }
                else
                {
                    detector.SetPvCamParamValue(PvCam32.eParameters.PARAM_COOLING_FAN_CTRL, 2.0);
                    detector.Settings.General.IsCoolingFanEnabled = false;
                }
            }
        }

        private void ctrlTimingShutterModes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {

        }

        /// <summary>
        /// stackDeltaT is null when this fires before the named elements are connected, so the
        /// method returns then.
        /// </summary>
        private void ctrlGeneralNumberOfFrames_ValueChanged(object sender, PeldaRa.Controls.General.Editors.IntegerValueChangedEventArgs e)
        {
            if (stackDeltaT == null)
                return;

            if (ctrlGeneralNumberOfFrames.Value > 1)
                this.stackDeltaT.IsEnabled = true;
            else
                this.stackDeltaT.IsEnabled = false;

            // The accumulation label is refreshed here too, so it updates only when the frame
            // count changes or Init runs.
            labelNoOfFrames.Content = ctrlGeneralNumberOfFrames.Value;
            labelNoOfAccums.Content = ctrlGeneralNumberOfAccumulations.Value;
        }

        /// <summary>
        /// Opens a non-modal dialog that shares this detector instance, so its edits go to the same
        /// Settings object.
        /// </summary>
        private void btnRoiSelection_Click(object sender, RoutedEventArgs e)
        {
            WindowRoiSelection dlg = new WindowRoiSelection();
            dlg.detector = this.detector;
            dlg.Show();
        }

        /// <summary>
        /// All settings are saved at once, so UseSafeMode is stored before the warning. The warning
        /// appears only when safe mode is switched on.
        /// </summary>
        private void ctrlGeneralSafeMode_Click(object sender, RoutedEventArgs e)
        {
            // The camera need a restart to be fully configured
            SaveSettings();
            if (ctrlGeneralSafeMode.IsChecked.GetValueOrDefault())
                MessageBox.Show("If you measured before without 'Safe-Mode' you have to restart the software. Otherwise it will not work!",
                   "Restart", MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        /// <summary>
        /// Rebuilds the speed list from the Mode kept in the selected port item's Tag. Restoring
        /// the stored SpeedIndex then raises ctrlADCSpeed_SelectionChanged, which rebuilds the gain
        /// list.
        /// </summary>
        private void ctrlADCReadoutPort_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ctrlADCSpeed.Items.Clear();

            if (ctrlADCReadoutPort.SelectedItem == null)
                return;

            Mode mode = ((ComboBoxItem)ctrlADCReadoutPort.SelectedItem).Tag as Mode;

            foreach (Speed speed in mode.Speeds)
            {
                ctrlADCSpeed.Items.Add(new ComboBoxItem()
                {
                    Content = speed.ReadoutRate,
                    Tag = speed,
                });
            }

            // The stored speed index is applied when it is above -1 and at most the number of
            // speeds. With three speeds, a stored 2 selects the third entry.
            if (detector.Settings.ADC.SpeedIndex > -1 && detector.Settings.ADC.SpeedIndex <= mode.Speeds.Length)
                ctrlADCSpeed.SelectedIndex = detector.Settings.ADC.SpeedIndex;
        }

        /// <summary>
        /// The gain list is left empty when no speed is selected or the item's Tag does not hold a
        /// Speed.
        /// </summary>
        private void ctrlADCSpeed_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ctrlADCSpeedGain.Items.Clear();
            if (ctrlADCSpeed.SelectedIndex == -1)
                return;

            Speed speed = ((ComboBoxItem)ctrlADCSpeed.SelectedItem).Tag as Speed;

            if (speed == null)
                return;

            // Builds entries from 0 to GainMax minus 1, with the int in Tag. A GainMax of 3 gives
            // "0", "1" and "2".
            for (int i = 0; i < speed.GainMax; i++)
                ctrlADCSpeedGain.Items.Add(new ComboBoxItem()
                {
                    Content = i.ToString(),
                    Tag = i,
                });

            if (detector.Settings.ADC.GainIndex > -1 && detector.Settings.ADC.GainIndex <= ctrlADCSpeedGain.Items.Count)
                ctrlADCSpeedGain.SelectedIndex = detector.Settings.ADC.GainIndex;
        }

        /// <summary>
        /// The index is assigned first. Any read-back shift time that its ValueChanged handler
        /// shows is then replaced by the default vertical time on the next line.
        /// </summary>
        private void ctrlCustomTimingSetDefault_Click(object sender, RoutedEventArgs e)
        {
            ctrlCustomTimingVerticalShiftIndex.Value = detector.Settings.CustomTiming.VerticalShiftIndexDefault;
            ctrlCustomTimingVerticalShiftTime.Value = detector.Settings.CustomTiming.ShiftTimeVerticalDefault;
            ctrlCustomTimingHorizontalShiftTime.Value = detector.Settings.CustomTiming.ShiftTimeHorizontalDefault;
        }

        /// <summary>
        /// Re-runs the visibility update, whose outcome depends on the camera's custom timing
        /// availability, not on this checkbox.
        /// </summary>
        private void ctrlCustomTimingIsChecked_Checked(object sender, RoutedEventArgs e)
        {
            UpdateCustomTimingUI();
        }

        /// <summary>
        /// Every index change is sent to the camera immediately and the resulting vertical shift
        /// time is read back, not deferred to SaveSettings.
        /// </summary>
        private void ctrlCustomTimingVerticalShiftIndex_ValueChanged(object sender, PeldaRa.Controls.General.Editors.IntegerValueChangedEventArgs e)
        {
            UpdateCustomTimingVerticalShift();
        }
    }
}
