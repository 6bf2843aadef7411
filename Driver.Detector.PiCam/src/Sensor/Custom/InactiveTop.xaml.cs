/*
 * Edits the sensor's top inactive-area margin, sent to the camera as the active top margin
 * parameter, and keeps the settings store, the numeric editor and the camera parameter in
 * agreement. parentControl is set by Init; only Update checks it for null, so Init must run before
 * the other members are used. Init shows the stored setting, or the hardware default when the
 * setting is -1, and commits it. Edits and SetDefault update the settings, commit through
 * SetParameterInDetector, and call Update to reset visibility and the editor's bounds.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

using DetectorPiCam.Classes;
using PeldaRa.Controls.General.Editors;

namespace DetectorPiCam.Controls.Sensor.Custom
{
    /// <summary>
    /// Interaction logic for InactiveTop.xaml
    /// </summary>
    public partial class InactiveTop : UserControl
    {
        //
        // Object Creation
        //
        internal SensorCustom parentControl = null;

        //
        // Properties
        //
        // Properties
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_ActiveTopMargin;

        /// <summary>
        /// Top margin stored in the detector settings; -1 means unset, and Init then substitutes
        /// the hardware default.
        /// </summary>
        public int SettingsValue
        {
            get { return parentControl.detector.Settings.Sensor.InactiveAreaTopMargin; }
            set { parentControl.detector.Settings.Sensor.InactiveAreaTopMargin = value; }
        }

        /// <summary>
        /// Current editor number, moved into the settings only by the Return-key handler.
        /// </summary>
        public int Value
        {
            get { return ctrlValue.Value; }
            set { ctrlValue.Value = value; }
        }

        //
        // Constructor
        //
        public InactiveTop()
        {
            InitializeComponent();
        }

        //
        // Initialize
        //
        public void Init(SensorCustom parentControl)
        {
            // Init values
            this.parentControl = parentControl;
            // Hide
            this.Visibility = Visibility.Hidden;

            // Initialize if the parameter exists
            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter))
            {
                // No stored value, use the default value of the hardware
                if (SettingsValue == -1)
                {
                    // Example: -1 stored and a camera default of 0 give a setting of 0; if the
                    // default is null, -1 is kept, displayed and committed as is.
                    int? parameterValue = PiCam.GetParameterIntegerDefaultValue(parentControl.detector.handle, parameter);
                    if (parameterValue != null)
                        SettingsValue = (int)parameterValue;
                }

                // Show the value
                ctrlValue.Value = SettingsValue;
                // Sends the starting value to the camera so it matches the stored setting.
                SetParameterInDetector();

                // Update
                Update();
            }
        }

        //
        // Update
        //
        public void Update()
        {
            PiCam.PicamRangeConstraintNet range;

            // Parent control not known, leave
            if (parentControl == null)
                return;

            // Enable/Disable (Visible/Collapsed)
            this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? Visibility.Visible : Visibility.Collapsed;


            // Update limits from constraint
            range = PiCam.GetParameterRangeConstraint(parentControl.detector.handle, parameter, PiCam.PicamConstraintCategory.PicamConstraintCategory_Capable);
            // If no constraint is returned, the editor's earlier bounds remain in effect.
            if (range != null)
            {
                ctrlValue.Minimum = (int)range.minimum;
                ctrlValue.Maximum = (int)range.maximum;
            }
        }

        //
        // Set default
        //
        public void SetDefault()
        {
            // Get
            int? value = PiCam.GetParameterIntegerDefaultValue(parentControl.detector.handle, parameter);
            // Set
            if (value != null)
                SettingsValue = (int)value;

            // Show the value
            ctrlValue.Value = SettingsValue;

            // Read/Write parameter to detector
            SetParameterInDetector();
            // Updates visibility and bounds after the commit so they follow the camera's new
            // state.
            Update();
        }


        //
        // Set parameter in detector
        //
        public void SetParameterInDetector()
        {
            // Set the value
            parentControl.detector.SetParameterValue(parameter, SettingsValue);
            // SettingsValue, not the editor, supplied the value, so callers must write the
            // settings before calling this method.
            parentControl.detector.CommitParameters();
            parentControl.Update();

        }

        /// <summary>
        /// The event arguments are ignored; the value is read back from the editor.
        /// </summary>
        private void ctrlValue_ValueChangedByReturnKey(object sender, DoubleValueChangedEventArgs e)
        {
            // Comes before the commit, since SetParameterInDetector reads SettingsValue.
            SettingsValue = ctrlValue.Value;
            SetParameterInDetector();
        }
    }
}
