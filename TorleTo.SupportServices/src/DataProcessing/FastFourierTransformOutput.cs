using PrincetonInstruments;

using System.ComponentModel;



namespace TorleTo.DataProcessing
{
    // Indicates the information that is to be retrieved from the TFFT class

    public enum FastFourierTransformOutput : int
    {
        /// <summary>
        /// Zero means unset. The real outputs start at 1.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        UninitializedEnum,
        
        Magnitude,

        Phase,

        Inverse,
    }
}
