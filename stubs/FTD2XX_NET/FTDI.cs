// Stand-in for the FTDI D2XX driver wrapper (FTD2XX_NET): no FTDI device is attached, so the device list is empty and no channel opens.
namespace FTD2XX_NET
{
    public class FTDI
    {
        public enum FT_STATUS { FT_OK, FT_DEVICE_NOT_FOUND = 2, FT_DEVICE_NOT_OPENED }

        public enum FT_DEVICE { }

        public class FT_PURGE
        {
            public const byte FT_PURGE_RX = 0x01;
        }

        public class FT_DEVICE_INFO_NODE
        {
            public FT_DEVICE Type;
            public string SerialNumber;
        }

        /// <summary>No device is attached: the count is 0.</summary>
        public FT_STATUS GetNumberOfDevices(ref uint devcount)
        {
            devcount = 0;
            return FT_STATUS.FT_OK;
        }

        /// <summary>No device is attached: the list is left as it is.</summary>
        public FT_STATUS GetDeviceList(FT_DEVICE_INFO_NODE[] devicelist) => FT_STATUS.FT_OK;

        /// <summary>No device is attached: no serial number is found.</summary>
        public FT_STATUS OpenBySerialNumber(string serialnumber) => FT_STATUS.FT_DEVICE_NOT_FOUND;

        public FT_STATUS Close() => FT_STATUS.FT_OK;

        public FT_STATUS SetTimeouts(uint readTimeout, uint writeTimeout) => FT_STATUS.FT_DEVICE_NOT_OPENED;

        public FT_STATUS Purge(uint purgemask) => FT_STATUS.FT_DEVICE_NOT_OPENED;

        public FT_STATUS Write(byte[] dataBuffer, int numBytesToWrite, ref uint numBytesWritten)
        {
            numBytesWritten = 0;
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        }

        public FT_STATUS Read(byte[] dataBuffer, uint numBytesToRead, ref uint numBytesRead)
        {
            numBytesRead = 0;
            return FT_STATUS.FT_DEVICE_NOT_OPENED;
        }
    }
}
