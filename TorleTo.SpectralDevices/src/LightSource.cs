using TorleTo.SupportServices.Threading;

namespace TorleTo.SpectralDevices
{
    /// <summary>
    /// Represents a stand-alone light source device capable of supplying illumination to a spectrograph.
    /// </summary>
    public class LightSource
    {
        /// <summary>
        /// The data array is cloned so later changes by the caller do not reach this instance.
        /// </summary>
        internal LightSource(string name,
                           float[] dataIn, float dataStart, float dataIncrement,
                           double wavelengthIncrement,
                           double wavelengthMin,
                           double wavelengthMax,
                           double wavelength,
                           int intensityMax,
                           int intensity)
        {
            Name = name;
            // A null dataIn throws here.
            data = (float[])dataIn.Clone();
            WavelengthIncrement = wavelengthIncrement;
            WavelengthMinimum = wavelengthMin;
            WavelengthMaximum = wavelengthMax; 
            IntensityMax = intensityMax;
            CurrentIntensity = intensity;
            CurrentWavelength = wavelength;
            DataStart = dataStart;
            DataIncrement = dataIncrement;
        }


        #region  Public Properties

        /// <summary>
        /// Gets the name of the spectral hardware.
        /// </summary>
        
        public string Name
        {
            get;
            private set;
        }
        /// <summary>
        /// Set once at construction; no range check against minimum or maximum is made.
        /// </summary>
        public double WavelengthIncrement
        {
            get;
            private set;
        }
            
        private float[] data;
        /// <summary>
        /// Gets a value specifying an array of raw data from light source.
        /// </summary>
        /// <value>THe array of raw data from light source.</value>
        /// <returns>The array of raw data from light source.</returns>
        
        public float[] Data
        {
            get
            {
                // Each read returns a fresh copy, so callers cannot alter the stored spectrum, and
                // each call allocates.
                return (float[])data.Clone();
            }
        }

        /// <summary>
        /// Gets the value which was passed as the minumum wavelength when hardware was constructed.
        /// </summary>
        
        public double WavelengthMinimum
        {
            get;
            private set;
        }
        
        /// <summary>
        /// Gets the value which was passed as cutoff wavelength when hardware was constructed.
        /// </summary>

        public double WavelengthMaximum
        {
            get;
            private set;
        }
        
        

        /// <summary>
        /// Gets the current wavelength of the light source.
        /// </summary>
        
        public double CurrentWavelength { get; internal set; }
        
        /// <summary>
        /// Gets maximum intensity of the light source.
        /// </summary>
        
        public int IntensityMax {get; private set;}
        
        /// <summary>
        /// Gets current intensity of the light source.
        /// </summary>
        
        public int CurrentIntensity { get; internal set; }
        
        /// <summary>
        /// Gets a value representing the spectrum start.
        /// </summary>
        
        public float DataStart { get; private set; }
        
        /// <summary>
        /// Gets a value representing the increment between spectrum data.
        /// </summary>
        
        public float DataIncrement { get; private set; }
        

        /// <summary>
        /// Never assigned in this class, so it stays null.
        /// </summary>
        public string TypeName { get; private set; }
        
        #endregion

        public override string ToString()
        {
            return "LightSource " + Name;
        }

    }
}
