/*
 * Computes how cropping to one or more rectangular areas changes a data stream's layout: the
 * per-region frame formats and the sensor regions of interest. Public static helpers accept either
 * CroppingArea objects or (x, y, width, height) tuples. They validate their arguments and repeat a
 * single area across a multi-region input. They then pass the areas, plus accessor delegates, to
 * generic implementations that pair areas with regions by index. Instance overrides call the same
 * helpers with the Areas list fixed at construction.
 */
namespace TorleTo.DataProcessing
{
  using System;
  using System.Collections.Generic;
  using System.Collections.ObjectModel;
  using System.Linq;
  using TorleTo.DataStorage;
  using TorleTo.SensingDevices;

  /// <summary>
  /// A layout-modifying process whose only own state is its ordered list of cropping areas.
  /// </summary>
  public sealed class CropDataProcess : DataProcess
  {
    /// <summary>
    /// Rejects a null list, null elements and an empty list, then registers with the base under the
    /// fixed name and the ModifiesLayout flag.
    /// </summary>
    public CropDataProcess(IEnumerable<CroppingArea> areas, DataProcessSource primaryInputSource) :
    base("Crop Process", DataProcessDetails.ModifiesLayout, primaryInputSource)
    {
      if (areas == null)
        throw new ArgumentNullException("areas");
      if (areas.Any(a => a == null))
        throw new ArgumentException("Cropping areas cannot contain nulls.", "areas");
      if (!areas.Any())
        throw new ArgumentException("Cropping areas cannot be empty.", "areas");

      // ToList snapshots the caller's sequence, so later changes to it do not reach Areas;
      // AsReadOnly stops callers changing the stored list.
      this.Areas = areas.ToList().AsReadOnly();
    }

    public ReadOnlyCollection<CroppingArea> Areas { get; private set; }

    /// <summary>
    /// Validates the areas, but the result is FrameFlow.Normal whatever areas are given; an empty
    /// list is accepted here.
    /// </summary>
    public static FrameFlow GetFrameFlow(IEnumerable<CroppingArea> areas)
    {
      if (areas == null)
        throw new ArgumentNullException("areas");
      if (areas.Any(a => a == null))
        throw new ArgumentException("Cropping areas cannot contain nulls.", "areas");

      return GetFrameFlowImpl(areas);
    }

    /// <summary>
    /// Tuple overload: Item1 to Item4 are read as x, y, width and height by the accessor methods
    /// below.
    /// </summary>
    public static FrameFlow GetFrameFlow(IEnumerable<Tuple<int, int, int, int>> areas)
    {
      if (areas == null)
        throw new ArgumentNullException("areas");
      if (areas.Any(a => a == null))
        throw new ArgumentException("Cropping areas cannot contain nulls.", "areas");

      return GetFrameFlowImpl(areas);
    }

    public static FrameDataFormat GetOutputFrameFormat(IEnumerable<CroppingArea> areas, FrameDataFormat input)
    {
      if (areas == null)
        throw new ArgumentNullException("areas");
      if (areas.Any(a => a == null))
        throw new ArgumentException("Cropping areas cannot contain nulls.", "areas");

      // Unlike the sensor overloads, a null frame format is an error here.
      if (input == null)
        throw new ArgumentNullException("input");

      var expandedAreas = new List<CroppingArea>();
      // Example: four input regions and one area give a list of four copies of that area, so every
      // region is cropped; with two areas and four regions nothing is repeated and regions three
      // and four pass through unchanged.
      if ((input.RegionFormats.Count > 1) && (areas.Count() == 1))
      {
        // If we have multiple regions in the input (i.e. FOV binning with no cropping)
        // we can broadcast the single cropping area across all regions.
        for (int i = 0; i < input.RegionFormats.Count; ++i)
          expandedAreas.Add(areas.ToList()[0]);
      }

      // The repeated list is used only when broadcasting happened; otherwise the caller's areas
      // are paired with regions as given.
      return GetOutputFrameFormatImpl(
          expandedAreas.Count > 0 ? expandedAreas : areas,
          input,
          GetX,
          GetY,
          GetWidth,
          GetHeight);
    }

