using System.Runtime.InteropServices;
using global::System;

namespace TorleTo.Interop.Arc.Monochromator
{
    /// <summary>
    /// Each instance holds no state and every method forwards straight to the native instrument
    /// library, so one instance can serve any number of monochromators, selected per call by
    /// monoEnum.
    /// </summary>
    public sealed class AdvancedGrating
    {
        /// <summary>
        /// The return is marshalled as a one-byte bool, matching a native single-byte boolean; the
        /// default four-byte Win32 BOOL would read bytes the native side never set and could report
        /// success wrongly. Every import in this class follows the same pattern.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_Init_Grating([In] [MarshalAs(UnmanagedType.I4)] int Mono_Enum, [Out] [MarshalAs(UnmanagedType.I4)] out int Init_Grating, [Out] [MarshalAs(UnmanagedType.I4)] out int Error_Code);
        /// <summary>
        /// The error code is an out parameter on every import, so callers always receive a value,
        /// even when the call reports failure; read it only after checking the returned bool.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_set_Mono_Init_Grating([In] [MarshalAs(UnmanagedType.I4)] int Mono_Enum, [In] [MarshalAs(UnmanagedType.I4)] int Init_Grating, [Out] [MarshalAs(UnmanagedType.I4)] out int Error_Code);
        /// <summary>
        /// Wavelength is marshalled as an eight-byte double (R8) in nanometers; a float on either
        /// side would shift every value passed.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_Init_Wave_nm([In] [MarshalAs(UnmanagedType.I4)] int Mono_Enum, [Out] [MarshalAs(UnmanagedType.R8)] out double Init_Wave, [Out] [MarshalAs(UnmanagedType.I4)] out int Error_Code);
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_set_Mono_Init_Wave_nm([In] [MarshalAs(UnmanagedType.I4)] int Mono_Enum, [In] [MarshalAs(UnmanagedType.R8)] double Init_Wave, [Out] [MarshalAs(UnmanagedType.I4)] out int Error_Code);
        /// <summary>
        /// The scan-rate pair is still imported so the public wrappers keep their signatures; any
        /// value read or written here has no effect on the instrument, as noted on the wrappers.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_Init_ScanRate_nm([In] [MarshalAs(UnmanagedType.I4)] int Mono_Enum, [Out] [MarshalAs(UnmanagedType.R8)] out double Init_ScanRate, [Out] [MarshalAs(UnmanagedType.I4)] out int Error_Code);
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_set_Mono_Init_ScanRate_nm([In] [MarshalAs(UnmanagedType.I4)] int Mono_Enum, [In] [MarshalAs(UnmanagedType.R8)] double Init_ScanRate, [Out] [MarshalAs(UnmanagedType.I4)] out int Error_Code);
        /// <summary>
        /// Offset and Gadjust are whole integer steps, not wavelengths, so callers converting from
        /// nanometers must round before passing them in.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_Grating_Offset([In] [MarshalAs(UnmanagedType.I4)] int Mono_Enum, [In] [MarshalAs(UnmanagedType.I4)] int Grating, [Out] [MarshalAs(UnmanagedType.I4)] out int Offset, [Out] [MarshalAs(UnmanagedType.I4)] out int Error_Code);
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_set_Mono_Grating_Offset([In] [MarshalAs(UnmanagedType.I4)] int Mono_Enum, [In] [MarshalAs(UnmanagedType.I4)] int Grating, [In] [MarshalAs(UnmanagedType.I4)] int Offset, [Out] [MarshalAs(UnmanagedType.I4)] out int Error_Code);
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_Grating_Gadjust([In] [MarshalAs(UnmanagedType.I4)] int Mono_Enum, [In] [MarshalAs(UnmanagedType.I4)] int Grating, [Out] [MarshalAs(UnmanagedType.I4)] out int Gadjust, [Out] [MarshalAs(UnmanagedType.I4)] out int Error_Code);
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_set_Mono_Grating_Gadjust([In] [MarshalAs(UnmanagedType.I4)] int Mono_Enum, [In] [MarshalAs(UnmanagedType.I4)] int Grating, [In] [MarshalAs(UnmanagedType.I4)] int Gadjust, [Out] [MarshalAs(UnmanagedType.I4)] out int Error_Code);
        /// <summary>
        /// Both calculation imports only compute a value and hand it back; nothing is written to
        /// the instrument until the result is passed to the matching setter.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_Mono_Grating_Calc_Gadjust([In] [MarshalAs(UnmanagedType.I4)] int Mono_Enum, [In] [MarshalAs(UnmanagedType.I4)] int Grating, [In] [MarshalAs(UnmanagedType.R8)] double Wave, [In] [MarshalAs(UnmanagedType.R8)] double RefWave, [Out] [MarshalAs(UnmanagedType.I4)] out int newGadjust, [Out] [MarshalAs(UnmanagedType.I4)] out int Error_Code);
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_Mono_Grating_Calc_Offset([In] [MarshalAs(UnmanagedType.I4)] int Mono_Enum, [In] [MarshalAs(UnmanagedType.I4)] int Grating, [In] [MarshalAs(UnmanagedType.R8)] double Wave, [In] [MarshalAs(UnmanagedType.R8)] double RefWave, [Out] [MarshalAs(UnmanagedType.I4)] out int newOffset, [Out] [MarshalAs(UnmanagedType.I4)] out int Error_Code);
        /// <summary>
        /// Reboot is marshalled as a one-byte bool, so true and false reach the native side as 1
        /// and 0.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_Mono_Grating_UnInstall([In] [MarshalAs(UnmanagedType.I4)] int Mono_Enum, [In] [MarshalAs(UnmanagedType.I4)] int Grating, [In] [MarshalAs(UnmanagedType.U1)] bool Reboot, [Out] [MarshalAs(UnmanagedType.I4)] out int Error_Code);
        /// <summary>
        /// The blaze text is passed as an ANSI, null-terminated string (LPStr), followed by its
        /// length as a separate argument; the two must describe the same string. The four blaze
        /// flags and Mirror each go across as single bytes.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_Mono_Grating_Install_CharStr([In] [MarshalAs(UnmanagedType.I4)] int Mono_Enum, [In] [MarshalAs(UnmanagedType.I4)] int Grating, [In] [MarshalAs(UnmanagedType.I4)] int Density, [In] [MarshalAs(UnmanagedType.LPStr)] global::System.String sbBlaze, [In] [MarshalAs(UnmanagedType.I4)] int sbBlaze_sz, [In] [MarshalAs(UnmanagedType.U1)] bool NMBlaze, [In] [MarshalAs(UnmanagedType.U1)] bool umBlaze, [In] [MarshalAs(UnmanagedType.U1)] bool HOLBlaze, [In] [MarshalAs(UnmanagedType.U1)] bool MIRROR, [In] [MarshalAs(UnmanagedType.U1)] bool Reboot, [Out] [MarshalAs(UnmanagedType.I4)] out int Error_Code);

