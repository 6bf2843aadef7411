/*
 * Hosts an image acquisition control in a dockable window that can be rafted, titled "Imaging". It
 * maps WPF Loaded and Unloaded to the window's Opened and Closing, and forwards docking activation
 * changes to the hosted control.
 */
using System.Windows;
using ActiproSoftware.Windows.Controls.Docking;
using PeldaRa.Controls.Docking;

namespace PeldaRa.Controls.Acquisition
{
	public class AcquisitionImagingWindow : ContentWindow
	{
		/// <summary>
		/// Typed as the base AcquisitionControl, but the constructor always fills it with an
		/// ImageAcquisitionControl that is also the window's Content.
		/// </summary>
		public AcquisitionControl AcquisitionControl;

		public AcquisitionImagingWindow(DockSite dockSite)
			: base(dockSite)
		{
			CanRaft = true;
			AcquisitionControl = new ImageAcquisitionControl();
			Content = AcquisitionControl;
			Title = "Imaging";
			this.Loaded += new RoutedEventHandler(OnLoaded);
			this.Unloaded += new RoutedEventHandler(OnUnloaded);
		}

		private void OnLoaded(object sender, RoutedEventArgs e)
		{
			Opened();
		}

		private void OnUnloaded(object sender, RoutedEventArgs e)
		{
			Closing();
		}

		public override void Activated()
		{
			AcquisitionControl.Activated();
		}

		public override void Deactivated()
		{
			AcquisitionControl.Deactivated();
		}

	}
}