    public static FrameDataFormat GetOutputFrameFormat(IEnumerable<Tuple<int, int, int, int>> areas, FrameDataFormat input)
    {
      if (areas == null)
        throw new ArgumentNullException("areas");
      if (areas.Any(a => a == null))
        throw new ArgumentException("Cropping areas cannot contain nulls.", "areas");

      if (input == null)
        throw new ArgumentNullException("input");

      var expandedAreas = new List<Tuple<int, int, int, int>>();
      if ((input.RegionFormats.Count > 1) && (areas.Count() == 1))
      {
        // If we have multiple regions in the input (i.e. FOV binning with no cropping)
        // we can broadcast the single cropping area across all regions.
        for (int i = 0; i < input.RegionFormats.Count; ++i)
          expandedAreas.Add(areas.ToList()[0]);
      }

      return GetOutputFrameFormatImpl(
          expandedAreas.Count > 0 ? expandedAreas : areas,
          input,
          GetX,
          GetY,
          GetWidth,
          GetHeight);
    }

    /// <summary>
    /// A null sensor format is allowed: no broadcast happens and the implementation returns null.
    /// </summary>
    public static SensorDataFormat GetOutputSensorFormat(IEnumerable<CroppingArea> areas, SensorDataFormat input)
    {
      if (areas == null)
        throw new ArgumentNullException("areas");
      if (areas.Any(a => a == null))
        throw new ArgumentException("Cropping areas cannot contain nulls.", "areas");

      var expandedAreas = new List<CroppingArea>();
      if ((input != null) && (input.Regions.Count > 1) && (areas.Count() == 1))
      {
        // If we have multiple regions in the input (i.e. FOV binning with no cropping)
        // we can broadcast the single cropping area across all regions.
        for (int i = 0; i < input.Regions.Count; ++i)
          expandedAreas.Add(areas.ToList()[0]);
      }

      return GetOutputSensorFormatImpl(
          expandedAreas.Count > 0 ? expandedAreas : areas,
          input,
          GetX,
          GetY,
          GetWidth,
          GetHeight);
    }

    public static SensorDataFormat GetOutputSensorFormat(IEnumerable<Tuple<int, int, int, int>> areas, SensorDataFormat input)
    {
      if (areas == null)
        throw new ArgumentNullException("areas");
      if (areas.Any(a => a == null))
        throw new ArgumentException("Cropping areas cannot contain nulls.", "areas");

      var expandedAreas = new List<Tuple<int, int, int, int>>();
      if ((input != null) && (input.Regions.Count > 1) && (areas.Count() == 1))
      {
        // If we have multiple regions in the input (i.e. FOV binning with no cropping)
        // we can broadcast the single cropping area across all regions.
        for (int i = 0; i < input.Regions.Count; ++i)
          expandedAreas.Add(areas.ToList()[0]);
      }

      return GetOutputSensorFormatImpl(
          expandedAreas.Count > 0 ? expandedAreas : areas,
          input,
          GetX,
          GetY,
          GetWidth,
          GetHeight);
    }

    /// <summary>
    /// Equal only to another CropDataProcess whose areas match element by element in the same order
    /// and whose base state, compared by EqualsCore, also matches.
    /// </summary>
    public override bool Equals(DataProcess other)
    {
      var cropProcess = other as CropDataProcess;
      if (ReferenceEquals(cropProcess, null))
        return false;
      if (ReferenceEquals(this, cropProcess))
        return true;
      return ((this.Areas == cropProcess.Areas) || this.Areas.SequenceEqual(cropProcess.Areas)) && this.EqualsCore(cropProcess);
    }

    protected override FrameFlow FrameFlowCore
    {
      get
      {
        // Always reflects the areas given at construction.
        return CropDataProcess.GetFrameFlow(this.Areas);
      }
    }

    protected override FrameDataFormat GetOutputFrameFormatCore(FrameDataFormat input, FrameDataFormat initialFrameFormat, SensorDataFormat initialSensorFormat)
    {
      // The output depends only on the stored areas and the immediate input format, not on the
      // initial formats.
      return CropDataProcess.GetOutputFrameFormat(this.Areas, input);
    }

    protected override SensorDataFormat GetOutputSensorFormatCore(SensorDataFormat input, FrameDataFormat initialFrameFormat, SensorDataFormat initialSensorFormat)
    {
      return CropDataProcess.GetOutputSensorFormat(this.Areas, input);
    }

    // Delegates for retrieving elements of (x, y, width, height) tuples
    private static Int32 GetX(CroppingArea area) { return area.X; }
    /// <summary>
    /// Both accessor sets let each generic implementation serve CroppingArea and tuple inputs
    /// without converting one to the other.
    /// </summary>
    private static Int32 GetY(CroppingArea area) { return area.Y; }
    private static Int32 GetWidth(CroppingArea area) { return area.Width; }
    private static Int32 GetHeight(CroppingArea area) { return area.Height; }
    private static Int32 GetX(Tuple<Int32, Int32, Int32, Int32> area) { return area.Item1; }
    private static Int32 GetY(Tuple<Int32, Int32, Int32, Int32> area) { return area.Item2; }
    private static Int32 GetWidth(Tuple<Int32, Int32, Int32, Int32> area) { return area.Item3; }
    private static Int32 GetHeight(Tuple<Int32, Int32, Int32, Int32> area) { return area.Item4; }

