using System.Linq;

using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Hardware.Detector;
using System.Windows;

namespace Detector
{
	/// <summary>
	/// This is the class which will be called by PeldaRa, and serves as the basic registration of the driver
	/// </summary>
	public class Registration : PlugInBaseRegister
	{
		/// <summary>
		/// Main method is called by the system after the driver has been opened.
		/// </summary>
		public void main()
		{
			// Do not allow to run as demo
			if (!Application.IsKeyAvailableWithoutCameraCheck)
				return;

			// Register the driver. This method is derived from PlugInBaseRegister and handles the connection to PeldaRa
			RegisterDriverDetectorPlugIn(new Driver());
		}
	}
}
