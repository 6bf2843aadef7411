using Driver.Spectrometer.Valtato;
using Xunit;

namespace PeldaRa.Tests.SpectrometerValtato
{
    /// <summary>
    /// The Valtato spectrometer driver. The vendor library is absent here, so the wrapper
    /// gives a negative device handle for every serial number.
    /// </summary>
    public class DeviceTests
    {
        [Fact]
        public void OpenFailsWhenTheDeviceCannotBeOpened()
        {
            Device device = new Device();
            Assert.False(device.Open("SN0001"));
            Assert.False(device.IsOpen());
            Assert.NotEqual("", device.GetLastErrorAsString());
        }
    }
}
