/*
 * Shows and stores the options of a single hardware I/O signal. Init records the signal number. On
 * load the control reads that signal's descriptor, fills the name, type, polarity and filter lists
 * from its bit masks, and selects the positions kept in the detector's IOSignals entry.
 * SaveSettings later writes the chosen positions back into that same entry, together with the bit
 * value taken from each chosen item's Tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Runtime.InteropServices;
using sysalio.sdk;

namespace DetectorSYSALIO.Controls
{
    /// <summary>
    /// Interaction logic for HardwareSignalControl.xaml
    /// </summary>
    public partial class HardwareSignalControl : UserControl
    {
        internal SettingsControl parentControl = null;

        public static readonly DependencyProperty HeaderProperty = DependencyProperty.Register("Header", typeof(string), typeof(HardwareSignalControl));

        public string Header
        {
            get { return (string)GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Stays -1 until Init is called. Control_Loaded and SaveSettings use it both as the SDK
        /// signal number and as the index into IOSignals.
        /// </summary>
        internal int signalIndex = -1;

        public HardwareSignalControl()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Control_Loaded);
        }

        public void Init(int signalIndex)
        {
            this.signalIndex = signalIndex;
        }

        /// <summary>
        /// Each list yields two values: its position, kept in Input, SignalType, Polarity or
        /// Filter, and the bit from the chosen item's Tag, kept in the matching Value field. For
        /// example, if only type bits 2 and 8 are offered and the second item is chosen, SignalType
        /// becomes 1 and SignalTypeValue becomes 8.
        /// </summary>
        public void SaveSettings()
        {
            parentControl.detector.Settings.IOControl.IOSignals[signalIndex].IsEnabled = CtrlIsEnabled.IsChecked.Value;
            parentControl.detector.Settings.IOControl.IOSignals[signalIndex].Input = CtrlSignalSelection.SelectedIndex;
            parentControl.detector.Settings.IOControl.IOSignals[signalIndex].SignalType = CtrlSignalTypeSelection.SelectedIndex;
            parentControl.detector.Settings.IOControl.IOSignals[signalIndex].Polarity = CtrlPolaritySelection.SelectedIndex;
            parentControl.detector.Settings.IOControl.IOSignals[signalIndex].Filter = CtrlFilterSelection.SelectedIndex;
            // With no item selected, as when a list got no options, the Value field keeps whatever
            // it held before.
            if (CtrlSignalTypeSelection.SelectedItem != null)
                parentControl.detector.Settings.IOControl.IOSignals[signalIndex].SignalTypeValue = 
                    int.Parse((CtrlSignalTypeSelection.SelectedItem as ComboBoxItem).Tag as string);
            if (CtrlPolaritySelection.SelectedItem != null)
                parentControl.detector.Settings.IOControl.IOSignals[signalIndex].PolarityValue =
                    int.Parse((CtrlPolaritySelection.SelectedItem as ComboBoxItem).Tag as string);
            if (CtrlFilterSelection.SelectedItem != null)
                parentControl.detector.Settings.IOControl.IOSignals[signalIndex].FilterValue =
                    int.Parse((CtrlFilterSelection.SelectedItem as ComboBoxItem).Tag as string);

        }

        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            // Only rows that HardwareControl creates get a parent before loading; without one,
            // nothing is filled in.
            if (parentControl == null) return;
            // A missing settings entry is created here, so the reads below and SaveSettings find
            // one for this index.
            if (parentControl.detector.Settings.IOControl.IOSignals[signalIndex] == null)
            {
                parentControl.detector.Settings.IOControl.IOSignals[signalIndex] = 
                    new DetectorSettingIOSignal() { Index = signalIndex };
            }

            SYSALIO_SDK_STRUCTURES.SYSALIO_Single_Signal_Desc desc = new SYSALIO_SDK_STRUCTURES.SYSALIO_Single_Signal_Desc();
            desc.wSize = (ushort)Marshal.SizeOf(desc);

            UInt32 err = SYSALIO_SDK.SYSALIO_GetHWIOSignalDescriptor(parentControl.detector.handle, (UInt16)signalIndex, ref desc);
            // When the descriptor read fails, the lists keep whatever they held and no stored
            // values are shown.
            if (err != 0) return;

            List<string> names = new List<string>();
            for (int g = 0; g < 4; g++)
            {
                string s = Encoding.Default.GetString(desc.strSignalName[g].szName).Replace("\0", "");
                if (!string.IsNullOrEmpty(s))
                    names.Add(s);
            }

            if (names.Count > 0)
            {
                CtrlSignalSelection.Items.Clear();
                foreach (string name in names)
                {
                    // Every name item is tagged with the signal number, not with its own slot.
                    // Only its position reaches the settings, as Input.
                    CtrlSignalSelection.Items.Add(new ComboBoxItem() { Content = name, Tag = signalIndex.ToString() });
                }

                CtrlSignalSelection.SelectedIndex = parentControl.detector.Settings.IOControl.IOSignals[signalIndex].Input;
            }

            // Bit 0 of wSignalDefinitions decides whether the signal can be switched. If the bit
            // is clear, the box is hidden and unchecked, so SaveSettings then stores IsEnabled as
            // false.
            if ((desc.wSignalDefinitions & 1) == 0)
            {
                CtrlIsEnabled.Visibility = Visibility.Collapsed;
                CtrlIsEnabled.IsChecked = false;
            }
            else
            {
                CtrlIsEnabled.IsChecked = parentControl.detector.Settings.IOControl.IOSignals[signalIndex].IsEnabled;
            }

            CtrlSignalTypeSelection.Items.Clear();
            // Items are added in bit order, so a stored position refers to the filtered list. With
            // bits 1 and 4 set, position 1 means Contact Mode.
            if ((desc.wSignalTypes & 1) != 0)
                CtrlSignalTypeSelection.Items.Add(new ComboBoxItem() { Content = "TTL", Tag = "1" });
            if ((desc.wSignalTypes & 2) != 0)
                CtrlSignalTypeSelection.Items.Add(new ComboBoxItem() { Content = "High Level TTL", Tag = "2" });
            if ((desc.wSignalTypes & 4) != 0)
                CtrlSignalTypeSelection.Items.Add(new ComboBoxItem() { Content = "Contact Mode", Tag = "4" });
            if ((desc.wSignalTypes & 8) != 0)
                CtrlSignalTypeSelection.Items.Add(new ComboBoxItem() { Content = "RS485 diff.", Tag = "8" });

            if (CtrlSignalTypeSelection.Items.Count > 0)
                CtrlSignalTypeSelection.SelectedIndex = Math.Max(0, parentControl.detector.Settings.IOControl.IOSignals[signalIndex].SignalType);
            // With fewer than two options there is nothing to choose, so the row is hidden. A
            // single option stays selected and is still saved.
            if (CtrlSignalTypeSelection.Items.Count < 2)
                DockSignalType.Visibility = Visibility.Collapsed;

            CtrlPolaritySelection.Items.Clear();
            if ((desc.wSignalPolarity & 1) != 0)
                CtrlPolaritySelection.Items.Add(new ComboBoxItem() { Content = "High Level active", Tag = "1" });
            if ((desc.wSignalPolarity & 2) != 0)
                CtrlPolaritySelection.Items.Add(new ComboBoxItem() { Content = "Low Level active", Tag = "2" });
            if ((desc.wSignalPolarity & 4) != 0)
                CtrlPolaritySelection.Items.Add(new ComboBoxItem() { Content = "Rising edge active", Tag = "4" });
            if ((desc.wSignalPolarity & 8) != 0)
                CtrlPolaritySelection.Items.Add(new ComboBoxItem() { Content = "Falling Level active", Tag = "8" });

            if (CtrlPolaritySelection.Items.Count > 0)
                CtrlPolaritySelection.SelectedIndex = Math.Max(0, parentControl.detector.Settings.IOControl.IOSignals[signalIndex].Polarity);
            if (CtrlPolaritySelection.Items.Count < 2)
                DockPolarity.Visibility = Visibility.Collapsed;

            // Only three filter bits are read; higher bits in wSignalFilter add no option.
            CtrlFilterSelection.Items.Clear();
            if ((desc.wSignalFilter & 1) != 0)
                CtrlFilterSelection.Items.Add(new ComboBoxItem() { Content = "Off", Tag = "1" });
            if ((desc.wSignalFilter & 2) != 0)
                CtrlFilterSelection.Items.Add(new ComboBoxItem() { Content = "Medium", Tag = "2" });
            if ((desc.wSignalFilter & 4) != 0)
                CtrlFilterSelection.Items.Add(new ComboBoxItem() { Content = "High", Tag = "4" });

            if (CtrlFilterSelection.Items.Count > 0)
                CtrlFilterSelection.SelectedIndex = Math.Max(0, parentControl.detector.Settings.IOControl.IOSignals[signalIndex].Filter);
            if (CtrlFilterSelection.Items.Count < 2)
                DockFilter.Visibility = Visibility.Collapsed;
        }
    }
}
