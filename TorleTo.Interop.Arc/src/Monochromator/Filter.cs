/*
 * Drives the filter wheel built into a monochromator through ARC_Instrument_x64.dll, where the
 * monochromator enum alone selects the wheel, unlike the external wheel wrapper that takes a
 * filter enum. Each public method calls one Mono_ native function with its arguments unchanged and
 * returns the native bool, while results and the error code arrive through out parameters. No
 * fields exist, so nothing is cached between calls and no call order is enforced here.
 */
using System.Runtime.InteropServices;

namespace TorleTo.Interop.Arc.Monochromator
{
    /// <summary>
    /// Monochromator filter-wheel control for the ARC_Instrument SDK.
    /// </summary>
    public sealed class Filter
    {
        /// <summary>
        /// Returns are marshalled as one-byte bools, matching the native signatures declared with
        /// I1.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_get_Mono_Filter_Present(int Mono_Enum, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_get_Mono_Filter_Position(int Mono_Enum, out int Position, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_set_Mono_Filter_Position(int Mono_Enum, int Position, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_get_Mono_Filter_Position_ProcessTime(int Mono_Enum, int Position, out int processTime, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_get_Mono_Filter_Min_Pos(int Mono_Enum, out int Position, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_get_Mono_Filter_Max_Pos(int Mono_Enum, out int Position, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_Mono_Filter_Home(int Mono_Enum, out int Error_Code);

        /// <summary>
        /// Presence comes back only through the bool return value, so false can mean either no
        /// wheel or a failed call; errorCode tells them apart.
        /// </summary>
        public bool GetPresent(int monoEnum, out int errorCode)
        {
            return ARC_get_Mono_Filter_Present(monoEnum, out errorCode);
        }

        public bool GetPosition(int monoEnum, out int position, out int errorCode)
        {
            return ARC_get_Mono_Filter_Position(monoEnum, out position, out errorCode);
        }

        /// <summary>
        /// The requested position goes to native code as is; no range check is made in this method.
        /// </summary>
        public bool SetPosition(int monoEnum, int position, out int errorCode)
        {
            return ARC_set_Mono_Filter_Position(monoEnum, position, out errorCode);
        }

        /// <summary>
        /// position is an input naming the target, and processTime is the only value returned for
        /// it.
        /// </summary>
        public bool GetPositionProcessTime(int monoEnum, int position, out int processTime, out int errorCode)
        {
            return ARC_get_Mono_Filter_Position_ProcessTime(monoEnum, position, out processTime, out errorCode);
        }

        public bool GetMinPosition(int monoEnum, out int position, out int errorCode)
        {
            return ARC_get_Mono_Filter_Min_Pos(monoEnum, out position, out errorCode);
        }

        public bool GetMaxPosition(int monoEnum, out int position, out int errorCode)
        {
            return ARC_get_Mono_Filter_Max_Pos(monoEnum, out position, out errorCode);
        }

        /// <summary>
        /// Homing passes only the monochromator enum and returns no position.
        /// </summary>
        public bool Home(int monoEnum, out int errorCode)
        {
            return ARC_Mono_Filter_Home(monoEnum, out errorCode);
        }
    }
}
