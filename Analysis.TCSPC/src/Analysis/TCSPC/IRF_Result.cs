namespace Analysis.TCSPC
{
    /// <summary>
    /// Definition of IRF model and parameters with Gauss fitting.
    /// </summary>
    public struct IRF_Result
    {
        /// <summary>
        /// The peak position of the model.
        /// </summary>
        public double Center;

        /// <summary>
        /// The height of the pulse.
        /// </summary>
        public double Height;

        /// <summary>
        /// The width of the pulse.
        /// </summary>
        public double Width;

        /// <summary>
        /// Gauss offset to y axis.
        /// </summary>
        public double Offset;
    }
}
