/*
 * Declares pixel defect kinds, a serializable left/right skip pair, and serializable
 * region-of-interest modes.
 */
using System;

namespace DetectorGarrilia
{
  public enum PixelDefectType
  {
    pixel,
    column,
  }

  /// <summary>
  /// Skip area definition
  /// </summary>
  [Serializable]
  public struct Skip
  {
    public int Left;
    public int Right;    
  }

  [Serializable]
  public enum RegionOfInterestMode
  {
    FullSensor,
    FullSensorBinned,
    RowsBinned,
    Custom,
    Special,
  }
}
