using TorleTo.SupportServices.Threading;

namespace TorleTo.SpectralDevices
{
    /// <summary>
    /// Represents a diffraction grating installed in a spectrometer.
    /// </summary>
    public class Grating
    {
        // ----------------------------------------------------------------------
        #region Variable Declarations

        readonly GratingInfor infor;
        
        #endregion

        // ----------------------------------------------------------------------
        #region Properties

        // ----------------------------------------------------------------------
        /// <summary>
        /// Gets the blazing wavelength of the grating. 
        /// The blazing wavelength is the wavelength at which bounce 1 peak is centered on the detector.
        /// When driving the monochromator using Mechanical Mono, this is the wavelength at Zero MIC.
        /// </summary>
        // ----------------------------------------------------------------------
        public string BlazingWavelength
        {
            // Kept as text exactly as loaded; it is not parsed to a number.
            get { return infor.Blaze; }
        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Gets the highest wavelength reachable with this grating on this unit.
        /// Depends on the range allowed by the spectrometer when this grating is in.
        /// </summary>
        // ----------------------------------------------------------------------
        public double MaximumCenterWavelength
        {
            // Value fixed when the GratingInfor was made; for gratings loaded from the device file
            // it comes from 1400 * 1200 / density.
            get { return infor.MaxCenterWave; }
        }

        // ----------------------------------------------------------------------
        /// <summary>
        /// Gets the density in grooves/mm of the grating.
        /// </summary>
        // ----------------------------------------------------------------------
        public int GrooveDensity
        {
            get { return infor.Density; }
        }

        /// <summary>
        /// Exposed internally so callers can reach the grating's index and raw data.
        /// </summary>
        internal GratingInfor Infor
        {
            get { return infor; }
        }
        #endregion

        // ----------------------------------------------------------------------
        #region Constructors
        internal Grating(GratingInfor gratingInfor)
        {
            infor = gratingInfor;
        }
        #endregion
    }
}
