/*
 * Controls the sample wheels of a monochromator through ARC_Instrument_x64.dll, with each call
 * naming the monochromator number and a wheel number. A caller can check GetPresent, read the
 * wheel type as an index or as text, and read the position range from GetMinPosition and
 * GetMaxPosition. It can then move the wheel with SetPosition or Home. Every method passes its
 * arguments through and returns the native success flag and error code, and nothing is cached, so
 * each query goes to the native library.
 */
using System.Security;
using System.Text;
using System.Runtime.InteropServices;

using TorleTo.Interop.Arc.Constants;

namespace TorleTo.Interop.Arc.Monochromator
{
    public sealed class SampleWheel
    {
        #region Imports from ARC_Instrument_x64.dll
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_get_Mono_Sample_Present(int Mono_Enum, int Wheel_Num, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_get_Mono_Sample_Position(int Mono_Enum, int Wheel_Num, out int Position, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_set_Mono_Sample_Position(int Mono_Enum, int Wheel_Num, int Position, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_Mono_Sample_Home(int Mono_Enum, int Wheel_Num, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_get_Mono_Sample_WheelType_Index(int Mono_Enum, int Wheel_Num, out int WheelType, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_set_Mono_Sample_WheelType(int Mono_Enum, int Wheel_Num, int WheelType, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_get_Mono_Sample_Max_Pos(int Mono_Enum, int Wheel_Num, out int Position, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_get_Mono_Sample_Min_Pos(int Mono_Enum, int Wheel_Num, out int Position, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_get_Mono_Sample_WheelType_CharStr(int Mono_Enum, int Wheel_Num, StringBuilder sbWheelType, int sbWheelType_sz, out int Error_Code);
        #endregion

        /// <summary>
        /// The answer is the return value itself, with no out value, so a false result alone does
        /// not separate an absent wheel from a failed call; errorCode is the only other output.
        /// </summary>
        public bool GetPresent(int monoEnum, int wheelNumber, out int errorCode)
        {
            return ARC_get_Mono_Sample_Present(monoEnum, wheelNumber, out errorCode);
        }

        public bool GetPosition(int monoEnum, int wheelNumber, out int position, out int errorCode)
        {
            return ARC_get_Mono_Sample_Position(monoEnum, wheelNumber, out position, out errorCode);
        }

        /// <summary>
        /// position is passed unchanged, and this wrapper does no range check against
        /// GetMinPosition or GetMaxPosition.
        /// </summary>
        public bool SetPosition(int monoEnum, int wheelNumber, int position, out int errorCode)
        {
            return ARC_set_Mono_Sample_Position(monoEnum, wheelNumber, position, out errorCode);
        }

        /// <summary>
        /// Issues the native home command for the given wheel; it takes no position.
        /// </summary>
        public bool Home (int monoEnum, int wheelNumber, out int errorCode)
        {
            return ARC_Mono_Sample_Home(monoEnum, wheelNumber, out errorCode);
        }

        /// <summary>
        /// wheelType receives the type as an int index, the same form SetType takes back;
        /// GetTypeDescription reports the type as text.
        /// </summary>
        public bool GetWheelTypeIndex(int monoEnum, int wheelNumber, out int wheelType, out int errorCode)
        {
            return ARC_get_Mono_Sample_WheelType_Index(monoEnum, wheelNumber, out wheelType, out errorCode);
        }

        public bool SetType(int monoEnum, int wheelNumber, int wheelType, out int errorCode)
        {
            return ARC_set_Mono_Sample_WheelType(monoEnum, wheelNumber, wheelType, out errorCode);
        }

        /// <summary>
        /// Together with GetMinPosition, this gives the bounds a caller can check a position
        /// against before calling SetPosition.
        /// </summary>
        public bool GetMaxPosition(int monoEnum, int wheelNumber, out int position, out int errorCode)
        {
            return ARC_get_Mono_Sample_Max_Pos(monoEnum, wheelNumber, out position, out errorCode);
        }

        public bool GetMinPosition(int monoEnum, int wheelNumber, out int position, out int errorCode)
        {
            return ARC_get_Mono_Sample_Min_Pos(monoEnum, wheelNumber, out position, out errorCode);
        }

        /// <summary>
        /// A null builder yields NoInfoToSend and false without calling native code; otherwise the
        /// builder's Capacity is passed as the buffer length.
        /// </summary>
        public bool GetTypeDescription(int monoEnum, int wheelNumber, StringBuilder wheelType, out int errorCode)
        {
            if (wheelType == null)
            {
                errorCode = (int)ErrorCode.NoInfoToSend;
                return false;
            }
            return ARC_get_Mono_Sample_WheelType_CharStr(monoEnum, wheelNumber, wheelType, wheelType.Capacity, out errorCode);
        }

    }
}
