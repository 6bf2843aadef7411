/*
 * Forwards external filter wheel requests to ARC_Instrument_x64.dll, one public method per native
 * function, passing the filter enum and any position unchanged. The class has no fields, so any
 * instance can serve any wheel and calls share no state here. Each method returns the native
 * success flag, while the native side fills the out values such as position, process time and
 * error code.
 */
using System.Runtime.InteropServices;

namespace TorleTo.Interop.Arc.ExternalFilterWheel
{
    /// <summary>
    /// External filter wheel control for the ARC_Instrument SDK.
    /// </summary>
    public sealed class FilterWheel
    {
        /// <summary>
        /// Every import here returns a one-byte bool (I1) and writes Error_Code through an out
        /// pointer, so the native signatures must match these declarations.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_get_Filter_Present(int Filter_Enum, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_get_Filter_Position(int Filter_Enum, out int Position, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_set_Filter_Position(int Filter_Enum, int Position, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_get_Filter_Position_ProcessTime(int Filter_Enum, int Position, out int processTime, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_get_Filter_Min_Pos(int Filter_Enum, out int Position, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_get_Filter_Max_Pos(int Filter_Enum, out int Position, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_Filter_Home(int Filter_Enum, out int Error_Code);

        public bool GetPresent(int filterEnum, out int errorCode)
        {
            return ARC_get_Filter_Present(filterEnum, out errorCode);
        }

        public bool GetPosition(int filterEnum, out int position, out int errorCode)
        {
            return ARC_get_Filter_Position(filterEnum, out position, out errorCode);
        }

        /// <summary>
        /// The position is not checked here against GetMinPosition or GetMaxPosition; a caller
        /// wanting a bounded move reads those first.
        /// </summary>
        public bool SetPosition(int filterEnum, int position, out int errorCode)
        {
            return ARC_set_Filter_Position(filterEnum, position, out errorCode);
        }

        /// <summary>
        /// Unlike GetPosition, position is an input here: the native side reports processTime for
        /// that target position.
        /// </summary>
        public bool GetPositionProcessTime(int filterEnum, int position, out int processTime, out int errorCode)
        {
            return ARC_get_Filter_Position_ProcessTime(filterEnum, position, out processTime, out errorCode);
        }

        /// <summary>
        /// GetMinPosition and GetMaxPosition both write through an out parameter named position,
        /// which holds the minimum or the maximum respectively.
        /// </summary>
        public bool GetMinPosition(int filterEnum, out int position, out int errorCode)
        {
            return ARC_get_Filter_Min_Pos(filterEnum, out position, out errorCode);
        }

        public bool GetMaxPosition(int filterEnum, out int position, out int errorCode)
        {
            return ARC_get_Filter_Max_Pos(filterEnum, out position, out errorCode);
        }

        /// <summary>
        /// Home takes only the enum and reports success and an error code, with no position output.
        /// </summary>
        public bool Home(int filterEnum, out int errorCode)
        {
            return ARC_Filter_Home(filterEnum, out errorCode);
        }
    }
}
