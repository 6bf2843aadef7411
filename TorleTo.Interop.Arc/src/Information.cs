/*
 * Reads identity details of ARC instruments, namely serial number, model and COM port, through
 * ARC_Instrument_x64.dll. The preOpen methods take the number of an instrument not yet opened, and
 * the others take the number of an opened one. Text results are written into a StringBuilder the
 * caller supplies. Numeric results come either through out values with a boolean success flag or,
 * for GetSerialNumber and GetModelNumber, as the return value itself.
 */
using System;
using System.Security;
using System.Text;
using System.Runtime.InteropServices;

using TorleTo.Interop.Arc.Constants;

namespace TorleTo.Interop.Arc
{
    public sealed class Information
    {
        #region Consts
        /// <summary>
        /// Buffer length, in characters, that this class tells the native side for every
        /// StringBuilder it passes.
        /// </summary>
        public const int PassStringDataSize = 256;
        #endregion

        #region Imports from ARC_Instrument_x64.dll
        /// <summary>
        /// The StringBuilder is marshaled as an output buffer that the native code fills, and the
        /// size argument after it is the length the native code is told it may use.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_get_Enum_Serial(int Enum, StringBuilder sbSerial_Str, int sbSerial_Str_sz, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        static extern int ARC_get_Enum_Serial_int32(int Enum, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_get_Enum_preOpen_Serial_int32(int Enum, out int Serial_int32, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_get_Enum_preOpen_Model(int Enum, StringBuilder sbModel_Str, int sbModel_Str_sz, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_get_Enum_preOpen_Model_int32(int Enum, out int Model_int32, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_get_Enum_preOpen_COM(int Enum, out int COMx, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_get_Enum_Model(int Enum, StringBuilder sbModel_Str, int sbModel_Str_sz, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        static extern int ARC_get_Enum_Model_int32(int Enum, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_get_Enum_COM(int Enum, out int COMx, out int Error_Code);
        #endregion

        #region Methods
        //Common
        public bool GetSerialNumberText(int instrumentEnum, StringBuilder serialNumber, out int errorCode)
        {
            // A null buffer is caught here, before the native call, and is reported as
            // NoInfoToSend with a false result.
            if (serialNumber == null)
            {
                errorCode = (int)ErrorCode.NoInfoToSend;
                return false;
            }
            // The length passed is PassStringDataSize, not serialNumber.Capacity, so the native
            // side is told 256 characters whatever capacity the builder was created with.
            return ARC_get_Enum_Serial(instrumentEnum, serialNumber, PassStringDataSize, out errorCode);
        }

        /// <summary>
        /// Unlike the boolean wrappers, this returns the serial number itself, so a failed call can
        /// be told apart from a real number only through errorCode.
        /// </summary>
        public int GetSerialNumber(int instrumentEnum, out int errorCode)
        {
            return ARC_get_Enum_Serial_int32(instrumentEnum, out errorCode);
        }

        /// <summary>
        /// Reads the serial number as an int by the pre-open number, with success given as the
        /// return value.
        /// </summary>
        public bool GetPreOpenSerialNumber(int instrumentEnum, out int serialNumber, out int errorCode)
        {
            return ARC_get_Enum_preOpen_Serial_int32(instrumentEnum, out serialNumber, out errorCode);
        }

        public bool GetPreOpenModelName(int instrumentEnum, StringBuilder modelName, out int errorCode)
        {
            if (modelName == null)
            {
                errorCode = (int)ErrorCode.NoInfoToSend;
                return false;
            }
            return ARC_get_Enum_preOpen_Model(instrumentEnum, modelName, PassStringDataSize, out errorCode);
        }

        public bool GetPreOpenModelNumber(int instrumentEnum, out int modelNumber, out int errorCode)
        {
            return ARC_get_Enum_preOpen_Model_int32(instrumentEnum, out modelNumber, out errorCode);
        }

        public bool GetPreOpenCom(int instrumentEnum, out int port, out int errorCode)
        {
            return ARC_get_Enum_preOpen_COM(instrumentEnum, out port, out errorCode);
        }

        public bool GetModelName(int instrumentEnum, StringBuilder modelName, out int errorCode)
        {
            if (modelName == null)
            {
                errorCode = (int)ErrorCode.NoInfoToSend;
                return false;
            }
            return ARC_get_Enum_Model(instrumentEnum, modelName, PassStringDataSize, out errorCode);
        }

        /// <summary>
        /// Returns the model number itself; as with GetSerialNumber, errorCode is the only sign of
        /// whether the value is valid.
        /// </summary>
        public int GetModelNumber(int instrumentEnum, out int errorCode)
        {
            return ARC_get_Enum_Model_int32(instrumentEnum, out errorCode);
        }

        /// <summary>
        /// port receives the COM port number of an opened instrument; GetPreOpenCom reports the
        /// same detail before opening.
        /// </summary>
        public bool GetCom(int instrumentEnum, out int port, out int errorCode)
        {
            return ARC_get_Enum_COM(instrumentEnum, out port, out errorCode);
        }
        #endregion
    }
}
