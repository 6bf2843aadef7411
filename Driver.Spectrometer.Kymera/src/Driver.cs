using System;
using System.Collections.Generic;
using System.Linq;
using PeldaRa.Hardware.Spectrometer;

namespace Driver.Spectrometer.Kymera
{
    /// <summary>
    /// Driver implements the interface necessary to find the device and create the device object by the plugin system.
    /// </summary>
    public class Driver: ISpectrometerDriver
    {
        /// <summary>
        /// Virtual get driver name from driver.
        /// </summary>
        public string DriverName
        {
            get
            {
                return "Kymera";
            }
        }
        public bool Initialize()
        {
            try
            {
                // The shared flag makes library start-up happen once per process for all drivers
                // and devices.
                if (!Global.isInitialized)
                {
                    // Failure leaves the flag false, so the next call tries again.
                    if (Device.wrapper.Initialize(null) != eATSpectrographReturnCodes.ATSPECTROGRAPH_SUCCESS)
                    {
                        Global.isInitialized = false;
                        throw new Exception("Initialize failed");
                    }

                    Global.isInitialized = true;
                }


            }
            catch (Exception ex)
            {
                // The message is built but not stored or shown; the return value is the only
                // failure signal.
                string text = ex.Message;
                if (ex.InnerException != null)
                    text += "\r\n" + ex.InnerException.Message;
            }

            return Global.isInitialized;
        }
        /// <summary>
        /// Helper functon gets the connected spectrometers serial numbers.
        /// </summary>
        /// <returns>List of strings which are the serial numbers.</returns>
        public List<string> GetConnectedDeviceIDs()
        {
            List<string> result = new List<string>();
            Device device = null;
            try
            {
                // Same start-up guard as Initialize, so listing devices works even if Initialize
                // was never called.
                if (!Global.isInitialized)
                {
                    if (Device.wrapper.Initialize(null) != eATSpectrographReturnCodes.ATSPECTROGRAPH_SUCCESS)
                    {
                        Global.isInitialized = false;
                        throw new Exception("Initialize failed");
                    }

                    Global.isInitialized = true;
                }

                int num_devices = 0;
                eATSpectrographReturnCodes result1;
                if ((result1 = Device.wrapper.GetNumberDevices(ref num_devices)) == eATSpectrographReturnCodes.ATSPECTROGRAPH_SUCCESS)
                {
                    for (int i = 0; i < num_devices; i++)
                    {
                        string serialNumber = Device.wrapper.GetSerialNumber(i);
                        // Units with an empty serial number are left out because Open cannot match
                        // them by port.
                        if (!string.IsNullOrEmpty(serialNumber))
                        {
                            result.Add(serialNumber);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // device is always null here, so this call never does anything.
                device?.Close();
                string text = ex.Message;
                if (ex.InnerException != null)
                    text += "\r\n" + ex.InnerException.Message;
            }

            return result;
        }
        /// <summary>
        /// Virtual the helper function which creates a new device object.
        /// </summary>
        /// <returns>ISpectrometer type (See Device class).</returns>
        public ISpectrometer CreateDevice()
        {
            // The new device is not opened; the caller must call Open with a serial number.
            return new Device() { DriverName = this.DriverName };
        }
        /// <summary>
        /// Virtual the function searches the spectrometers for devices with the matching name.
        /// Usually simply matches the driver name.
        /// </summary>
        public void CheckSpectrometersForDevice()
        {
            foreach (PeldaRa.Hardware.Spectrometer.Spectrometer spectrometer in PeldaRa.Library.Global.application.Hardware.Spectrometers)
            {
                if (spectrometer.DriverName == this.DriverName)
                {
                    // Devices attached here take the default driver name and are also not opened.
                    spectrometer.device = new Device();
                }
            }
        }
    }
}
