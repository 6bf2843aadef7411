/*
 * Shows the power boards in PeldaRa.Library.Global.application.Hardware.PowerBoards.Connections as
 * a tree, with each Board as an expanded top-level node and its ConnectedDevices as child nodes.
 * Each node keeps its Board or DeviceBase in Tag. Selecting a node fills three shared labels,
 * whose meaning depends on the node type. The tree is built once on the first Loaded event and
 * again by the readout button.
 */
using System;
using System.IO.Ports;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace PeldaRa.PlugIns.Settings.Devices.Hardware
{
    public partial class SIPowerBoard : UserControl
    {
        /// <summary>
        /// Set to true by OnReadoutAll whether or not the readout worked.
        /// </summary>
        public bool isChanged = false;
        List<BRARARIO.Hardware.PowerBoard.DeviceBase> devices = new List<BRARARIO.Hardware.PowerBoard.DeviceBase>();
        public SIPowerBoard()
        {
            InitializeComponent();
            // The handler removes itself on its first run, so Init runs on the first Loaded only,
            // even though WPF can raise Loaded again when the control is put back into the visual
            // tree.
            Loaded += SIPowerBoard_Loaded;
        }

        public void Init()
        {
            ctrlList.Items.Clear();
            foreach (BRARARIO.Hardware.PowerBoard.Board b in PeldaRa.Library.Global.application.Hardware.PowerBoards.Connections)
            {
                // Items.Add returns the index, which is used to get the node back and expand it so
                // that its devices are visible; the header is the board name followed by its IP in
                // parentheses.
                int idx = ctrlList.Items.Add(new System.Windows.Controls.TreeViewItem() { Header = b.Name + " (" + b.IP + ")", Tag = b });
                var item = ctrlList.Items[idx] as TreeViewItem;
                item.IsExpanded = true;
                foreach (BRARARIO.Hardware.PowerBoard.DeviceBase d in b.ConnectedDevices)
                {
                    // Child headers use the device's Info text, and the device itself stays in
                    // Tag.
                    item.Items.Add(new System.Windows.Controls.TreeViewItem() { Header = d.Info, Tag = d });
                }
            }
        }

        void SIPowerBoard_Loaded(object sender, RoutedEventArgs e)
        {
            Loaded -= SIPowerBoard_Loaded;
            try
            {
                // An exception from Init is dropped, leaving whatever part of the tree was built
                // by then.
                Init();
            }
            catch (Exception ex)
            {
            }
        }

        private void ctrlList2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (ctrlList.SelectedItem == null)
                return;
            ListBoxItem item = (System.Windows.Controls.ListBoxItem)ctrlList.SelectedItem;
            BRARARIO.Hardware.PowerBoard.DeviceBase dev = (BRARARIO.Hardware.PowerBoard.DeviceBase)item.Tag;
            lblID.Text = dev.ID.ToString();
            lblSerialnumber.Content = dev.Serialnumber;
            lblModel.Content = dev.Model;
        }

        private void ctrlList_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            if (ctrlList.SelectedItem == null)
                return;
            TreeViewItem item = (System.Windows.Controls.TreeViewItem)ctrlList.SelectedItem;
            // Nodes without a Tag are ignored.
            if (item.Tag == null)
                return;

            // For a board the same labels show different data: the ID field gets the Name and the
            // serial number label gets the IP.
            if (item.Tag is BRARARIO.Hardware.PowerBoard.Board)
            {
                BRARARIO.Hardware.PowerBoard.Board dev = (BRARARIO.Hardware.PowerBoard.Board)item.Tag;
                lblID.Text = dev.Name;
                lblSerialnumber.Content = dev.IP;
                lblModel.Content = dev.Model;
            }
            else
                if (item.Tag is BRARARIO.Hardware.PowerBoard.DeviceBase)
                {
                    BRARARIO.Hardware.PowerBoard.DeviceBase dev = (BRARARIO.Hardware.PowerBoard.DeviceBase)item.Tag;
                    lblID.Text = dev.ID.ToString();
                    lblSerialnumber.Content = dev.Serialnumber;
                    lblModel.Content = dev.Model;
                }
        }

        private void OnAcceptChanges(object sender, RoutedEventArgs e)
        {
        }

        private void OnReadoutAll(object sender, RoutedEventArgs e)
        {
            IsEnabled = false;
            Cursor = Cursors.Wait;
            try
            {
                // The first Init runs only when a power board is reported available and
                // PowerBoards is set; an exception there shows the warning.
                if (Global.application.Hardware.IsPowerBoardAvailable && Global.application.Hardware.PowerBoards != null)
                {
                    Init();
                }
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show("Readout failed!\nPlease check connection.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
            }
            try
            {
                // Init runs again regardless of availability, and any exception here is discarded.
                Init();
            }
            catch (Exception)
            {
            }
            isChanged = true;
            // Cursor and enabled state are restored after both attempts, whatever their outcome.
            Cursor = Cursors.Arrow;
            IsEnabled = true;
        }
    }
}
