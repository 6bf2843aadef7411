namespace Driver.Spectrometer.Kymera
{
    public partial class Device
    {
        /// <summary>
        /// The one spectrograph library instance, shared by every device and the driver.
        /// </summary>
        internal static readonly ATSpectrograph wrapper = new ATSpectrograph();
    }
}
