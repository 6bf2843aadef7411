using System;
using PeldaRa.Hardware.Detector;

namespace DetectorAndor
{
    public enum PixelDefectType
    {
        /// <summary>
        /// Defective, individual pixel.
        /// </summary>
        pixel,

        /// <summary>
        /// Column of pixels.
        /// </summary>
        column
    };

    /// <summary>
    /// Holds the different Regions of Interest.
    /// </summary>
    [Serializable]
    public enum RegionOfInterestMode { FullSensor, FullSensorBinned, RowsBinned, Custom }

    /// <summary>
    /// Column counts to leave out at the left and right edges.
    /// </summary>
    [Serializable]
    public struct Skip
    {
        public int Left;
        public int Right;
    }
}
