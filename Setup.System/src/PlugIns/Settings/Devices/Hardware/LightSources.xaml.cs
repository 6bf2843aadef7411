/*
 * Shows the shared light-source collection (Global.application.Hardware.LightSources) for editing.
 * The constructor fills the connection combo with "None" plus the serial port names found at
 * construction time. Init builds list items whose Tag holds the light source. Selecting an item
 * copies its fields into the form, and accepting writes them back and rebuilds the item's text.
 * The chosen type decides whether a connection can be picked.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.IO.Ports;
using PeldaRa.Hardware.LightSource;


namespace PeldaRa.PlugIns.Settings.Devices.Hardware
{
	/// <summary>
	/// Interaction logic for LightSources.xaml
	/// </summary>
	public partial class LightSources : UserControl
	{
		/// <summary>
		/// Set to true by new, new lamp, remove and accept.
		/// </summary>
		public Boolean isChanged = false;

		public LightSources()
		{
			this.InitializeComponent();
			// Ports are read only here, so a port that appears later is not offered until the
			// control is created again.
			ctrlConnection.Items.Clear();
			ctrlConnection.Items.Add("None");

			string[] ports;
			ports = SerialPort.GetPortNames();
			foreach (string port in ports)
			{
				ctrlConnection.Items.Add(port);
			}
		}

		public void Init()
		{
			// Add HW to list
			ctrlList.Items.Clear();
			foreach (LightSource ls in Global.application.Hardware.LightSources)
				AddToList(ls);
		}

		private int AddToList(LightSource obj)
		{
			ListBoxItem item = new ListBoxItem();

			// The text is built once, for example Name "X" and serial "7" give "X(7)", so it is
			// not updated automatically when the object changes.
			item.Content = obj.Name + "(" + obj.Serialnumber + ")";
			item.Tag = obj;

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

			LightSource ls = (LightSource)((ListBoxItem)ctrlList.SelectedItem).Tag;
			ctrlName.Text = ls.Name;
			ctrlSerialnumber.Text = ls.Serialnumber;
			// The Type enum value is used as the combo index, so the combo items must follow the
			// enum order.
			ctrlType.SelectedIndex = (int)ls.Type;
			ctrlConnection.Text = ls.ConnectionString;

			// This is called directly because setting SelectedIndex to the value it already has
			// raises no SelectionChanged, which would leave the connection combo in the previous
			// item's enabled state.
			ctrlType_SelectionChanged(null, null);
		}

		private void OnNew(object sender, RoutedEventArgs e)
		{
			LightSource ls = new LightSource();
			ls.Name = "New";
			Global.application.Hardware.LightSources.Add(ls);

			ctrlList.SelectedIndex = AddToList(ls);
			isChanged = true;
		}

		private void OnNewLamp(object sender, RoutedEventArgs e)
		{
			LightSource ls = new LightSource();
			ls.Name = "Calibration Lamp";
			// CalibrationLamp falls into the default branch of the type switch, so the new lamp's
			// connection combo is disabled.
			ls.Type = PeldaRa.Hardware.LightSource.Type.CalibrationLamp;
			Global.application.Hardware.LightSources.Add(ls);

			ctrlList.SelectedIndex = AddToList(ls);
			isChanged = true;
		}

		private void OnRemove(object sender, RoutedEventArgs e)
		{
			if (ctrlList.SelectedItem == null)
				return;

			LightSource ls = (LightSource)((ListBoxItem)ctrlList.SelectedItem).Tag;

			if (MessageBox.Show("Do you really want to delete the lightsource '" + ls.Name + "'?",
								"Error", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
			{
				// This removes the light source from the shared collection, not only from the
				// list.
				Global.application.Hardware.LightSources.Remove(ls);

				try
				{
					ctrlList.Items.Remove(ctrlList.SelectedItem);
				}
				catch (Exception)
				{
				}

				isChanged = true;
			}
		}

		private void OnAcceptChanges(object sender, RoutedEventArgs e)
		{
			if (ctrlList.SelectedItems.Count > 0)
			{
				LightSource ls = (LightSource)((ListBoxItem)ctrlList.SelectedItem).Tag;

				ls.Name = ctrlName.Text;
				ls.Serialnumber = ctrlSerialnumber.Text;
				ls.Type = (PeldaRa.Hardware.LightSource.Type)ctrlType.SelectedIndex;

				ls.ConnectionString = ctrlConnection.Text;

				// The item text is rebuilt because it is a plain string made in AddToList and not
				// bound to the object.
				ListBoxItem item = ctrlList.SelectedItems[0] as ListBoxItem;
				if (item != null)
				{
					item.Content = ls.Name + "(" + ls.Serialnumber + ")";
					item.Tag = ls;
				}

				isChanged = true;
			}
		}

		private void ctrlType_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// SelectionChanged can fire while InitializeComponent is still assigning named fields,
			// before ctrlConnection exists.
			if (ctrlConnection == null)
				return;

			// Only LDLS and the three HG types enable the connection choice; every other type
			// disables it, as CalibrationLamp does.
			switch ((PeldaRa.Hardware.LightSource.Type)ctrlType.SelectedIndex)
			{
				case PeldaRa.Hardware.LightSource.Type.LDLS:
				case PeldaRa.Hardware.LightSource.Type.HG50W:
				case PeldaRa.Hardware.LightSource.Type.HG75W:
				case PeldaRa.Hardware.LightSource.Type.HG105W:
				{
						ctrlConnection.IsEnabled = true;
						break;
				}
				
				default:
					ctrlConnection.IsEnabled = false;
					break;
			}
		}
	}
}
