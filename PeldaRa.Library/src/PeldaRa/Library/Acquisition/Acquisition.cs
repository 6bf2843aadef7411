namespace PeldaRa.Library.Acquisition
{
    /// <summary>
    /// Raised by StepGlue and Scanning once per position, with the expected count and the
    /// zero-based index just acquired.
    /// </summary>
    public delegate void AcquisitionEventHandler(AcquisitionEventArgs e);

    public class AcquisitionEventArgs : System.EventArgs
    {
        /// <summary>Number of positions expected.</summary>
        public int Count { get; private set; }
        /// <summary>Zero-based index of the position just acquired.</summary>
        public int Index { get; private set; }

        public AcquisitionEventArgs(int count, int index)
        {
            Count = count;
            Index = index;
        }
    }
}
