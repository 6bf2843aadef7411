/*
 * Settings panel that shows a Tektronix detector's settings in WPF controls and writes them back.
 * Init must run first: it binds the detector, fills the channel list from eChannel and loads each
 * stored value into its control. SaveSettings copies the control values back, and Exit calls it.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;

using System.Windows;
using System.Windows.Controls;

using PeldaRa.Hardware.Detector;

namespace Detector.Tektronics
{
    /// <summary>
    /// Interaction logic for SettingsControl.xaml
    /// </summary>
    public partial class SettingsControl : SettingsUIBase
    {
        private Detector detector = null;

        public SettingsControl()
        {
            InitializeComponent();
        }

        public override bool Init(DetectorBase detector)
        {
            // A DetectorBase of any other type makes this cast throw, so only a null argument
            // reaches the false return.
            this.detector = (Detector) detector;

            if (this.detector == null) return false;

            ctrlChannel.Items.Clear();

            // eChannel values run 0 to 9 with no gaps, so each item's index equals its enum value,
            // e.g. index 2 is CH2.
            foreach (Int32 item in Enum.GetValues(typeof(Tektronix.eChannel)))
            {
                ctrlChannel.Items.Add(new ComboBoxItem() { Content = Tektronix.TDS3000b.GetEnumDescription((Tektronix.eChannel) item), Tag = item });
            }

            ctrlChannel.SelectedIndex = this.detector.Settings.ChannelIndex;
            
            ctrlIP.Address = this.detector.Settings.IPAddress;
            
            // Any resolution other than x500, None included, checks the 10000 radio, so a later
            // save stores x10000.
            if (this.detector.Settings.Resolution == Tektronix.eResolution.x500) radio500.IsChecked = true;
            else radio10000.IsChecked = true;

            ctrlTimingDelay.ValueInMilliseconds = this.detector.Settings.TimimgDelay;

            return true;
        }

        public override void Exit()
        {
            this.SaveSettings();
        }

        public override void SaveSettings()
        {            
            // Without a successful Init there is no detector, and nothing is written.
            if (this.detector == null) return;

            detector.Settings.ChannelIndex = ctrlChannel.SelectedIndex;

            detector.Settings.IPAddress = ctrlIP.Address;

            if (radio500.IsChecked.GetValueOrDefault()) detector.Settings.Resolution = Tektronix.eResolution.x500;
            else detector.Settings.Resolution = Tektronix.eResolution.x10000;

            detector.Settings.TimimgDelay = ctrlTimingDelay.ValueInMilliseconds;
        }
    }
}