        /// <summary>
        /// Gets the initial grating as an integer specifying the grating family.
        /// </summary>
        /// <param name="monoEnum">Mono enum</param>
        /// <param name="initialGrating">Initial grating</param>
        /// <param name="errorCode">Error code</param>
        /// <returns>True for success, false for failure</returns>
        public bool GetInitialGrating(int monoEnum, out int initialGrating, out int errorCode)
        {
            // Pass-through: the returned bool and errorCode come unchanged from the native call.
            return ARC_get_Mono_Init_Grating(monoEnum, out initialGrating, out errorCode);
        }

        /// <summary>
        /// Sets the initial grating as an integer specifying the grating family.
        /// </summary>
        /// <param name="monoEnum">Mono enum</param>
        /// <param name="initialGrating">Initial grating</param>
        /// <param name="errorCode">Error code</param>
        /// <returns>True for success, false for failure</returns>
        public bool SetInitialGrating(int monoEnum, int initialGrating, out int errorCode)
        {
            return ARC_set_Mono_Init_Grating(monoEnum, initialGrating, out errorCode);
        }

        /// <summary>
        /// Gets the initial wavelength in nanometers, typically shown on the monochromator display on power-up.
        /// </summary>
        /// <param name="monoEnum">Mono enum</param>
        /// <param name="initialWave">Initial wavelength</param>
        /// <param name="errorCode">Error code</param>
        /// <returns>True for success, false for failure</returns>
        public bool GetInitialWaveNanometers(int monoEnum, out double initialWave, out int errorCode)
        {
            return ARC_get_Mono_Init_Wave_nm(monoEnum, out initialWave, out errorCode);
        }

        /// <summary>
        /// Sets the initial wavelength in nanometers, typically shown on the monochromator display on power-up.
        /// </summary>
        /// <param name="monoEnum">Mono enum</param>
        /// <param name="initialWave">Initial wavelength</param>
        /// <param name="errorCode">Error code</param>
        /// <returns>True for success, false for failure</returns>
        public bool SetInitialWaveNanometers(int monoEnum, double initialWave, out int errorCode)
        {
            // No range check is done here; any wavelength, including zero or negative, is handed
            // to the native library to accept or reject.
            return ARC_set_Mono_Init_Wave_nm(monoEnum, initialWave, out errorCode);
        }

