/*
 * Registers this driver with the plug-in system when the host calls main, then attaches devices to
 * spectrometers already configured for it.
 */
using System.Windows;
using PeldaRa.Hardware.Spectrometer;
using PeldaRa.Library.PlugInSystem;

namespace Driver.Spectrometer.Solratec
{
	public class Registration : PlugInBaseRegister
	{
		public void main()
		{
			Driver driver = new Driver();
			RegisterDriverSpectrometerPlugIn(driver);
			driver.CheckSpectrometersForDevice();
		}
	}

}
