/*
 * Curve shapes with fixed numbers, so stored values keep their meaning.
 */
namespace PeldaRa.Library.Math.Curves
{
    public enum CurveType
    {
        Lorentz = 0,
        Gauss = 1,
        ExpDecay = 2,
        Sinus = 3
    }
}
