/*
 * Reads serial, port and model details of a readout unit from ARC_Instrument_x64.dll, both for an
 * opened unit and before opening through the preOpen calls. Each text getter first rejects a null
 * StringBuilder by setting NoInfoToSend and returning false at once, then passes
 * PassStringDataSize as the buffer size and returns the native bool. The other getters pass their
 * arguments straight through. The two integer serial-number getters report no error code.
 */
using System.Text;
using System.Runtime.InteropServices;

namespace TorleTo.Interop.Arc.Readout
{
    public sealed class Information
    {
        #region Private externals

        /// <summary>
        /// The native call returns its own one-byte bool, so unlike the monochromator text getters,
        /// success does not have to be derived from Error_Code.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_ReadOut_Serial_CharStr", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_ReadOut_Serial_CharStr(int NCL_Enum, 
                                                                    StringBuilder sbSerialStr, 
                                                                    int sbSerialStr_sz, 
                                                                    out int Error_Code);

        /// <summary>
        /// Plain int return with no error code; Build is the only other output.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_ReadOut_Serial_int32")]
        private static extern int ARC_get_ReadOut_Serial_int32(int ReadOut_Enum, out int Build);

        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_ReadOut_preOpen_Serial_int32")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_ReadOut_preOpen_Serial_int32(int ReadOut_Enum, out int Serial_int32, out int Build);

        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_ReadOut_COM")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_ReadOut_COM(int Inst_Enum, out int COMx, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_ReadOut_preOpen_COM")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_ReadOut_preOpen_COM(int Inst_Enum, out int COMx, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_ReadOut_Model_CharStr", CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_ReadOut_Model_CharStr(
                                    int NCL_Enum, 
                                    StringBuilder sbModelStr, 
                                    int sbModelStr_sz, out int Error_Code);

        /// <summary>
        /// No CharSet is set, so the DllImport default applies, and that default marshals the
        /// StringBuilder as ANSI like the other text imports.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_ReadOut_preOpen_Model_CharStr")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_ReadOut_preOpen_Model_CharStr(
                                    int NCL_Enum, 
                                    StringBuilder sbModelStr, 
                                    int ModelStr_sz, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_ReadOut_preOpen_Model_int32")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_ReadOut_preOpen_Model_int32(
                                    int NCL_Enum, 
                                    out int Model_Int32, 
                                    out int Error_Code);

        #endregion // Private externals

        #region Public methods

        public bool GetSerialNumberText(int nclEnum, System.Text.StringBuilder serialNumber, out int errorCode)
        {
            if (serialNumber == null)
            {
                errorCode = (int)Constants.ErrorCode.NoInfoToSend;
                // Returning here keeps a null buffer from reaching the native call; the caller
                // sees false together with NoInfoToSend.
                return false;
            }
            // The size argument is PassStringDataSize (256), not serialNumber.Capacity, so the
            // StringBuilder needs at least that capacity.
            return ARC_get_ReadOut_Serial_CharStr(nclEnum, serialNumber, PassStringDataSize, out errorCode);
        }

        public int GetSerialNumber(int readoutEnum, out int build)
        {
            // The native int is returned as is; with no error code, a failed read cannot be told
            // apart by this signature alone.
            return ARC_get_ReadOut_Serial_int32(readoutEnum, out build);
        }

        public bool GetPreOpenSerialNumber(int readoutEnum, out int serialNumber, out int build)
        {
            // Success is the native bool; there is no errorCode, only serialNumber and build.
            return ARC_get_ReadOut_preOpen_Serial_int32(readoutEnum, out serialNumber, out build);
        }

        public bool GetCom(int instrumentEnum, out int port, out int errorCode)
        {
           // COM port of an opened unit; GetPreOpenCom gives the same kind of value before
           // opening.
           return ARC_get_ReadOut_COM(instrumentEnum, out port, out errorCode);
        }

        public bool GetPreOpenCom(int instrumentEnum, out int port, out int errorCode)
        {
            return ARC_get_ReadOut_preOpen_COM(instrumentEnum, out port, out errorCode);
        }

        public bool GetModelName(int nclEnum, System.Text.StringBuilder modelName, out int errorCode)
        {
            if (modelName == null)
            {
                errorCode = (int)Constants.ErrorCode.NoInfoToSend;
                // Same early exit as the serial getter: false with NoInfoToSend, and the native
                // call is skipped.
                return false;
            }
            return ARC_get_ReadOut_Model_CharStr(nclEnum, modelName, PassStringDataSize, out errorCode);
        }

        public bool GetPreOpenModelName(int nclEnum, System.Text.StringBuilder modelName, out int errorCode)
        {
            if (modelName == null)
            {
                errorCode = (int)Constants.ErrorCode.NoInfoToSend;
                return false;
            }
            // modelName must also hold PassStringDataSize characters, since that is the size the
            // native side is told.
            return ARC_get_ReadOut_preOpen_Model_CharStr(nclEnum, modelName, PassStringDataSize, out errorCode);
        }

        public bool GetPreOpenModelNumber(int nclEnum, out int modelNumber, out int errorCode)
        {
            // The model comes back as an int instead of the text that GetPreOpenModelName
            // produces.
            return ARC_get_ReadOut_preOpen_Model_int32(nclEnum, out modelNumber, out errorCode);
        }


        #endregion

        #region Public constants & enumerations
        /// <summary>
        /// The buffer size given to every text getter in this class; keep it no larger than the
        /// capacity callers give their StringBuilder.
        /// </summary>
        public const int PassStringDataSize = 256;

        #endregion // Public constants & enumerations
    }
}
