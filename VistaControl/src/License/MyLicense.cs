namespace VistaControl.License
{
    /// <summary>
    /// The content of the signed licence file (license.lic) that IsKeyAvailable and
    /// IsFeatureAvailable read: one flag for the program and one for each feature.
    /// </summary>
    public class MyLicense
    {
        public bool EnableVistaControl { get; set; }
        public bool EnableFeatureStageControl { get; set; }
        public bool EnableFeatureCryostat { get; set; }
        public bool EnableFeaturePolarization { get; set; }
        public bool EnableFeatureAFM { get; set; }
        public bool EnableFeaturePvCamNet { get; set; }
    }
}
