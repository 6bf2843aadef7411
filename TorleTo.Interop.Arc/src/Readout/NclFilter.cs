/*
 * Drives the filter wheel of an NCL readout unit through ARC_Instrument_x64.dll, with every call
 * keyed by the readout number. SetPresent declares a filter with a minimum and maximum position,
 * and GetMinPosition and GetMaxPosition read bounds from the library. GetPosition, SetPosition and
 * Home report or move the wheel. GetFilterProcessTime returns an int process time for a given
 * position. Each method passes its arguments through unchanged and returns the native success flag
 * with its error code.
 */
using System.Security;
using System.Runtime.InteropServices;
namespace TorleTo.Interop.Arc.Readout
{
    public sealed class NclFilter
    {
        #region Imports from ARC_Instrument_x64.dll
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_get_NCL_Filter_Present(int NCL_Enum, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_set_NCL_Filter_Present(int NCL_Enum, int Min_Filter, int Max_Filter, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_get_NCL_Filter_Position(int NCL_Enum, out int Position, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_get_NCL_Filter_Position_ProcessTime(int NCL_Enum, int Position, out int processTime, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_set_NCL_Filter_Position(int NCL_Enum, int Position, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_get_NCL_Filter_Min_Pos(int NCL_Enum, out int Min_Pos, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_get_NCL_Filter_Max_Pos(int NCL_Enum, out int Max_Pos, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_NCL_Filter_Home(int NCL_Enum, out int Error_Code);
        #endregion

        /// <summary>
        /// Presence is the return value itself, so errorCode is the only way to tell a false answer
        /// from a failed call.
        /// </summary>
        public bool GetPresent(int nclEnum, out int errorCode)
        {
            return ARC_get_NCL_Filter_Present(nclEnum, out errorCode);
        }

        /// <summary>
        /// min and max are passed in that order as the native Min_Filter and Max_Filter arguments,
        /// without any change.
        /// </summary>
        public bool SetPresent(int nclEnum, int min, int max, out int errorCode)
        {
            return ARC_set_NCL_Filter_Present(nclEnum, min, max, out errorCode);
        }

        public bool GetPosition(int nclEnum, out int position, out int errorCode)
        {
            return ARC_get_NCL_Filter_Position(nclEnum, out position, out errorCode);
        }

        /// <summary>
        /// position is the position being asked about, not the current one; processTime comes back
        /// as a plain int, and this wrapper applies no unit or conversion to it.
        /// </summary>
        public bool GetFilterProcessTime(int nclEnum, int position, out int processTime, out int errorCode)
        {
            return ARC_get_NCL_Filter_Position_ProcessTime(nclEnum, position, out processTime, out errorCode);
        }

        /// <summary>
        /// position is passed unchanged; this wrapper does not check it against the bounds from
        /// GetMinPosition and GetMaxPosition.
        /// </summary>
        public bool SetPosition(int nclEnum, int position, out int errorCode)
        {
            return ARC_set_NCL_Filter_Position(nclEnum, position, out errorCode);
        }

        public bool GetMinPosition(int nclEnum, out int minPosition, out int errorCode)
        {
            return ARC_get_NCL_Filter_Min_Pos(nclEnum, out minPosition, out errorCode);
        }

        public bool GetMaxPosition(int nclEnum, out int maxPosition, out int errorCode)
        {
            return ARC_get_NCL_Filter_Max_Pos(nclEnum, out maxPosition, out errorCode);
        }

        public bool Home(int nclEnum, out int errorCode)
        {
            return ARC_NCL_Filter_Home(nclEnum, out errorCode);
        }
    }
}
