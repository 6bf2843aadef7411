/*
 * Declares detector configuration types: a serializable left/right skip pair, pixel and column
 * defect kinds, and a serializable region-of-interest mode ranging from full sensor to custom.
 */
using System;
using System.Buffers;
using PeldaRa.Hardware.Detector;
using PeldaRa.Document;
using System.Timers;
using PeldaRa.Library;
using System.Windows;

#pragma warning disable CS1591
namespace DetectorAndorCMOS
{
    [Serializable]
    public struct Skip
    {
        public int Left;
        public int Right;
    }

    public enum PixelDefectType
    {
        pixel,
        column
    }

    [Serializable]
    public enum RegionOfInterestMode
    {
        FullSensor,
        FullSensorBinned,
        RowsBinned,
        Custom
    }

}
#pragma warning restore CS1591
