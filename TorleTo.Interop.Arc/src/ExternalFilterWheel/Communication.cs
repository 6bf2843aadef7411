/*
 * Wraps the filter-wheel entry points of ARC_Instrument_x64.dll in instance methods that pass
 * their arguments straight through and return the native boolean result and error code. Open,
 * OpenPort and OpenSerial each find a filter wheel by a different key and yield a filterEnum
 * number. ValidEnum can check that number, and Close hands a number back to the library's general
 * close call. No state is kept here, so callers must track which numbers are open.
 */
using System;
using System.Security;
using System.Runtime.InteropServices;
namespace TorleTo.Interop.Arc.ExternalFilterWheel
{
    public sealed class Communication
    {
        #region Imports from ARC_Instrument_x64.dll
        /// <summary>
        /// Each import marks its return as UnmanagedType.U1, so the native result is read as a
        /// one-byte boolean rather than the default four-byte Win32 BOOL.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_Open_Filter(int Enum_Num, out int Filter_Enum, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_Open_Filter_Port(int Com_Num, out int Filter_Enum, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_Open_Filter_Serial(int Serial_Num, out int Filter_Enum, out int Model, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_Valid_Filter_Enum(int Filter_Enum, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_get_Filter_preOpen_Valid(int Enum_Num, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_Close_Enum(int Enum, out int Error_Code);
        #endregion

        public bool Open(int instrumentEnum, out int filterEnum, out int errorCode)
        {
            return ARC_Open_Filter(instrumentEnum, out filterEnum, out errorCode);
        }

        public bool OpenPort(int comNumber, out int filterEnum, out int errorCode)
        {
            return ARC_Open_Filter_Port(comNumber, out filterEnum, out errorCode);
        }

        /// <summary>
        /// Besides filterEnum, this overload also reports the instrument's model as an int out
        /// value.
        /// </summary>
        public bool OpenSerial(int serialNumber, out int filterEnum, out int model, out int errorCode)
        {
            return ARC_Open_Filter_Serial(serialNumber, out filterEnum, out model, out errorCode);
        }

        public bool ValidEnum(int filterEnum, out int errorCode)
        {
            return ARC_Valid_Filter_Enum(filterEnum, out errorCode);
        }

        public bool GetPreOpenValid(int enumNumber, out int errorCode)
        {
            return ARC_get_Filter_preOpen_Valid(enumNumber, out errorCode);
        }

        public bool Close(int instrumentEnum, out int errorCode)
        {
            return ARC_Close_Enum(instrumentEnum, out errorCode);
        }
    }
}
