// The other half of the partial Device: the one spectrograph library instance that all devices and the driver share.
namespace Driver.Spectrometer.Kymera
{
    public partial class Device
    {
        internal static readonly ATSpectrograph wrapper = new ATSpectrograph();
    }
}
