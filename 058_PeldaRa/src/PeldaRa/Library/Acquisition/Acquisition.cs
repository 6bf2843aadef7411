namespace PeldaRa.Library.Acquisition
{
    /// <summary>
    /// Raised by StepGlue and Scanning once per position, with the expected count and the
    /// zero-based index just acquired.
    /// </summary>
    public delegate void AcquisitionEventHandler(AcquisitionEventArgs e);
}
