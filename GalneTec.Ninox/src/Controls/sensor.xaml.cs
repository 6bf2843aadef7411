/*
 * Sensor panel with a temperature set point, a current-temperature display and a custom-sensor
 * popup. Init stores the detector and parent, returns unless the detector is open, then wires the
 * sub-controls and refreshes the temperature. Pressing Return in the set-point editor stores the
 * value, refreshes the reading and persists the settings. Closing the custom popup saves its
 * settings and refreshes the parent's region-of-interest panel.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library.PlugInSystem;

namespace GalneTec.Ninox.Controls
{
    public partial class SensorControl : UserControl
    {
        #region Constructors (1) 

        public SensorControl()
        {
            InitializeComponent();
        }

        #endregion Constructors 

        #region Properties (1) 

        public IApplication Application
        {
            get
            {
                return PeldaRa.Library.Global.application;
            }
        }
        #endregion Properties 

        #region Methods (9) 

        // Public Methods (4) 

        /// <summary>
        /// Initializes the control
        /// </summary>
        public void Init(Detector detector, Settings parentControl)
        {
            parent = parentControl;
            this.detector = detector;
            if (this.detector == null || !this.detector.IsOpen)
                return;

            ctrlTemperatureSetpoint.Init(this);
            ctrlCurrentTemp.Init(this);
            // The current-temperature display is refreshed here after being initialised, before
            // the custom sensor control is set up.
            UpdateCurrentTemperature();
            ctrlCustomSensor.Init(this.detector, parentControl);
        }

        /// <summary>
        /// Updates the control display
        /// </summary>
        public void Update()
        {
            ctrlTemperatureSetpoint.Update();
            ctrlCurrentTemp.Update();
            ctrlCustomSensor.Update();
        }

        /// <summary>
        /// Saves any changes made to control display to the control settings
        /// </summary>
        public void SaveSettings()
        {
            // Only the open-detector check runs; settings are written by the handlers below
            // instead.
            if (detector == null || !detector.IsOpen)
                return;
        }

        // Private Methods (5) 

        private void btnTempUpdate_Click(object sender, RoutedEventArgs e)
        {
            UpdateCurrentTemperature();
        }

        private void ctrlCustomSensor_PopupClosed(object sender, RoutedEventArgs e)
        {
            ctrlCustomSensor.SaveSettings();
            // The parent's region-of-interest panel is refreshed after the custom sensor settings
            // change, so parent must have been set by Init.
            parent.ctrlROI.Update();

        }

        private void ctrlTemperatureSetpoint_ValueChangedByReturnKey(object sender, PeldaRa.Controls.General.Editors.IntegerValueChangedEventArgs e)
        {
            // Only a Return key commits the set point; other edits are not stored, and detector
            // must be set.
            detector.Settings.Sensor.TemperatureSetPoint = ctrlTemperatureSetpoint.Value;
            UpdateCurrentTemperature();
            // Persisting right away means the new set point is saved without a separate save step.
            detector.SaveSettings();
        }

        /// <summary>
        /// Refreshing the current temperature means refreshing its display control; both the Update
        /// button and Init go through here.
        /// </summary>
        private void UpdateCurrentTemperature()
        {
            ctrlCurrentTemp.Update();
        }


        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

        }

        #endregion Methods 

        #region Fields (3) 

        public Detector detector = null;
        public Settings parent = null;

        #endregion Fields 
    }
}
