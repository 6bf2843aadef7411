namespace TorleTo.Interop.Arc.Readout
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Describes the API for monochromators configured for NCL control.
    /// </summary>
    public sealed class Ncl
    {
        /// <summary>
        /// The NCL enum comes from an NCL connection, not from a monochromator.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_NCL_Mono_Setup(int NCL_Enum, int Mono_Num, out int Error_Code);

        /// <summary>
        /// The mono enum comes back as a plain int, so errorCode is the only failure indicator.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        private static extern int ARC_get_NCL_Mono_Enum(int NCL_Enum, int Mono_Num, out int Error_Code);

        /// <summary>
        /// Indicates whether the NCL monochromator is set up.
        /// </summary>
        /// <param name="nclEnum">The generational enum returned by the NCL ConnectInterface method.</param>
        /// <param name="monoNumber">The monochromator number.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the monochromator is set up; otherwise <c>false</c>.</returns>
        public bool GetSetup(int nclEnum, int monoNumber, out int errorCode)
        {
            // The monochromator number is forwarded unchanged.
            return ARC_get_NCL_Mono_Setup(nclEnum, monoNumber, out errorCode);
        }

        /// <summary>
        /// Returns the generational enum assigned to the specified monochromator configured for NCL control.
        /// </summary>
        /// <param name="nclEnum">The generational enum returned by the NCL ConnectInterface method.</param>
        /// <param name="monoNumber">The monochromator number.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns>The generational enum assigned to the monochromator configured for NCL control.</returns>
        public int GetMonoEnum(int nclEnum, int monoNumber, out int errorCode)
        {
            // The result can then be used as monoEnum by the other monochromator wrappers; check
            // errorCode first.
            return ARC_get_NCL_Mono_Enum(nclEnum, monoNumber, out errorCode);
        }
    }
}
