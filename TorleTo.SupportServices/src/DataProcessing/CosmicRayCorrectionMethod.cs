using PrincetonInstruments;

using System.ComponentModel;



namespace TorleTo.DataProcessing
{
    // The algorithm to use when correcting cosmic ray events

    public enum CosmicRayCorrectionMethod : int
    {
        /// <summary>
        /// Zero is the unset default, so a field left unassigned selects no filter.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        UninitializedEnum,

        MedianFilter,

        DespeckleFilter,
    }
}
