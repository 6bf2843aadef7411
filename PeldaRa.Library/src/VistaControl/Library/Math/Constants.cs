/*
 * Physical constants in SI units: Boltzmann in J/K, Planck in J·s, speed of light in m/s.
 */
namespace VistaControl.Library.Math
{
    public static class Constants
    {
        public const double Boltzmann = 1.380649e-23;
        public const double PlancksConstant = 6.62606896e-34;
        public const double SpeedOfLight = 2.99792458e8;
    }
}
