using System;
using System.Collections.Generic;
using System.Linq;
using FTD2XX_NET;

namespace MeldaRia
{
    /// <summary>
    /// Finds the FTDI devices on USB bus and returns a list of FTDI Devices (channels as well as
    /// the devices).  Of the channels, indicates which are UART/OTP or FIFO.
    /// </summary>
    public class Driver
    {
        /// <summary>
        /// Status of the FTDI device
        /// </summary>
        private FTDI.FT_STATUS FtStatus = FTDI.FT_STATUS.FT_OK;

        /// <summary>
        /// Object instances of UART/OTP and FIFO
        /// </summary>
        private FTDI FtdiFIFO = new FTDI();
        /// <summary>
        /// Only FtdiUART is used, to count and list the devices; neither instance opens a channel
        /// here.
        /// </summary>
        private FTDI FtdiUART = new FTDI();

        /// <summary>
        /// An instance of list of devices with the same serial numbers but different
        /// channel numbers.  For 2232H device type, there will exist 2 channels A and B
        /// </summary>
        public List<Device> Devices { get; set; }


        /// <summary>
        /// Filled by Open and sized to the device count it reports; null until Open has run.
        /// </summary>
        private FTDI.FT_DEVICE_INFO_NODE[] FtdiDeviceList;

        /// <returns>list of devices in the Devices property.  Returns false if driver failed
        /// to open FTDI device properly!!</returns>
        public bool Open()
        {
            // Any exception from the FTDI calls or the matching below makes Open return false
            // instead of throwing.
            try
            {
                UInt32 DeviceNumber = 0;

                // Determine the number of FTDI devices connected to the machine
                FtStatus = FtdiUART.GetNumberOfDevices(ref DeviceNumber);

                // Check status
                if (FtStatus != FTDI.FT_STATUS.FT_OK)
                {
                    // A failed count still goes on when the count is nonzero, so a bad status
                    // alone does not stop Open.
                    if (DeviceNumber == 0)
                        return false;
                }

                // With a count of zero the list and Devices end up empty, and Open still returns
                // true.
                FtdiDeviceList = new FTDI.FT_DEVICE_INFO_NODE[DeviceNumber];

                // The same FtdiUART instance serves both calls, so the list matches the count just
                // read.
                FtStatus = FtdiUART.GetDeviceList(FtdiDeviceList);

                // Check status
                if (FtStatus != FTDI.FT_STATUS.FT_OK)
                    return false;

                //Now we can get the list of FTDI Devices properly.
                Devices = new List<Device>();

                // Each pair is found once, from its A entry; B entries are skipped here and only
                // looked up below.
                for (int m = 0; m < DeviceNumber; m++)
                {
                    // The type name is compared as text, so any device type whose name contains
                    // 2232H counts. Channel A is found by the final letter of the serial number.
                    if (FtdiDeviceList[m].Type.ToString().ToUpper().Contains("2232H") && FtdiDeviceList[m].SerialNumber.ToString().EndsWith("A") == true)
                    {
                        // TrimEnd strips every trailing A, so a base serial that itself ends in A
                        // gives a B serial that will not match.
                        string serialB = FtdiDeviceList[m].SerialNumber.TrimEnd('A') + "B";
                        var query = FtdiDeviceList.Where(p => p.SerialNumber == serialB);

                        // The pair is dropped when no B entry or more than one B entry shares the
                        // base serial.
                        if (query.Count() == 1)
                        {
                            // A is taken as the control channel and B as the data channel for each
                            // 2232H pair.
                            Device device = new Device()
                            {
                                //UART/OTP is always A, so device type 2232H :       
                                FtdiUARTDevice = FtdiDeviceList[m],

                                //FIFO is always B, so device type 2232H : 
                                FtdiFIFODevice = query.First()
                            };

                            Devices.Add(device);
                        }
                    }
                }

                // True means the listing worked, even if Devices holds no complete pair.
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
