/*
 * Reads the fixed-size header at the start of a data file and turns its width, height and pixel
 * type into a frame format with one region. TryGet is the only way to build an instance. It
 * reports a missing, unreadable, short or unrecognized file through a DataFileInfoError code, and
 * only a null path throws.
 */
using System;
using System.IO;

namespace TorleTo.DataStorage
{
    /// <summary>
    /// The frame layout of a data file (.spe), read from its 4100-byte header: frame width and
    /// height and the pixel type. Such a file carries no sensor layout, so SensorFormat is null.
    /// </summary>
    public sealed class DataFileInfo
    {
        const int HeaderSize = 4100;
        const int WidthOffset = 42;
        const int PixelTypeOffset = 108;
        const int HeightOffset = 656;

        DataFileInfo(FrameDataFormat frameFormat)
        {
            FrameFormat = frameFormat;
        }

        public FrameDataFormat FrameFormat { get; private set; }

        public SensingDevices.SensorDataFormat SensorFormat { get { return null; } }

        public static DataFileInfoError TryGet(string dataFileFullPath, out DataFileInfo info)
        {
            // Set before any check, so every error return leaves info null.
            info = null;
            if (dataFileFullPath == null) { throw new ArgumentNullException("dataFileFullPath"); }
            // A file removed between this check and the open raises FileNotFoundException, an
            // IOException, and maps to FileNotAccessible below.
            if (!File.Exists(dataFileFullPath)) { return DataFileInfoError.FileDoesNotExist; }

            byte[] header = new byte[HeaderSize];
            try
            {
                using (var stream = new FileStream(dataFileFullPath, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                    int read = 0, n;
                    // Stream.Read may return fewer bytes than asked for, so the loop reads until
                    // the header is full or Read returns 0 at the end of the stream.
                    while (read < HeaderSize && (n = stream.Read(header, read, HeaderSize - read)) > 0) { read += n; }
                    // A file shorter than 4100 bytes cannot hold the fields read below.
                    if (read < HeaderSize) { return DataFileInfoError.FileInvalid; }
                }
            }
            catch (IOException) { return DataFileInfoError.FileNotAccessible; }
            catch (UnauthorizedAccessException) { return DataFileInfoError.FileNotAccessible; }

            // Width and height are read as unsigned 16-bit values, so they range from 0 to 65535,
            // and only 0 fails the size check below.
            int width = BitConverter.ToUInt16(header, WidthOffset);
            int height = BitConverter.ToUInt16(header, HeightOffset);
            PixelDataFormat pixelFormat;
            // Only the three type codes below are accepted, and any other code fails before the
            // size check runs.
            switch (BitConverter.ToInt16(header, PixelTypeOffset))
            {
                case 0: pixelFormat = PixelDataFormat.MonochromeFloating32; break;
                case 3: pixelFormat = PixelDataFormat.MonochromeUnsigned16; break;
                case 8: pixelFormat = PixelDataFormat.MonochromeUnsigned32; break;
                default: return DataFileInfoError.FileInvalid;
            }
            if (width < 1 || height < 1) { return DataFileInfoError.FileInvalid; }

            // The single region spans the whole stored image; for example, width 1340, height 100
            // and type code 3 give one 1340 x 100 MonochromeUnsigned16 region.
            info = new DataFileInfo(new FrameDataFormat(new[] { new RegionDataFormat(pixelFormat, width, height) }));
            return DataFileInfoError.None;
        }
    }
}
