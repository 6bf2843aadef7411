using System;
using GalneTec.Raptor.Classes;
using GalneTec.Controls;
using System.Windows;
using PeldaRa.Hardware.Detector;

namespace GalneTec.Controls
{
    /// <summary>
    /// Interaction logic for Settings.xaml.
    /// </summary>
    public partial class Settings : PeldaRa.Hardware.Detector.SettingsUIBase, System.Windows.Markup.IComponentConnector
    {
        private GalneTec.Raptor.Detector detector = null;

        /// <summary>
        /// Initializes a new instance of the Settings class.
        /// </summary>
        public Settings()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Initialize the control.
        /// </summary>
        /// <param name="detector">The detector object.</param>
        /// <returns>True if successful, False otherwise.</returns>
        public override bool Init(DetectorBase detector)
        {
            // The cast runs before the null check. A null detector gives false, but a detector of
            // another type throws InvalidCastException.
            this.detector = (GalneTec.Raptor.Detector)detector;

            if (detector == null)
                return false;

            // Each child is given this panel as its parent and checks on its own whether the
            // detector is open, so children can stay uninitialised while this method still returns
            // true.
            this.ctrlROI.Init(this.detector, this);
            this.ctrlCommonAcqSettings.Init(this.detector, this);
            this.ctrlADC.Init(this.detector, this);
            this.ctrlReadout.Init(this.detector, this);
            this.ctrlSensor.Init(this.detector, this);
            this.ctrlTrigger.Init(this.detector, this);

            return true;
        }

        /// <summary>
        /// Update the UI with the current values in the detector / settings.
        /// </summary>
        public void Update()
        {
            this.ctrlCommonAcqSettings.Update();
            this.ctrlADC.Update();
            this.ctrlReadout.Update();
            this.ctrlROI.Update();
            this.ctrlSensor.Update();
            this.ctrlTrigger.Update();
        }

        /// <summary>
        /// Save the control's UI values to the detector.
        /// </summary>
        public override void SaveSettings()
        {
            if (this.detector == null || !this.detector.IsOpen)
                return;

            this.ctrlCommonAcqSettings.SaveSettings();
            this.ctrlADC.SaveSettings();
            this.ctrlReadout.SaveSettings();
            this.ctrlROI.SaveSettings();
            this.ctrlSensor.SaveSettings();
            this.ctrlTrigger.SaveSettings();
        }

        /// <summary>
        /// Disable the control if the detector is acquiring.
        /// </summary>
        public override bool IsAcquisitionActive
        {
            get => base.IsAcquisitionActive;
            // The setter can be called from a non-UI thread, so enabling goes through the
            // dispatcher. Invoke blocks until the UI thread applies it, and the panel stays
            // disabled while an acquisition runs.
            set
            {
                base.IsAcquisitionActive = value;
                System.Windows.Application.Current.Dispatcher.Invoke((System.Action)(() => this.IsEnabled = !value));
            }
        }
    }
}
