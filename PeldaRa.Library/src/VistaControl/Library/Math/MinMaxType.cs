/*
 * Tags an extremum as minimum or maximum; Unknown (0) is the default value.
 */
namespace VistaControl.Library.Math
{
    public enum MinMaxType
    {
        Unknown,
        Minima,
        Maxima
    }
}
