/*
 * Edits the shutter settings of a spectrometer selected by a designer item's hardware ID.
 * Initialize looks for a spectrometer whose serial number and COM port match the ID, and stores
 * any match in Global.AssemblyDesign.spectrometer. It then fills ctrlGeneral from that
 * spectrometer's Shutter. OnAcceptChanges writes the control values back, saves the hardware and
 * marks the main control as changed. Initialize must run first, because OnAcceptChanges returns
 * early while spec is null.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Designer;
using PeldaRa.Hardware.ArduinoHardware;
using PeldaRa.Hardware.Spectrometer;
using PeldaRa.Library.PlugInSystem;

namespace PeldaRa.PlugIns.Settings.AssemblyDesign.Shutter
{
    using Spectrometer = PeldaRa.Hardware.Spectrometer.Spectrometer;

    /// <summary>
    /// Interaction logic for SettingsControl.xaml
    /// </summary>
    public partial class SettingsControl : UserControl
    {
        public string HardwareID = "";

        public List<Spectrometer> specs = null;
        private Spectrometer spec = null;
        private DesignerItem DesignerItem = null;

        public SettingsControl()
        {
            InitializeComponent();
        }

        public void Initialize(DesignerItem designerItem)
        {
            DesignerItem = designerItem;
            HardwareID = designerItem.HardwareID;

            IApplication Application = Global.application;
            specs = Application.Hardware.Spectrometers;
            // With no spectrometers, spec is never set, so later accepts do nothing.
            if (specs.Count == 0) return;

            string[] IDs = HardwareID.Split(';');
            // The first part is the serial number and the second is the COM port; a third part is
            // accepted but ignored, as in "A;COM3;x".
            if (IDs.Length == 2 || IDs.Length == 3)
            {
                foreach (Spectrometer OneSpec in specs)
                {
                    if (IDs[0] == OneSpec.Serialnumber && IDs[1] == OneSpec.ComPortSpec)
                    {
                        // The first match wins. If nothing matches, the global keeps the
                        // spectrometer it already held, and that one is edited below.
                        Global.AssemblyDesign.spectrometer = OneSpec;
                        break;
                    }
                }
            }

            spec = Global.AssemblyDesign.spectrometer;

            if (spec == null) return;
            ctrlGeneral.ctrlName.Text = spec.Shutter.Name;
            // The combo box index and eShutterMode share numbering, and the conversion back on
            // accept depends on this.
            ctrlGeneral.ctrlMode.SelectedIndex = (int)spec.Shutter.ShutterMode;

            ctrlGeneral.ctrlCloseForFilter.IsChecked = spec.Shutter.ShutterClosedForFilterwheel;
            ctrlGeneral.ctrlCloseForSystem.IsChecked = spec.Shutter.ShutterClosedForSetupChange;

            ctrlGeneral.ctrlCloseForLaser.IsChecked = spec.Shutter.ShutterClosedForLaserCrossing;
            ctrlGeneral.ctrlCloseForLaserDistance.Value = spec.Shutter.ShutterClosedForLaserCrossingValue;
            ctrlGeneral.ctrlCloseForLaserUnit.SelectedUnit = spec.Shutter.ShutterClosedForLaserCrossingUnit;
        }

        private void OnAcceptChanges(object sender, RoutedEventArgs e)
        {
            if (spec == null) return;

            spec.Shutter.Name = ctrlGeneral.ctrlName.Text;
            spec.Shutter.ShutterMode = (eShutterMode) ctrlGeneral.ctrlMode.SelectedIndex;
            spec.Shutter.ShutterClosedForFilterwheel = ctrlGeneral.ctrlCloseForFilter.IsChecked.Value;
            spec.Shutter.ShutterClosedForSetupChange = ctrlGeneral.ctrlCloseForSystem.IsChecked.Value;

            spec.Shutter.ShutterClosedForLaserCrossing = ctrlGeneral.ctrlCloseForLaser.IsChecked.Value;
            spec.Shutter.ShutterClosedForLaserCrossingValue = ctrlGeneral.ctrlCloseForLaserDistance.Value;
            spec.Shutter.ShutterClosedForLaserCrossingUnit = ctrlGeneral.ctrlCloseForLaserUnit.SelectedUnit;

            // Saves all hardware before flagging the main control as changed.
            Hardware.Hardware.SaveHardware();

            Global.AssemblyDesign.mainControl.IsChanged = true;
        }
    }
}
