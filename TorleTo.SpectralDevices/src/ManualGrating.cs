using System.Collections.Generic;

namespace TorleTo.SpectralDevices
{
    /// <summary>
    /// Represents a Manual Grating object. A manual grating must be calibrated 
    /// manually. This object includes the coefficients for calibration.
    /// </summary>
    public class ManualGrating : Grating
    {
        #region Variable Declarations (internal)

        /// <summary>
        /// Replaced wholesale by the setters, not filled in place; fewer than two entries makes the
        /// MIC results 0.
        /// </summary>
        internal List<double> wavMicCoeffs = new List<double>();
        internal List<double> focMicCoeffs = new List<double>();
        #endregion

        // ----------------------------------------------------------------------
        #region Properties

        // ----------------------------------------------------------------------
        /// <summary>
        /// Lowest wavelength that the grating can be set to.
        /// </summary>
        // ----------------------------------------------------------------------
        public double MinWave
        {
            get;

            set;
        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Highest wavelength that the grating can be set to.
        /// </summary>
        // ----------------------------------------------------------------------
        public double MaxWave
        {
            get;

            set;
        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Coating used on this grating.
        /// </summary>
        // ----------------------------------------------------------------------
        public string Coatings
        {
            get;
            internal set;
        }

        #endregion

        #region Constructors
        internal ManualGrating(GratingInfor info)
            : base(info)
        {

        }
        #endregion

        #region Methods (Internal)

        internal void SetWaveMicCoefficients(List<double> wmc)
        {
            // Keeps the caller's list reference, so later changes to that list alter the results.
            this.wavMicCoeffs = wmc;
        }

        internal void SetFocMicCoefficients(List<double> fmc)
        {
            this.focMicCoeffs = fmc;
        }

        internal double GetFocusMic(double atCenterWave)
        {
            // Zero is returned when coefficients are missing, and it cannot be told apart from a
            // real result of zero.
            if (this.focMicCoeffs.Count < 2)
                return 0;

            // Linear: with 0.5 and 0.01, 500 gives 5.5.
            return (focMicCoeffs[0] + atCenterWave * focMicCoeffs[1]);
        }

        internal double GetWaveMic(double atCenterWave)
        {
            if (this.wavMicCoeffs.Count < 2)
                return 0;

            // Linear: with 10 and 2, 300 gives 610.
            return (this.wavMicCoeffs[0] + atCenterWave * wavMicCoeffs[1]);
        }

        # endregion
    }
}
