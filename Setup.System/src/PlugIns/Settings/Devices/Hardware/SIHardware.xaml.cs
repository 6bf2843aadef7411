/*
 * Edits the shared ArduinoHardware collection. Init fills the port combo from
 * Global.AvailableComPorts and builds list items whose Tag holds the hardware object. Selecting an
 * item shows its port, serial number and model. Accepting writes back only the port. Removing asks
 * for confirmation, logs the removal and deletes the entry. Readout backs up the hardware, reads
 * the devices again and rebuilds everything through Init.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace PeldaRa.PlugIns.Settings.Devices.Hardware
{
	/// <summary>
	/// Interaction logic for SIHardware.xaml
	/// </summary>
	public partial class SIHardware : UserControl
	{
		/// <summary>
		/// Set to true by accept and readout.
		/// </summary>
		public Boolean isChanged = false;

		public SIHardware()
		{
			this.InitializeComponent();
		}

		public void Init()
		{
			// add to Combobox
			ctrlComPort.Items.Clear();
			
			// The combo is refilled on every Init, so readout also refreshes the port choices.
			foreach (string com in Global.AvailableComPorts)
			{
				ctrlComPort.Items.Add(com);	
			}


			// add ArduinoHardware to list
			ctrlList.Items.Clear();
			foreach (PeldaRa.Hardware.ArduinoHardware.ArduinoHardware hardware in Global.application.Hardware.ArduinoHardware)
				AddToList(hardware);
		}

		private int AddToList(PeldaRa.Hardware.ArduinoHardware.ArduinoHardware hardware)
		{
			ListBoxItem item = new ListBoxItem();

			// For example, Model "M", serial "5" and port "P" give "M(5, P)".
			item.Content = hardware.Model + "(" + hardware.Serialnumber + ", " + hardware.ComPort  + ")";
			item.Tag = hardware;

			// Attached Style to item
			Style style = (Style)TryFindResource("ListBoxItemKey");
			if (style != null)
				item.Style = style;

			return ctrlList.Items.Add(item);
		}
		
		private void ctrlList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (ctrlList.SelectedItem == null)
				return;

			// The `as` cast yields null for a Tag of another type, and the form is then left
			// unchanged.
			PeldaRa.Hardware.ArduinoHardware.ArduinoHardware hardware = ((ListBoxItem)ctrlList.SelectedItem).Tag as PeldaRa.Hardware.ArduinoHardware.ArduinoHardware;
			if (hardware == null)
				return;

			ctrlComPort.Text = hardware.ComPort;
			lblSerialnumber.Content = hardware.Serialnumber;
			lblModel.Content = hardware.Model;
		}

		private void OnRemove(object sender, RoutedEventArgs e)
		{
			if (ctrlList.SelectedItem == null)
				return;

			PeldaRa.Hardware.ArduinoHardware.ArduinoHardware hardware = ((ListBoxItem)ctrlList.SelectedItem).Tag as PeldaRa.Hardware.ArduinoHardware.ArduinoHardware;
			if (hardware == null)
				return;

			if (MessageBox.Show("Do you really want to delete the " + hardware.Model.ToLower() + " connected to '" + hardware.ComPort + "'?",
								"Error", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
			{
				// The removal is logged with the model and port before the entry leaves the
				// collection.
				Logfile.AddString("Removed ArduinoHardware in Devices: " + hardware.Model + " " + hardware.ComPort);
				Global.application.Hardware.ArduinoHardware.Remove(hardware);

				try
				{
					ctrlList.Items.Remove(ctrlList.SelectedItem);
				}
				catch (Exception)
				{
				}
			}
		}

		private void OnAcceptChanges(object sender, RoutedEventArgs e)
		{
			if (ctrlList.SelectedItems.Count > 0)
			{
				PeldaRa.Hardware.ArduinoHardware.ArduinoHardware hardware = ((ListBoxItem)ctrlList.SelectedItem).Tag as PeldaRa.Hardware.ArduinoHardware.ArduinoHardware;

				if (hardware != null)
				{
					// Only the port is editable, and the list text keeps the old port until Init
					// runs again.
					hardware.ComPort = ctrlComPort.Text;
					isChanged = true;
				}
			}
		}

		private void OnReadoutAll(object sender, RoutedEventArgs e)
		{
            PeldaRa.Hardware.Hardware.BackupHardware();
            // The control is disabled during readout to block input, and enabled again at the end.
            this.IsEnabled = false;
            this.Cursor = Cursors.Wait;

            if (!Global.application.Hardware.ReadoutArduinoHardware())
            {

				MessageBox.Show("Readout failed!\nPlease check connection and port settings.", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);
			}
			
			// This rebuilds both the port combo and the device list, whether the readout succeeded
			// or not.
			Init();
			isChanged = true;

			this.Cursor = Cursors.Arrow;
			this.IsEnabled = true;
		}
	}
}
