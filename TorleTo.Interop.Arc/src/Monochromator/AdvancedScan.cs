/*
 * Wraps the native monochromator scan and jog calls. Each public method passes its arguments
 * straight to one private extern and returns the native bool, with the error code as an out
 * parameter; the class keeps no state. StartScanNanometers pairs with ScanNanometersDone, which
 * reports doneMoving and the current wavelength, so a caller can poll progress. StartJog pairs
 * with StopJog.
 */
using System.Runtime.InteropServices;

namespace TorleTo.Interop.Arc.Monochromator
{
    public sealed class AdvancedScan
    {
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_set_Mono_Scan_Rate_nm_min(
            int Mono_Enum,
            double Scan_Rate,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_get_Mono_Scan_Rate_nm_min(
            int Mono_Enum,
            out double Scan_Rate,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_Mono_Start_Scan_To_nm(
            int Mono_Enum,
            double Wavelength_nm,
            out int Error_Code);

        /// <summary>
        /// Done_Moving is also marshalled as a one-byte bool, matching the I1 return, so the out
        /// flag is read from a single byte.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_Mono_Scan_Done(
            int Mono_Enum,
            [MarshalAs(UnmanagedType.I1)] out bool Done_Moving,
            out double Current_Wavelength_nm,
            out int Error_Code);

        /// <summary>
        /// Both flags are passed as one-byte bools in the order maxRate, then jogUp; swapping the
        /// two arguments changes which flag native code receives.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_Mono_Start_Jog(
            int Mono_Enum,
            [MarshalAs(UnmanagedType.I1)] bool Jog_MaxRate,
            [MarshalAs(UnmanagedType.I1)] bool JogUp,
            out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.I1)]
        private static extern bool ARC_Mono_Stop_Jog(
            int Mono_Enum,
            out int Error_Code);

        public bool SetScanRateMinNanometers(int monoEnum, double scanRate, out int errorCode)
        {
            return ARC_set_Mono_Scan_Rate_nm_min(monoEnum, scanRate, out errorCode);
        }

        public bool GetScanRateNanometers(int monoEnum, out double scanRate, out int errorCode)
        {
            return ARC_get_Mono_Scan_Rate_nm_min(monoEnum, out scanRate, out errorCode);
        }

        public bool StartScanNanometers(int monoEnum, double wavelength, out int errorCode)
        {
            return ARC_Mono_Start_Scan_To_nm(monoEnum, wavelength, out errorCode);
        }

        /// <summary>
        /// The return value is the call's result; doneMoving and currentWavelength carry the scan
        /// progress.
        /// </summary>
        public bool ScanNanometersDone(
            int monoEnum,
            out bool doneMoving,
            out double currentWavelength,
            out int errorCode)
        {
            return ARC_Mono_Scan_Done(monoEnum, out doneMoving, out currentWavelength, out errorCode);
        }

        public bool StartJog(int monoEnum, bool maxRate, bool jogUp, out int errorCode)
        {
            return ARC_Mono_Start_Jog(monoEnum, maxRate, jogUp, out errorCode);
        }

        public bool StopJog(int monoEnum, out int errorCode)
        {
            return ARC_Mono_Stop_Jog(monoEnum, out errorCode);
        }
    }
}
