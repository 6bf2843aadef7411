/*
 * Edits sensor settings: the double-image and noise-filter switches, the temperature setpoint and
 * a readout of the current temperature. On load it finds the enclosing SettingsControl. Init loads
 * the switches and the setpoint range from the settings, then reads the temperature once. Switch
 * changes are stored and pushed at once, while a setpoint is sent only when it is confirmed with
 * Return.
 */
using System.Windows;
using System.Windows.Controls;
using sysalio.sdk;

namespace DetectorSYSALIO.Controls
{
    /// <summary>
    /// Interaction logic for SensorControl.xaml
    /// </summary>
    public partial class SensorControl : UserControl
    {
        internal SettingsControl parentControl = null;

        public SensorControl()
        {
            InitializeComponent();
            this.Loaded += new RoutedEventHandler(Control_Loaded);
        }

        public void Init()
        {
            if (parentControl == null) return;
            if (parentControl.detector == null) return;
            
            CtrlUseDoubleImage.IsChecked = parentControl.detector.Settings.SensorControl.UseDoubleImage;
            CtrlUseNoiseFilter.IsChecked = parentControl.detector.Settings.SensorControl.UseBWNoiseFilter;
            CtrlTempSetPoint.Minimum = parentControl.detector.Settings.SensorControl.MinTemp;
            CtrlTempSetPoint.Maximum = parentControl.detector.Settings.SensorControl.MaxTemp;
            

            // The click handler ignores its sender and arguments, so passing null reuses it for
            // the first reading.
            btnTempUpdate_Click(null, null);
        }

        public void Exit()
        {
            if (parentControl == null) return;
            if (parentControl.detector == null) return;
            
            // Checked_Changed already stores each switch as it is toggled; the setpoint is not
            // among the values written here.
            parentControl.detector.Settings.SensorControl.UseDoubleImage = CtrlUseDoubleImage.IsChecked.Value;
            parentControl.detector.Settings.SensorControl.UseBWNoiseFilter = CtrlUseNoiseFilter.IsChecked.Value;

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

            if (sender == CtrlUseDoubleImage)
                parentControl.detector.Settings.SensorControl.UseDoubleImage = CtrlUseDoubleImage.IsChecked.Value;
            if (sender == CtrlUseNoiseFilter)
                parentControl.detector.Settings.SensorControl.UseBWNoiseFilter = CtrlUseNoiseFilter.IsChecked.Value;

            SetValues();

        }

        private void btnTempUpdate_Click(object sender, RoutedEventArgs e)
        {
            if (parentControl == null) return;
            if (parentControl.detector == null) return;

            short sensorTemp = 0, coolingTemp = 0, camTemp = 0;
            // Only the sensor reading is shown; the cooling and camera readings are fetched but
            // not displayed.
            SYSALIO_SDK.SYSALIO_GetTemperature(parentControl.detector.handle, ref sensorTemp, ref coolingTemp, ref camTemp);
            // The raw value is in tenths, so 235 is shown as 23.5 and -153 as -15.3.
            CtrlTempCurrent.Text = (sensorTemp / 10.0).ToString();
        }

        private void CtrlTempSetPoint_ValueChangedByReturnKey(object sender, PeldaRa.Controls.General.Editors.DoubleValueChangedEventArgs e)
        {
            if (parentControl == null) return;
            if (parentControl.detector == null) return;
            // The confirmed setpoint goes straight to the detector instead of into the settings
            // object.
            parentControl.detector.SetTemperature(CtrlTempSetPoint.Value);
        }

 


    }
}
