/*
 * Edits the list of additional hardware in Global.application.Hardware.Additionals. Init fills the
 * port combo box from Global.AvailableComPorts and lists each entry with its Additional object in
 * Tag. Selecting an entry copies its fields into the editors, and OnAcceptChanges writes the
 * editor values back into that same object. OnAdd can only create Linkam cooling/heating stage
 * entries, and OnRemove deletes the selected entry after the user confirms.
 */
using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Hardware;

namespace PeldaRa.PlugIns.Settings.Devices.Hardware
{
    public partial class Additionals : UserControl
    {
        /// <summary>
        /// Set by add, remove and accept; nothing in this class resets it.
        /// </summary>
        public bool isChanged = false;
        public Additionals()
        {
            InitializeComponent();
        }

        public void Init()
        {
            // Both the port combo box and the list are cleared first, so repeated calls do not
            // duplicate items.
            ctrlComPort.Items.Clear();
            foreach (string sPort in Global.AvailableComPorts)
            {
                ctrlComPort.Items.Add(sPort);
            }

            ctrlList.Items.Clear();
            foreach (Additional a in Global.application.Hardware.Additionals)
                AddToList(a);
        }

        private int AddToList(Additional hardware)
        {
            ListBoxItem item = new ListBoxItem();
            // A newly added stage is shown as "Linkam(CoolingHeatingStage)".
            item.Content = hardware.Manufacturer + "(" + hardware.Type + ")";
            item.Tag = hardware;
            object o = TryFindResource("ListBoxItemKey");
            if (o != null)
                item.Style = (Style)o;

            return ctrlList.Items.Add(item);
        }

        private void ctrlList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ctrlList.SelectedItem == null)
                return;

            Additional hardware = (((ListBoxItem)ctrlList.SelectedItem).Tag as Additional);
            if (hardware == null)
                return;

            // The switch has only a default branch, so every manufacturer gets the visible port
            // panel and its stored port.
            switch (hardware.Manufacturer.ToLower())
            {
                default:
                    stackComPort.Visibility = System.Windows.Visibility.Visible;
                    ctrlComPort.Text = hardware.CommunicationPort;
                    break;
            }
            // Manufacturer and type go to labels and serial number and model to text boxes, which
            // fixes which fields OnAcceptChanges can take from user input.
            ctrlManufacturer.Content = hardware.Manufacturer;
            ctrlSerialnumber.Text = hardware.Serialnumber;
            ctrlType.Content = hardware.Type;
            ctrlModel.Text = hardware.Model;
        }

        private void OnAdd(object sender, RoutedEventArgs e)
        {
            Additional hw = new Additional();
            // The selected combo box item's Tag is the key; only "Linkam.CoolingHeatingStage"
            // creates an entry, and any other tag adds nothing.
            switch (((ComboBoxItem)comboType.SelectedItem).Tag.ToString())
            {
                case "Linkam.CoolingHeatingStage":
                    hw.Manufacturer = "Linkam";
                    hw.Type = "CoolingHeatingStage";
                    Global.application.Hardware.Additionals.Add(hw);
                    // Selecting the new index raises SelectionChanged, which fills the editors
                    // with the new entry's fields.
                    ctrlList.SelectedIndex = AddToList(hw);
                    break;
                default:
                    break;
            }
            // Set even when no entry was added.
            isChanged = true;
        }

        private void OnRemove(object sender, RoutedEventArgs e)
        {
            if (ctrlList.SelectedItem == null)
                return;

            Additional hardware = ((ListBoxItem)ctrlList.SelectedItem).Tag as Additional;
            if (hardware == null)
                return;

            // No is the default button; the type is lowercased into the question, for example
            // "coolingheatingstage".
            if (System.Windows.MessageBox.Show("Do you really want to delete the " + hardware.Type.ToLower() + " connected to '" + hardware.CommunicationPort + "'?", "Error", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
            {
                // The entry leaves the global collection before its list item is removed, and any
                // exception from removing the list item is discarded.
                Global.application.Hardware.Additionals.Remove(hardware);
                try
                {
                    ctrlList.Items.Remove(ctrlList.SelectedItem);
                }
                catch (Exception ex)
                {
                }
            }
            // Set whether the user answered Yes or No.
            isChanged = true;
        }

        private void OnAcceptChanges(object sender, RoutedEventArgs e)
        {
            if (ctrlList.SelectedItems.Count > 0)
            {
                // SelectedItem is the first selected item, so only that entry is updated.
                Additional hardware = (((ListBoxItem)ctrlList.SelectedItem).Tag as Additional);
                if (hardware != null)
                {
                    // Only a default branch exists, so the port text is written for every
                    // manufacturer.
                    switch ((string)ctrlManufacturer.Content)
                    {
                        default:
                            hardware.CommunicationPort = ctrlComPort.Text;
                            break;
                    }
                    // Manufacturer and type are read back from labels and so keep the values shown
                    // on selection; model and serial number come from editable text boxes.
                    hardware.Manufacturer = (string)ctrlManufacturer.Content;
                    hardware.Type = (string)ctrlType.Content;
                    hardware.Model = ctrlModel.Text;
                    hardware.Serialnumber = ctrlSerialnumber.Text;
                    isChanged = true;
                }
            }
        }
    }
}
