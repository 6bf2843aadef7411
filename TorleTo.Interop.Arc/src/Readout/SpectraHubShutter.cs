using System.Runtime.InteropServices;

namespace TorleTo.Interop.Arc.Readout
{
    /// <summary>
    /// Stateless wrapper; each call targets the hub selected by hubEnum. Open and Close depend on
    /// the enable bit and the TTL polarity set by the other methods here, so set those first.
    /// </summary>
    public sealed class SpectraHubShutter
    {
        /// <summary>
        /// Each shutter import takes only the hub index and an error code, and returns a one-byte
        /// bool. No other value comes back from the native side.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_SpectraHub_Shutter_Enabled([In] [MarshalAs(UnmanagedType.I4)] int Hub_Enum, [Out] [MarshalAs(UnmanagedType.I4)] out int Error_Code);
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_set_SpectraHub_Shutter_Enable([In] [MarshalAs(UnmanagedType.I4)] int Hub_Enum, [Out] [MarshalAs(UnmanagedType.I4)] out int Error_Code);
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_set_SpectraHub_Shutter_Disable([In] [MarshalAs(UnmanagedType.I4)] int Hub_Enum, [Out] [MarshalAs(UnmanagedType.I4)] out int Error_Code);
        /// <summary>
        /// This getter has no out parameter for the setting itself, so the returned bool is the
        /// only result it gives.
        /// </summary>
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_get_SpectraHub_Shutter_Open_High([In] [MarshalAs(UnmanagedType.I4)] int Hub_Enum, [Out] [MarshalAs(UnmanagedType.I4)] out int Error_Code);
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_set_SpectraHub_Shutter_Open_High([In] [MarshalAs(UnmanagedType.I4)] int Hub_Enum, [Out] [MarshalAs(UnmanagedType.I4)] out int Error_Code);
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_set_SpectraHub_Shutter_Open_Low([In] [MarshalAs(UnmanagedType.I4)] int Hub_Enum, [Out] [MarshalAs(UnmanagedType.I4)] out int Error_Code);
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_set_SpectraHub_Shutter_Open([In] [MarshalAs(UnmanagedType.I4)] int Hub_Enum, [Out] [MarshalAs(UnmanagedType.I4)] out int Error_Code);
        [DllImport("ARC_Instrument_x64.dll")]
        [return: MarshalAs(UnmanagedType.U1)]
        private static extern bool ARC_set_SpectraHub_Shutter_Closed([In] [MarshalAs(UnmanagedType.I4)] int Hub_Enum, [Out] [MarshalAs(UnmanagedType.I4)] out int Error_Code);

        /// <summary>
        /// Gets the current value of the Shutter Enable bbit (1=shutter control enabled, 0=shutter control disabled) in the SpectraHub firmware.
        /// Open/Close commands or Auto commands will fail if the Shutter Enable bit is cleared!
        /// </summary>
        /// <param name="hubEnum">Hub enum</param>
        /// <param name="errorCode">Error code</param>
        /// <returns>True for success, false for failure</returns>
        public bool GetEnabled(int hubEnum, out int errorCode)
        {
            // The enabled state comes back only through the returned bool. A false result cannot
            // be told apart from a failed call unless errorCode is also checked.
            return ARC_get_SpectraHub_Shutter_Enabled(hubEnum, out errorCode);
        }

        /// <summary>
        /// Sets the Shutter Enable bit (1=shutter control enabled, 0=shutter control disabled) in the SpectraHub firmware.
        /// Open/Close commands or Auto commands will fail if the Shutter Enable bit is cleared!
        /// </summary>
        /// <param name="hubEnum">Hub enum</param>
        /// <param name="errorCode">Error code</param>
        /// <returns>True for success, false for failure</returns>
        public bool SetEnable(int hubEnum, out int errorCode)
        {
            // Enable must succeed before SetOpen or SetClosed; otherwise those calls fail.
            return ARC_set_SpectraHub_Shutter_Enable(hubEnum, out errorCode);
        }

