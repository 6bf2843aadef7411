using sysalio;
using Xunit;

namespace PeldaRa.Tests.DetectorSYSALIO
{
    /// <summary>
    /// The image buffers of the camera wrapper (DetectorSYSALIO), allocated as the camera does it (empty image,
    /// validAllocation, resize): the detector reads the 16-bit raw pixels, converted 8-bit rows are
    /// padded. Opening a camera needs the vendor SDK, which the stand-in never has.
    /// </summary>
    public class ImageTests
    {
        [Fact]
        public void BuffersFollowTheDataFormat()
        {
            Roi roi = new Roi(0, 0, 9, 4);   // 10 x 5 pixels, rows padded to 12
            Image image = new Image();
            Assert.False(image.validAllocation(roi, DataFormat.Mono16, RawFormat.UInt16));

            image.resize(roi, DataFormat.Mono16, RawFormat.UInt16);
            Assert.Equal(50, image.raw_vector_16bit().Length);
            Assert.Same(image.raw_vector_16bit(), image.vector_16bit());
            Assert.True(image.validAllocation(new Roi(0, 0, 4, 9), DataFormat.Mono16, RawFormat.UInt16));

            image.resize(roi, DataFormat.BGR8, RawFormat.UInt16);
            Assert.Equal(180, image.vector_8bit().Length);
            Assert.False(image.validAllocation(roi, DataFormat.BGR8, RawFormat.Byte));
            Assert.Throws<Camera_Exception>(() => image.vector_16bit());

            // An 8-bit camera's Mono8 image gets its padded buffer, so the next frame reuses it.
            Image mono8 = new Image();
            mono8.resize(roi, DataFormat.Mono8, RawFormat.Byte);
            Assert.Equal(60, mono8.vector_8bit().Length);
            Assert.True(mono8.validAllocation(roi, DataFormat.Mono8, RawFormat.Byte));
        }
    }
}
