using PrincetonInstruments;

using System.ComponentModel;



namespace TorleTo.DataAcquisition
{
    // Specifies the location within the file name where desired elements are to be placed

    public enum FileFormatLocation : int
    {
        /// <summary>
        /// Zero marks an unset location, so Prefix is 1 and Suffix is 2.
        /// </summary>
        [EditorBrowsable(EditorBrowsableState.Never)]
        UninitializedEnum,

        Prefix,

        Suffix,
    }
}
