using PrincetonInstruments;

using System.ComponentModel;



namespace TorleTo.DataProcessing
{
    // The manner in which cross sectioning is to be processed

    public enum CrossSectionMethod : int
    {
        /// <summary>
        /// Zero means unset, so Sum is 1 and Average is 2.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        UninitializedEnum,

        Sum,

        Average,
    }
}
