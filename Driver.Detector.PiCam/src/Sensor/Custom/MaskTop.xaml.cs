/*
 * Binds an integer masked-margin camera parameter to a numeric editor whose value comes from, and
 * is saved to, the detector's sensor settings. Init sets the editor's limits from the Capable
 * range, replaces an unset setting with the camera default, displays it and commits it to the
 * camera. Init leaves the control collapsed, and only a later Update can show it. Edits confirmed
 * by the return key, and SetDefault, follow the same path: store in the settings, set, commit,
 * then call the parent's Update.
 */
using DetectorPiCam.Classes;
using static DetectorPiCam.PiCam;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.General.Editors;

namespace DetectorPiCam.Controls.Sensor.Custom
{
    /// <summary>
    /// Interaction logic for MaskTop.xaml
    /// </summary>
    public partial class MaskTop : UserControl
    {
        /// <summary>
        /// Remains null until Init. Update returns early in that case, but the other members do
        /// not.
        /// </summary>
        internal SensorCustom parentControl = null;
        internal PicamParameter parameter = PicamParameter.PicamParameter_MaskedTopMargin;

        public MaskTop()
        {
            InitializeComponent();
        }

        public int SettingsValue
        {
            get
            {
                return parentControl.detector.Settings.Sensor.MaskedAreaTopMargin;
            }
            set
            {
                parentControl.detector.Settings.Sensor.MaskedAreaTopMargin = value;
            }
        }

        public int Value
        {
            set
            {
                ctrlValue.Value = value;
            }
            get
            {
                return ctrlValue.Value;
            }
        }

        public void Init(SensorCustom parentControl)
        {
            this.parentControl = parentControl;
            this.Visibility = Visibility.Collapsed;
            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter) == true)
            {
                // This is the only place the editor's limits are set. Truncating casts turn, for
                // example, a maximum of 300.9 into 300. A null range leaves the defaults.
                var range = PiCam.GetParameterRangeConstraint(parentControl.detector.handle, parameter, PiCam.PicamConstraintCategory.PicamConstraintCategory_Capable);
                if (range != null)
                {
                    ctrlValue.Minimum = (int)range.minimum;
                    ctrlValue.Maximum = (int)range.maximum;
                }

                // -1 is treated as unset. With a camera default of 0, the setting becomes 0. With
                // no default, -1 is kept.
                if (SettingsValue == -1)
                {
                    int? val = PiCam.GetParameterIntegerDefaultValue(parentControl.detector.handle, parameter);
                    if (val != null)
                        SettingsValue = (int)val;
                }

                ctrlValue.Value = SettingsValue;
                SetParameterInDetector();
            }
        }

        public void Update()
        {
            if (parentControl == null)
                return;

            this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? Visibility.Visible : Visibility.Collapsed;
        }

        public void SetDefault()
        {
            int? val = PiCam.GetParameterIntegerDefaultValue(parentControl.detector.handle, parameter);
            if (val != null)
                SettingsValue = (int)val;

            ctrlValue.Value = SettingsValue;
            SetParameterInDetector();
            Update();
        }

        public void SetParameterInDetector()
        {
            // The value sent is the settings copy. The commit and the parent's Update follow in
            // that order.
            parentControl.detector.SetParameterValue(parameter, SettingsValue);
            bool retValue = parentControl.detector.CommitParameters();
            parentControl.Update();
        }

        private void ctrlValue_ValueChangedByReturnKey(object sender, DoubleValueChangedEventArgs e)
        {
            // The settings are updated before the push because SetParameterInDetector takes its
            // value from SettingsValue.
            SettingsValue = ctrlValue.Value;
            SetParameterInDetector();
        }
    }
}
