/*
 * Mirrors the clean-until-trigger flag across the stored settings, a check box and the camera.
 * Init copies the stored flag into the box and, when the camera has the parameter, writes it.
 * Update is called either way and only sets visibility, since a boolean has no range. Toggling the
 * box stores and writes the new state, then commits and refreshes the parent.
 */
using DetectorPiCam.Classes;
using System.Windows;
using System.Windows.Controls;

namespace DetectorPiCam.Controls.Sensor.Cleaning
{
    /// <summary>
    /// Interaction logic for CleanUntilTrigger.xaml
    /// </summary>
    public partial class CleanUntilTrigger : UserControl
    {
        /// <summary>
        /// Assigned in Init. Every member except Update dereferences it without a check, so Init
        /// must run first.
        /// </summary>
        internal SensorCleaning parentControl = null;
        internal PiCam.PicamParameter parameter = PiCam.PicamParameter.PicamParameter_CleanUntilTrigger;

        public CleanUntilTrigger()
        {
            InitializeComponent();
        }

        #region PROPERTIES

        /// <summary>
        /// Settings and resources
        /// </summary>
        public bool SettingsIsEnabled
        {
            get
            {
                return parentControl.detector.Settings.Sensor.CleanUntilTrigger;
            }
            set
            {
                parentControl.detector.Settings.Sensor.CleanUntilTrigger = value;
            }
        }

        public bool IsChecked
        {
            get
            {
                return ctrlCheckBox.IsChecked.Value;
            }
            set
            {
                ctrlCheckBox.IsChecked = value;
            }
        }

        #endregion PROPERTIES

        #region METHODS

        /// <summary>
        /// Initializes the parameter.
        /// </summary>
        /// <param name="parentControl">The parent control.</param>
        public void Init(SensorCleaning parentControl)
        {
            this.parentControl = parentControl;
            // Stays hidden only until the Update call below, which runs even when the parameter is
            // missing.
            this.Visibility = System.Windows.Visibility.Hidden;

            if (PiCam.DoesParameterExist(parentControl.detector.handle, parameter))
            {
                // Set parameter values from settings
                ctrlCheckBox.IsChecked = SettingsIsEnabled;
                SetParameter1InDetector();
            }

            Update();
        }

        public void Update()
        {
            if (parentControl == null) { return; }

            this.Visibility = PiCam.IsParameterRelevant(parentControl.detector.handle, parameter) ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        public void SetDefault()
        {
            int? defaultValue = PiCam.GetParameterIntegerDefaultValue(parentControl.detector.handle, parameter);

            if (defaultValue != null)
            {
                // The camera's integer default maps to the flag: 1 gives true and any other value
                // gives false. With no default, the stored flag is kept.
                SettingsIsEnabled = defaultValue == 1;
            }

            // Only settings and the box change here; this method itself writes nothing to the
            // camera.
            ctrlCheckBox.IsChecked = SettingsIsEnabled;
            Update();
        }

        public void SetParameter1InDetector()
        {
            // Sent as a bool, whereas the other cleaning controls send integers.
            parentControl.detector.SetParameterValue(parameter, SettingsIsEnabled);
            bool error = parentControl.detector.CommitParameters();
            parentControl.Update();
        }
        #endregion METHODS

        #region WINDOW CONTROLS

        private void ctrlCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            // Reads the box state rather than assuming true, so the stored flag follows whatever
            // state the box now shows.
            SettingsIsEnabled = ctrlCheckBox.IsChecked.Value;
            SetParameter1InDetector();
        }
        #endregion WINDOW CONTROLS
    }
}
