/*
 * A per-channel settings panel for a time-tagging detector. Init binds it to a detector and a
 * settings index, loads that entry's values into the editors, and shows either the zero-cross or
 * the edge editor depending on the detector's Type string. Each editor's return-key handler writes
 * the new value into the shared Settings entry and then pushes it to the device through the
 * wrapper, passing the return code to the SettingsControl's HandleError. SaveSettings only copies
 * editor values into Settings without calling the device. UpdateCountRate refreshes the count-rate
 * readout on demand.
 */
using System;
using Driver.Detector.PicoHarp260;
using Driver.Detector.PicoHarp260.Controls;
using PeldaRa.Controls.General.Editors;
using PeldaRa.Hardware.Detector;

namespace Detector.Controls
{
    public partial class ChannelControl
    {
        /// <summary>
        /// Set by Init; every other method dereferences it, so Init must succeed first.
        /// </summary>
        internal Driver.Detector.PicoHarp260.Detector detector;
        /// <summary>
        /// Only used for the one-based expander header, e.g. 0 shows "Channel 1".
        /// </summary>
        internal int channelNumber;
        /// <summary>
        /// Index into Settings.ChannelSettings and also the channel argument for every wrapper call
        /// and error label.
        /// </summary>
        internal int channelSettingsIndex;