        /// <summary>
        /// Not supported, only for backwards compatability.
        /// </summary>
        /// <param name="monoEnum">Mono enum</param>
        /// <param name="initialScanRate">Initial scan rate</param>
        /// <param name="errorCode">Error code</param>
        /// <returns>True for success, false for failure</returns>
        public bool GetInitialScanRateNanometers(int monoEnum, out double initialScanRate, out int errorCode)
        {
            // Kept only so existing callers still compile; any value returned says nothing about
            // the instrument.
            return ARC_get_Mono_Init_ScanRate_nm(monoEnum, out initialScanRate, out errorCode);
        }

        /// <summary>
        /// Not supported, only for backwards compatability.
        /// </summary>
        /// <param name="monoEnum">Mono enum</param>
        /// <param name="initialScanRate">Initial scan rate</param>
        /// <param name="errorCode">Error code</param>
        /// <returns>True for success, false for failure</returns>
        public bool SetInitialScanRate(int monoEnum, double initialScanRate, out int errorCode)
        {
            // The wrapper name drops the "Nanometers" suffix used by the getter, but both refer to
            // the same native setting.
            return ARC_set_Mono_Init_ScanRate_nm(monoEnum, initialScanRate, out errorCode);
        }

        /// <summary>
        /// Gets the offset relative to the grating center position of the described grating.
        /// </summary>
        /// <param name="monoEnum">Mono enum</param>
        /// <param name="grating">Grating</param>
        /// <param name="offset">Offset</param>
        /// <param name="errorCode">Error code</param>
        /// <returns>True for success, false for failure</returns>
        public bool GetGratingOffset(int monoEnum, int grating, out int offset, out int errorCode)
        {
            // The grating index is passed through without a bounds check; an index that is not
            // installed is reported through the return value and errorCode.
            return ARC_get_Mono_Grating_Offset(monoEnum, grating, out offset, out errorCode);
        }

        /// <summary>
        /// Sets the offset relative to the grating center position of the described grating.
        /// </summary>
        /// <param name="monoEnum">Mono enum</param>
        /// <param name="grating">Grating</param>
        /// <param name="offset">Offset</param>
        /// <param name="errorCode">Error code</param>
        /// <returns>True for success, false for failure</returns>
        public bool SetGratingOffset(int monoEnum, int grating, int offset, out int errorCode)
        {
            // Writing an offset also changes the adjusted center position read by
            // GetGratingGadjust, since that value is built from the offset.
            return ARC_set_Mono_Grating_Offset(monoEnum, grating, offset, out errorCode);
        }

        /// <summary>
        /// Gets the adjusted grating center position for a described grating which is essentially made up of its offset plus the base grating center position.
        /// </summary>
        /// <param name="monoEnum">Mono enum</param>
        /// <param name="grating">Grating</param>
        /// <param name="gadjust">Adjust</param>
        /// <param name="errorCode">Error code</param>
        /// <returns>True for success, false for failure</returns>
        public bool GetGratingGadjust(int monoEnum, int grating, out int gadjust, out int errorCode)
        {
            return ARC_get_Mono_Grating_Gadjust(monoEnum, grating, out gadjust, out errorCode);
        }

        /// <summary>
        /// Sets the adjusted grating center position for a described grating which is essentially made up of its offset plus the base grating center position.
        /// </summary>
        /// <param name="monoEnum">Mono enum</param>
        /// <param name="grating">Grating</param>
        /// <param name="gadjust">Adjust</param>
        /// <param name="errorCode">Error code</param>
        /// <returns>True for success, false for failure</returns>
        public bool SetGratingGadjust(int monoEnum, int grating, int gadjust, out int errorCode)
        {
            // Gadjust and Offset describe the same center position, so setting one after the other
            // lets the later write decide the result.
            return ARC_set_Mono_Grating_Gadjust(monoEnum, grating, gadjust, out errorCode);
        }

        /// <summary>
        /// Calculates what the grating Gadjust would need to be so that the grating would be at a certain wavelength (Wave) at another wavelength (RefWave).
        /// If the spectrometer is correctly calibrated, the newGadjust value should not change the RefWave location.
        /// If calculating to help align a grating, it may be desireable to move the RefWave from a potentially uncalibrated location.
        /// RefWave can be sent as 0 if it is not desireable to move it from its calibrated position.
        /// In this case the wavelength Wave will be located at RefWave after changing the Gadjust by the value calculated.
        /// </summary>
        /// <param name="monoEnum">Mono enum</param>
        /// <param name="grating">Grating</param>
        /// <param name="wave">Wave</param>
        /// <param name="refWave">Reference wave</param>
        /// <param name="newAdjust">New adjust</param>
        /// <param name="errorCode">Error code</param>
        /// <returns>True for success, false for failure</returns>
        public bool CalculateGadjust(int monoEnum, int grating, double wave, double refWave, out int newAdjust, out int errorCode)
        {
            // The computed value is not applied; to move the grating, pass newAdjust to
            // SetGratingGadjust for the same monoEnum and grating.
            return ARC_Mono_Grating_Calc_Gadjust(monoEnum, grating, wave, refWave, out newAdjust, out errorCode);
        }

