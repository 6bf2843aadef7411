/*
 * Reads and sets the diverter mirrors of a monochromator through ARC_Instrument_x64.dll, each
 * addressed by monochromator number and diverter number. GetDiverterValid tells whether a diverter
 * number applies. The position methods convert between the native integer position and
 * OpticalPortLocation by adding one on read and subtracting one on write.
 * GetDiverterPositionDescription returns the position as text.
 */
using System.Security;
using System.Text;
using System.Runtime.InteropServices;

using TorleTo.SpectralDevices;

namespace TorleTo.Interop.Arc.Monochromator
{
    public sealed class DiverterMirror
    {
        #region Imports from ARC_Instrument_x64.dll
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_get_Mono_Diverter_Valid(int Mono_Enum, int Diverter_Num, out int Error_Code);
        
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_get_Mono_Diverter_Pos(int Mono_Enum, int Diverter_Num, out int Diverter_Pos, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_set_Mono_Diverter_Pos(int Mono_Enum, int Diverter_Num, int Diverter_Pos, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_get_Mono_Diverter_Pos_CharStr(int Mono_Enum, int Diverter_Num, StringBuilder Diverter_PosStr, int Diverter_PosStr_sz, out int Error_Code);
        #endregion


        public bool GetDiverterValid(int monoEnum, int diverterNumber, out int errorCode)
        {
            return ARC_get_Mono_Diverter_Valid(monoEnum, diverterNumber, out errorCode);
        }

        public bool GetDiverterPosition(int monoEnum, int diverterNumber, out OpticalPortLocation diverterPosition, out int errorCode)
        {
            int tempDiverterPosition;
            bool success = ARC_get_Mono_Diverter_Pos(monoEnum, diverterNumber, out tempDiverterPosition, out errorCode);
            // The native value is shifted up by one before the cast, so a native 0 becomes
            // (OpticalPortLocation)1 and a native 1 becomes 2. This runs even when success is
            // false, so diverterPosition is meaningful only after a true return.
            diverterPosition = (OpticalPortLocation)(tempDiverterPosition + 1);
            return success;
        }

        public bool SetDiverterPosition(int monoEnum, int diverterNumber, OpticalPortLocation location, out int errorCode)
        {
            // This reverses the read mapping: a location whose int value is 2 is sent to the
            // native side as 1.
            return ARC_set_Mono_Diverter_Pos(monoEnum, diverterNumber, (int)location - 1, out errorCode);
        }
        public bool GetDiverterPositionDescription(int monoEnum, int diverterNumber, StringBuilder diverterPosition, out int errorCode)
        {
            if (diverterPosition == null)
            {
                errorCode = (int)Constants.ErrorCode.NoInfoToSend;
                return false;
            }
            // Unlike the Information class, this passes the builder's own Capacity as the length
            // the native side is told it may use.
            return ARC_get_Mono_Diverter_Pos_CharStr(monoEnum, diverterNumber, diverterPosition, diverterPosition.Capacity, out errorCode);
        }
    }
}
