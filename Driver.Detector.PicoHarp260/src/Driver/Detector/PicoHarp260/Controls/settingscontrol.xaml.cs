/*
 * Loads a detector's stored settings into the editors, copies edits back into Settings, pushes
 * them to the device through the wrapper calls, and shows the live count rates. Init must run
 * first: it assigns the detector that every handler uses, fills the resolution list from the
 * device's base resolution, and starts a two-second timer that drives UpdateCountRate. Most
 * handlers follow one pattern: copy the editor value into Settings, then, under
 * detector.lockObject, send it to the device and pass the returned code to HandleError, which
 * shows or hides the warning icon. Changing the acquisition mode saves the editors, reinitialises
 * the device, reloads the settings, runs Init again and then replays the device handlers through
 * SetSettings. Most handlers catch and discard exceptions, so a problem shows only through the
 * warning icon, and only when a wrapper call returns a nonzero code.
 */
using System;
using System.CodeDom.Compiler;
using System.Windows;
using System.Windows.Controls;

using PeldaRa.Controls.Editors;
using PeldaRa.Controls.General.Editors;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library.File;
using PeldaRaUI = PeldaRa.Library;

namespace Driver.Detector.PicoHarp260.Controls
{
    /// <summary>
    /// Interaction logic for SettingsControl.xaml
    /// </summary>
    public partial class SettingsControl : SettingsUIBase
    {
        /// <summary>
        /// Assigned in Init. The handlers, the timer path and the mode switch all dereference it,
        /// so they rely on Init having run with a non-null detector; only SaveSettings checks it
        /// for null.
        /// </summary>
        Detector detector = null;

        /// <summary>
        /// Started by startTimer and stopped in Exit. A DispatcherTimer ticks on the UI thread, so
        /// UpdateCountRate can write to the text blocks directly.
        /// </summary>
        System.Windows.Threading.DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer();

        #region Constructors

        public SettingsControl()
        {
            this.InitializeComponent();
        }

        #endregion // Constructors

        #region SettingsUIBase

