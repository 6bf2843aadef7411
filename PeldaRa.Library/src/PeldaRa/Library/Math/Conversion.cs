namespace PeldaRa.Library.Math
{
    /// <summary>
    /// Converts spectral axis values between units, through the wavelength in nm.
    /// </summary>
    public static class Conversion
    {
        const double NanometerElectronVolt = 1239.84198;     // h*c in eV*nm
        const double NanometerJoule = 1.98644586e-16;        // h*c in J*nm

        /// <summary>
        /// Nanometer, absolute and relative wavenumber (Raman shift against laserWavelength in nm), eV and J
        /// convert into each other; any other unit leaves the value unchanged.
        /// </summary>
        public static double ChangeUnit(double value, Unit fromUnit, Unit toUnit, double laserWavelength)
        {
            if (fromUnit == toUnit || !IsSpectral(fromUnit) || !IsSpectral(toUnit)) return value;

            double nm = value;
            switch (fromUnit)
            {
                case Unit.absWavenumber: nm = 1e7 / value; break;
                case Unit.relWavenumber: nm = 1e7 / (1e7 / laserWavelength - value); break;
                case Unit.ElectronVolt: nm = NanometerElectronVolt / value; break;
                case Unit.Joule: nm = NanometerJoule / value; break;
            }
            switch (toUnit)
            {
                case Unit.absWavenumber: return 1e7 / nm;
                case Unit.relWavenumber: return 1e7 / laserWavelength - 1e7 / nm;
                case Unit.ElectronVolt: return NanometerElectronVolt / nm;
                case Unit.Joule: return NanometerJoule / nm;
            }
            return nm;
        }

        static bool IsSpectral(Unit unit)
        {
            return unit == Unit.Nanometer || unit == Unit.absWavenumber || unit == Unit.relWavenumber
                || unit == Unit.ElectronVolt || unit == Unit.Joule;
        }
    }
}
