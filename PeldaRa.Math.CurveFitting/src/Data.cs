/*
 * Plain data holders for a fit: an optional baseline value and a list of curves. Each curve has a
 * position, width and height, each with its own limit and fixed flags, plus a curve type.
 */
using System;
using System.Collections.Generic;
using PeldaRa.Library.Math.Curves;

namespace PeldaRa.Math.CurveFitting
{
  public class Items
  {
    /// <summary>
    /// Null means no baseline has been set.
    /// </summary>
    public ItemBaseline BaselineItem = null;
    public List<ItemCurve> CurveItems = new List<ItemCurve>();
  }

  public class ItemBaseline
  {
    public double Value;
  }

  public class ItemCurve
  {
    public double PositionWavelength;
    public double PixelPosition;
    public bool PositionUseLimits = false;
    public double PositionLimits = 1;
    public bool IsPositionFixed = false;

    public double WidthPixels;
    public bool WidthUseLimits = false;
    public double WidthLimits = 1;
    public bool IsWidthFixed = false;

    public double Height;
    public bool HeightUseLimits = false;
    public double HeightLimits = 1;
    public bool IsHeightFixed = false;

    public CurveType CurveType = CurveType.Gauss;

    /// <summary>
    /// Samples the curve at the integer pixels 0 to xDim-1 using PixelPosition, not
    /// PositionWavelength. For example, xDim 3 evaluates x = 0, 1 and 2, and xDim 0 gives an empty
    /// array.
    /// </summary>
    public double[] CalculateCurveArray(int xDim)
    {
      double[] curve = new double[xDim];
      for (int i=0; i < xDim; i++)
        curve[i] = Methods.GetValue(i, PixelPosition, WidthPixels, Height, CurveType);
      return curve;
    }
  }
}
