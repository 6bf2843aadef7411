namespace Analysis.TCSPC
{
    /// <summary>
    /// Parameter of a decay fit: initial value, bounds and whether it is fixed.
    /// </summary>
    public struct DecayParameter
    {
        /// <summary>
        /// Starting value for the fit; it should lie between minimum and maximum.
        /// </summary>
        public double value;
        public double minimum;
        public double maximum;
        /// <summary>
        /// When true the solver holds the parameter at value.
        /// </summary>
        public bool isFixed;

    }
}
