/*
 * Opens a SpectraHub readout through one of two native entry points. Both take an int port and
 * return an NCL enum value, the same kind of value that Detector's methods take as nclEnum, along
 * with an error code. Open and OpenPort differ only in which extern they call, and the class keeps
 * no state.
 */
using System.Runtime.InteropServices;

namespace TorleTo.Interop.Arc.Readout
{
    public sealed class SpectraHub
    {
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_Open_ReadOut_SpectraHub(
            int Port_Num,
            out int NCL_Enum,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_Open_ReadOut_Port_SpectraHub(
            int Com_Num,
            out int NCL_Enum,
            out int Error_Code);

        public bool Open(int port, out int nclEnum, out int errorCode)
        {
            return ARC_Open_ReadOut_SpectraHub(port, out nclEnum, out errorCode);
        }

        public bool OpenPort(int port, out int nclEnum, out int errorCode)
        {
            return ARC_Open_ReadOut_Port_SpectraHub(port, out nclEnum, out errorCode);
        }
    }
}
