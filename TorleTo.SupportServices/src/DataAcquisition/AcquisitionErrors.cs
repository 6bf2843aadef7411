using PrincetonInstruments;



namespace TorleTo.DataAcquisition
{
    // Flags to indicate the error present after an acquisition has completed

    [System.Flags]
    public enum AcquisitionErrors : int
    {
        None                    = 0,

        DataLost                = 1 << 0,

        ConnectionLost          = 1 << 1,

        DataNotArriving         = 1 << 2,

        ShutterOverheated       = 1 << 3,

        CameraFaulted           = 1 << 4,

        AcquisitionInProgress   = 1 << 5,

        StopRequested           = 1 << 6,
    }
}