        /// <summary>
        /// Copies Settings into the editors, shows the trigger controls that match the detector
        /// type, sends the timing mode and both channel trigger setups to the device, and starts
        /// the timer. Returns false only when detector is null. It runs again on every mode change
        /// and on import, so each step has to tolerate repeated runs.
        /// </summary>
        public override bool Init(DetectorBase detector)
        {
            // The cast comes before the null check. A null argument casts to null without
            // throwing, but a detector of any other type throws InvalidCastException here.
            this.detector = (Detector)detector;

            if (detector == null) return false;

            // Starts each run with the warning hidden. The level replays further down can make it
            // visible again through HandleError.
            this.ctrlWarning.Visibility = Visibility.Collapsed;

            this.ctrlImageFlipHorizontal.IsChecked = this.detector.Settings.Data.FlipHorizontal;

            // The unit is restored separately from the value, which is set further down. The frame
            // delay editor below gets its value and unit the same way.
            this.ctrlAcqTime.Unit = this.detector.Settings.ExposureTimeUnit;

            this.ctrlNumberOfAccumulations.Value = this.detector.Settings.NumberOfAccumulations;
            this.ctrlAccumulationsBackground.IsChecked = this.detector.Settings.AccumulationsInBackground;
            this.ctrlAccumulationsAverage.IsChecked = this.detector.Settings.AccumulationsCalcAverage;

            this.ctrlGeneralAccumulationsViewAverage.IsChecked = this.detector.Settings.View.UseMultiplicationFactor;

            this.ctrlNumberOfFrames.Value = this.detector.Settings.NumberOfFrames;
            this.ctrlFramesBackground.IsChecked = this.detector.Settings.FramesInBackground;

            this.ctrlNumberOfFramesDelay.ValueInMilliseconds = this.detector.Settings.NumberOfFramesDelay;
            this.ctrlNumberOfFramesDelay.Unit = this.detector.Settings.NumberOfFramesDelayUnit;

            // Both kinds of trigger controls are hidden first, and then only the pair matching the
            // type string is shown. A type containing neither string shows neither pair, and a
            // repeated Init never leaves a stale pair visible.
            this.stackCh0Edge.Visibility = Visibility.Collapsed;
            this.stackCh1Edge.Visibility = Visibility.Collapsed;
            this.stackCh0ZeroCross.Visibility = Visibility.Collapsed;
            this.stackCh1ZeroCross.Visibility = Visibility.Collapsed;

            // The checkbox is enabled only when the bit with value 8 is set in Features. Its
            // checked state is loaded from Settings either way, so a stored low-res choice still
            // takes effect while the box is disabled.
            this.ctrlAcqLowRes.IsEnabled = (this.detector.Features & 8) != 0;
            this.ctrlAcqLowRes.IsChecked = this.detector.Settings.UseLowRes;

            // For "260 P" types the zero-cross editors are loaded and shown. The edge editors keep
            // whatever they already held, and SaveSettings reads them only for "260 N" types.
            if(this.detector.Type.Contains("260 P"))
            {
                this.ctrlCh0Zero.Value = this.detector.Settings.CH0ZeroCross;
                this.ctrlCh1Zero.Value = this.detector.Settings.CH1ZeroCross;
                this.stackCh0ZeroCross.Visibility = Visibility.Visible;
                this.stackCh1ZeroCross.Visibility = Visibility.Visible;
            }
            if (this.detector.Type.Contains("260 N"))
            {
                this.ctrlCh0Edge.Value = this.detector.Settings.CH0Edge;
                this.ctrlCh1Edge.Value = this.detector.Settings.CH1Edge;
                this.stackCh0Edge.Visibility = Visibility.Visible;
                this.stackCh1Edge.Visibility = Visibility.Visible;
            }

            // Level, divider and offset are loaded for both types. Only channel 0 has a divider
            // editor.
            this.ctrlCh0Level.Value = this.detector.Settings.CH0Level;
            this.ctrlCh0Divider.SelectedIndex = this.detector.Settings.CH0DividerIndex;
            this.ctrlCh0Offset.Value = this.detector.Settings.CH0Offset;

            this.ctrlCh1Level.Value = this.detector.Settings.CH1Level;
            this.ctrlCh1Offset.Value = this.detector.Settings.CH1Offset;

            this.ctrlAcqOffset.Value = this.detector.Settings.AcqOffset;
            this.ctrlAcqTime.ValueInMilliseconds = this.detector.Settings.ExposureTimeMilliseconds;

            this.ctrlAcqStopAt.Value = this.detector.Settings.AcqStopAt;
            this.ctrlAcqStopOverflow.IsChecked = this.detector.Settings.AcqStopOnOverflow;

            // Must come after the checkbox is loaded at 65, because UpdateResolution reads
            // ctrlAcqLowRes.IsChecked to pick the timing mode it sends before rebuilding the
            // resolution list.
            this.UpdateResolution();

            // Setting the index raises ctrlDetectorMode_SelectionChanged. That handler writes the
            // same index back to Settings and sets panel visibility. It depends on this.detector
            // already being assigned.
            this.ctrlDetectorMode.SelectedIndex = this.detector.Settings.DetecorModeIndex;

            // startTimer unhooks the tick handler before hooking it, so repeated Init calls never
            // stack handlers. Each call restarts the interval.
            this.startTimer();

            // Removing the handler before adding it keeps exactly one subscription, however many
            // times Init runs.
            this.ctrlModeSelection.SelectionChanged -= this.ctrlModeSelection_SelectionChanged;
            this.ctrlModeSelection.SelectionChanged += this.ctrlModeSelection_SelectionChanged;

            // Replays the two level handlers with null arguments. Each stores its editor value in
            // Settings and sends the full trigger setup for its channel (level plus zero-cross or
            // edge), so the device matches the freshly loaded editors.
            this.ctrlCh0Level_ValueChangedByReturnKey(null, null);
            this.ctrlCh1Level_ValueChangedByReturnKey(null, null);

            this.ctrlChannelSelection.SelectedIndex = this.detector.Settings.T2ModeSettings.ActiveChannelIndex;
            this.ctrlTTTRReduceData.IsChecked = this.detector.Settings.T2ModeSettings.ReduceDataTo1Period;

            return true;
        }

