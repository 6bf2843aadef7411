/*
 * Exposes two native calls of ARC_Instrument_x64.dll as instance methods that pass an instrument
 * enum through unchanged and return the native success flag with its error code; the class keeps
 * no state.
 */
using System;
using System.Runtime.InteropServices;

namespace TorleTo.Interop.Arc
{
    /// <summary>
    /// Core communication control for the ARC_Instrument SDK.
    /// </summary>
    public sealed class Communication
    {
        /// <summary>
        /// I1 marshals the return as a one-byte bool rather than the default four-byte Win32 BOOL.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_Close_Enum(int Enum, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_Valid_Enum(int Enum, out int Error_Code);

        public bool Close(int instrumentEnum, out int errorCode)
        {
            return ARC_Close_Enum(instrumentEnum, out errorCode);
        }

        public bool ValidEnum(int instrumentEnum, out int errorCode)
        {
            return ARC_Valid_Enum(instrumentEnum, out errorCode);
        }
    }
}
