/*
 * Lists the ROI choices; each one is set by its own selector control.
 */
namespace DetectorSYSALIO
{
    public enum RegionOfInterestMode
    {
        FullSensor,
        FullSensorBinned,
        RowsBinned,
        Custom
    }
}
