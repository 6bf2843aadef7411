using System;
using System.Collections.Generic;
using PeldaRa.Hardware.Spectrometer;

namespace Driver.Spectrometer.Valtato
{
    /// <summary>
    /// The Valtato driver: lists the connected devices by serial number and creates Device objects.
    /// </summary>
    public class Driver : ISpectrometerDriver
    {
        public string DriverName { get { return "Valtato"; } }

        public bool Initialize()
        {
            return true;
        }

        /// <summary>
        /// The serial numbers the library enumerates; Device.Open takes one of them.
        /// </summary>
        public List<string> GetConnectedDeviceIDs()
        {
            List<string> result = new List<string>();
            try
            {
                int count = wrapper.GetDevicesNumber();
                for (int i = 0; i < count; i++)
                {
                    string serialNumber = wrapper.GetDeviceInformation(i);
                    if (!string.IsNullOrEmpty(serialNumber)) result.Add(serialNumber);
                }
            }
            catch (Exception)
            {
                // no vendor library: no devices
            }
            return result;
        }

        public ISpectrometer CreateDevice()
        {
            return new Device() { DriverName = this.DriverName };
        }

        public void CheckSpectrometersForDevice()
        {
            foreach (PeldaRa.Hardware.Spectrometer.Spectrometer spectrometer in PeldaRa.Library.Global.application.Hardware.Spectrometers)
            {
                if (spectrometer.DriverName == this.DriverName) spectrometer.device = new Device();
            }
        }
    }
}
