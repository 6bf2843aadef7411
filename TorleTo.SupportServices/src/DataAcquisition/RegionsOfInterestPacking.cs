using PrincetonInstruments;




namespace TorleTo.DataAcquisition
{
    // Indicates how CameraControl or DAControl are packing data into the output data buffer. This only comes into play when using ROIs

    public enum RegionsOfInterestPacking : int
    {
        /// <summary>
        /// This zero member is not hidden from the editor, unlike the UninitializedEnum members of
        /// the other enums.
        /// </summary>
        UninitializedEnum,

        RasterOrder,

        QuadletAlignedBoundingBox,

        RegionOrder,
    }
}
