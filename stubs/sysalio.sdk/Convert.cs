// Stand-in for the SYSALIO image conversion library: the structures its callers fill, and calls that return SYSALIO_ERROR_DRIVER_NOTINIT like Sdk.cs (no camera, so no image to convert).
using System;
using System.Runtime.InteropServices;
using static sysalio.convert.SYSALIO_CONVERT_STRUCTURES;

namespace sysalio.convert
{
    public static class SYSALIO_CONVERT_STRUCTURES
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct SRGBCOLCORRCOEFF
        {
            public double da11, da12, da13, da21, da22, da23, da31, da32, da33;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SYSALIO_SensorInfo
        {
            public ushort wSize;
            public int iConversionFactor;
            public int iDataBits;
            public int iSensorInfoBits;
            public int iDarkOffset;
            public SRGBCOLCORRCOEFF strColorCoeff;
            public int iCamNum;
            public IntPtr hCamera;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct SYSALIO_Display
        {
            public ushort wSize;
            public int iScale_min;
            public int iScale_max;
            public int iColor_temp;
            public int iColor_tint;
            public int iColor_saturation;
            public int iColor_vibrance;
            public int iContrast;
            public int iGamma;
        }
    }

    public static class SYSALIO_CONVERT
    {
        private const uint NotInit = (uint)sysalio_err.SYSALIO_ERROR.SYSALIO_ERROR_DRIVER_NOTINIT;

        public static uint SYSALIO_ConvertCreate(ref IntPtr converter, ref SYSALIO_SensorInfo sensorInfo, int type) => NotInit;
        public static uint SYSALIO_ConvertDelete(IntPtr converter) => NotInit;
        public static uint SYSALIO_ConvertSetSensorInfo(IntPtr converter, ref SYSALIO_SensorInfo sensorInfo) => NotInit;
        public static uint SYSALIO_ConvertGetDisplay(IntPtr converter, ref SYSALIO_Display display) => NotInit;
        public static uint SYSALIO_ConvertSetDisplay(IntPtr converter, ref SYSALIO_Display display) => NotInit;
        public static uint SYSALIO_Convert16TO8(IntPtr converter, int mode, int colorMode, int width, int height, ushort[] input, byte[] output) => NotInit;
        public static uint SYSALIO_Convert16TOCOL(IntPtr converter, int mode, int colorMode, int width, int height, ushort[] input, byte[] output) => NotInit;
        public static uint SYSALIO_Convert16TOPSEUDO(IntPtr converter, int mode, int colorMode, int width, int height, ushort[] input, byte[] output) => NotInit;
        public static uint SYSALIO_Convert16TOCOL16(IntPtr converter, int mode, int colorMode, int width, int height, ushort[] input, ushort[] output) => NotInit;
        public static uint SYSALIO_GetWhiteBalance(IntPtr converter, ref int colorTemperature, ref int tint, int mode, int width, int height, ushort[] input, int x0, int y0, int x1, int y1) => NotInit;
        public static uint SYSALIO_LoadPseudoLut(IntPtr converter, int format, string file) => NotInit;
        public static uint SYSALIO_GetMaxLimit(ref float red, ref float green, ref float blue, int colorTemperature, int tint, int bits) => NotInit;
    }
}
