/*
 * Exposes the native phlib64 library to managed code as static extern methods, along with the
 * numeric constants its calls take and return. Every call returns an int status where 0
 * (ERROR_NONE) means success. Real results come back through ref parameters, StringBuilder buffers
 * or caller-supplied uint arrays. GetErrorString turns a status into readable text. Driver relies
 * on PH_GetLibraryVersion and MAXDEVNUM when probing devices.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace Detector.PicoHarp300
{
    public static class wrapper
    {
        /// <summary>
        /// Library name shared by every DllImport below; the runtime loader resolves it by name,
        /// appending .dll on Windows, so the binary must be findable when the first call is made.
        /// </summary>
        private const string PHLib = "phlib64";
        private const string TargetLibVersion = "3.0";

        /// <summary>
        /// Device indices run from 0 to MAXDEVNUM - 1, and Driver probes exactly this many.
        /// </summary>
        public const int MAXDEVNUM = 8;
        public const int HISTCHA = 65536;
        public const int TTREADMAX = 131072;
        /// <summary>
        /// Measurement mode values passed to PH_Initialize; no mode 1 is defined.
        /// </summary>
        public const int MODE_HIST = 0;
        public const int MODE_T2 = 2;
        public const int MODE_T3 = 3;
        /// <summary>
        /// Feature bits from PH_GetFeatures are single powers of two, so test each with a bitwise
        /// AND, e.g. a mask of 0x000A contains FEATURE_TTTR (0x0002) and FEATURE_LOWRES (0x0008).
        /// </summary>
        public const int FEATURE_DLL = 0x0001;
        public const int FEATURE_TTTR = 0x0002;
        public const int FEATURE_MARKERS = 0x0004;
        public const int FEATURE_LOWRES = 0x0008;
        public const int FEATURE_TRIGOUT = 0x0010;
        public const int FLAG_FIFOFULL = 0x0003;
        public const int FLAG_OVERFLOW = 0x0040;
        public const int FLAG_SYSERROR = 0x0100;
        /// <summary>
        /// Paired MIN/MAX constants bound setting values, e.g. ZCMIN/ZCMAX allow 0 to 20; nothing
        /// in this class clamps or checks arguments against them, so range checks fall to the
        /// caller.
        /// </summary>
        public const int BINSTEPSMAX = 8;
        public const int SYNCDIVMIN = 1;
        public const int SYNCDIVMAX = 8;
        public const int ZCMIN = 0;
        public const int ZCMAX = 20;
        public const int DISCRMIN = 0;
        public const int DISCRMAX = 800;
        public const int OFFSETMIN = 0;
        public const int OFFSETMAX = 1000000000;
        /// <summary>
        /// Unlike OFFSETMIN/OFFSETMAX, these sync and channel offset ranges include negative values
        /// and are symmetric around zero.
        /// </summary>
        public const int SYNCOFFSMIN = -99999;
        public const int SYNCOFFSMAX = 99999;
        public const int CHANOFFSMIN = -8000;
        public const int CHANOFFSMAX = 8000;
        public const int ACQTMIN = 1;
        public const int ACQTMAX = 360000000;
        public const int PHR800LVMIN = -1600;
        public const int PHR800LVMAX = 2400;
        public const int HOLDOFFMAX = 210480;
        /// <summary>
        /// Warning values are distinct bits, so PH_GetWarnings can report several at once, and
        /// PH_GetWarningsText receives the combined mask.
        /// </summary>
        public const int WARNING_INP0_RATE_ZERO = 0x0001;
        public const int WARNING_INP0_RATE_TOO_LOW = 0x0002;
        public const int WARNING_INP0_RATE_TOO_HIGH = 0x0004;
        public const int WARNING_INP1_RATE_ZERO = 0x0010;
        public const int WARNING_INP1_RATE_TOO_HIGH = 0x0040;
        public const int WARNING_INP_RATE_RATIO = 0x0100;
        public const int WARNING_DIVIDER_GREATER_ONE = 0x0200;
        public const int WARNING_TIME_SPAN_TOO_SMALL = 0x0400;
        public const int WARNING_OFFSET_UNNECESSARY = 0x0800;
        /// <summary>
        /// ERROR_NONE is 0 and ERROR_UNKNOWN is 1, while the rest are negative, so testing for a
        /// nonzero status, as Driver.Open does, catches every failure.
        /// </summary>
        public const int ERROR_NONE = 0;
        public const int ERROR_UNKNOWN = 1;
        public const int ERROR_DEVICE_OPEN_FAIL = -1;
        public const int ERROR_DEVICE_BUSY = -2;
        public const int ERROR_DEVICE_HEVENT_FAIL = -3;
        public const int ERROR_DEVICE_CALLBSET_FAIL = -4;
        public const int ERROR_DEVICE_BARMAP_FAIL = -5;
        public const int ERROR_DEVICE_CLOSE_FAIL = -6;
        public const int ERROR_DEVICE_RESET_FAIL = -7;
        public const int ERROR_DEVICE_GETVERSION_FAIL = -8;
        public const int ERROR_DEVICE_VERSION_MISMATCH = -9;
        public const int ERROR_DEVICE_NOT_OPEN = -10;
        public const int ERROR_DEVICE_LOCKED = -11;
        public const int ERROR_INSTANCE_RUNNING = -16;
        public const int ERROR_INVALID_ARGUMENT = -17;
        public const int ERROR_INVALID_MODE = -18;
        public const int ERROR_INVALID_OPTION = -19;
        public const int ERROR_INVALID_MEMORY = -20;
        public const int ERROR_INVALID_RDATA = -21;
        public const int ERROR_NOT_INITIALIZED = -22;
        public const int ERROR_NOT_CALIBRATED = -23;
        public const int ERROR_DMA_FAIL = -24;
        public const int ERROR_XTDEVICE_FAIL = -25;
        public const int ERROR_FPGACONF_FAIL = -26;
        public const int ERROR_IFCONF_FAIL = -27;
        public const int ERROR_FIFORESET_FAIL = -28;
        public const int ERROR_STATUS_FAIL = -29;
        public const int ERROR_USB_GETDRIVERVER_FAIL = -32;
        public const int ERROR_USB_DRIVERVER_MISMATCH = -33;
        public const int ERROR_USB_GETIFINFO_FAIL = -34;
        public const int ERROR_USB_HISPEED_FAIL = -35;
        public const int ERROR_USB_VCMD_FAIL = -36;
        public const int ERROR_USB_BULKRD_FAIL = -37;
        /// <summary>
        /// Hardware fault codes F01 to F15 run consecutively from -64 down to -78.
        /// </summary>
        public const int ERROR_HARDWARE_F01 = -64;
        public const int ERROR_HARDWARE_F02 = -65;
        public const int ERROR_HARDWARE_F03 = -66;
        public const int ERROR_HARDWARE_F04 = -67;
        public const int ERROR_HARDWARE_F05 = -68;
        public const int ERROR_HARDWARE_F06 = -69;
        public const int ERROR_HARDWARE_F07 = -70;
        public const int ERROR_HARDWARE_F08 = -71;
        public const int ERROR_HARDWARE_F09 = -72;
        public const int ERROR_HARDWARE_F10 = -73;
        public const int ERROR_HARDWARE_F11 = -74;
        public const int ERROR_HARDWARE_F12 = -75;
        public const int ERROR_HARDWARE_F13 = -76;
        public const int ERROR_HARDWARE_F14 = -77;
        public const int ERROR_HARDWARE_F15 = -78;

        /// <summary>
        /// Every import uses StdCall and returns the int status; outputs travel back through the
        /// arguments.
        /// </summary>
        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_GetLibraryVersion(StringBuilder vers);

        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_GetErrorString(StringBuilder errstring, int errcode);

        /// <summary>
        /// A StringBuilder is marshaled as a writable character buffer limited by its capacity, so
        /// it must be created large enough before the call.
        /// </summary>
        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_OpenDevice(int devidx, StringBuilder serial);

        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_CloseDevice(int devidx);

        /// <summary>
        /// mode takes one of the MODE_ values above.
        /// </summary>
        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_Initialize(int devidx, int mode);

        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_GetHardwareInfo(int devidx, StringBuilder model, StringBuilder partno, StringBuilder version);

        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_GetSerialNumber(int devidx, StringBuilder serial);

        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_GetFeatures(int devidx, ref int features);

        /// <summary>
        /// ref parameters pass the address of the caller's variable, so the native call writes
        /// resolution and binsteps straight into it.
        /// </summary>
        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_GetBaseResolution(int devidx, ref double resolution, ref int binsteps);

        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_GetHardwareDebugInfo(int devidx, StringBuilder debuginfo);


        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_Calibrate(int devidx);

        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_SetInputCFD(int devidx, int channel, int level, int zerocross);

        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_SetSyncDiv(int devidx, int div);

        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_SetSyncOffset(int devidx, int syncoffset);

        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_SetStopOverflow(int devidx, int stop_ovfl, uint stopcount);

        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_SetBinning(int devidx, int binning);

        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_SetOffset(int devidx, int offset);

        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_SetMultistopEnable(int devidx, int enable);

        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_ClearHistMem(int devidx, int block);

        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_StartMeas(int devidx, int tacq);

        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_StopMeas(int devidx);

        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_CTCStatus(int devidx, ref int ctcstatus);

        /// <summary>
        /// chcount is marshaled as a pointer to the array's first element and filled by the native
        /// call, so it must hold at least as many elements as the call writes (HISTCHA is 65536).
        /// </summary>
        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_GetHistogram(int devidx, uint[] chcount, int clear);

        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_GetResolution(int devidx, ref double resolution);

        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_GetCountRate(int devidx, int channel, ref int countrate);

        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_GetFlags(int devidx, ref int flags);

        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_GetElapsedMeasTime(int devidx, ref double elapsed);

        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_GetWarnings(int devidx, ref int warnings);

        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_GetWarningsText(int devidx, StringBuilder text, int warnings);


        /// <summary>
        /// Four enable flags, one for each of marker inputs 0 to 3.
        /// </summary>
        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_SetMarkerEnable(int devidx, int en0, int en1, int en2, int en3);

        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_SetMarkerEdges(int devidx, int me0, int me1, int me2, int me3);

        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_SetMarkerHoldoffTime(int devidx, int holdofftime);

        /// <summary>
        /// Reads up to count 32-bit records into buffer and reports how many arrived in nactual;
        /// only the first nactual entries hold new data, so count must not exceed buffer.Length.
        /// </summary>
        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_ReadFiFo(int devidx, uint[] buffer, int count, ref int nactual);

        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_GetRouterVersion(int devidx, StringBuilder model, StringBuilder vers);

        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_GetRoutingChannels(int devidx, ref int rtchannels);

        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_EnableRouting(int devidx, int enable);

        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_SetRoutingChannelOffset(int devidx, int channel, int offset);

        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_SetPHR800Input(int devidx, int channel, int level, int edge);

        [DllImport(PHLib, CallingConvention = CallingConvention.StdCall)]
        public static extern int PH_SetPHR800CFD(int devidx, int channel, int dscrlevel, int zerocross);

        /// <summary>
        /// Returns the library's text for a status code, or an empty string when the lookup itself
        /// fails; the text buffer is allocated with capacity 40.
        /// </summary>
        public static string GetErrorString(int errcode)
        {
            StringBuilder libversion = new StringBuilder(40);
            if (PH_GetErrorString(libversion, errcode) == ERROR_NONE)
            {
                return libversion.ToString();
            }
            return "";
        }
    }
}
