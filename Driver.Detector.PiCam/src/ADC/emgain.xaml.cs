/*
 * Edits the detector's EM gain as an integer kept in the shared detector settings, with a numeric
 * editor and a slider whose limits follow the camera's capable range. Init, SetDefault and a
 * Return-key edit each store the value, write it to the detector, commit and let the parent
 * refresh. If the camera lacks the parameter, Init leaves the control hidden and skips Update.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.General.Editors;

namespace DetectorPiCam.Controls.ADC
{
    /// <summary>
    /// Interaction logic for EMGain.xaml
    /// </summary>
    public partial class EMGain : UserControl
    {
        internal AnalogToDigitalConversion parentControl = null;
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_AdcEMGain;
        
        public EMGain()
        {
            this.InitializeComponent();
        }

        /// <summary>
        /// -1 in the settings marks that no gain has been stored yet.
        /// </summary>
        public int SettingsValue
        {
            get { return parentControl.detector.Settings.ADC.EMGain; }
            set { parentControl.detector.Settings.ADC.EMGain = value; }
        }

        public int Value
        {
            get { return ctrlValue.Value; }
            set { ctrlValue.Value = value; }
        }
        
        // initialize part
        public void Init(AnalogToDigitalConversion parentControl)
        {
            this.parentControl = parentControl;
            this.Visibility = Visibility.Collapsed;
            
            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter))
            {
                if (this.SettingsValue == -1)
                {
                    int? defaultValue = PiCam.GetParameterIntegerDefaultValue(parentControl.detector.handle, this.parameter);
                    // When the camera gives no default, the stored value is kept unchanged.
                    if (defaultValue != null)
                        this.SettingsValue = defaultValue.Value;
                }
                this.ctrlValue.Value = this.SettingsValue;
                SetParameterInDetector();
                Update();
            }
        }

        public void Update()
        {
            if (this.parentControl == null)
                return;

            this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? Visibility.Visible : Visibility.Collapsed;
            // Uses the capable range, so the editor and slider span every gain the camera can
            // accept; with no range the previous limits stay.
            PiCam.PicamRangeConstraintNet range = PiCam.GetParameterRangeConstraint(parentControl.detector.handle, parameter, PiCam.PicamConstraintCategory.PicamConstraintCategory_Capable);
            if (range != null)
            {
                this.ctrlValue.Minimum = (int)range.minimum;
                this.ctrlValue.Maximum = (int)range.maximum;

                this.sliderEMGain.Minimum = this.ctrlValue.Minimum;
                this.sliderEMGain.Maximum = this.ctrlValue.Maximum;
            }
        }
        
        public void SetDefault()
        {
                // Overwrites the stored gain with the camera default when one exists, otherwise
                // keeps the current value, and then pushes it to the detector.
                int? defaultValue = PiCam.GetParameterIntegerDefaultValue(parentControl.detector.handle, this.parameter);
                if (defaultValue != null)
                    this.SettingsValue = defaultValue.Value;
                this.ctrlValue.Value = this.SettingsValue;
                SetParameterInDetector();
                Update();
        }
        
        public void SetParameterInDetector()
        {
            parentControl.detector.SetParameterValue(parameter, SettingsValue);
            bool res = this.parentControl.detector.CommitParameters();

            parentControl.Update();
        }

        /// <summary>
        /// Only the editor's Return-key event is handled, so a value reaches the detector when it
        /// is confirmed.
        /// </summary>
        private void ctrlValue_ValueChangedByReturnKey(object sender, IntegerValueChangedEventArgs e)
        {
            this.SettingsValue = this.ctrlValue.Value;
            this.SetParameterInDetector();
        }
    }
}
