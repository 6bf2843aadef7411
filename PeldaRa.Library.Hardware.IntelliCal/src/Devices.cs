/*
 * Searches for light sources through the interop Communication class, then switches the found
 * selection on and off, returning false only if an exception is thrown. Also maps a combination of
 * illuminator flags to a byte.
 */
namespace PeldaRa.Library.Hardware.IntelliCal
{
	using System;
	using System.Text;

	using TorleTo.Interop.Arc.LightSourceDevice;

	public class Devices
	{
		/// <summary>
		/// Each member is a distinct bit, so values combine with bitwise OR.
		/// </summary>
		public enum Illuminators
		{
			None = 0,
			BLUE_450 = 1,
			RED_750 = 2,
			RED_830 = 4,
			NIR_940 = 8
		}

		public bool SearchForLightSources()
		{
			try
			{
				Communication arcDevices = new Communication();
				{
					int numDevices;
					int status;
					StringBuilder schedsUSBList = new StringBuilder();

					arcDevices.FindLightSourceDevices(out numDevices, schedsUSBList, out status);
					string devSelection = schedsUSBList.ToString();

					// The whole string written by the search is used as the device selection, and
					// status results are never checked.
					arcDevices.TurnOn(devSelection, out status);
					arcDevices.TurnOff(devSelection, out status);

					return true;
				}
			}
			catch (Exception)
			{
				return false;
			}
		}

		private byte ToValue(Illuminators leds)
		{
			// Starts with all bits set, and each selected flag clears its own bit pair:
			// BLUE_450|NIR_940 gives 0xFF^0x03^0xC0 = 0x3C, while None leaves 0xFF.
			byte setting = 0xFF;

			if ((leds & Illuminators.BLUE_450) == Illuminators.BLUE_450)
				setting ^= 0x3;
			if ((leds & Illuminators.RED_750) == Illuminators.RED_750)
				setting ^= 0xC;
			if ((leds & Illuminators.RED_830) == Illuminators.RED_830)
				setting ^= 0x30;
			if ((leds & Illuminators.NIR_940) == Illuminators.NIR_940)
				setting ^= 0xC0;

			return setting;
		}
	}
}
