using DetectorPiCam.Classes;
using Xunit;

namespace PeldaRa.Tests.DetectorPiCam
{
    /// <summary>
    /// The PiCam plug-in (Driver.Detector.PiCam): the ADC speed names that the camera properties and each frame's
    /// info carry. Everything else in the plug-in needs WPF or the camera library.
    /// </summary>
    public class SpeedTests
    {
        [Fact]
        public void SpeedsFromOneAreMegahertzAndSlowerOnesKilohertz()
        {
            Assert.Equal("1 MHz", Speed.GetName(1.0));
            Assert.Equal("100 KHz", Speed.GetName(0.1));
        }
    }
}
