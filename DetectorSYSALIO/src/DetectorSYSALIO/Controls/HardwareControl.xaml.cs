/*
 * Builds one row for each hardware I/O signal that reports at least one name, and lets those rows
 * save their choices. On load the control finds the enclosing SettingsControl and stores it in
 * parentControl. Init then asks the SDK for the signal count, reads each descriptor, and adds a
 * HardwareSignalControl for every named signal. Exit makes each row copy its selections into the
 * detector's settings, and SetValues pushes the detector configuration.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using sysalio.sdk;
using System.Runtime.InteropServices;

namespace DetectorSYSALIO.Controls
{
    /// <summary>
    /// Interaction logic for HardwareControl.xaml
    /// </summary>
    public partial class HardwareControl : UserControl
    {
        internal SettingsControl parentControl = null;

        public HardwareControl()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Control_Loaded);
        }

        public void Init()
        {
            if (parentControl == null) return;
            if (parentControl.detector == null) return;
            stackItems.Children.Clear();

            UInt16 wSignalCount = 0;

            UInt32 err = SYSALIO_SDK.SYSALIO_GetHWIOSignalCount(parentControl.detector.handle, ref wSignalCount);
            if (err == 0)
            {
                // Index g is the SDK signal number. It is passed to the row and later indexes
                // IOSignals, so a skipped signal leaves a gap instead of shifting later indices.
                for (UInt16 g = 0; g < wSignalCount; g++)
                {
                    SYSALIO_SDK_STRUCTURES.SYSALIO_Single_Signal_Desc desc = new SYSALIO_SDK_STRUCTURES.SYSALIO_Single_Signal_Desc();
                    desc.wSize = (ushort)Marshal.SizeOf(desc);

                    err = SYSALIO_SDK.SYSALIO_GetHWIOSignalDescriptor(parentControl.detector.handle, g, ref desc);

                    List<string> names = new List<string>();
                    for (int a = 0; a < 4; a++)
                    {
                        // Each of the four name slots is a fixed byte buffer. Decoding it with the
                        // system code page and removing the NUL padding leaves only the text, and
                        // a slot holding only padding is skipped.
                        string s = Encoding.Default.GetString(desc.strSignalName[a].szName).Replace("\0", "");
                        if (!string.IsNullOrEmpty(s))
                            names.Add(s);
                    }
                    if (names.Count > 0)
                    {
                        // The row gets its parent and index before it is added, because its Loaded
                        // handler returns early without a parent and reads the descriptor for
                        // signalIndex.
                        HardwareSignalControl hw = new HardwareSignalControl() { parentControl = parentControl };
                        hw.Init(g);
                        stackItems.Children.Add(hw);
                    }
                }
            }
        }

        public void Exit()
        {
            if (parentControl == null) return;
            if (parentControl.detector == null) return;
            foreach (HardwareSignalControl control in stackItems.Children)
            {
                control.SaveSettings();
            }
        }

        public void SetValues()
        {
            if (parentControl == null) return;
            if (parentControl.detector == null) return;

            parentControl.detector.SetConfiguration();
        }

        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            parentControl = PeldaRa.Library.Tools.Visuals.SearchUIElement<SettingsControl>(this);
            Init();
        }
    }
}
