using PrincetonInstruments;




namespace TorleTo.DataProcessing
{
    // Flags to denote whether or not a data process class modifies the input data or it's layout in memory

    [System.Flags]
    public enum DataProcessDetails : int
    {
        None                    = 0,

        ModifiesData            = 1 << 0,

        ModifiesLayout          = 1 << 1,
    }
}
