/*
 * Edits trigger timing. Init copies the delay unit, the delay and the trigger mode from the
 * detector settings into the controls, and Exit copies them back. SetValues sends the stored
 * trigger mode to the SDK through the detector handle and then calls SetConfiguration. Each of
 * these methods returns without doing anything while the SettingsControl or its detector is null.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library.Tools;
using sysalio.sdk;
using sysalio.recorder;

namespace DetectorSYSALIO.Controls
{
    public partial class Timing : UserControl
    {
        /// <summary>
        /// Backs DelayMilliseconds. It is registered with no metadata, so its default is 0.
        /// </summary>
        public static readonly System.Windows.DependencyProperty DelayMillisecondsProperty = System.Windows.DependencyProperty.Register("DelayMilliseconds", typeof(double), typeof(Timing));
        internal SettingsControl parentControl = null;

        public double DelayMilliseconds
        {
            get { return (double)GetValue(DelayMillisecondsProperty); }
            set { SetValue(DelayMillisecondsProperty, value); }
        }

        public Timing()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Control_Loaded);
        }

        public void Init()
        {
            if (parentControl == null) return;
            if (parentControl.detector == null) return;
            CtrlDelay.Unit = parentControl.detector.Settings.Timing.DelayUnit;
            CtrlDelay.ValueInMilliseconds = parentControl.detector.Settings.Timing.DelayMilliseconds;
            CtrlTriggerMode.SelectedIndex = parentControl.detector.Settings.Timing.TriggerModeIndex;
        }

        public void Exit()
        {
            if (parentControl == null) return;
            if (parentControl.detector == null) return;
            parentControl.detector.Settings.Timing.DelayUnit = CtrlDelay.Unit;
            parentControl.detector.Settings.Timing.DelayMilliseconds = CtrlDelay.ValueInMilliseconds;
            parentControl.detector.Settings.Timing.TriggerModeIndex = CtrlTriggerMode.SelectedIndex;
        }

        public void SetValues()
        {
            if (parentControl == null) return;
            if (parentControl.detector == null) return;

            // The combo box index is passed to the SDK as the trigger mode number.
            SYSALIO_SDK.SYSALIO_SetTriggerMode(parentControl.detector.handle, (ushort)parentControl.detector.Settings.Timing.TriggerModeIndex);
            parentControl.detector.SetConfiguration();
        }

        void Control_Loaded(object sender, RoutedEventArgs e)
        {
            parentControl = Visuals.SearchUIElement<SettingsControl>(this);
            Init();
        }

        private void CtrlDelay_ValueChangedByReturnKey(object sender, PeldaRa.Controls.General.Editors.DoubleValueChangedEventArgs e)
        {
            // Exit must run first, because SetValues reads the trigger mode from the settings, not
            // from the control.
            Exit();
            SetValues();
        }
    }
}
