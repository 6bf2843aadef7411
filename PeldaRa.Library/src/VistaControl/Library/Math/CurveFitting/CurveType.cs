/*
 * Peak shapes for curve fitting in this namespace, Lorentzian and Gaussian.
 */
namespace VistaControl.Library.Math.CurveFitting
{
    public enum CurveType
    {
        Lorenzian,
        Gaussian
    }
}
