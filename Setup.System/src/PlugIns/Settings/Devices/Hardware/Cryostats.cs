/*
 * Lists the cryostat controllers held in Global.application.Hardware.Cryostats, shows the selected
 * one's manufacturer, serial number and model, and lets the user remove one or replace the whole
 * collection by a new search. Each list item keeps its CryostatBase in Tag, so the handlers get
 * the device object back from the selected item. The public isChanged flag records that the
 * collection was edited.
 */
using System.IO.Ports;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Hardware.Cryostat;
using System.Windows.Input;
using CryostatTools = PeldaRa.Hardware.Cryostat;

namespace PeldaRa.PlugIns.Settings.Devices.Hardware
{
    public partial class Cryostats : UserControl
    {
        /// <summary>
        /// Set to true by OnRemove and OnReadoutAll; nothing in this class resets it.
        /// </summary>
        public bool isChanged = false;
        public Cryostats()
        {
            InitializeComponent();
        }

        public void Init()
        {
            // Cleared first so that repeated calls rebuild the list instead of appending
            // duplicates.
            ctrlList.Items.Clear();
            foreach (CryostatBase c in Global.application.Hardware.Cryostats)
                AddToList(c);
        }

        private int AddToList(CryostatBase hardware)
        {
            ListBoxItem item = new ListBoxItem();
            // For Model "M1" and Serialnumber "42" the label reads "M1(42)".
            item.Content = hardware.Model + "(" + hardware.Serialnumber + ")";
            item.Tag = hardware;
            object o = TryFindResource("ListBoxItemKey");
            if (o != null)
                item.Style = (Style)o;

            // Returns the new item's index from Items.Add.
            return ctrlList.Items.Add(item);
        }

        private void ctrlList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ctrlList.SelectedItem == null)
                return;

            // The as-cast yields null for an item whose Tag is not a CryostatBase, which ends the
            // handler.
            CryostatBase hardware = (((ListBoxItem)ctrlList.SelectedItem).Tag as CryostatBase);
            if (hardware == null)
                return;

            lblManufacturer.Content = hardware.Manufacturer;
            lblSerialnumber.Content = hardware.Serialnumber;
            lblModel.Content = hardware.Model;
        }

        private void OnRemove(object sender, RoutedEventArgs e)
        {
            if (ctrlList.SelectedItem == null)
                return;

            CryostatBase hardware = ((ListBoxItem)ctrlList.SelectedItem).Tag as CryostatBase;
            if (hardware == null)
                return;

            // The device is closed even when RemoveController then returns false.
            hardware.Close();
            if (CryostatTools.Cryostats.RemoveController(hardware))
            {
                // Matches on GUID text, so every entry with the same GUID is removed, not just
                // this reference.
                Global.application.Hardware.Cryostats.RemoveAll(c => (c.GUID.ToString() == hardware.GUID.ToString()));
                // SelectedIndex still points at the removed device here, because the list box has
                // not changed yet.
                ctrlList.Items.RemoveAt(ctrlList.SelectedIndex);
            }
            // Set even when RemoveController returned false.
            isChanged = true;
        }

        private void OnAcceptChanges(object sender, RoutedEventArgs e)
        {
            if (ctrlList.SelectedItems.Count > 0)
            {
            }
        }

        private void OnReadoutAll(object sender, RoutedEventArgs e)
        {
            // The control stays disabled with a wait cursor while the search runs, and both are
            // restored at the end.
            IsEnabled = false;
            Cursor = Cursors.Wait;

            // The search result replaces the collection, so all earlier entries are dropped.
            Global.application.Hardware.Cryostats = CryostatTools.Cryostats.SearchControllers();
            if (Global.application.Hardware.Cryostats.Count == 0)
            {
                System.Windows.MessageBox.Show("Readout failed!\nPlease check connection and port settings.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
            }

            // Runs even after an empty result, which leaves the list empty.
            Init();
            isChanged = true;
            Cursor = Cursors.Arrow;
            IsEnabled = true;
        }
    }
}
