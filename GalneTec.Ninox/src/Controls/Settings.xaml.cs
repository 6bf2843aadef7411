/*
 * Top-level detector settings panel that passes Init, Update and SaveSettings on to its section
 * controls. Init keeps the Detector and hands it, together with this panel, to each section.
 * Update refreshes six of the sections. SaveSettings runs only when the detector is open and then
 * asks each section in turn to save.
 */
using System.Windows;
using System.Windows.Controls;

using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Controls;
using PeldaRa.Controls.General.Editors;

namespace GalneTec.Ninox.Controls
{
    /// <summary>
    /// Interaction logic for Settings.xaml
    /// </summary>
    public partial class Settings : PeldaRa.Hardware.Detector.SettingsUIBase
    {
        private Detector detector = null;

        //**************************************************************************************

        public Settings()
        {
            InitializeComponent();
        }

        //**************************************************************************************

        public override bool Init(PeldaRa.Hardware.Detector.DetectorBase detector)
        {
            // A null argument casts to null and is rejected below; an argument of another detector
            // type throws InvalidCastException here.
            this.detector = (Detector)detector;

            // make sure the detector object is valid
            if (detector == null) return false;

            // Each section receives the detector and this panel as its parent.
            ctrlROI.Init(this.detector, this);
            ctrlCommonAcqSettings.Init(this.detector, this);
            ctrlADC.Init(this.detector, this);
            ctrlReadout.Init(this.detector, this);
            ctrlSensor.Init(this.detector, this);
            ctrlTrigger.Init(this.detector, this);
            ctrlCorrections.Init(this.detector, this);

            // True only when a detector was supplied.
            return true;
        }

        //**************************************************************************************

        public void Update()
        {
            ctrlCommonAcqSettings.Update();
            ctrlADC.Update();
            ctrlReadout.Update();
            ctrlROI.Update();
            ctrlSensor.Update();
            ctrlTrigger.Update();
        }

        //**************************************************************************************

        public override void SaveSettings()
        {
            // Make sure the detector is open.
            if (detector == null) return;
            // A missing or closed detector skips every section, so no section saves on its own.
            if (!detector.IsOpen) return;

            // Sections save in this fixed order.
            ctrlCommonAcqSettings.SaveSettings();
            ctrlADC.SaveSettings();
            ctrlReadout.SaveSettings();
            ctrlROI.SaveSettings();
            ctrlSensor.SaveSettings();
            ctrlTrigger.SaveSettings();
            ctrlCorrections.SaveSettings();
        }

        //**************************************************************************************
    }
}
