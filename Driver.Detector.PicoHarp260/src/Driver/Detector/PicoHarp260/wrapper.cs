/*
 * Exposes a native time-tagging library to managed code through P/Invoke declarations, plus the
 * constants and enums that callers pass in or test results against. Every import takes a
 * zero-based device index first and returns an int status, which the shown callers treat as
 * success only when it is 0. Results come back through ref parameters, or through StringBuilder
 * and uint array buffers that the caller allocates and the native side fills. GetErrorString wraps
 * the error-text lookup so that a failed lookup or a failed library load becomes a string instead
 * of an exception.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

namespace Driver.Detector.PicoHarp260
{
    public static class wrapper
    {
        const string PHLib = "th260lib64";
        /// <summary>
        /// Every DllImport below binds to this name, so the library is loaded on the first call
        /// into any of them. If the library cannot be found, that call throws DllNotFoundException.
        /// </summary>
        const string TH260Lib = "th260lib64";

        const string TargetLibVersion = "3.2";

        /// <summary>
        /// Device indices run from 0 to MAXDEVNUM - 1, and Driver.GetAvailableDetectors probes
        /// exactly these four slots.
        /// </summary>
        public const int MAXDEVNUM = 4;
        /// <summary>
        /// Status codes can be negative, as this one is, so a failure test must compare with 0
        /// rather than check for positive values, as Driver.Open does with != 0.
        /// </summary>
        public const int TH260_ERROR_DEVICE_OPEN_FAIL = -1;

        public const int MAXLENCODE = 5;
        public const int MAXINPCHAN = 2;
        /// <summary>
        /// These sizes count array entries. A uint buffer of TTREADMAX entries takes 131072 × 4 =
        /// 524288 bytes, and one of MAXHISTLEN entries takes 131072 bytes.
        /// </summary>
        public const int TTREADMAX = 131072;
        public const int MAXHISTLEN = 32768;

        /// <summary>
        /// MeasMode below names these three numbers. No value 1 is defined, so casting 1 to
        /// MeasMode gives an unnamed enum value.
        /// </summary>
        public const int MODE_HIST = 0;
        public const int MODE_T2 = 2;
        public const int MODE_T3 = 3;

        /// <summary>
        /// Each feature value is a single distinct bit, so several can share one int and be tested
        /// with bitwise AND. For example, 0x000A has FEATURE_TTTR and FEATURE_LOWRES set and
        /// FEATURE_MARKERS clear.
        /// </summary>
        public const int FEATURE_DLL = 0x0001;
        public const int FEATURE_TTTR = 0x0002;
        public const int FEATURE_MARKERS = 0x0004;
        public const int FEATURE_LOWRES = 0x0008;
        public const int FEATURE_TRIGOUT = 0x0010;

        public const int HighRes = 0;
        public const int LowRes = 1;

        /// <summary>
        /// These are also single bits tested with AND. Because FLAG_SYSERROR sits at 0x0100, a
        /// flags value of 0x0103 has all three set, and 0x0100 has only FLAG_SYSERROR set.
        /// </summary>
        public const int FLAG_FIFOFULL = 0x0002;
        public const int FLAG_OVERFLOW = 0x0001;
        public const int FLAG_SYSERROR = 0x0100;

        public const int ERROR_NONE = 0;
        public const int ERROR_UNKNOWN = 1;

        /// <summary>
        /// Each enum is built from the int constants above, so (int)MeasMode.T2 equals MODE_T2. The
        /// error enum and the flag enum each name just one value.
        /// </summary>
        public enum PH260_ERROR_CODES { PH260_ERROR_NONE = ERROR_NONE }
        public enum PH260_Flags { PH260_FLAG_FIFOFULL = FLAG_FIFOFULL }
        public enum MeasMode { Histogram = MODE_HIST, T2 = MODE_T2, T3 = MODE_T3 }

        /// <summary>
        /// StdCall must match the native export convention. A mismatch corrupts the stack in a
        /// 32-bit process, while in a 64-bit process the setting is ignored. Driver.Open passes a
        /// default-capacity builder here and reads only the status.
        /// </summary>
        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_GetLibraryVersion(StringBuilder vers);

        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_GetErrorString(StringBuilder errstring, int errcode);

        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_OpenDevice(int devidx, StringBuilder serial);

        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_Initialize(int devidx, int mode);

        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_GetHardwareInfo(int devidx, StringBuilder model, StringBuilder partno, StringBuilder version);

        /// <summary>
        /// A ref int is marshaled as a pointer to a managed int. The native side writes the result
        /// there, and the caller reads it after the call returns.
        /// </summary>
        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_GetNumOfInputChannels(int devidx, ref int nchannels);

        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_SetSyncDiv(int devidx, int div);

        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_SetSyncCFD(int devidx, int level, int zerox);

        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_SetSyncEdgeTrg(int devidx, int level, int edge);

        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_SetSyncChannelOffset(int devidx, int value);

        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_SetInputCFD(int devidx, int channel, int level, int zerox);

        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_SetInputEdgeTrg(int devidx, int channel, int level, int edge);

        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_SetInputChannelOffset(int devidx, int channel, int value);

        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_SetInputChannelEnable(int devidx, int channel, int enable);

        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_SetTimingMode(int devidx, int mode);

        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_SetInputDeadTime(int devidx, int channel, int tdcode);

        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_SetBinning(int devidx, int binning);

        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_SetOffset(int devidx, int offset);

        /// <summary>
        /// The applied length comes back through actuallen because the return value is a status, as
        /// with every other import here.
        /// </summary>
        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_SetHistoLen(int devidx, int lencode, ref int actuallen);

        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_GetResolution(int devidx, ref double resolution);

        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_GetSyncRate(int devidx, ref int syncrate);

        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_GetCountRate(int devidx, int channel, ref int cntrate);

        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_GetWarnings(int devidx, ref int warnings);

        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_GetWarningsText(int devidx, StringBuilder warningstext, int warnings);

        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_SetStopOverflow(int devidx, int stop_ovfl, uint stopcount);

        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_ClearHistMem(int devidx);

        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_StartMeas(int devidx, int tacq);

        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_StopMeas(int devidx);

        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_CTCStatus(int devidx, ref int ctcstatus);

        /// <summary>
        /// chcount is passed as a pointer to the array's first element and filled in place, so the
        /// array must hold at least as many entries as the native side writes.
        /// </summary>
        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_GetHistogram(int devidx, uint[] chcount, int channel, int clear);

        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_GetFlags(int devidx, ref int flags);

        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_CloseDevice(int devidx);



        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_GetFeatures(int devidx, ref int features);

        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_GetBaseResolution(int devidx, ref double resolution, ref int binsteps);

        /// <summary>
        /// buffer must hold at least count entries. nactual reports how many entries were written
        /// in this call.
        /// </summary>
        [DllImport(TH260Lib, CallingConvention = CallingConvention.StdCall)]
        public static extern int TH260_ReadFiFo(int devidx, uint[] buffer, int count, ref int nactual);


        /// <summary>
        /// Converts a status code to text. It returns the native text when the lookup reports
        /// status 0, an empty string when the lookup reports a non-zero status, and "unknown error"
        /// when the call throws, for example because the library cannot be loaded.
        /// </summary>
        public static string GetErrorString(int errcode)
        {
            string result = "";

            try
            {
                // The capacity of 40 characters sets the size of the character buffer handed to
                // the native call.
                StringBuilder s = new StringBuilder(40);
                int retcode = wrapper.TH260_GetErrorString(s, errcode);
                if (retcode == 0)
                    return s.ToString();
            }
            catch (Exception)
            {
                return "unknown error";
            }

            // Reached only when the lookup returned a non-zero status, so the result is still the
            // empty string.
            return result;
        }

    }
}
