/*
 * Edits the intensifier voltage, the gating switch and the phosphor decay held in the detector's
 * settings. On load it finds the enclosing SettingsControl, and Init copies the stored values into
 * the editors, casting voltage and decay to int. Exit copies the editors back. Toggling gating
 * stores that flag at once and pushes the whole configuration through SetValues.
 */
using System.Windows;
using System.Windows.Controls;

namespace DetectorSYSALIO.Controls
{
    /// <summary>
    /// Interaction logic for IntensifierControl.xaml
    /// </summary>
    public partial class IntensifierControl : UserControl
    {
        internal SettingsControl parentControl = null;

        public IntensifierControl()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Control_Loaded);
        }

        public void Init()
        {
            if (parentControl == null) return;
            if (parentControl.detector == null) return;
            CtrlVoltage.Value = (int)parentControl.detector.Settings.IntensifierControl.IntensifierVoltage;
            CtrlUseGating.IsChecked = parentControl.detector.Settings.IntensifierControl.GatingMode;
            CtrlPhosphorDecay.Value = (int)parentControl.detector.Settings.IntensifierControl.PhosphorDecayMicroseconds;
            
        }

        public void Exit()
        {
            if (parentControl == null) return;
            if (parentControl.detector == null) return;
            // Voltage and decay reach the settings only here. A push triggered by the gating box
            // therefore sends the voltage and decay values the settings held before Exit.
            parentControl.detector.Settings.IntensifierControl.IntensifierVoltage = CtrlVoltage.Value;
            parentControl.detector.Settings.IntensifierControl.GatingMode = CtrlUseGating.IsChecked.Value;
            parentControl.detector.Settings.IntensifierControl.PhosphorDecayMicroseconds = CtrlPhosphorDecay.Value;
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

        private void Checked_Changed(object sender, RoutedEventArgs e)
        {
            if (parentControl == null) return;
            if (parentControl.detector == null) return;

            // Other senders fall through and only trigger the push.
            if (sender == CtrlUseGating)
                parentControl.detector.Settings.IntensifierControl.GatingMode = CtrlUseGating.IsChecked.Value;

            SetValues();

        }



    }
}