        /// <summary>
        /// Sets the Shutter Enable bit (1=shutter control enabled, 0=shutter control disabled) in the SpectraHub firmware.
        /// Open/Close commands or Auto commands will fail if the Shutter Enable bit is cleared!
        /// </summary>
        /// <param name="hubEnum">Hub enum</param>
        /// <param name="errorCode">Error code</param>
        /// <returns>True for success, false for failure</returns>
        public bool SetDisable(int hubEnum, out int errorCode)
        {
            // After this call, SetOpen and SetClosed fail until SetEnable is called again.
            return ARC_set_SpectraHub_Shutter_Disable(hubEnum, out errorCode);
        }

        /// <summary>
        /// Gets the current shutter/sample TTL setting (1=High Enables Shutter, 0=Low Enables Shutter) in the SpectraHub firmware.
        /// Open/Close or Auto commands will fail if the shutter sample TTL setting is incorrect!
        /// </summary>
        /// <param name="hubEnum">Hub enum</param>
        /// <param name="errorCode">Error code</param>
        /// <returns>True for success, false for failure</returns>
        public bool GetOpenHigh(int hubEnum, out int errorCode)
        {
            // As with GetEnabled, the polarity comes back only through the returned bool, so check
            // errorCode to tell a low setting apart from a failed call.
            return ARC_get_SpectraHub_Shutter_Open_High(hubEnum, out errorCode);
        }

        /// <summary>
        /// Sets the current shutter/sample TTL setting (1=High Enables Shutter, 0=Low Enables Shutter) in the SpectraHub firmware.
        /// Open/Close or Auto commands will fail if the shutter sample TTL setting is incorrect!
        /// </summary>
        /// <param name="hubEnum">Hub enum</param>
        /// <param name="errorCode">Error code</param>
        /// <returns>True for success, false for failure</returns>
        public bool SetOpenHigh(int hubEnum, out int errorCode)
        {
            // High and Low are set by separate calls, so the last one made decides the polarity.
            return ARC_set_SpectraHub_Shutter_Open_High(hubEnum, out errorCode);
        }

        /// <summary>
        /// Sets the current shutter/sample TTL setting (1=High Enables Shutter, 0=Low Enables Shutter) in the SpectraHub firmware.
        /// Open/Close or Auto commands will fail if the shutter sample TTL setting is incorrect!
        /// </summary>
        /// <param name="hubEnum">Hub enum</param>
        /// <param name="errorCode">Error code</param>
        /// <returns>True for success, false for failure</returns>
        public bool SetOpenLow(int hubEnum, out int errorCode)
        {
            // Polarity must match the wiring of the external shutter, or later Open and Close
            // commands fail.
            return ARC_set_SpectraHub_Shutter_Open_Low(hubEnum, out errorCode);
        }

        /// <summary>
        /// Sends a TTL to open the external shutter.
        /// Will fail if the Shutter Enable bit or shutter sample TTL setting is incorrect.
        /// </summary>
        /// <param name="hubEnum">Hub enum</param>
        /// <param name="errorCode">Error code</param>
        /// <returns>True for success, false for failure</returns>
        public bool SetOpen(int hubEnum, out int errorCode)
        {
            // Opening depends on two earlier settings: the enable bit from SetEnable and the
            // polarity from SetOpenHigh or SetOpenLow.
            return ARC_set_SpectraHub_Shutter_Open(hubEnum, out errorCode);
        }

        /// <summary>
        /// Sends a TTL to close the external shutter.
        /// Will fail if the Shutter Enable bit or shutter sample TTL setting is incorrect.
        /// </summary>
        /// <param name="hubEnum">Hub enum</param>
        /// <param name="errorCode">Error code</param>
        /// <returns>True for success, false for failure</returns>
        public bool SetClosed(int hubEnum, out int errorCode)
        {
            // Closing has the same two preconditions as SetOpen, so a hub that cannot open the
            // shutter cannot close it either.
            return ARC_set_SpectraHub_Shutter_Closed(hubEnum, out errorCode);
        }

    }
}
