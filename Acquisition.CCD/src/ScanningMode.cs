namespace PeldaRa.PlugIns.Acquisition.CCD
{
    using PeldaRa.Library;

    /// <summary>
    /// The Scanning Mode Class
    /// </summary>
    public enum ScanningMode
    {
        /// <summary>
        /// Step by step scanning mode
        /// </summary>
        StepByStep,

        /// <summary>
        /// Continious scanning mode
        /// </summary>
        Continious
    }
}
