/*
 * Edits the masked-area height of a PiCam sensor through a numeric box tied to the detector's
 * stored sensor settings. Init must run before the other members: it hides the control and then,
 * only if the camera has the parameter, applies the capable range, fills an unset value from the
 * camera default, shows that value and commits it. Each commit, whether from Init, SetDefault or a
 * Return key press, sends SettingsValue to the detector, commits it and asks the parent panel to
 * refresh. The stored setting is what the camera receives, and the box feeds into it only on
 * Return.
 */
using DetectorPiCam.Classes;
using static DetectorPiCam.PiCam;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.General.Editors;

namespace DetectorPiCam.Controls.Sensor.Custom
{
    /// <summary>
    /// Interaction logic for MaskedHeight.xaml
    /// </summary>
    public partial class MaskedHeight : UserControl
    {
        /// <summary>
        /// Null until Init; Update returns early while it is null, but SettingsValue, SetDefault
        /// and SetParameterInDetector dereference it and so need Init to have run.
        /// </summary>
        internal SensorCustom parentControl = null;
        internal PicamParameter parameter = PicamParameter.PicamParameter_MaskedHeight;

        public MaskedHeight()
        {
            InitializeComponent();
        }

        public int SettingsValue
        {
            get
            {
                return parentControl.detector.Settings.Sensor.MaskedAreaHeight;
            }
            set
            {
                parentControl.detector.Settings.Sensor.MaskedAreaHeight = value;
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
            // Collapsed first so the control stays hidden when the camera lacks the parameter;
            // Init never calls Update, so it turns visible only when Update runs later.
            this.Visibility = Visibility.Collapsed;
            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter) == true)
            {
                // The capable range is read only here; Update does not refresh it.
                var range = PiCam.GetParameterRangeConstraint(parentControl.detector.handle, parameter, PiCam.PicamConstraintCategory.PicamConstraintCategory_Capable);
                if (range != null)
                {
                    // The limits are cast to int, so a fractional bound is truncated toward zero;
                    // for example, 10.9 becomes 10.
                    ctrlValue.Minimum = (int)range.minimum;
                    ctrlValue.Maximum = (int)range.maximum;
                }

                // -1 is the unset marker; it is replaced only when the camera reports a default.
                if (SettingsValue == -1)
                {
                    int? val = PiCam.GetParameterIntegerDefaultValue(parentControl.detector.handle, parameter);
                    if (val != null)
                        SettingsValue = (int)val;
                }

                ctrlValue.Value = SettingsValue;
                // Pushes the saved height to the camera at start-up so the hardware matches the
                // settings.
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
            // Unlike Init, a camera default here overwrites any stored height, not only -1; with
            // no default, the stored value is sent again unchanged.
            int? val = PiCam.GetParameterIntegerDefaultValue(parentControl.detector.handle, parameter);
            if (val != null)
                SettingsValue = (int)val;

            ctrlValue.Value = SettingsValue;
            SetParameterInDetector();
            // Runs after the commit so visibility reflects the value just committed.
            Update();
        }

        public void SetParameterInDetector()
        {
            parentControl.detector.SetParameterValue(parameter, SettingsValue);
            bool retValue = parentControl.detector.CommitParameters();
            parentControl.Update();
        }

        /// <summary>
        /// Return key commits; the settings value must be set first because the detector is sent
        /// SettingsValue.
        /// </summary>
        private void ctrlValue_ValueChangedByReturnKey(object sender, DoubleValueChangedEventArgs e)
        {
            SettingsValue = ctrlValue.Value;
            SetParameterInDetector();
        }
    }
}
