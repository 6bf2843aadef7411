/*
 * Keeps an integer camera parameter, the detector's saved sensor setting and a numeric editor in
 * agreement. Init needs the parameter to exist on the camera. It resolves an unset setting from
 * the camera default, shows it, pushes and commits it, then refreshes visibility and bounds.
 * SetDefault repeats that sequence with the default. The return-key handler stores the edited
 * number in the settings and pushes it. All members except Update require Init to have set the
 * parent.
 */
using DetectorPiCam.Classes;
using static DetectorPiCam.PiCam;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.General.Editors;

namespace DetectorPiCam.Controls.Sensor.Custom
{
    /// <summary>
    /// Interaction logic for ActiveWidth.xaml
    /// </summary>
    public partial class ActiveWidth : UserControl
    {
        /// <summary>
        /// Null until Init runs. Only Update guards against that state.
        /// </summary>
        internal SensorCustom parentControl = null;
        internal PicamParameter parameter = PicamParameter.PicamParameter_ActiveWidth;

        public ActiveWidth()
        {
            InitializeComponent();
        }

        public int SettingsValue
        {
            get
            {
                return parentControl.detector.Settings.Sensor.ActiveAreaWidth;
            }
            set
            {
                parentControl.detector.Settings.Sensor.ActiveAreaWidth = value;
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
                // -1 is the unset marker. If the camera gives no default, the -1 stays and is
                // still displayed and sent.
                if (SettingsValue == -1)
                {
                    int? val = PiCam.GetParameterIntegerDefaultValue(parentControl.detector.handle, parameter);
                    if (val != null)
                        SettingsValue = (int)val;
                }

                ctrlValue.Value = SettingsValue;
                SetParameterInDetector();
                // Placed after the push so the relevance and range queries see the committed
                // value.
                Update();
            }
        }

        public void Update()
        {
            if (parentControl == null)
                return;

            this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? Visibility.Visible : Visibility.Collapsed;
            // Integer casts truncate, so a Capable range of 8.0 to 4096.5 yields bounds 8 and
            // 4096. Without a range, the old bounds are kept.
            var range = PiCam.GetParameterRangeConstraint(parentControl.detector.handle, parameter, PiCam.PicamConstraintCategory.PicamConstraintCategory_Capable);
            if (range != null)
            {
                ctrlValue.Minimum = (int)range.minimum;
                ctrlValue.Maximum = (int)range.maximum;
            }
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
            parentControl.detector.SetParameterValue(parameter, SettingsValue);
            bool retValue = parentControl.detector.CommitParameters();
            parentControl.Update();
        }

        private void ctrlValue_ValueChangedByReturnKey(object sender, DoubleValueChangedEventArgs e)
        {
            // SettingsValue is updated first because the push reads from the settings, not from
            // the editor.
            SettingsValue = ctrlValue.Value;
            SetParameterInDetector();
        }
    }
}
