/*
 * Exposes three maintenance commands for an opened monochromator: reset, restore factory settings
 * and save factory settings. Each is a direct pass-through to ARC_Instrument_x64.dll that returns
 * the native success flag and error code.
 */
using System.Security;
using System.Runtime.InteropServices;

namespace TorleTo.Interop.Arc.Monochromator
{
    public sealed class Advanced
    {
        #region Imports from ARC_Instrument_x64.dll
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_Mono_Reset(int Mono_Enum, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_Mono_Restore_Factory_Settings(int Mono_Enum, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        static extern bool ARC_Mono_Save_Factory_Settings(int Mono_Enum, int password, out int Error_Code);
        #endregion

        /// <summary>
        /// monoEnum is the monochromator number, the same kind of value the other Monochromator
        /// classes take.
        /// </summary>
        public bool Reset(int monoEnum, out int errorCode)
        {
            return ARC_Mono_Reset(monoEnum, out errorCode);
        }

        public bool RestoreFactorySettings(int monoEnum, out int errorCode)
        {
            return ARC_Mono_Restore_Factory_Settings(monoEnum, out errorCode);
        }

        /// <summary>
        /// password is passed to the native call unchanged; this wrapper does not check it.
        /// </summary>
        public bool SaveFactorySettings(int monoEnum, int password, out int errorCode)
        {
            return ARC_Mono_Save_Factory_Settings(monoEnum, password, out errorCode);
        }
    }
}
