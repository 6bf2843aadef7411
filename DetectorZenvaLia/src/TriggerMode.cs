namespace DetectorZenvaLia
{
    #region TriggerMode

    /// <summary>
    /// Edge sensitivity of the trigger input; the numeric values are the codes stored for the
    /// device.
    /// </summary>
    public enum TriggerMode
    {
        /// <summary>
        ///     Switch off trigger detection. Trigger signal is ignored in this mode (level insensitive!).
        /// </summary>
        None = 0,

        /// <summary>
        ///     Falling edge detection.
        /// </summary>
        FallingEdge = 1,

        /// <summary>
        ///     Rising edge detection.
        /// </summary>
        RisingEdge = 2,
    }

    #endregion
}//namespace
