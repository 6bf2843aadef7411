using System.Windows.Controls;
using PeldaRa.Library.Math;

namespace PeldaRa.Math.CurveFitting
{
    /// <summary>
    /// A curve of the fit list: start values and constraints of one peak; it shows its position in the
    /// document's display unit, its height and width.
    /// </summary>
    public class ListBoxItemCurve : ListBoxItem
    {
        public PeldaRa.Document.Document document;
        public double xPosPixel;
        public double PositionWavelength;
        public double PositionLaserWavelength;
        public Unit PositionUnit;
        public bool IsPositionFixed;
        public bool PositionUseLimits;
        public double PositionLimits;
        public double CurveHeight;
        public bool IsHeightFixed;
        public bool HeightUseLimits;
        public double HeightLimits;
        public double CurveWidthInPixels;
        public bool IsWidthFixed;
        public bool WidthUseLimits;
        public double WidthLimits;

        public ListBoxItemCurve()
        {
            Loaded += (s, e) => Content = string.Format("Curve: position {0:#0.00}, height {1:#0.0}, width {2:#0.0} px",
                Conversion.ChangeUnit(PositionWavelength, Unit.Nanometer, PositionUnit, PositionLaserWavelength), CurveHeight, CurveWidthInPixels);
        }
    }

    /// <summary>The baseline of the fit list (one at most).</summary>
    public class ListBoxItemBaseline : ListBoxItem
    {
        public double Value;

        public ListBoxItemBaseline()
        {
            Loaded += (s, e) => Content = string.Format("Baseline: {0:#0.0}", Value);
        }
    }
}
