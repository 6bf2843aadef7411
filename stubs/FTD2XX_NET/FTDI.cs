// Stand-in for the FTDI D2XX driver wrapper (FTD2XX_NET): no FTDI device is attached, so the device list is empty.
namespace FTD2XX_NET
{
    public class FTDI
    {
        public enum FT_STATUS { FT_OK }

        public enum FT_DEVICE { }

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
    }
}
