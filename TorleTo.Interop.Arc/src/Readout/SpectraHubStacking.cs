/*
 * Wraps two native readout calls from ARC_Instrument_x64.dll: one adds a readout to an instrument
 * given hub and SpectraHub enums, the other looks up a readout's device enum; both return the
 * native success flag.
 */
using System;
using System.Runtime.InteropServices;

namespace TorleTo.Interop.Arc.Readout
{
    /// <summary>
    /// SpectraHub stacking control for the ARC_Instrument SDK.
    /// </summary>
    public sealed class SpectraHubStacking
    {
        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_Add_Readout(int Enum, int Hub_Enum, int SpectraHub_Enum, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_get_Readout_Device_Enum(int NCL_Enum, out int Device_Enum, out int Error_Code);

        public bool AddReadout(int instrumentEnum, int hubEnum, int spectrahubEnum, out int errorCode)
        {
            return ARC_Add_Readout(instrumentEnum, hubEnum, spectrahubEnum, out errorCode);
        }

        /// <summary>
        /// hubEnum is passed as the native NCL_Enum argument, and deviceEnum receives the device
        /// enum the native side reports for it.
        /// </summary>
        public bool GetDeviceEnum(int hubEnum, out int deviceEnum, out int errorCode)
        {
            return ARC_get_Readout_Device_Enum(hubEnum, out deviceEnum, out errorCode);
        }
    }
}
