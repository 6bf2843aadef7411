/*
 * Names of camera exposure settings: time, display value, unit, accumulations, frame count and
 * delay between frames.
 */
namespace PeldaRa.Library.PlugInSystem.Parameters
{
    public enum eCameraParameters
    {
        ExposureTimeMilliseconds,
        ExposureTimeDisplay,
        ExposureTimeUnit,
        ExposureAccumulations,
        ExposureNoOfFrames,
        ExposureNoOfFramesDelayTime,
        ExposureNoOfFramesDelayTimeUnit
    }
}