        /// <summary>
        /// Sends the timing mode, asks the device for its base resolution and, on success, lists 20
        /// resolutions that double at each step. With a base of 25, entry 0 shows 0.025, entry 1
        /// shows 0.05, and entry 19 shows 524288 × 25 / 1000 = 13107.2. When the query returns a
        /// nonzero code, the previous list is left as it was and no warning is raised.
        /// </summary>
        private void UpdateResolution()
        {
            // 1 selects low-res timing and 0 the normal mode. IsChecked.Value assumes the checkbox
            // is never in its indeterminate state.
            int useLowRes = this.ctrlAcqLowRes.IsChecked.Value ? 1 : 0;

            wrapper.TH260_SetTimingMode(this.detector.deviceIndex, useLowRes);

            // Only a placeholder: the wrapper overwrites both values through ref.
            double baseResolution = 1.0f;
            int bunchStep = 0;
            int errorCode = wrapper.TH260_GetBaseResolution(this.detector.deviceIndex, ref baseResolution, ref bunchStep);

            if (errorCode == 0)
            {
                this.ctrlAcqResolution.Items.Clear();

                // The Tag holds i as a string, which ctrlAcqResolution_SelectionChanged parses
                // back into the binning index sent to the device. The Content is the displayed
                // value, which SaveSettings parses and multiplies by 1000. Both use the current
                // culture, so they round-trip within one session.
                for (int i = 0; i < 20; i++)
                {
                    ComboBoxItem newItem = new ComboBoxItem()
                                           {
                                               Content = string.Format("{0}", (Math.Pow(2, i) * baseResolution / 1000)), Tag = i.ToString()
                                           };
                    this.ctrlAcqResolution.Items.Add(newItem);
                }

                // The selection comes from the low-res or the normal stored index, chosen by
                // Settings.UseLowRes rather than by the checkbox. The two can differ until
                // SaveSettings copies the checkbox into Settings.
                this.ctrlAcqResolution.SelectedIndex = this.detector.Settings.UseLowRes ? this.detector.Settings.AcqResolutionIndexLowRes : this.detector.Settings.AcqResolutionIndex;
            }
        }

        /// <summary>
        /// The timer is stopped before saving, so no count-rate poll runs once the control is being
        /// left.
        /// </summary>
        public override void Exit()
        {
            this.dispatcherTimer.Stop();

            SaveSettings();
        }

        /// <summary>
        /// Copies the editor state into Settings only; nothing is sent to the device here.
        /// </summary>
        public override void SaveSettings()
        {
            if (this.detector == null) return;

            this.detector.Settings.ModeIndex = this.ctrlModeSelection.SelectedIndex;
            this.detector.Settings.ExposureTimeMilliseconds = this.ctrlAcqTime.ValueInMilliseconds;
            this.detector.Settings.ExposureTimeUnit = this.ctrlAcqTime.Unit;
            this.detector.Settings.Data.FlipHorizontal = this.ctrlImageFlipHorizontal.IsChecked.Value;

            this.detector.Settings.NumberOfAccumulations = this.ctrlNumberOfAccumulations.Value;
            this.detector.Settings.AccumulationsInBackground = this.ctrlAccumulationsBackground.IsChecked.Value;
            this.detector.Settings.AccumulationsCalcAverage = this.ctrlAccumulationsAverage.IsChecked.Value;

            this.detector.Settings.View.UseMultiplicationFactor = this.ctrlGeneralAccumulationsViewAverage.IsChecked.Value;

            this.detector.Settings.NumberOfFrames = this.ctrlNumberOfFrames.Value;
            this.detector.Settings.FramesInBackground = this.ctrlFramesBackground.IsChecked.Value;

            this.detector.Settings.NumberOfFramesDelay = this.ctrlNumberOfFramesDelay.ValueInMilliseconds;
            this.detector.Settings.NumberOfFramesDelayUnit = this.ctrlNumberOfFramesDelay.Unit;

            // Stored before the resolution block below, so that block writes the index into the
            // low-res or the normal slot that matches the checkbox as it is now.
            this.detector.Settings.UseLowRes = this.ctrlAcqLowRes.IsChecked.Value;

            this.detector.Settings.DetecorModeIndex = this.ctrlDetectorMode.SelectedIndex;

            // Zero-cross values are saved only for "260 P" types and edge values only for "260 N"
            // types. The hidden editors never overwrite the other pair.
            if (this.detector.Type.Contains("260 P"))
            {
                this.detector.Settings.CH0ZeroCross = this.ctrlCh0Zero.Value;
                this.detector.Settings.CH1ZeroCross = this.ctrlCh1Zero.Value;
            }
            if (this.detector.Type.Contains("260 N"))
            {
                this.detector.Settings.CH0Edge = this.ctrlCh0Edge.Value;
                this.detector.Settings.CH1Edge = this.ctrlCh1Edge.Value;
            }

            this.detector.Settings.CH0Level = this.ctrlCh0Level.Value;
            this.detector.Settings.CH0DividerIndex = this.ctrlCh0Divider.SelectedIndex;
            this.detector.Settings.CH0Offset = this.ctrlCh0Offset.Value;

            this.detector.Settings.CH1Level = this.ctrlCh1Level.Value;
            this.detector.Settings.CH1Offset = this.ctrlCh1Offset.Value;

            // With no resolution listed, the stored resolution and its index are kept.
            if (this.ctrlAcqResolution.SelectedItem is ComboBoxItem)
            {
                if (this.detector.Settings.UseLowRes)
                    this.detector.Settings.AcqResolutionIndexLowRes = this.ctrlAcqResolution.SelectedIndex;
                else
                    this.detector.Settings.AcqResolutionIndex = this.ctrlAcqResolution.SelectedIndex;

                // Parses the displayed value and scales it by 1000. For example, "0.05" gives 50;
                // the int cast truncates any fractional part toward zero.
                this.detector.Settings.AcqResolutionInPS = (int)(double.Parse((this.ctrlAcqResolution.SelectedItem as ComboBoxItem).Content as string) * 1000.0);
            }

            this.detector.Settings.AcqOffset = this.ctrlAcqOffset.Value;

            this.detector.Settings.AcqStopAt = this.ctrlAcqStopAt.Value;
            this.detector.Settings.AcqStopOnOverflow = this.ctrlAcqStopOverflow.IsChecked.Value;

            // ActiveChannelIndex is not written here, because
            // ctrlChannelSelection_SelectionChanged writes it the moment it changes.
            this.detector.Settings.T2ModeSettings.ReduceDataTo1Period = this.ctrlTTTRReduceData.IsChecked.Value;
        }