        public ChannelControl()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// Returns false on any exception, e.g. InvalidCastException when the detector is not this
        /// driver's Detector, or an out-of-range settings index. A failure after the header is set
        /// leaves the control partly filled.
        /// </summary>
        public bool Init(DetectorBase detector, int ChannelNumber, int ChannelSettingsIndex)
        {
            try
            {
                this.detector = (Driver.Detector.PicoHarp260.Detector)detector;

                this.channelNumber = ChannelNumber;
                this.channelSettingsIndex = ChannelSettingsIndex;

                this.expanderChannel.Header = string.Format("Channel {0}", this.channelNumber + 1);

                // Both optional rows start hidden, so a Type containing neither "260 P" nor "260
                // N" shows only level and offset.
                this.stackEdge.Visibility = System.Windows.Visibility.Collapsed;
                this.stackCh1ZeroCross.Visibility = System.Windows.Visibility.Collapsed;

                // The two Type checks are independent, so a string containing both substrings
                // would show and load both rows.
                if (this.detector.Type.Contains("260 P"))
                {
                    this.ctrlChZero.Value = this.detector.Settings.ChannelSettings[channelSettingsIndex].ZeroCross;
                    this.stackCh1ZeroCross.Visibility = System.Windows.Visibility.Visible;
                }
                if (this.detector.Type.Contains("260 N"))
                {
                    this.ctrlChEdge.Value = this.detector.Settings.ChannelSettings[channelSettingsIndex].Edge;
                    this.stackEdge.Visibility = System.Windows.Visibility.Visible;
                }

                this.ctrlChLevel.Value = this.detector.Settings.ChannelSettings[channelSettingsIndex].Level;
                this.ctrlChOffset.Value = this.detector.Settings.ChannelSettings[channelSettingsIndex].Offset;

                return true;
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Writes to Settings only and sends nothing to the device. The Type checks match Init, so
        /// a hidden editor's value is never stored. Exceptions are swallowed.
        /// </summary>
        public void SaveSettings()
        {
            try
            {
                if (this.detector.Type.Contains("260 P"))
                {
                    this.detector.Settings.ChannelSettings[channelSettingsIndex].ZeroCross = this.ctrlChZero.Value;
                }
                if (this.detector.Type.Contains("260 N"))
                {
                    this.detector.Settings.ChannelSettings[channelSettingsIndex].Edge = this.ctrlChEdge.Value;
                }

                this.detector.Settings.ChannelSettings[channelSettingsIndex].Level = this.ctrlChLevel.Value;
                this.detector.Settings.ChannelSettings[channelSettingsIndex].Offset = this.ctrlChOffset.Value;
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// The percentage uses integer division. For example, 5000 counts at a sync rate of 80000
        /// give 500000 / 80000 = 6. A zero count rate skips the division and shows "0   (-1%)". A
        /// zero sync rate with a nonzero count throws, is caught, and leaves the previous text.
        /// </summary>
        public void UpdateCountRate()
        {
            try
            {
                int syncRate = this.detector.GetSyncRate();
                int countRate = this.detector.GetCountRate(channelSettingsIndex);
                int countRatePercentage = -1;
                if (countRate != 0)
                    countRatePercentage = (100 * countRate / syncRate);

                this.ctrlCH_InfoCountrate.Text = string.Format("{0}   ({1}%)", countRate, countRatePercentage);
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Stores the edited edge and then re-sends the whole input setting for the detector type.
        /// On "260 P" that means the CFD pair of Level and ZeroCross, which does not include Edge.
        /// </summary>
        private void ctrlChEdge_ValueChangedByReturnKey(object sender, IntegerValueChangedEventArgs e)
        {
            try
            {
                var ret = 0;

                // Settings is updated before the wrapper call, so it holds the new value even if
                // the device call fails.
                this.detector.Settings.ChannelSettings[channelSettingsIndex].Edge = this.ctrlChEdge.Value;

                if (this.detector.Type.Contains("260 P"))
                {
                    ret = wrapper.TH260_SetInputCFD(this.detector.deviceIndex, channelSettingsIndex, this.detector.Settings.ChannelSettings[channelSettingsIndex].Level, this.detector.Settings.ChannelSettings[channelSettingsIndex].ZeroCross);
                    ((SettingsControl)this.detector.SettingsControl).HandleError(ret, string.Format("Channel{0} ZeroCross: ", channelSettingsIndex));
                }
                if (this.detector.Type.Contains("260 N"))
                {
                    ret = wrapper.TH260_SetInputEdgeTrg(this.detector.deviceIndex, channelSettingsIndex, this.detector.Settings.ChannelSettings[channelSettingsIndex].Level, this.detector.Settings.ChannelSettings[channelSettingsIndex].Edge);
                    ((SettingsControl)this.detector.SettingsControl).HandleError(ret, string.Format("Channel{0} Edge: ", channelSettingsIndex));
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Same pattern as the edge handler: the stored ZeroCross only reaches the device through
        /// the CFD call on "260 P". On "260 N" the edge trigger is re-sent with its current Level
        /// and Edge.
        /// </summary>
        private void ctrlChZero_ValueChangedByReturnKey(object sender, IntegerValueChangedEventArgs e)
        {
            try
            {
                var ret = 0;

                this.detector.Settings.ChannelSettings[channelSettingsIndex].ZeroCross = this.ctrlChZero.Value;

                if (this.detector.Type.Contains("260 P"))
                {
                    ret = wrapper.TH260_SetInputCFD(this.detector.deviceIndex, channelSettingsIndex, this.detector.Settings.ChannelSettings[channelSettingsIndex].Level, this.detector.Settings.ChannelSettings[channelSettingsIndex].ZeroCross);
                    ((SettingsControl)this.detector.SettingsControl).HandleError(ret, string.Format("Channel{0} ZeroCross: ", channelSettingsIndex));
                }
                if (this.detector.Type.Contains("260 N"))
                {
                    ret = wrapper.TH260_SetInputEdgeTrg(this.detector.deviceIndex, channelSettingsIndex, this.detector.Settings.ChannelSettings[channelSettingsIndex].Level, this.detector.Settings.ChannelSettings[channelSettingsIndex].Edge);
                    ((SettingsControl)this.detector.SettingsControl).HandleError(ret, string.Format("Channel{0} Edge: ", channelSettingsIndex));
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Level belongs to both input modes, so it is sent with ZeroCross on "260 P" or with Edge
        /// on "260 N". Both error messages use the "Level" label.
        /// </summary>
        private void ctrlChLevel_ValueChangedByReturnKey(object sender, IntegerValueChangedEventArgs e)
        {
            try
            {
                var ret = 0;

                this.detector.Settings.ChannelSettings[channelSettingsIndex].Level = this.ctrlChLevel.Value;

                if (this.detector.Type.Contains("260 P"))
                {
                    ret = wrapper.TH260_SetInputCFD(this.detector.deviceIndex, channelSettingsIndex, this.detector.Settings.ChannelSettings[channelSettingsIndex].Level, this.detector.Settings.ChannelSettings[channelSettingsIndex].ZeroCross);
                    ((SettingsControl)this.detector.SettingsControl).HandleError(ret, string.Format("Channel{0} Level: ", channelSettingsIndex));
                }
                if (this.detector.Type.Contains("260 N"))
                {
                    ret = wrapper.TH260_SetInputEdgeTrg(this.detector.deviceIndex, channelSettingsIndex, this.detector.Settings.ChannelSettings[channelSettingsIndex].Level, this.detector.Settings.ChannelSettings[channelSettingsIndex].Edge);
                    ((SettingsControl)this.detector.SettingsControl).HandleError(ret, string.Format("Channel{0} Level: ", channelSettingsIndex));
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Unlike the other handlers, Offset is sent regardless of detector Type.
        /// </summary>
        private void ctrlChOffset_ValueChangedByReturnKey(object sender, IntegerValueChangedEventArgs e)
        {
            try
            {
                this.detector.Settings.ChannelSettings[channelSettingsIndex].Offset = this.ctrlChOffset.Value;

                // The value passed is the one just stored in Settings, which keeps the control,
                // Settings and the device in step.
                var ret = wrapper.TH260_SetInputChannelOffset(this.detector.deviceIndex, channelSettingsIndex, this.detector.Settings.ChannelSettings[channelSettingsIndex].Offset);
                ((SettingsControl)this.detector.SettingsControl).HandleError(ret, string.Format("Channel{0} Offset: ", channelSettingsIndex));
            }
            catch (System.Exception)
            {
            }
        }
    }
}
