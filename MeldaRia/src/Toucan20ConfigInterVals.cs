namespace MeldaRia
{
    /// <summary>
    /// Readout trigger mode.
    /// </summary>
    public enum ReadoutTriggerMode
    {
        /// <summary>
        /// Sequence mode.
        /// </summary>
        Sequence = 0,

        /// <summary>
        /// Snapshot mode.
        /// </summary>
        Snapshot = 1,

        /// <summary>
        /// Used by the Raptor driver of the GalneTec plug-in; the USB readout trigger is switched off.
        /// </summary>
        TriggerEMX4
    };

    /// <summary>
    /// Readout mode.
    /// </summary>
    public enum ReadoutMode
    {
        /// <summary>
        /// Normal mode.
        /// </summary>
        Normal = 0,

        /// <summary>
        /// Test pattern mode.
        /// </summary>
        TestPattern = 1
    };

    /// <summary>
    /// Each step doubles the binning factor: Bin2 is 1 and Bin64 is 6.
    /// </summary>
    public enum RoiXBinnings
    {
        Bin1 = 0,
        Bin2,
        Bin4,
        Bin8,
        Bin16,
        Bin32,
        Bin64
    }

    public enum RoiYBinnings
    {
        Bin1 = 0,
        Bin2,
        Bin4,
        Bin8,
        Bin16,
        Bin32,
        Bin64,
        /// <summary>
        /// FVB sits apart from the doubling steps as 128, which is the 0x80 value also used by
        /// FVB_EN.
        /// </summary>
        FVB = 128
    }

    /// <summary>
    /// High is 0, so a default GainMode is High.
    /// </summary>
    public enum GainMode
    {
        High = 0,
        Low
    }

    /// <summary>
    /// Camera capture trigger modes.
    /// </summary>
    public enum CaptureTriggerModes
    {
        /// <summary>
        /// Internal.
        /// </summary>
        Internal = 0,

        /// <summary>
        /// External falling edge.
        /// </summary>
        ExternalFallingEdge,

        /// <summary>
        /// External rising edge.
        /// </summary>
        ExternalRisingEdge,

        /// <summary>
        /// None.
        /// </summary>
        None,
    };

    /// <summary>
    /// Camera types.
    /// </summary>
    public enum CamType
    {
        /// <summary>
        /// None.
        /// </summary>
        None = 0,

        /// <summary>
        /// Values follow on from None, so OE is 1, FI is 2 and BI is 3.
        /// </summary>
        OE,

        FI,

        BI,

        TOU,

        BOA,

        Swir,
    }
}
