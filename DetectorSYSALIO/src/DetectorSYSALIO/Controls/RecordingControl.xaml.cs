/*
 * Shows recording options taken from the detector's settings and camera description, and pushes
 * configuration on request. Once the enclosing SettingsControl is found on load, Init selects the
 * stored recorder mode and builds the time-stamp list.
 */
using System.Windows;
using System.Windows.Controls;
using sysalio.sdk;

namespace DetectorSYSALIO.Controls
{
    /// <summary>
    /// Interaction logic for RecordingControl.xaml
    /// </summary>
    public partial class RecordingControl : UserControl
    {
        internal SettingsControl parentControl = null;

        public RecordingControl()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Control_Loaded);
        }

        public void Init()
        {
            if (parentControl == null) return;
            if (parentControl.detector == null) return;
            CtrlRecorderMode.SelectedIndex = parentControl.detector.Settings.RecordingControl.RecorderModeIndex;
            CtrlTimeStamp.Items.Clear();
            // Cameras without time-stamp support get the list hidden and empty. Otherwise three
            // choices are listed, plus ASCII when the camera supports ASCII-only stamps, so
            // TimeStampIndex is a position of 0 to 2 or 0 to 3.
            if (!parentControl.detector.camDescription.has_timestamp_mode)
                CtrlTimeStamp.Visibility = Visibility.Collapsed;
            else
            {
                CtrlTimeStamp.Items.Add("None");
                CtrlTimeStamp.Items.Add("Binary");
                CtrlTimeStamp.Items.Add("Binary+ASCII");
                if (parentControl.detector.camDescription.has_timestamp_mode_ascii_only)
                {
                    CtrlTimeStamp.Items.Add("ASCII");
                }
                CtrlTimeStamp.SelectedIndex = parentControl.detector.Settings.RecordingControl.TimeStampIndex;
            }
        }

        public void Exit()
        {
            if (parentControl == null) return;
            if (parentControl.detector == null) return;
        }

        public void SetValues()
        {
            if (parentControl == null) return;
            if (parentControl.detector == null) return;
            // The trigger mode from the Timing settings is sent in its own call, cast to an
            // unsigned 16-bit value, before the full configuration is applied.
            SYSALIO_SDK.SYSALIO_SetTriggerMode(parentControl.detector.handle, (ushort)parentControl.detector.Settings.Timing.TriggerModeIndex);
            
            parentControl.detector.SetConfiguration();
        }

        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            parentControl = PeldaRa.Library.Tools.Visuals.SearchUIElement<SettingsControl>(this);
            Init();
        }



    }
}
