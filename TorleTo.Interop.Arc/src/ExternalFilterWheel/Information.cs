/*
 * Wraps the native filter wheel queries in ARC_Instrument_x64.dll as instance methods. Each public
 * method forwards its arguments to one private extern and returns the native result unchanged. The
 * class holds no fields, so any instance behaves the same. Text queries fill a StringBuilder
 * supplied by the caller, which is first grown to PassStringDataSize so that the size handed to
 * native code matches the real buffer. A null builder skips the native call and returns the
 * NoInfoToSend error code instead.
 */
using System.Runtime.InteropServices;
using System.Text;

namespace TorleTo.Interop.Arc.ExternalFilterWheel
{
    public sealed class Information
    {
        /// <summary>
        /// Buffer size, in characters, passed to every native string query in this class; each
        /// builder is grown to at least this capacity before the call.
        /// </summary>
        public const int PassStringDataSize = 256;

        /// <summary>
        /// The I1 return attribute reads the native bool as a single byte; without it, the default
        /// four-byte BOOL marshalling would be used. Every bool-returning import below follows the
        /// same pattern.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_get_Filter_Model_CharStr(
            int Filter_Enum,
            StringBuilder sbModelStr,
            int sbModelStr_sz,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_get_Filter_Serial_CharStr(
            int Filter_Enum,
            StringBuilder SerialStr,
            int SerialStr_sz,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_get_Filter_preOpen_Serial_int32(
            int Filter_Enum,
            out int Serial_int32,
            out int Build);

        /// <summary>
        /// Returns the serial number as the int result itself, with no bool and no error code out
        /// parameter, unlike the preOpen form above.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        private static extern int ARC_get_Filter_Serial_int32(int Filter_Enum, out int Build);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_get_Filter_preOpen_Model_int32(
            int Enum_Num,
            out int Model_int32,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_get_Filter_preOpen_Model_CharStr(
            int Enum_Num,
            StringBuilder sbModelStr,
            int sbModelStr_sz,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_get_Filter_preOpen_COM(
            int Filter_Enum,
            out int COMx,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_get_Filter_COM(
            int Filter_Enum,
            out int COMx,
            out int Error_Code);

        public bool GetModelName(int filterEnum, StringBuilder modelName, out int errorCode)
        {
            // With a null builder the native call is skipped, errorCode is set to the NoInfoToSend
            // value and false is returned, so the caller still gets a definite error code.
            if (modelName == null)
            {
                errorCode = (int)Constants.ErrorCode.NoInfoToSend;
                return false;
            }

            // Example: a builder made with the default capacity of 16 is grown to at least 256
            // here, so the 256 passed on the next line is never larger than the real buffer.
            modelName.EnsureCapacity(PassStringDataSize);
            return ARC_get_Filter_Model_CharStr(filterEnum, modelName, PassStringDataSize, out errorCode);
        }

        public bool GetSerialNumberText(int filterEnum, StringBuilder serialNumber, out int errorCode)
        {
            if (serialNumber == null)
            {
                errorCode = (int)Constants.ErrorCode.NoInfoToSend;
                return false;
            }

            serialNumber.EnsureCapacity(PassStringDataSize);
            return ARC_get_Filter_Serial_CharStr(filterEnum, serialNumber, PassStringDataSize, out errorCode);
        }

        public bool GetPreOpenSerialNumber(int filterEnum, out int serialNumber, out int build)
        {
            return ARC_get_Filter_preOpen_Serial_int32(filterEnum, out serialNumber, out build);
        }

        /// <summary>
        /// The native int is the only result besides build; there is no error code to check.
        /// </summary>
        public int GetSerialNumber(int filterEnum, out int build)
        {
            return ARC_get_Filter_Serial_int32(filterEnum, out build);
        }

        public bool GetPreOpenModelNumber(int enumNumber, out int modelNumber, out int errorCode)
        {
            return ARC_get_Filter_preOpen_Model_int32(enumNumber, out modelNumber, out errorCode);
        }

        public bool GetPreOpenModelName(int enumNumber, StringBuilder modelName, out int errorCode)
        {
            if (modelName == null)
            {
                errorCode = (int)Constants.ErrorCode.NoInfoToSend;
                return false;
            }

            // Uses the same null check and capacity rule as GetModelName, but calls the preOpen
            // entry point and takes enumNumber.
            modelName.EnsureCapacity(PassStringDataSize);
            return ARC_get_Filter_preOpen_Model_CharStr(enumNumber, modelName, PassStringDataSize, out errorCode);
        }

        public bool GetPreOpenCom(int filterEnum, out int port, out int errorCode)
        {
            return ARC_get_Filter_preOpen_COM(filterEnum, out port, out errorCode);
        }

        public bool GetCom(int filterEnum, out int port, out int errorCode)
        {
            return ARC_get_Filter_COM(filterEnum, out port, out errorCode);
        }
    }
}
