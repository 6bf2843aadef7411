using PeldaRa.Hardware.Spectrometer;

namespace Driver.Spectrometer.Valtato
{
    /// <summary>
    /// Settings of one device: the serial number it was opened with and the drive direction.
    /// </summary>
    public class Variables
    {
        public string ComPortSpec = "";
        /// <summary>
        /// Reversed flips the sign of wavelengths going to and from the device.
        /// </summary>
        public DriveDirection DriveDirection = DriveDirection.Normal;
    }
}
