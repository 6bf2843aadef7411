/*
 * Edits the shutter opening delay as a floating-point value and keeps the settings store, the
 * editor and the camera parameter consistent. parentControl is null until Init, and the settings
 * property and SetParameterInDetector dereference it, so Init must come first. When the parameter
 * exists, Init swaps a stored -1 for the hardware default, displays it and commits it. Init does
 * not call Update, so the control stays hidden until the parent calls Update, which only sets
 * visibility and leaves the editor's range untouched.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;

using DetectorPiCam.Classes;
using PeldaRa.Controls.General.Editors;


namespace DetectorPiCam.Controls.Shutter
{
    /// <summary>
    /// Interaction logic for ShutterOpeningDelay.xaml
    /// </summary>
    public partial class ShutterOpeningDelay : UserControl
    {
        //
        // Object Creation
        //
        internal ShutterControl parentControl = null;

        //
        // Properties
        //
        // Properties
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_ShutterOpeningDelay;
        internal EnumerationString[] items = null;

        /// <summary>
        /// Opening delay in the settings; exactly -1 marks it as unset.
        /// </summary>
        public double SettingsValue
        {
            get { return parentControl.detector.Settings.Shutter.OpeningDelay; }
            set { parentControl.detector.Settings.Shutter.OpeningDelay = value; }
        }

        public double Value
        {
            get { return ctrlValue.Value; }
            set { ctrlValue.Value = value; }
        }

        //
        // Constructor
        //
        public ShutterOpeningDelay()
        {
            InitializeComponent();
        }

        //
        // Initialize
        //
        public void Init(ShutterControl parentControl)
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
                    // Example: with -1 stored and a default of 0.0, the setting becomes 0.0; if
                    // the default is null, -1 stays and is displayed and written.
                    double? parameterValue = PiCam.GetParameterFloatingPointDefaultValue(parentControl.detector.handle, parameter);
                    if (parameterValue != null)
                        SettingsValue = (double)parameterValue;
                }

                // Show the value
                ctrlValue.Value = SettingsValue;
                // Commits immediately so the camera and settings start out equal.
                SetParameterInDetector();
            }
        }


        //
        // Update
        //
        public void Update()
        {
            // Parent control not known, leave
            if (parentControl == null)
                return;

            // Enable/Disable (Visible/Collapsed)
            this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? Visibility.Visible : Visibility.Collapsed;
        }


        //
        // Set parameter in detector
        //
        public void SetParameterInDetector()
        {
                // Set the value
                parentControl.detector.SetParameterValue(parameter, SettingsValue);
                // SetParameterValue used SettingsValue rather than the editor value, so the
                // settings must hold the new delay first.
                parentControl.detector.CommitParameters();
                parentControl.Update();

        }

        /// <summary>
        /// The event arguments are unused; the value is taken from the editor control.
        /// </summary>
        private void ctrlValue_ValueChangedByReturnKey(object sender, DoubleValueChangedEventArgs e)
        {
            // Must precede the commit, since SetParameterInDetector sends SettingsValue.
            SettingsValue = ctrlValue.Value;
            SetParameterInDetector();
        }
    }
}