        /// <summary>
        /// Replays the device handlers with null arguments. Each reads its editor, stores the value
        /// in Settings and sends it under the lock, so the device ends up matching the editors. The
        /// order is acquisition values first, then channel 0, then channel 1. The channel handlers
        /// for zero-cross, edge and level send the same call, so each channel's trigger setup is
        /// sent three times with identical values.
        /// </summary>
        public void SetSettings()
        {
            // Sends the binning from the selected item's Tag. If nothing is selected, for example
            // after a failed base-resolution query, this does nothing.
            this.ctrlAcqResolution_SelectionChanged(null, null);
            this.ctrlAcqOffset_ValueChangedByReturnKey(null, null);
            // Only stores the exposure time in Settings. This handler makes no device call.
            this.ctrlAcqTime_ValueChanged(null, null);
            this.ctrlAcqStopAt_ValueChangedByReturnKey(null, null);
            this.ctrlAcqStopOverflow_Click(null, null);

            this.ctrlCh0Zero_ValueChangedByReturnKey(null, null);
            this.ctrlCh0Edge_ValueChangedByReturnKey(null, null);
            this.ctrlCh0Level_ValueChangedByReturnKey(null, null);
            this.ctrlCh0Divider_SelectionChanged(null, null);
            this.ctrlCh0Offset_ValueChangedByReturnKey(null, null);

            this.ctrlCh1Zero_ValueChangedByReturnKey(null, null);
            this.ctrlCh1Edge_ValueChangedByReturnKey(null, null);
            this.ctrlCh1Level_ValueChangedByReturnKey(null, null);
            this.ctrlCh1Offset_ValueChangedByReturnKey(null, null);
        }

        #endregion // SettingsUIBase

        #region Private Methods

        private void startTimer()
        {
            this.dispatcherTimer.Tick -= this.dispatcherTimer_Tick;
            this.dispatcherTimer.Tick += this.dispatcherTimer_Tick;
            // Polls every two seconds.
            this.dispatcherTimer.Interval = new TimeSpan(0, 0, 2);
            this.dispatcherTimer.Start();
        }

        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            this.UpdateCountRate();
        }

