// Stand-in for the IDS peak image processing library (ids_peak_ipl_dotnet): its images come only from a camera buffer, and no camera is attached, so making one throws.
using System;

namespace peak.ipl
{
    public enum PixelFormatName { BGRa8 }

    public class PixelFormat
    {
        private PixelFormat() { }
        public ulong CalculateStorageSizeOfPixels(ulong pixelCount) => throw new NotSupportedException();
    }

    public class Image : IDisposable
    {
        public Image(PixelFormatName pixelFormat, IntPtr data, ulong size, ulong width, ulong height)
        {
            throw new NotSupportedException("The IDS peak image library is not available.");
        }

        public Image ConvertTo(PixelFormatName pixelFormat) => throw new NotSupportedException();
        public ulong Width() => throw new NotSupportedException();
        public ulong Height() => throw new NotSupportedException();
        public PixelFormat PixelFormat() => throw new NotSupportedException();
        public IntPtr Data() => throw new NotSupportedException();
        public void Dispose() { }
    }
}
