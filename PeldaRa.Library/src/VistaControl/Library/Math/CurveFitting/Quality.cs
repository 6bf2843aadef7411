/*
 * Three fit quality levels, ordered from low to high.
 */
namespace VistaControl.Library.Math.CurveFitting
{
    public enum Quality
    {
        Low,
        Medium,
        High
    }
}
