using PrincetonInstruments;

using System.ComponentModel;



namespace TorleTo.DataAcquisition
{
    // Indicates the manner in which the time is to be convert to a string

    public enum TimeFormat : int
    {
        /// <summary>
        /// Zero means unset. The two real formats are 1 and 2.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        UninitializedEnum,

        hh_mm_ss_24hr,

        hh_mm_ss_ampm,
    }
}
