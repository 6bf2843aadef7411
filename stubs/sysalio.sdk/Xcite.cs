// Stand-in for the SYSALIO light-source library (XCite): a scan finds no device, logging settings are accepted, every device call returns SYSALIO_ERROR_DRIVER_NOTINIT.
using System;
using System.Runtime.InteropServices;

namespace etc
{
    public static class Xcite_structures
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct XCiteChannel
        {
            public int iWaveLength;
            public int iBelongToWheelNum;
            public int iIntensity;
            public int iIntensityMin;
            public int iIntensityMax;
            public uint dwLEDState;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct XCiteStruct
        {
            public ushort wSize;
            public uint dwSerialNumber;
            public int iNumChannels;
            [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
            public XCiteChannel[] Channels;
        }
    }

    public static class Xcite_export
    {
        private const int NotInit = unchecked((int)sysalio.sysalio_err.SYSALIO_ERROR.SYSALIO_ERROR_DRIVER_NOTINIT);

        public static int XCITE_ScanDevices(IntPtr[] devices, uint flags, ref uint count)
        {
            // No devices are ever reported: count becomes 0 and devices is left untouched whatever
            // is attached, whereas the library fills devices with the handles it finds.
            count = 0;
            return 0;
        }

        public static int XCITE_OpenDeviceEx(IntPtr device) => NotInit;
        public static int XCITE_CloseDevice(IntPtr device) => NotInit;
        public static int XCITE_GetDeviceInfo(IntPtr device, IntPtr type, IntPtr text, uint length, ref uint error) => NotInit;
        public static int XCITE_GetDeviceInfo(IntPtr device, IntPtr type, byte[] text, uint length, ref uint error) => NotInit;
        public static int XCITE_GetDeviceInfo(IntPtr device, ref int type, IntPtr text, uint length, ref uint error) => NotInit;
        public static int XCITE_GetXCStruct(IntPtr device, ref Xcite_structures.XCiteStruct data) => NotInit;
        public static int XCITE_SetXCStruct(IntPtr device, ref Xcite_structures.XCiteStruct data) => NotInit;
        public static int XCITE_ExecuteCommandWithValue(IntPtr device, string command, byte[] answer, uint length, string value) => NotInit;
        public static int XCITE_SwitchXCite(IntPtr device, bool useCommonOnOff, bool on) => NotInit;
        public static int XCITE_SetLogBits(uint bits) => 0;
        public static int XCITE_SetLogMode(int mode) => 0;
        public static int XCITE_SetLogFile(string file) => 0;
    }
}