        /// <summary>
        /// A nonzero code shows the warning icon with the title followed by the wrapper's error
        /// text as its tooltip; a zero code hides it. The icon therefore reflects only the most
        /// recent call, so a success after a failure hides the earlier warning.
        /// </summary>
        internal void HandleError(int errcode, string title)
        {
            try
            {
                if (errcode != 0)
                {
                    this.ctrlWarning.Visibility = Visibility.Visible;

                    this.ctrlWarning.ToolTip = title + wrapper.GetErrorString(errcode);
                }
                else
                    this.ctrlWarning.Visibility = Visibility.Collapsed;
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Reads the sync rate and then the channel 0 count rate under one lock, so no device call
        /// from a handler runs between them. The percentage uses integer division: a sync rate of
        /// 1,000,000 with 25,000 counts gives 100 × 25000 / 1000000 = 2.
        /// </summary>
        public void UpdateCountRate()
        {
            try
            {
                lock (this.detector.lockObject)
                {
                    int syncRate = this.detector.GetSyncRate();
                    int cntRate = this.detector.GetCountRate(0);
                    // Stays -1 when the sync rate is zero, which avoids dividing by zero and shows
                    // "(-1%)".
                    int percentage = -1;
                    if (syncRate != 0)
                        percentage = 100 * cntRate / syncRate;
                    // The first box shows the sync rate. The second shows the channel count rate
                    // with its share of the sync rate.
                    this.ctrlCH0_InfoCountrate.Text = syncRate.ToString();
                    this.ctrlCH1_InfoCountrate.Text = String.Format("{0}   ({1}%)", cntRate, percentage);
                }
            }
            catch (Exception)
            {

            }
        }

        #endregion // Private Methods

        #region Event Handlers

        private void btnCalibrate_Click(object sender, RoutedEventArgs e)
        {
            try
            {
            }
            catch (Exception)
            {

            }
        }


        /// <summary>
        /// Parses the binning index from the item's Tag and sends it under the lock. It returns
        /// early while the list has no selection, such as while UpdateResolution clears and refills
        /// it.
        /// </summary>
        private void ctrlAcqResolution_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                ComboBoxItem selectedItem = this.ctrlAcqResolution.SelectedItem as ComboBoxItem;

                if (selectedItem == null) return;

                int binningIndex = int.Parse(selectedItem.Tag as string);

                lock (this.detector.lockObject)
                {
                    int errCode = wrapper.TH260_SetBinning(this.detector.deviceIndex, binningIndex);
                    this.HandleError(errCode, "Resolution: ");
                }

                this.detector.Settings.AcqResolutionIndex = this.ctrlAcqResolution.SelectedIndex;
            }
            catch (Exception)
            {

            }
        }

