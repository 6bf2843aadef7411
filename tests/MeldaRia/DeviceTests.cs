/*
 * Checks MeldaRia's static command and reply helpers and CamInfo's frame size without opening a
 * device.
 */
using System;
using MeldaRia;
using Xunit;

namespace PeldaRa.Tests.MeldaRia
{
    /// <summary>
    /// The camera library MeldaRia: command framing, the camera's replies and the frame geometry.
    /// Sending and reading need an FTDI device, which the stand-in never has.
    /// </summary>
    public class DeviceTests
    {
        [Fact]
        public void CommandsAreFramedWithTheirValues()
        {
            // Each space-separated hex pair becomes one byte and XX takes the value argument; a
            // template with XX but no value, or a value but no XX, is expected to throw.
            Assert.Equal(new byte[] { 0x53, 0xE0, 0x02, 0xF9, 0x01, 0x50 }, Device.FormatCommand("53 E0 02 F9 XX 50", 0x01));
            Assert.Equal(new byte[] { 0x53, 0xE0, 0x02, 0xD4, 0x84, 0x50 }, Device.FormatCommand("53 E0 02 D4 84 50"));
            Assert.Throws<ArgumentException>(() => Device.FormatCommand("53 E0 02 F9 XX 50"));
            Assert.Throws<ArgumentException>(() => Device.FormatCommand("53 E0 02 D4 84 50", 0x01));
        }

        [Fact]
        public void OnlyEtxAcceptsACommand()
        {
            Assert.Null(Device.GetReplyError(0x50));
            Assert.Equal("Serial checksum error", Device.GetReplyError(0x52).Message);
            Assert.Equal("Unrecognised command", Device.GetReplyError(0x54).Message);
            Assert.Equal("Invalid reply", Device.GetReplyError(0x00).Message);
        }

        [Fact]
        public void CameraTypeSetsTheSensorAndBinningShrinksTheFrame()
        {
            CamInfo info = new CamInfo() { CamType = CamType.TOU };
            Assert.Equal(15, info.PixelSize);
            // A TOU sensor is expected to be 2048 by 264 pixels, so the unbinned array holds
            // 540672 values.
            Assert.Equal(2048 * 264, info.GetArraySize());

            info.XBin = 2;
            info.YBin = 128;
            Assert.Equal(1024, info.Width);
            Assert.Equal(1, info.Height);

            Device device = new Device() { CameraInfo = info };
            device.SetROIX(0, 100, 4);
            // The 100 columns binned by 4 give 25, times the single row left by YBin 128.
            Assert.Equal(25 * 1, info.GetArraySize());
        }
    }
}
