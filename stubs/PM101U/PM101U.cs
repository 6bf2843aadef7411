// Stand-in for the Thorlabs PM101U power meter library: no power meter is attached, so the search finds none.
using System.Collections.Generic;

namespace PM101U
{
    public class Driver
    {
        public List<Device> SearchDevices()
        {
            return new List<Device>();
        }

        /// <summary>Null: no attached meter has this serial number.</summary>
        public Device GetDeviceBySerialnumber(string serialnumber)
        {
            return null;
        }
    }

    public class Device
    {
        private Device() { }

        public string Serialnumber { get; }

        public bool Open() { return false; }

        public void Close() { }

        public bool SetWavelength(double wavelength) { return false; }

        /// <summary>Power in W; null when the meter gives no reading.</summary>
        public double? GetPower() { return null; }
    }
}
