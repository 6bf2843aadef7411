/*
 * Hosts the spectrometer settings panels for a designer item. Initialize finds the spectrometer
 * whose serial number and COM port match the item's hardware ID and publishes it in
 * Global.AssemblyDesign.spectrometer for the sub-panels to read. It shows the calibration section
 * only for a fixed-calibration spectrometer, then initializes the four sub-panels. The accept
 * handler closes that spectrometer, has each sub-panel write its edits, saves the hardware and
 * sets the main control's IsChanged flag.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using System.Windows.Documents;

using PeldaRa.Designer;
using PeldaRa.Hardware.Spectrometer;


namespace PeldaRa.PlugIns.Settings.AssemblyDesign.Spectrometer
{
    /// <summary>
    /// Interaction logic for SettingsControl.xaml
    /// </summary>
    public partial class SettingsControl : UserControl
    {
        #region Properties
        public string HardwareID = "";
        /// <summary>
        /// Spectrometers known to the application, taken from Global.application during Initialize.
        /// </summary>
        public List<PeldaRa.Hardware.Spectrometer.Spectrometer> specs = null;
        private PeldaRa.Hardware.Spectrometer.Spectrometer spec = null;

        private DesignerItem DesignerItem = null;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsControl"/> class.
        /// </summary>
        public SettingsControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Methods

        public void Initialize(DesignerItem designerItem)
        {
            this.DesignerItem = designerItem;
            this.HardwareID = designerItem.HardwareID;

            
            PeldaRa.Library.PlugInSystem.IApplication app = Global.application;

            this.specs = app.Hardware.Spectrometers;
            // With no spectrometers, nothing below runs: no global is set, spec stays null and the
            // sub-panels are not initialized.
            if (this.specs.Count == 0) return;


            // The ID needs at least two ';'-separated parts, serial number then COM port, and any
            // extra parts are ignored. The first matching spectrometer wins; if none matches, the
            // global keeps whatever spectrometer it held before.
            string[] str = this.HardwareID.Split(';');
            if (str.Length >= 2)
            {
                foreach (PeldaRa.Hardware.Spectrometer.Spectrometer s in this.specs)
                {
                    if (str[0] == s.Serialnumber && str[1] == s.ComPortSpec)
                    {
                        Global.AssemblyDesign.spectrometer = s;
                        break;
                    }
                }
            }

            this.spec = Global.AssemblyDesign.spectrometer;
            if (this.spec != null && this.spec.IsFixedCalibration)
            {
                expanderCalibration.Visibility = Visibility.Visible;
            }
            else expanderCalibration.Visibility = Visibility.Collapsed;


            // Sub-panels are initialized after the global is set, since MirrorsSlits reads the
            // spectrometer from it.
            this.General.Init();
            this.MirrorsSlits.Init();
            this.AdditionalHardware.Init();
            this.Gratings.Init();
        }


        #region Event handlers

        private void OnAcceptChanges(object sender, RoutedEventArgs e)
        {
            // The spectrometer is closed before any panel applies its edits.
            if (this.spec != null)
                this.spec.Close();

            this.General.AcceptChanges();
            this.MirrorsSlits.AcceptChanges();
            this.AdditionalHardware.AcceptChanges();
            this.Gratings.AcceptChanges();

            // Saved once after all four panels have written their changes.
            PeldaRa.Hardware.Hardware.SaveHardware();

            Global.AssemblyDesign.mainControl.IsChanged = true;
        }

        #endregion

        #endregion
    }
}
