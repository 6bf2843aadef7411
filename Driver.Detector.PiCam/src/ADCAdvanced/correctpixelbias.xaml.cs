/*
 * Toggles pixel-bias correction from a checkbox and keeps the flag in the settings'
 * bias-stabilization entry. When the camera has the parameter, Init shows the stored flag and
 * writes and commits it. A checkbox event stores the new state, does the same, and then refreshes
 * the parent advanced-ADC control. Visibility follows whether the camera reports the parameter as
 * relevant.
 */
using DetectorPiCam.Classes;
using System.Windows;
using System.Windows.Controls;

namespace DetectorPiCam.Controls.ADCAdvanced
{
    public partial class CorrectPixelBias : UserControl
    {
        internal AdcAdvanced parentControl;
        internal PiCam.PicamParameter parameter;

        public CorrectPixelBias()
        {
            parentControl = null;
            parameter = PiCam.PicamParameter.PicamParameter_CorrectPixelBias;
            this.InitializeComponent();
        }

        public bool SettingsIsEnabled
        {
            get { return parentControl.detector.Settings.ADC.UseBiasStabilization; }
            set { parentControl.detector.Settings.ADC.UseBiasStabilization = value; }
        }

        public bool IsChecked
        {
            get { return this.ctrlCheckBox.IsChecked.Value; }
            set { this.ctrlCheckBox.IsChecked = value; }
        }
        
        public void Init(AdcAdvanced parentControl)
        {
            this.parentControl = parentControl;
            Visibility = Visibility.Collapsed;
            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter))
            {
                ctrlCheckBox.IsChecked = SettingsIsEnabled;
                SetParameter1InDetector();
            }
            Update();
        }

        public void Update()
        {
            if (parentControl == null)
                return;
            this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? Visibility.Visible : Visibility.Collapsed;
        }

        public void SetParameter1InDetector()
        {
            // Writes the stored flag, not the checkbox state, so the settings must be updated
            // first, as the checkbox handler does.
            parentControl.detector.SetParameterValue(parameter, SettingsIsEnabled);
            bool res = parentControl.detector.CommitParameters();
            
            parentControl.Update();
        }

        private void ctrlCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            SettingsIsEnabled = this.ctrlCheckBox.IsChecked.Value;
            SetParameter1InDetector();
        }
    }
}