    private static FrameFlow GetFrameFlowImpl<T>(IEnumerable<T> area)
    {
      // Crop cannot cause frameflow changes, because it is always synchronous
      return FrameFlow.Normal;
    }

    /// <summary>
    /// Pairs the i-th area with the i-th region format and replaces that region's width and height
    /// with the cropped size; x and y do not affect the frame format.
    /// </summary>
    private static FrameDataFormat GetOutputFrameFormatImpl<T>(
        IEnumerable<T> areas,
        FrameDataFormat input,
        Func<T, Int32> getX,
        Func<T, Int32> getY,
        Func<T, Int32> getWidth,
        Func<T, Int32> getHeight)
    {
      // Crop all regions in the input format...
      var croppedRegions = areas.Take(input.RegionFormats.Count)
                                .Zip(input.RegionFormats, (a, f) => Tuple.Create(a, f))
                                .Select(paired => new { input = paired, area = paired.Item1 })
                                .Select(a => new { a, format = a.input.Item2 })
                                .Select(a => new { a, width = Math.Max(Math.Min(getWidth(a.a.area), a.format.Width), 1) })
                                .Select(a => new { a, height = Math.Max(Math.Min(getHeight(a.a.a.area), a.a.format.Height), 1) })
                                .Select(a =>
                                {
                                  // With keeps every other property of the region format and
                                  // changes only height and width.
                                  var binned = a.a.a.format;
                                  // Height and width are cropping dimensions
                                  return binned.With(
                                      height: a.height,
                                      width: a.a.width);

                                });
      // ...but if there are remaining entries in the input then use those directly
      var regions =
          croppedRegions.Concat(input.RegionFormats.Skip(areas.Count())).ToList();

      // Only the region list is replaced; the rest of the input format is kept.
      return input.With(regionFormats: regions);
    }

    /// <summary>
    /// Area values are in binned pixels and are converted to sensor pixels using each region's
    /// binning, then clamped so the cropped window stays inside the region.
    /// </summary>
    private static SensorDataFormat GetOutputSensorFormatImpl<T>(
        IEnumerable<T> areas,
        SensorDataFormat input,
        Func<T, Int32> getX,
        Func<T, Int32> getY,
        Func<T, Int32> getWidth,
        Func<T, Int32> getHeight)
    {
      // Null input gives null output rather than an exception.
      if (input == null) { return null; }

      // Crop all regions in the input format...
      var croppedRegions = areas.Take(input.Regions.Count)
                                .Zip(input.Regions, (a, r) => Tuple.Create(a, r))
                                .Select(paired => new { input = paired, area = paired.Item1 })
                                .Select(a => new { a, region = a.input.Item2 })
                                .Select(a => new { a, width = Math.Max(Math.Min(getWidth(a.a.area) * a.region.XBinning, a.region.Width), a.region.XBinning) })
                                .Select(a => new { a, height = Math.Max(Math.Min(getHeight(a.a.a.area) * a.a.region.YBinning, a.a.region.Height), a.a.region.YBinning) })
                                .Select(a => new { a, x = Math.Max(Math.Min(getX(a.a.a.a.area) * a.a.a.region.XBinning + a.a.a.region.X, a.a.a.region.X + a.a.a.region.Width - a.a.width), a.a.a.region.X) })
                                .Select(a => new { a, y = Math.Max(Math.Min(getY(a.a.a.a.a.area) * a.a.a.a.region.YBinning + a.a.a.a.region.Y, a.a.a.a.region.Y + a.a.a.a.region.Height - a.a.height), a.a.a.a.region.Y) })
                                .Select(a =>
                                {
                                  var binned = a.a.a.a.a;
                                  // The new region keeps the source region's binning factors.
                                  return new RegionOfInterest(
                                      x: a.a.x,
                                      width: a.a.a.a.width,
                                      xBinning: binned.region.XBinning,
                                      y: a.y,
                                      height: a.a.a.height,
                                      yBinning: binned.region.YBinning);

                                });
      // ...but if there are remaining entries in the input then use those directly
      var sensorRegions =
          new RegionOfInterestCollection(croppedRegions.Concat(input.Regions.Skip(areas.Count())).ToList());

      // Only the regions are replaced; the other sensor format properties come from the input.
      return input.With(regions: sensorRegions);
    }
  }
}
