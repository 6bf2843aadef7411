/*
 * Edits an integer masked-margin camera parameter through a numeric editor backed by the
 * detector's saved sensor settings. Init must run before the other members. It applies the Capable
 * range to the editor once, resolves an unset setting from the camera default, shows the value and
 * pushes it. Init does not call Update, and Update only toggles visibility, so the control stays
 * collapsed until Update runs. SetDefault and the return-key handler both write the settings
 * first, then push and commit.
 */
using DetectorPiCam.Classes;
using static DetectorPiCam.PiCam;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.General.Editors;

namespace DetectorPiCam.Controls.Sensor.Custom
{
    /// <summary>
    /// Interaction logic for MaskBottom.xaml
    /// </summary>
    public partial class MaskBottom : UserControl
    {
        /// <summary>
        /// Set by Init. SettingsValue, SetDefault and SetParameterInDetector dereference it without
        /// a check.
        /// </summary>
        internal SensorCustom parentControl = null;
        internal PicamParameter parameter = PicamParameter.PicamParameter_MaskedBottomMargin;

        public MaskBottom()
        {
            InitializeComponent();
        }

        public int SettingsValue
        {
            get
            {
                return parentControl.detector.Settings.Sensor.MaskedAreaBottomMargin;
            }
            set
            {
                parentControl.detector.Settings.Sensor.MaskedAreaBottomMargin = value;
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
                // The bounds are applied here before the value is assigned, and nothing else
                // refreshes them. The casts truncate, so 0.0 to 512.7 gives 0 to 512.
                var range = PiCam.GetParameterRangeConstraint(parentControl.detector.handle, parameter, PiCam.PicamConstraintCategory.PicamConstraintCategory_Capable);
                if (range != null)
                {
                    ctrlValue.Minimum = (int)range.minimum;
                    ctrlValue.Maximum = (int)range.maximum;
                }

                // -1 marks an unset margin and is replaced by the camera default when one is
                // returned.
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
            // Sends SettingsValue, commits, then calls the parent's Update, in that order.
            parentControl.detector.SetParameterValue(parameter, SettingsValue);
            bool retValue = parentControl.detector.CommitParameters();
            parentControl.Update();
        }

        private void ctrlValue_ValueChangedByReturnKey(object sender, DoubleValueChangedEventArgs e)
        {
            // Copies the edit into the settings first, since the push reads only the settings
            // copy.
            SettingsValue = ctrlValue.Value;
            SetParameterInDetector();
        }
    }
}
