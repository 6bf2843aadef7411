using PrincetonInstruments;

using System.ComponentModel;



namespace TorleTo.DataProcessing
{
    // The scheme by which the derivative is to be calculated

    public enum DerivativeMethod : int
    {
        /// <summary>
        /// Zero is the unset default. The methods are numbered from 1.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        UninitializedEnum,

        Forward,

        Reverse,

        Average,
    }
}
