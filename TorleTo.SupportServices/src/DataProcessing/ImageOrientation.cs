using PrincetonInstruments;

using System;



namespace TorleTo.DataProcessing
{
    // Flags describing the orientation of an image

    [Flags]
    public enum ImageOrientation : int
    {
        Normal                  = 0,

        FlippedHorizontally     = 1 << 0,

        FlippedVertically       = 1 << 1,

        RotatedClockwise        = 1 << 2,
    }
}
