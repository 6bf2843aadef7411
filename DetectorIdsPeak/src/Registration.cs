/*
 * Registers the IDS peak driver and an acquisition entry with the host plugin system when the
 * licence check passes. That entry opens the acquisition window without needing a document.
 */
using PeldaRa.Hardware.Detector;
using PeldaRa.Library;
using System.Windows.Controls;
using PeldaRa.Document;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.Tools;
using System.Windows;

namespace DetectorIdsPeak
{
    public class Registration : PlugInBaseRegister
	{
        public override Image Icon
        {
            get
            {
                return GetImageFromResource("Detector.control.png");
            }
        }

        public void main()
		{
            // Without an available key, neither the driver nor the acquisition entry is
            // registered.
            if (!Application.IsKeyAvailableWithoutCameraCheck) return;

            RegisterDriverDetectorPlugIn(new Driver());

            RegisteredPlugIn p;		

            p = RegisterPlugIn("IDS Imaging", "Standard", "CCD", "Imaging with IDS cameras", false, true, MethodAcquisition);
            p.ShowIn = PlugInType.Acquisition;
            p.IsDocumentNeeded = false;
		}

		/// <summary>
		/// Opens a new non-modal acquisition window each time it is called and always returns true.
		/// The arguments are not used.
		/// </summary>
		public bool MethodAcquisition( Document doc, IDocumentControl docWindow, object data )
		{
            ControlAcquisition win = new ControlAcquisition();
            win.Show();

			return true;
		}
   	}
}
