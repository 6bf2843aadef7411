using PrincetonInstruments;

using System.ComponentModel;



namespace TorleTo.DataAcquisition
{
    // Indicates the manner in which the date is to be convert to a string

    public enum DateFormat : int
    {
        /// <summary>
        /// Zero is kept as the unset default. The members after it take values 1 through 6 in
        /// declaration order.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        UninitializedEnum,

        yyyy_mm_dd,

        yyyy_Month_dd,

        dd_mm_yyyy,

        dd_Month_yyyy,

        mm_dd_yyyy,

        Month_dd_yyyy,
    }
}
