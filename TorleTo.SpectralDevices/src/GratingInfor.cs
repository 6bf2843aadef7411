/*
 * Immutable record of one grating's blaze, density, maximum center wavelength and enumerated
 * position, taken from GratingPos; the setters are private and only the constructor assigns them.
 */
namespace TorleTo.SpectralDevices
{
    internal class GratingInfor
    {
        public int GratingEnum { get; private set; }
        public string Blaze { get; private set;}
        public int Density { get; private set; }
        public double MaxCenterWave { get; private set; }

        public GratingInfor(string blaze, int density, int GratingPos, double maxCenterWave)
        {
            Blaze = blaze;
            Density = density;
            GratingEnum = GratingPos;
            MaxCenterWave = maxCenterWave;
        }
    }
}
