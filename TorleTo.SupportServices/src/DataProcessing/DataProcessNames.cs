/*
 * Holds the names of the data processing algorithms as compile-time string constants. Because they
 * are const, their text is copied into every assembly that references them, so changing a value
 * requires rebuilding those callers.
 */
using PrincetonInstruments;



namespace TorleTo.DataProcessing
{
    //Defines the list of currently available data processing algorithms and their native names

    public static class DataProcessNames
    {
        public const string BackgroundCorrection          = "Background Correction";

        public const string BlemishCorrection             = "Blemish Correction";

        public const string CosmicRayCorrection           = "Cosmic Ray Correction";

        public const string CropProcess                   = "Crop Process";

        public const string CrossSection                  = "Cross Section";

        public const string Derivative                    = "Derivative";

        public const string DataPromotion                 = "Data Promotion";

        public const string FastFourierTransform          = "Fast Fourier Transform";

        public const string FlatfieldCorrection           = "Flatfield Correction";

        public const string FrameCombination              = "Frame Combination";

        public const string FrameHistory                  = "Frame History";

        public const string IntensityCalibration          = "Intensity Calibration";

        public const string OrientationCorrection         = "Orientation Correction";

        /// <summary>
        /// The text hyphenates Point-wise, unlike the identifier, so any match by name must include
        /// the hyphen.
        /// </summary>
        public const string PointwiseBinaryProcess        = "Point-wise Binary Process";
    
        public const string PointwiseUnaryProcess         = "Point-wise Unary Process";

        public const string Reduction                     = "Reduction";

        /// <summary>
        /// This value has no space between its words, unlike most of its neighbours, so text
        /// matching must use exactly this form.
        /// </summary>
        public const string RegionExtraction              = "RegionExtraction";

        public const string SoftwareBinning               = "Software Binning";

        public const string Threshold                     = "Threshold";
    }
}
