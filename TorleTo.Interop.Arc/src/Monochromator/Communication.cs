/*
 * Wraps the native monochromator connection calls of ARC_Instrument_x64.dll as instance methods
 * that pass every argument through unchanged and keep no state. The three open calls each return
 * success as a bool and write an int through monoEnum; ValidEnum and ValidV6 take that kind of
 * value to check it. GetPreOpenValid works on an enumeration number before anything is opened.
 * Close releases whatever int it is given, so the caller keeps track of each opened value until it
 * closes it.
 */
using System;
using System.Runtime.InteropServices;

namespace TorleTo.Interop.Arc.Monochromator
{
    /// <summary>
    /// Open, validate and close a given monochromator or equivalent
    /// </summary>
    public sealed class Communication
    {
        #region Private externals

        /// <summary>
        /// U1 marshals the return as a one-byte bool; without it the marshaler would read a
        /// four-byte Win32 BOOL from the native side.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_Open_Mono")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_Open_Mono(int Enum_Num, out int Mono_Enum, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_Open_Mono_Port")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_Open_Mono_Port(int Com_Num, out int Mono_Enum, out int Error_Code);

        /// <summary>
        /// Besides the handle, opening by serial number also writes an int through Model in the
        /// same call.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_Open_Mono_Serial")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_Open_Mono_Serial(int Serial_Num, 
            out int Mono_Enum,
            out int Model,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_Valid_Mono_Enum")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_Valid_Mono_Enum(int Mono_Enum, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_Valid_v6_Mono_Enum")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_Valid_v6_Mono_Enum(int Mono_Enum, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_get_Mono_preOpen_Valid")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_preOpen_Valid(int Enum_Num, out int Error_Code);

        /// <summary>
        /// The entry point's name is not monochromator-specific; it receives whatever int Close is
        /// given.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll", EntryPoint = "ARC_Close_Enum")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_Close_Enum(int Enum, out int Error_Code);
        #endregion

        #region Public methods

        public bool Open(int instrumentEnum, out int monoEnum, out int errorCode)
        {
            return ARC_Open_Mono(instrumentEnum, out monoEnum, out errorCode);
        }

        public bool OpenPort(int comNumber, out int monoEnum, out int errorCode)
        {
            return ARC_Open_Mono_Port(comNumber, out monoEnum, out errorCode);
        }

        /// <summary>
        /// Success is the native bool; monoEnum, model and errorCode are whatever the native call
        /// wrote.
        /// </summary>
        public bool OpenSerial(int serialNumber, out int monoEnum, out int model, out int errorCode)
        {
            return ARC_Open_Mono_Serial(serialNumber, out monoEnum, out model, out errorCode);
        }

        public bool ValidEnum(int monoEnum, out int errorCode)
        {
            return ARC_Valid_Mono_Enum(monoEnum, out errorCode);
        }

        public bool ValidV6(int monoEnum, out int errorCode)
        {
            return ARC_Valid_v6_Mono_Enum(monoEnum, out errorCode);
        }
        
        public bool GetPreOpenValid(int instrumentEnum, out int errorCode)
        {
            return ARC_get_Mono_preOpen_Valid(instrumentEnum, out errorCode);
        }

        /// <summary>
        /// The argument goes to ARC_Close_Enum as is, so pass the same int that an open call wrote
        /// out.
        /// </summary>
        public bool Close(int instrumentEnum, out int errorCode)
        {
           return ARC_Close_Enum(instrumentEnum, out errorCode);
        }

        #endregion
    }
}
