using PrincetonInstruments;

using System.ComponentModel;



namespace TorleTo.DataProcessing
{
    // The manner in which frames are combined

    public enum FrameCombinationMethod : int
    {
        /// <summary>
        /// Zero is the unset default. Sum is 1.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        UninitializedEnum,

        Sum,

        Average,
    }
}
