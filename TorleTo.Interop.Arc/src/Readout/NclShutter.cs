/*
 * Operates the shutters of an NCL readout unit through ARC_Instrument_x64.dll, each addressed by
 * readout number and shutter number. GetValid tells whether a shutter number applies, GetOpen
 * reports the state, and SetOpen and SetClosed change it. All four pass straight through and
 * return the native result with its error code.
 */
using System.Security;
using System.Runtime.InteropServices;
namespace TorleTo.Interop.Arc.Readout
{
    public sealed class NclShutter
    {
        #region Imports from ARC_Instrument_x64.dll
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_get_NCL_Shutter_Valid(int NCL_Enum, int Shutter_Num, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_get_NCL_Shutter_Open(int NCL_Enum, int Shutter_Num, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_set_NCL_Shutter_Open(int NCL_Enum, int Shutter_Num, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_set_NCL_Shutter_Closed(int NCL_Enum, int Shutter_Num, out int Error_Code);
        #endregion

        public bool GetValid(int nclEnum, int shutterNumber, out int errorCode)
        {
            return ARC_get_NCL_Shutter_Valid(nclEnum, shutterNumber, out errorCode);
        }

        /// <summary>
        /// The open state is the return value itself, so a false result means closed only when the
        /// call did not fail, which errorCode reports.
        /// </summary>
        public bool GetOpen(int nclEnum, int shutterNumber, out int errorCode)
        {
            return ARC_get_NCL_Shutter_Open(nclEnum, shutterNumber, out errorCode);
        }

        /// <summary>
        /// Opening and closing are separate native calls, so there is no single set method that
        /// takes a state.
        /// </summary>
        public bool SetOpen(int nclEnum, int shutterNumber, out int errorCode)
        {
            return ARC_set_NCL_Shutter_Open(nclEnum, shutterNumber, out errorCode);
        }

        public bool SetClosed(int nclEnum, int shutterNumber, out int errorCode)
        {
            return ARC_set_NCL_Shutter_Closed(nclEnum, shutterNumber, out errorCode);
        }

    }
}
