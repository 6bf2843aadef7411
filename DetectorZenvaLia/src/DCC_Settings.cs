namespace DetectorZenvaLia
{
    /// <summary>
    /// Own container for settings
    /// </summary>
    public class DCC_Settings
    {
        /// <summary>
        /// The signal gain factor.
        /// Enter the gain factor of the connected signal preamplifier.
        /// The SPC runs then at similar CFD settings even with changing
        /// preamplifiers. Valid range: 20 ... 1600.
        /// </summary>
        public double Connector3Gain = 100f;

        /// <summary>
        /// Switch cooling thermo module ON / OFF
        /// NOTE: This setting works only with the optional Peltier power.
        /// </summary>
        public bool CoolingEnabled = true;

        /// <summary>
        /// The Peltier cooling circuit.
        /// Set the maximum detector-current (0 ... 2.7 A).
        /// </summary>
        public double CoolingAmpere = 1f;

        /// <summary>
        /// The Peltier cooling circuit.
        /// Set the maximum of the driving voltage (0 ... +5 V).
        /// </summary>
        public double CoolingVoltage = 5f;
    }
}