        private void ctrlAcqOffset_ValueChangedByReturnKey(object sender, IntegerValueChangedEventArgs e)
        {
            try
            {
                // The editor value is stored and sent as it is, as SetupAcquisition sends it.
                // SetSettings replays this handler, so the value sent follows whatever the editor
                // holds at that moment.
                this.detector.Settings.AcqOffset = this.ctrlAcqOffset.Value;

                lock (this.detector.lockObject)
                {
                    int errCode = wrapper.TH260_SetOffset(this.detector.deviceIndex, this.detector.Settings.AcqOffset);
                    this.HandleError(errCode, "Acq Offset: ");
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Only records the exposure time in Settings; nothing is sent to the device from this
        /// handler.
        /// </summary>
        private void ctrlAcqTime_ValueChanged(object sender, DoubleValueChangedEventArgs e)
        {
            this.detector.Settings.ExposureTimeMilliseconds = this.ctrlAcqTime.ValueInMilliseconds;
        }

        private void ctrlAcqTime_ValueChangedByReturnKey(object sender, DoubleValueChangedEventArgs e)
        {

        }

        /// <summary>
        /// Stop-at and stop-on-overflow travel in one call, so this handler and
        /// ctrlAcqStopOverflow_Click both send the pair from Settings after storing their own
        /// value. For example, with the box checked and the limit at 1000, the call receives (1,
        /// 1000).
        /// </summary>
        private void ctrlAcqStopAt_ValueChangedByReturnKey(object sender, IntegerValueChangedEventArgs e)
        {
            try
            {
                this.detector.Settings.AcqStopAt = this.ctrlAcqStopAt.Value;

                lock (this.detector.lockObject)
                {
                    int errCode = wrapper.TH260_SetStopOverflow(this.detector.deviceIndex, this.detector.Settings.AcqStopOnOverflow ? 1 : 0, (uint)this.detector.Settings.AcqStopAt);
                    this.HandleError(errCode, "Acq Stop at: ");
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Sends the same pair as the stop-at handler, with the newly clicked state stored first.
        /// </summary>
        private void ctrlAcqStopOverflow_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                this.detector.Settings.AcqStopOnOverflow = this.ctrlAcqStopOverflow.IsChecked.Value;

                lock (this.detector.lockObject)
                {
                    int errCode = wrapper.TH260_SetStopOverflow(this.detector.deviceIndex, this.detector.Settings.AcqStopOnOverflow ? 1 : 0, (uint)this.detector.Settings.AcqStopAt);
                    this.HandleError(errCode, "Acq Stop on Overflow: ");
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Stores the zero-cross value, then resends the whole sync trigger setup for the type.
        /// "260 P" types use SetSyncCFD with level and zero-cross; "260 N" types use SetSyncEdgeTrg
        /// with level and edge. The zero-cross, edge and level handlers of channel 0 differ only in
        /// the field they store and the warning title.
        /// </summary>
        private void ctrlCh0Zero_ValueChangedByReturnKey(object sender, IntegerValueChangedEventArgs e)
        {
            try
            {
                int errCode = 0;
                this.detector.Settings.CH0ZeroCross = this.ctrlCh0Zero.Value;
                lock (this.detector.lockObject)
                {
                    // These are two independent checks, so a type containing neither string sends
                    // nothing and leaves the warning unchanged.
                    if (this.detector.Type.Contains("260 P"))
                    {
                        errCode = wrapper.TH260_SetSyncCFD(this.detector.deviceIndex, this.detector.Settings.CH0Level, this.detector.Settings.CH0ZeroCross);
                        this.HandleError(errCode, "Channel0 ZeroCross: ");
                    }
                    if (this.detector.Type.Contains("260 N"))
                    {
                        errCode = wrapper.TH260_SetSyncEdgeTrg(this.detector.deviceIndex, this.detector.Settings.CH0Level, this.detector.Settings.CH0Edge);
                        this.HandleError(errCode, "Channel0 Edge: ");
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Stores the edge value and resends the channel 0 trigger setup by type, exactly as the
        /// zero-cross handler does.
        /// </summary>
        private void ctrlCh0Edge_ValueChangedByReturnKey(object sender, IntegerValueChangedEventArgs e)
        {
            try
            {
                int errCode = 0;
                this.detector.Settings.CH0Edge = this.ctrlCh0Edge.Value;
                lock (this.detector.lockObject)
                {
                    if (this.detector.Type.Contains("260 P"))
                    {
                        errCode = wrapper.TH260_SetSyncCFD(this.detector.deviceIndex, this.detector.Settings.CH0Level, this.detector.Settings.CH0ZeroCross);
                        this.HandleError(errCode, "Channel0 ZeroCross: ");
                    }
                    if (this.detector.Type.Contains("260 N"))
                    {
                        errCode = wrapper.TH260_SetSyncEdgeTrg(this.detector.deviceIndex, this.detector.Settings.CH0Level, this.detector.Settings.CH0Edge);
                        this.HandleError(errCode, "Channel0 Edge: ");
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Stores the level, which both trigger kinds use, and resends the channel 0 trigger setup.
        /// Init replays this handler to push the loaded level to the device.
        /// </summary>
        private void ctrlCh0Level_ValueChangedByReturnKey(object sender, IntegerValueChangedEventArgs e)
        {
            try
            {
                int errCode = 0;
                this.detector.Settings.CH0Level = this.ctrlCh0Level.Value;
                lock (this.detector.lockObject)
                {
                    if (this.detector.Type.Contains("260 P"))
                    {
                        errCode = wrapper.TH260_SetSyncCFD(this.detector.deviceIndex, this.detector.Settings.CH0Level, this.detector.Settings.CH0ZeroCross);
                        this.HandleError(errCode, "Channel0 ZeroCross: ");
                    }
                    if (this.detector.Type.Contains("260 N"))
                    {
                        errCode = wrapper.TH260_SetSyncEdgeTrg(this.detector.deviceIndex, this.detector.Settings.CH0Level, this.detector.Settings.CH0Edge);
                        this.HandleError(errCode, "Channel0 Level: ");
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// The divider index is sent as a power of two. Index 0 sends 1 and index 3 sends 8. With
        /// no selection (index -1), Math.Pow gives 0.5, which the cast turns into 0.
        /// </summary>
        private void ctrlCh0Divider_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                this.detector.Settings.CH0DividerIndex = this.ctrlCh0Divider.SelectedIndex;
                lock (this.detector.lockObject)
                {
                    int errCode = wrapper.TH260_SetSyncDiv(this.detector.deviceIndex,(int)Math.Pow(2, this.detector.Settings.CH0DividerIndex));
                    this.HandleError(errCode, "Sync Divider: ");
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Stores and sends the sync channel offset.
        /// </summary>
        private void ctrlCh0Offset_ValueChangedByReturnKey(object sender, IntegerValueChangedEventArgs e)
        {
            try
            {
                this.detector.Settings.CH0Offset = this.ctrlCh0Offset.Value;
                lock (this.detector.lockObject)
                {
                    int errCode = wrapper.TH260_SetSyncChannelOffset(this.detector.deviceIndex, this.detector.Settings.CH0Offset);
                    this.HandleError(errCode, "Channel0 Offset: ");
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Channel 1 of the UI is input 0 in the wrapper calls. Its handlers mirror channel 0's,
        /// using SetInputCFD or SetInputEdgeTrg with the stored level and the zero-cross or edge
        /// value.
        /// </summary>
        private void ctrlCh1Zero_ValueChangedByReturnKey(object sender, IntegerValueChangedEventArgs e)
        {
            try
            {
                int errCode = 0;
                this.detector.Settings.CH1ZeroCross = this.ctrlCh1Zero.Value;
                lock (this.detector.lockObject)
                {
                    if (this.detector.Type.Contains("260 P"))
                    {
                        errCode = wrapper.TH260_SetInputCFD(this.detector.deviceIndex, 0, this.detector.Settings.CH1Level, this.detector.Settings.CH1ZeroCross);
                        this.HandleError(errCode, "Channel1 ZeroCross: ");
                    }
                    if (this.detector.Type.Contains("260 N"))
                    {
                        errCode = wrapper.TH260_SetInputEdgeTrg(this.detector.deviceIndex, 0, this.detector.Settings.CH1Level, this.detector.Settings.CH1Edge);
                        this.HandleError(errCode, "Channel1 Edge: ");
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Stores the channel 1 edge and resends the input 0 trigger setup for the type.
        /// </summary>
        private void ctrlCh1Edge_ValueChangedByReturnKey(object sender, IntegerValueChangedEventArgs e)
        {
            try
            {
                int errCode = 0;
                this.detector.Settings.CH1Edge = this.ctrlCh1Edge.Value;
                lock (this.detector.lockObject)
                {
                    if (this.detector.Type.Contains("260 P"))
                    {
                        errCode = wrapper.TH260_SetInputCFD(this.detector.deviceIndex, 0, this.detector.Settings.CH1Level, this.detector.Settings.CH1ZeroCross);
                        this.HandleError(errCode, "Channel1 Edge: ");
                    }
                    if (this.detector.Type.Contains("260 N"))
                    {
                        errCode = wrapper.TH260_SetInputEdgeTrg(this.detector.deviceIndex, 0, this.detector.Settings.CH1Level, this.detector.Settings.CH1Edge);
                        this.HandleError(errCode, "Channel1 Edge: ");
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Stores the channel 1 level and resends the input 0 trigger setup. Init replays this
        /// handler as well.
        /// </summary>
        private void ctrlCh1Level_ValueChangedByReturnKey(object sender, IntegerValueChangedEventArgs e)
        {
            try
            {
                int errCode = 0;
                this.detector.Settings.CH1Level = this.ctrlCh1Level.Value;
                lock (this.detector.lockObject)
                {
                    if (this.detector.Type.Contains("260 P"))
                    {
                        errCode = wrapper.TH260_SetInputCFD(this.detector.deviceIndex, 0, this.detector.Settings.CH1Level, this.detector.Settings.CH1ZeroCross);
                        this.HandleError(errCode, "Channel1 Level: ");
                    }
                    if (this.detector.Type.Contains("260 N"))
                    {
                        errCode = wrapper.TH260_SetInputEdgeTrg(this.detector.deviceIndex, 0, this.detector.Settings.CH1Level, this.detector.Settings.CH1Edge);
                        this.HandleError(errCode, "Channel1 Level: ");
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Stores and sends the offset of input 0.
        /// </summary>
        private void ctrlCh1Offset_ValueChangedByReturnKey(object sender, IntegerValueChangedEventArgs e)
        {
            try
            {
                this.detector.Settings.CH1Offset = this.ctrlCh1Offset.Value;
                lock (this.detector.lockObject)
                {
                    int errCode = wrapper.TH260_SetInputChannelOffset(this.detector.deviceIndex, 0, this.detector.Settings.CH1Offset);
                    this.HandleError(errCode, "Channel1 Offset: ");
                }
            }
            catch (Exception)
            {

            }
        }

        private void ctrlNumberOfAccumulations_ValueChanged(object sender, IntegerValueChangedEventArgs e)
        {

        }

        private void ctrlNumberOfFrames_ValueChanged(object sender, IntegerValueChangedEventArgs e)
        {

        }

        private void ctrlAcqLowRes_Click(object sender, RoutedEventArgs e)
        {
        }

        
        /// <summary>
        /// Resends the timing mode and rebuilds the resolution list from the base resolution the
        /// device then reports. The selection is restored from Settings.UseLowRes, which only
        /// SaveSettings updates.
        /// </summary>
        private void ctrlAcqLowRes_Checked(object sender, RoutedEventArgs e)
        {
            this.UpdateResolution();
        }

        /// <summary>
        /// Records the mode index at once. The main, sync, channel 1 and standard panels are
        /// visible only for index 0 and collapsed for any other index. This handler dereferences
        /// detector, so it depends on Init having assigned it.
        /// </summary>
        private void ctrlDetectorMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.detector.Settings.DetecorModeIndex = this.ctrlDetectorMode.SelectedIndex;
            Visibility visibility = ctrlDetectorMode.SelectedIndex == 0 ? Visibility.Visible : Visibility.Collapsed;
            stackMain.Visibility = visibility;
            ((UIElement)stackSyncChannel).Visibility = visibility;
            ((UIElement)stackChannel1).Visibility = visibility;
            stackStandardMode.Visibility = visibility;
        }

        /// <summary>
        /// The order matters. Saving first keeps the current edits. The device is then
        /// reinitialised and the settings for the new mode are loaded. Init refills the editors
        /// from those settings, and only after that can SetSettings read the editors and push them
        /// to the device.
        /// </summary>
        private void ctrlModeSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            this.SaveSettings();

            this.detector.InitializeDevice();
            this.detector.LoadSettingsFromAcquisitionMode();

            this.Init(detector);
            this.SetSettings();

            ((UIElement)this.stackT2Mode).Visibility = this.ctrlModeSelection.SelectedIndex == 0 ? Visibility.Collapsed : Visibility.Visible;
        }

        private void ctrlChannelSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Written straight into Settings, which is why SaveSettings leaves this value alone.
            this.detector.Settings.T2ModeSettings.ActiveChannelIndex = this.ctrlChannelSelection.SelectedIndex;
        }

        /// <summary>
        /// Import and export buttons are told apart by their Tag. A sender that is not a Button is
        /// ignored, as is any other Tag.
        /// </summary>
        private void btnFile_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;

            if (btn == null) return;

            // Builds a default name from the assembly path. A path ending in "Driver.dll" with
            // detector Name "A" becomes "Driver_A.settings". Every colon is then removed, the name
            // is reduced by the library helper, ".settings" is appended, and the result is placed
            // under SettingsCamerasPath.
            string settingsFile = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + this.detector.Name + ".settings");
            settingsFile = settingsFile.Replace(":", "");
            string settingsFilename = PeldaRaUI.File.Tools.GetFilenameWithoutExtension(settingsFile, false) + ".settings";
            settingsFile = PeldaRaUI.Global.SettingsCamerasPath + settingsFilename;

            switch (btn.Tag as string)
            {
                case "import":
                    string sBrowseFileDialog = PeldaRaUI.Tools.FileDialogs.OpenFileDialog(settingsFile, "*.settings", "Settings-File", PeldaRaUI.Global.SettingsCamerasPath);

                    // An empty result from the dialog means nothing was chosen, so nothing
                    // changes.
                    if (string.IsNullOrEmpty(sBrowseFileDialog)) break;

                    try
                    {
                        // Replaces the whole Settings object and reloads the detector's settings
                        // control from it. That Init resends the timing mode and the channel
                        // trigger setups; other values reach the device only when their handlers
                        // run.
                        this.detector.Settings = DetectorSettings.LoadFromFile(sBrowseFileDialog);
                        this.detector.SettingsControl.Init(this.detector);
                    }
                    catch (Exception)
                    {
	                    MessageBox.Show("Failed to load settings!");
                    }
                    break;
                case "export":
                    // Saves Settings as it currently is. Editor changes that SaveSettings has not
                    // yet copied into Settings are not written to the file.
                    string sSaveFileDialog = PeldaRaUI.Tools.FileDialogs.SaveFileDialog("", "*.settings", "Settings-File", PeldaRaUI.Global.SettingsCamerasPath);

                    if (string.IsNullOrEmpty(sSaveFileDialog)) break;

                    try
                    {
                        this.detector.Settings.SaveToFile(sSaveFileDialog);
                    }
                    catch (Exception)
                    {
                        MessageBox.Show("Failed to save settings!");
                    }
                    break;
            }
        }

        #endregion /// Event Handlers
    }
}
