/*
 * Registers the plug-in with the host. main loads the driver-wide settings and then, only if the
 * host reports a key available, registers the NI USB6002 detector driver and an acquisition-panel
 * plug-in whose ShowUI opens the SaveAdditionalData control in a floating window. GetIcon serves a
 * 32-pixel icon for that plug-in.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Document;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library.PlugInSystem;

namespace Driver.Detector.NI_USB6002
{
	public class Registration : PlugInBaseRegister
	{
		public override Image GetIcon(RegisteredPlugIn plugin)
		{
			
			switch(plugin.Name)
			{
				// Must match the name passed to RegisterPlugIn in main; any other plug-in name
				// gets no icon.
				case "Acquire add. Data":
          var image = GetImageFromResource("Driver.Detector.NI_USB6002.images.searchBig.png");
          image.Width = 32;
					image.Height = 32;
					return image;

			}
			return null;
		}

		public void main()
		{
			// Load settings
			Global.LoadSettings();


			if(!Application.IsKeyAvailableWithoutCameraCheck)
				return;

			// add camera driver
			RegisterDriverDetectorPlugIn(new Driver());
			
			// register ACQControl
			var acqControl = RegisterPlugIn("Acquire add. Data", "Additionals", "addData",
											"Acquire additional data with NI USB6002 device",
											false, true, ShowUI);
			acqControl.ShowIn = PlugInType.Acquisition;
		}

		public bool ShowUI(Document doc, IDocumentControl docWindow, object data)
		{
			var control = new SaveAdditionalData.Control();
			Application.UserInterface.OpenControlInFloatingWindow("Acquire NI-USB6002 additionally", control);
			
			return true;
		}
	}
}
