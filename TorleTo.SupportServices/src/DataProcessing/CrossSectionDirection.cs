using PrincetonInstruments;

using System.ComponentModel;



namespace TorleTo.DataProcessing
{
    // Selects from one of the possible cross section algoriithms to run

    public enum CrossSectionDirection : int
    {
        /// <summary>
        /// Values follow declaration order, with Horizontal as 1.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        UninitializedEnum,

        Horizontal,

        Vertical,

        Frame,
    }
}
