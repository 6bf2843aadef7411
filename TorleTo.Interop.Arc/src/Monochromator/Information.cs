/*
 * Reads monochromator properties from ARC_Instrument_x64.dll, either before opening (the preOpen
 * calls, keyed by an enumeration number) or from the int handle of an opened instrument. Numeric
 * getters pass their arguments through and return the native bool. The three text getters fill a
 * caller-supplied StringBuilder and tell the native side its size is PassStringDataSize; those
 * native functions return void, so success is computed from errorCode being zero. The two integer
 * serial-number getters report no error code at all.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace TorleTo.Interop.Arc.Monochromator
{
    public sealed class Information
    {
        #region Private externals

        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_preOpen_COM")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_preOpen_COM(int Mono_Enum, out int COMx, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_preOpen_Model_int32")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_preOpen_Model_int32(int Enum_Num, out int Model_int32, out int Error_Code);

        /// <summary>
        /// No return value here, so the wrappers derive success from Error_Code; CharSet.Ansi
        /// marshals the buffer as single-byte characters.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_preOpen_Model_CharStr", CharSet = CharSet.Ansi)]
        private static extern void ARC_get_Mono_preOpen_Model_CharStr(int Enum_Num, StringBuilder sbModelStr, int sbModelStr_sz, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Model_CharStr", CharSet = CharSet.Ansi)]
        private static extern void ARC_get_Mono_Model_CharStr(int Mono_Enum, StringBuilder sbModelStr, int sbModelStr_sz, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Focallength")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_Focallength(int Mono_Enum, out double Focallength, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_HalfAngle")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_HalfAngle(int Mono_Enum, out double HalfAngle, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_DetectorAngle")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_DetectorAngle(int Mono_Enum, out double DetectorAngle, out int Error_Code);

        /// <summary>
        /// Both the return and the out flag are one-byte bools; the inner MarshalAs keeps
        /// Double_Present from being read as a four-byte BOOL.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Double")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_Double(int Mono_Enum, [MarshalAs(UnmanagedType.U1)] out bool Double_Present, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Double_Subtractive")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_Double_Subtractive(int Mono_Enum, [MarshalAs(UnmanagedType.U1)] out bool Double_Subtractive, out int Error_Code);

        /// <summary>
        /// There is no value output; the bool result and Error_Code are all this call gives back.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Precision")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_Precision(int Mono_Enum, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Backlash_Steps")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_Backlash_Steps(int Mono_Enum, out int Backlash, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Gear_Steps")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_Gear_Steps(int Mono_Enum, out int minor_steps, out int major_steps, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_nmRev_Ratio")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_nmRev_Ratio(int Mono_Enum, out double nmRev_Ratio, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_nmRev")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_nmRev(int Mono_Enum, out double nm, out double Rev, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_COM")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_COM(int Mono_Enum, out int COMx, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Serial_CharStr", CharSet = CharSet.Ansi)]
        private static extern void ARC_get_Mono_Serial_CharStr(int Mono_Enum, StringBuilder sbSerialStr, int sbSerialStr_sz, out int Error_Code);

        /// <summary>
        /// Returns a plain 32-bit int with no error code and no MarshalAs; Build is the second
        /// output.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_Serial_int32")]
        private static extern int ARC_get_Mono_Serial_int32(int Mono_Enum, out int Build);

        /// <summary>
        /// Unlike the other preOpen imports, this one has no Error_Code parameter.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_preOpen_Serial_int32")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_preOpen_Serial_int32(int monoEnum,
              out int Serial_int32,
              out int Build);
        #endregion

        #region Public methods

        public bool GetPreOpenCom(int monoEnum, out int port, out int errorCode)
        {
            return ARC_get_Mono_preOpen_COM(monoEnum, out port, out errorCode);
        }

        public bool GetPreOpenModelNumber(int instrumentEnum, out int modelNumber, out int errorCode)
        {
            return ARC_get_Mono_preOpen_Model_int32(instrumentEnum, out modelNumber, out errorCode);
        }

        /// <summary>
        /// A null buffer sets NoInfoToSend and skips the native call; the shared check at the end
        /// then turns that code into the result.
        /// </summary>
        public bool GetPreOpenModelName(int instrumentEnum, StringBuilder modelName, out int errorCode)
        {
            if (modelName == null)
            {
                errorCode = (int)Constants.ErrorCode.NoInfoToSend;
            }
            else
            {
                // The native side is told the buffer holds PassStringDataSize (256) characters
                // whatever modelName.Capacity is; the marshaler sizes the native buffer from
                // Capacity, so give the StringBuilder at least that capacity.
                ARC_get_Mono_preOpen_Model_CharStr(instrumentEnum, modelName, PassStringDataSize, out errorCode);
            }
            // Success comes only from the code: errorCode 0 gives true, and any other value,
            // including NoInfoToSend from a null buffer when it is non-zero, gives false.
            return errorCode == 0 ? (true) : (false);
        }

        public bool GetModelName(int monoEnum, StringBuilder modelName, out int errorCode)
        {
            if (modelName == null)
            {
                errorCode = (int)Constants.ErrorCode.NoInfoToSend;
            }
            else
            {
                // Same buffer-size rule as the pre-open model getter: modelName needs a capacity
                // of at least PassStringDataSize.
                ARC_get_Mono_Model_CharStr(monoEnum, modelName, PassStringDataSize, out errorCode);
            }
            return errorCode == 0 ? (true) : (false);
        }

        public bool GetFocalLength(int monoEnum, out double focalLength, out int errorCode)
        {
            return ARC_get_Mono_Focallength(monoEnum, out focalLength, out errorCode);
        }

        public bool GetHalfAngle(int monoEnum, out double halfAngle, out int errorCode)
        {
            return ARC_get_Mono_HalfAngle(monoEnum, out halfAngle, out errorCode);
        }

        public bool GetDetectorAngle(int monoEnum, out double detectorAngle, out int errorCode)
        {
            return ARC_get_Mono_DetectorAngle(monoEnum, out detectorAngle, out errorCode);
        }

        /// <summary>
        /// doublePresent carries the native flag; the bool result only says whether the query
        /// itself worked.
        /// </summary>
        public bool GetDoublePresent(int monoEnum, out bool doublePresent, out int errorCode)
        {
            return ARC_get_Mono_Double(monoEnum, out doublePresent, out errorCode);
        }

        public bool GetDoubleSubtractive(int monoEnum, out bool doubleSubtractive, out int errorCode)
        {
            return ARC_get_Mono_Double_Subtractive(monoEnum, out doubleSubtractive, out errorCode);
        }

        /// <summary>
        /// Only errorCode comes back besides the bool result.
        /// </summary>
        public bool GetPrecision(int monoEnum, out int errorCode)
        {
            return ARC_get_Mono_Precision(monoEnum, out errorCode);
        }

        public bool GetBacklashSteps(int monoEnum, out int backlash, out int errorCode)
        {
            return ARC_get_Mono_Backlash_Steps(monoEnum, out backlash, out errorCode);
        }

        /// <summary>
        /// Both step counts come back from one native call, minor first, then major.
        /// </summary>
        public bool GetGearSteps(int monoEnum, out int minorSteps, out int majorSteps, out int errorCode)
        {
            return ARC_get_Mono_Gear_Steps(monoEnum, out minorSteps, out majorSteps, out errorCode);
        }

        public bool GetRevRatioNanometers(int monoEnum, out double revRatio, out int errorCode)
        {
            return ARC_get_Mono_nmRev_Ratio(monoEnum, out revRatio, out errorCode);
        }

        /// <summary>
        /// nm and rev are two separate outputs of one call, while GetRevRatioNanometers yields a
        /// single ratio.
        /// </summary>
        public bool GetRevNanometers(int monoEnum, out double nm, out double rev, out int errorCode)
        {
            return ARC_get_Mono_nmRev(monoEnum, out nm, out rev, out errorCode);
        }

        public bool GetCom(int monoEnum, out int port, out int errorCode)
        {
            return ARC_get_Mono_COM(monoEnum, out port, out errorCode);
        }

        public bool GetSerialNumberText(int monoEnum, StringBuilder serialNumber, out int errorCode)
        {
            if (serialNumber == null)
            {
                errorCode = (int)Constants.ErrorCode.NoInfoToSend;
            }
            else
            {
                // serialNumber needs a capacity of at least PassStringDataSize, because that is
                // the size the native call is given.
                ARC_get_Mono_Serial_CharStr(monoEnum, serialNumber, PassStringDataSize, out errorCode);
            }
            return errorCode == 0 ? (true) : (false);
        }

        /// <summary>
        /// Returns the native int unchanged, with build as a side output; there is no error code,
        /// so the returned value is all the caller has to judge by.
        /// </summary>
        public int GetSerialNumber(int monoEnum, out int build)
        {
            return ARC_get_Mono_Serial_int32(monoEnum, out build);
        }

        /// <summary>
        /// The parameter is named monoEnum but the preOpen entry point is called; success is the
        /// native bool, and no errorCode is reported.
        /// </summary>
        public bool GetPreOpenSerialNumber(int monoEnum, out int serialNumber, out int build)
        {
            return ARC_get_Mono_preOpen_Serial_int32(monoEnum, out serialNumber, out build);
        }
        #endregion


        #region Public constants & enumerations
        /// <summary>
        /// The buffer size passed to every text getter in this class, independent of each
        /// StringBuilder's own capacity.
        /// </summary>
        public const int PassStringDataSize = 256;

        #endregion // Public constants & enumerations
    }
}
