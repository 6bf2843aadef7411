// Settings of one device (as the Solratec driver's Variables): the serial number it was opened with and the drive direction.
using PeldaRa.Hardware.Spectrometer;

namespace Driver.Spectrometer.Valtato
{
    public class Variables
    {
        public string ComPortSpec = "";
        /// <summary>
        /// Reversed flips the sign of wavelengths going to and from the device.
        /// </summary>
        public DriveDirection DriveDirection = DriveDirection.Normal;
    }
}