        /// <summary>
        /// Calculates what the grating Offset would need to be so that the wavelength Wave would be at a certain wavelength (RefWave).
        /// If the spectrometer is correctly calibrated, the newOffset value should not change the RefWave location.
        /// If calculating to help align a grating, it may be desireable to move the RefWave from a potentially uncalibrated location.
        /// RefWave can be sent as 0 if it is not desireable to move it from its calibrated position.
        /// In this case the wavelength Wave will be located at RefWave after changing the Offset by the value calculated.
        /// </summary>
        /// <param name="monoEnum">Mono enum</param>
        /// <param name="grating">Grating</param>
        /// <param name="wave">Wave</param>
        /// <param name="refWave">Reference wave</param>
        /// <param name="newOffset">New offset</param>
        /// <param name="errorCode">Error code</param>
        /// <returns>True for success, false for failure</returns>
        public bool CalculateOffset(int monoEnum, int grating, double wave, double refWave, out int newOffset, out int errorCode)
        {
            // As with CalculateGadjust, apply newOffset through SetGratingOffset for the same
            // monoEnum and grating.
            return ARC_Mono_Grating_Calc_Offset(monoEnum, grating, wave, refWave, out newOffset, out errorCode);
        }

        /// <summary>
        /// Clears the grating calibration data in RAM (and in EEPROM if Reboot is true).
        /// </summary>
        /// <param name="monoEnum">Mono enum</param>
        /// <param name="grating">Grating</param>
        /// <param name="reboot">Reboot flag</param>
        /// <param name="errorCode">Error code</param>
        /// <returns>True for success, false for failure</returns>
        public bool Uninstall(int monoEnum, int grating, bool reboot, out int errorCode)
        {
            // With reboot false, only RAM is cleared, so the grating data in EEPROM is loaded
            // again the next time the monochromator starts.
            return ARC_Mono_Grating_UnInstall(monoEnum, grating, reboot, out errorCode);
        }

        /// <summary>
        /// Installs the grating calibration data
        /// </summary>
        /// <remarks>
        /// This function adds a grating to the grating table.
        /// The input parameters characterize what type of grating is to be installed.
        /// It will be stored in RAM, and also in EEPROM if Reboot is selected.
        /// Always indicates success.
        /// Currently, this software does not check if the grating info is already installed.
        /// Thus, if this function is used to install a grating that is already installed, you will have two copies of the same grating.
        /// You must either use Uninstall_AMono_Grating first to clear the RAM and EEPROM first, or choose Reboot which also clears the monochromator.
        /// </remarks>
        /// <param name="monoEnum">Mono enum</param>
        /// <param name="grating">Grating</param>
        /// <param name="density">Density</param>
        /// <param name="blazeInformation">Blaze information</param>
        /// <param name="nmBlaze">NM blaze</param>
        /// <param name="umBlaze">UM blaze</param>
        /// <param name="holBlaze">HOL blaze</param>
        /// <param name="mirror">Mirror</param>
        /// <param name="reboot">Reboot flag</param>
        /// <param name="errorCode">Error code</param>
        /// <returns>True for success, false for failure</returns>
        public bool Install(int monoEnum, int grating, int density, string blazeInformation, bool nmBlaze, bool umBlaze, bool holBlaze, bool mirror, bool reboot, out int errorCode)
        {
            // A null or empty blaze string is turned away here, before the native library is
            // called, so nothing is sent to the instrument in that case.
            if (string.IsNullOrEmpty(blazeInformation))
            {
                // This code is set locally, not by the native library, so it reaches callers the
                // same way a native error code would.
                errorCode = (int)Constants.ErrorCode.NoInfoToSend;
                return false;
            }

            // The length is the character count of the string, not counting the null terminator
            // that LPStr marshalling appends.
            return ARC_Mono_Grating_Install_CharStr(monoEnum, grating, density, blazeInformation, blazeInformation.Length, nmBlaze, umBlaze, holBlaze, mirror, reboot, out errorCode);
        }
        
    }
}
