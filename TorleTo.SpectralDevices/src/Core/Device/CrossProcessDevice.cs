/*
 * Holds one device entry read from the shared cross-process file, and answers whether a serial
 * number is marked in use there.
 */
using System;
using System.Collections.Generic;

namespace TorleTo.SpectralDevices.Core.Device
{

	class CrossProcessDevice
	{
		internal Tag Tag { get; private set; }
		internal Boolean InUse { get; private set; }
		internal Boolean IsConnected { get; private set; }

		internal CrossProcessDevice(Tag t, Boolean inUse, Boolean isConnected)
		{
			// Copies the fields, so later edits to t don't reach this snapshot.
			this.Tag = new Tag(t.ModelName, t.SerialNumber, t.PortName, t.MonoEnum );
			this.InUse = inUse;
			this.IsConnected = isConnected;
		}

        internal static Boolean InUseAnywhere(String sn, List<CrossProcessDevice> devices)
		{
			for (int i = 0; i < devices.Count; i++)
			{
                // The first matching entry decides, and no match gives false.
                if (devices[i].Tag.SerialNumber == sn)
					return devices[i].InUse;
			}

			return false;
		}

	}
}
