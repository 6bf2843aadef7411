namespace TorleTo.Interop.Arc.Monochromator
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// Exposes complete Arc Shutter API.
    /// </summary>
    public sealed class Shutter
    {
        /// <summary>
        /// The U1 return marshaling reads the native result as a single byte, so the wrapper sees
        /// true for any nonzero byte; without it the default four-byte BOOL is read.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_Shutter_Valid(int Mono_Enum, out int Error_Code);

        /// <summary>
        /// The same single-byte return rule applies to every shutter entry point, and each one
        /// writes its error code through the out parameter.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_Mono_Shutter_Open(int Mono_Enum, out int Error_Code);

        /// <summary>
        /// Opening passes only the monochromator enum; the returned flag is the native success
        /// value.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_set_Mono_Shutter_Open(int Mono_Enum, out int Error_Code);

        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_set_Mono_Shutter_Closed(int Mono_Enum, out int Error_Code);

        /// <summary>
        /// Indicates whether the monochromator has a shutter.
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the monochromator.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the monochromator has a shutter; otherwise <c>false</c>.</returns>
        public bool GetValid(int monoEnum, out int errorCode)
        {
            // The result is the native call's own return value, so false can mean either no
            // shutter or a failed call, and errorCode tells them apart.
            return ARC_get_Mono_Shutter_Valid(monoEnum, out errorCode);
        }

        /// <summary>
        /// Indicates whether the monochromator shutter is open.
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the monochromator.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the shutter is open; otherwise <c>false</c>.</returns>
        public bool GetOpen(int monoEnum, out int errorCode)
        {
            // A false result does not by itself show a closed shutter; errorCode must be checked
            // to rule out a failed query.
            return ARC_get_Mono_Shutter_Open(monoEnum, out errorCode);
        }

        /// <summary>
        /// Opens the monochromator shutter.
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the monochromator.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the shutter is open; otherwise <c>false</c>.</returns>
        public bool SetOpen(int monoEnum, out int errorCode)
        {
            // The call passes straight through with no check that the shutter exists; GetValid can
            // be called first to learn that.
            return ARC_set_Mono_Shutter_Open(monoEnum, out errorCode);
        }

        /// <summary>
        /// Closes the monochromator shutter.
        /// </summary>
        /// <param name="monoEnum">The generational enum assigned to the monochromator.</param>
        /// <param name="errorCode">Receives an error code that identifies the cause of any failure.</param>
        /// <returns><c>true</c> if the shutter is closed; otherwise <c>false</c>.</returns>
        public bool SetClosed(int monoEnum, out int errorCode)
        {
            // Closing mirrors SetOpen and returns the native success flag unchanged.
            return ARC_set_Mono_Shutter_Closed(monoEnum, out errorCode);
        }
    }
}
