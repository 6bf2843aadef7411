/*
 * Edits the application's shared list of spectrometers. Each list entry keeps its Spectrometer
 * object in Tag, and the form fields are filled from that object on selection and written back to
 * it on accept. Spectrometers can be added blank, added from one of three presets, removed, or
 * replaced wholesale by a hardware readout. Every path that changes the shared list or an entry's
 * settings sets isChanged, which callers can inspect. Init must run before use, because it fills
 * the port choices and the list.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using PeldaRa.Hardware;
using PeldaRa.Hardware.Spectrometer;
using PeldaRa.Library;

namespace PeldaRa.PlugIns.Settings.Devices.Hardware
{
    /// <summary>
    /// Interaction logic for Spectrometers.xaml
    /// </summary>
    public partial class Spectrometers
    {
        /// <summary>
        /// Public flag that starts false and is set by removals, accepts, readouts and preset adds.
        /// Nothing in this class resets it.
        /// </summary>
        public bool isChanged = false;

        public Spectrometers()
        {
            InitializeComponent();
        }

        public void Init()
        {
            // Port choices come from Global.AvailableComPorts, and the readout button starts
            // disabled until OnComPortTextChanged sees a listed port.
            ctrlComPort.Items.Clear();
            foreach (string item in Global.AvailableComPorts)
            {
                ctrlComPort.Items.Add(item);
            }

            btnReadout.IsEnabled = false;

            ctrlList.Items.Clear();
            foreach (var item in Global.application.Hardware.Spectrometers)
            {
                AddToList(item);
            }
        }

        /// <summary>
        /// Shows an entry as "Model(Serial, Port)". It returns the index from Items.Add so that
        /// callers can select the new entry.
        /// </summary>
        private int AddToList(Spectrometer spec)
        {
            ListBoxItem item = new ListBoxItem();
            item.Content = spec.Model + "(" + spec.Serialnumber + ", " + spec.ComPortSpec + ")";
            item.Tag = spec;
            var res = this.TryFindResource("ListBoxItemKey");
            if (res != null)
                item.Style = (Style)res;

            return ctrlList.Items.Add(item);
        }

        private void ctrlList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ctrlList.SelectedItem == null) return;

            Spectrometer spec = (Spectrometer)((ListBoxItem)ctrlList.SelectedItem).Tag;

            ctrlComPort.Text = spec.ComPortSpec;
            lblSerialnumber.Text = spec.Serialnumber;
            lblModel.Content = spec.Model;

            // "Manual" marks a spectrometer without a serial port, such as the LS785 preset, so
            // its port box is locked.
            if (spec.ComPortSpec == "Manual")
            {
                ctrlComPort.IsEnabled = false;
            }
            else ctrlComPort.IsEnabled = true;

            ctrlUseAsLightsource.IsChecked = spec.UsedAsLightsource;
            ctrlUseBackwards.IsChecked = spec.UseBackwards;
        }

        private void OnNew(object sender, RoutedEventArgs e)
        {
            Spectrometer newSpec = new Spectrometer();
            newSpec.Serialnumber = "New";
            Global.application.Hardware.Spectrometers.Add(newSpec);

            // Selecting the new entry runs ctrlList_SelectionChanged, which fills the form with
            // the blank spectrometer whose serial number is "New".
            ctrlList.SelectedIndex = AddToList(newSpec);
        }

        private void OnRemove(object sender, RoutedEventArgs e)
        {
            if (ctrlList.SelectedItem == null) return;
            Spectrometer spec = (Spectrometer)((ListBoxItem)ctrlList.SelectedItem).Tag;

            if(MessageBox.Show("Do you really want to delete the spectrometer connected to '" + spec.ComPortSpec + "'?",
                "Error", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                // The object is taken off the shared hardware list before its entry is removed
                // from the view, and any error from removing the entry is swallowed.
                Global.application.Hardware.Spectrometers.Remove(spec);
                isChanged = true;

                try
                {
                    ctrlList.Items.Remove(ctrlList.SelectedItem);
                }
                catch (Exception) { }
            }
        }

        /// <summary>
        /// Reads out the selected spectrometer; the button follows the port text alone, so with
        /// nothing selected it does nothing.
        /// </summary>
        private void OnReadout(object sender, RoutedEventArgs e)
        {
            if (ctrlList.SelectedItem == null) return;
            Spectrometer spec = (Spectrometer)((ListBoxItem)ctrlList.SelectedItem).Tag;

            // The spectrometer is closed only after Open succeeded, whether or not the readout
            // worked.
            if(!spec.Open(false))
            {
                MessageBox.Show("Readout failed!\nPlease check connection and port settings.", "Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            else
            {
                if(spec.ReadoutHardware())
                {
                    // Clearing the selection and restoring it makes ctrlList_SelectionChanged run
                    // again, so the form shows the values just read from the device.
                    int index = ctrlList.SelectedIndex;
                    ctrlList.SelectedIndex = -1;
                    ctrlList.SelectedIndex = index;
                }
                else
                {
                    MessageBox.Show("Readout failed!\nPlease check connection and port settings.", "Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                }

                spec.Close();
            }
        }

        /// <summary>
        /// Copies the form back into the selected spectrometer object. The list text is not
        /// rebuilt, so the entry keeps showing the old model, serial number and port.
        /// </summary>
        private void OnAcceptChanges(object sender, RoutedEventArgs e)
        {
            if(ctrlList.SelectedItems.Count > 0)
            {
                Spectrometer spec = (Spectrometer)((ListBoxItem)ctrlList.SelectedItem).Tag;

                spec.ComPortSpec = ctrlComPort.Text;
                spec.Serialnumber = lblSerialnumber.Text;
                spec.UsedAsLightsource = ctrlUseAsLightsource.IsChecked.Value;
                spec.UseBackwards = ctrlUseBackwards.IsChecked.Value;

                isChanged = true;
            }            
        }

        private void OnReadoutAll(object sender, RoutedEventArgs e)
        {
            // The hardware is backed up before the list is cleared. The list is rebuilt and
            // isChanged is set even when the readout reports failure.
            PeldaRa.Hardware.Hardware.BackupHardware();

            // The control is disabled with a wait cursor while the readout runs, and both are
            // restored afterwards.
            this.IsEnabled = false;
            this.Cursor = Cursors.Wait;

            Global.application.Hardware.Spectrometers.Clear();
            if (!Global.application.Hardware.ReadoutSpectrometers())
            {
                MessageBox.Show("Readout failed!\nPlease check connection and port settings.", "Error", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
            Init();
            isChanged = true;

            this.Cursor = Cursors.Arrow;
            this.IsEnabled = true;
        }

        private void OnComPortTextChanged(object sender, TextChangedEventArgs e)
        {
            // Items.Contains compares the exact text, so the readout button turns on only for a
            // port that appears in the list. "COM3" enables it if listed, while "com3" or "Manual"
            // does not.
            if (ctrlComPort.Items.Contains(ctrlComPort.Text))
                btnReadout.IsEnabled = true;
            else
                btnReadout.IsEnabled = false;
        }

        /// <summary>
        /// Handles a mouse-button event on the add list. The clicked entry's Tag picks a preset:
        /// SP500 and SP750 differ only in model and focal length and start on COM1, while LS785
        /// uses the Manual port with fixed calibration.
        /// </summary>
        private void listBoxAddSpec_SelectionChanged(object sender, MouseButtonEventArgs e)
        {
            ListBox box = sender as ListBox;
            if (box == null || box.SelectedItems.Count == 0) return;

            ListBoxItem item = box.SelectedItem as ListBoxItem;
            if (item == null) return;

            Spectrometer newSpec = new Spectrometer() { DriverName = "Solratec" };
            switch ((string)item.Tag)
            {
                case "SP500":
                    newSpec.ComPortSpec = "COM1";
                    newSpec.Model = "SP-2-500i";
                    newSpec.FocalLength = 500;
                    newSpec.InclusionAngle = 8.6;
                    newSpec.InclusionAngleAdditive = 39.0;
                    newSpec.DetectorAngle = 0.68;

                    newSpec.Gratings.Add(new Grating() { GrooveDensity = "1200 g/mm",Blaze="785NM", Turret = 1 });
                    Global.application.Hardware.Spectrometers.Add(newSpec);
                    
                    isChanged = true;
                    break;
                case "SP750":
                    newSpec.ComPortSpec = "COM1";
                    newSpec.Model = "SP-2-750i";
                    newSpec.FocalLength = 750;
                    newSpec.InclusionAngle = 8.6;
                    newSpec.InclusionAngleAdditive = 39.0;
                    newSpec.DetectorAngle = 0.68;

                    newSpec.Gratings.Add(new Grating() { GrooveDensity = "1200 g/mm", Blaze = "785NM", Turret = 1 });
                    Global.application.Hardware.Spectrometers.Add(newSpec);

                    isChanged = true;
                    break;
                case "LS785":
                    newSpec.ComPortSpec = "Manual";
                    newSpec.IsFixedCalibration = true;
                    newSpec.Model = "LS785";
                    newSpec.Serialnumber = "LS785";
                    newSpec.FocalLength = 85;
                    newSpec.InclusionAngle = 8.6;
                    newSpec.InclusionAngleAdditive = 39.0;
                    newSpec.DetectorAngle = 0.68;

                    newSpec.Gratings.Add(new Grating() { GrooveDensity = "1200 g/mm", Blaze = "785NM", Turret = 1 });
                    Global.application.Hardware.Spectrometers.Add(newSpec);

                    isChanged = true;
                    break;
                // An unknown tag adds nothing and leaves isChanged as it was, but Init still
                // rebuilds the list.
                default:
                    break;
            }

            Init();
        }
    }
}
