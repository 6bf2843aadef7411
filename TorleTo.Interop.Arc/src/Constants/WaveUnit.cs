/*
 * Names the units a spectral wavelength, wavenumber or energy value can be given in.
 */
namespace TorleTo.Interop.Arc.Constants
{
    public enum WaveUnit
    {
        /// <summary>
        /// Zero is also the default for an unassigned WaveUnit.
        /// </summary>
        None = 0,
        Nanometers = 1,
        Angstroms = 2,
        Microns = 3,
        AbsoluteWaveNumber = 4,
        RelativeWaveNumber = 5,
        ElectronVolts = 6,
        Pixels = 7,
    }
}
