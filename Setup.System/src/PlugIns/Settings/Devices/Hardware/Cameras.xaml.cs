/*
 * Shows the application's shared detector collection (Global.application.Hardware.Detectors) in a
 * list box and lets the user edit, add and remove entries. Init builds one list item per detector,
 * and each item's Tag holds that detector, so the selection, accept and remove handlers work
 * directly on the shared objects. Form edits reach a detector only when OnAcceptChanges runs. The
 * readout handler backs up the hardware, reads the detectors again and rebuilds the list through
 * Init.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;


namespace PeldaRa.PlugIns.Settings.Devices.Hardware
{
	/// <summary>
	/// Interaction logic for Cameras.xaml
	/// </summary>
	public partial class Cameras : UserControl
	{
		/// <summary>
		/// Set to true by new, remove, accept and readout, and never reset inside this class.
		/// </summary>
		public Boolean isChanged = false;

		public Cameras()
		{
			this.InitializeComponent();
			// Nothing in this class enables the New button again, so OnNew runs only if the button
			// is enabled elsewhere.
			btnNew.IsEnabled = false;
		}

		/// <summary>
		/// Clears and refills the list from the shared collection; the readout handler calls it
		/// again afterwards.
		/// </summary>
		public void Init()
		{
			// Add Detectors to list
			ctrlList.Items.Clear();
			foreach (PeldaRa.Hardware.Detector.DetectorBase det in Global.application.Hardware.Detectors)
				AddToList(det);
		}

		/// <summary>
		/// Returns the index from Items.Add, which callers assign to SelectedIndex to select the
		/// new entry; Name "A", DriverName "B" and SerialNumber "C" give the text "A(B, C)".
		/// </summary>
		private int AddToList(PeldaRa.Hardware.Detector.DetectorBase obj)
		{
			ListBoxItem item = new ListBoxItem();
			item.Content = obj.Name + "(" + obj.DriverName + ", " + obj.SerialNumber + ")";
			item.Tag = obj;

			// Attached Style to item
			Style style = (Style)TryFindResource("ListBoxItemKey");
			// If the style resource is not found, the item keeps the default look.
			if (style != null)
				item.Style = style;

			return ctrlList.Items.Add(item);
		}
		
		private void ctrlList_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			if (ctrlList.SelectedItem == null)
				return;

			if (((ListBoxItem)ctrlList.SelectedItem).Tag is PeldaRa.Hardware.Detector.DetectorBase)
			{
				PeldaRa.Hardware.Detector.DetectorBase det = (PeldaRa.Hardware.Detector.DetectorBase)((ListBoxItem)ctrlList.SelectedItem).Tag;
				lblDriver.Content = det.DriverName;
				lblName.Content = det.Name;
				
				if (det.SerialNumber != null)
					lblSerial.Content = det.SerialNumber;

				// The Usage enum value is used as the combo box index, so the combo items must
				// follow the enum order.
				ctrlUsage.SelectedIndex = (Int32)det.Usage;
				ctrlName.Text = det.DisplayName;

				// The demo checkbox is hidden for detectors that cannot act as demo cameras, but
				// its IsChecked value is still loaded.
				ctrlIsDemoCamera.Visibility = det.CanUseAsDemoCamera ? Visibility.Visible : Visibility.Collapsed;
				ctrlIsDemoCamera.IsChecked = det.IsDemoCamera;
			}
		}
		
		private void OnNew(object sender, RoutedEventArgs e)
		{
			PeldaRa.Hardware.Detector.DetectorBase camera = new PeldaRa.Hardware.Detector.DetectorBase();
			camera.Name = "New";
			// The new detector joins the shared collection right away, before any accept.
			Global.application.Hardware.Detectors.Add(camera);

			// Selecting the new item raises SelectionChanged, which loads its values into the
			// form.
			ctrlList.SelectedIndex = AddToList(camera);

			isChanged = true;
		}

		private void OnRemove(object sender, RoutedEventArgs e)
		{
			if (ctrlList.SelectedItems.Count < 1)
				return;

			PeldaRa.Hardware.Detector.DetectorBase cameraToRemove = (PeldaRa.Hardware.Detector.DetectorBase)((ListBoxItem)ctrlList.SelectedItem).Tag;

			if (MessageBox.Show("Do you really want to delete the camera '" + cameraToRemove.Name + "'?", 
								"Error", MessageBoxButton.YesNo, MessageBoxImage.Question, MessageBoxResult.No) == MessageBoxResult.Yes)
			{
				// The detector is removed from the application list and from every registered
				// driver whose DriverName matches, so no driver keeps a reference to it.
				Global.application.Hardware.Detectors.Remove(cameraToRemove);
				foreach (PeldaRa.Hardware.Detector.DetectorDriverBase d in Library.PlugInSystem.PlugIns.PlugInsRegisteredDriversDetector)
				{
					if (d.DriverName == cameraToRemove.DriverName)
					{
						d.Detectors.Remove(cameraToRemove);
					}
				}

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
			if (ctrlList.SelectedItem == null)
				return;

			if (((ListBoxItem)ctrlList.SelectedItem).Tag is PeldaRa.Hardware.Detector.DetectorBase)
			{
				PeldaRa.Hardware.Detector.DetectorBase det = (PeldaRa.Hardware.Detector.DetectorBase)((ListBoxItem)ctrlList.SelectedItem).Tag;
 
				// This reverses the index mapping used when the item was selected.
				det.Usage = (PeldaRa.Hardware.Detector.eDetectorUsage)ctrlUsage.SelectedIndex;
				det.DisplayName = ctrlName.Text;
				det.IsDemoCamera = ctrlIsDemoCamera.IsChecked.Value;
			}

			isChanged = true;
		}

		private void OnReadoutAll(object sender, RoutedEventArgs e)
		{
            // The hardware is backed up before readout replaces the detector set.
            PeldaRa.Hardware.Hardware.BackupHardware();

            this.Cursor = Cursors.Wait;

			// Topmost on the parent window is cleared during readout and set again afterwards, so
			// the warning box can appear above it.
			if (Global.parent != null)
				Global.parent.Topmost = false;
			
			if (!Global.application.Hardware.ReadoutDetectors())
				MessageBox.Show("Readout failed!", "Error", MessageBoxButton.OK, MessageBoxImage.Warning);

			// The list is rebuilt whether the readout succeeded or failed.
			Init();
			isChanged = true;

			if (Global.parent != null)
				Global.parent.Topmost = true;

			this.Cursor = Cursors.Arrow;
		}
		
		private void DemoCamera_PopupOpened(object sender, RoutedEventArgs e)
		{
		}

		private void listBoxDemoCamera_SelectionChanged(object sender, MouseButtonEventArgs e)
		{
		}
	}
}
