/*
 * A flags enum of license bits in which Current (32767, bits 0 to 14) and Legacy (bits 16 to 30)
 * act as masks over the single-bit members.
 */
namespace TorleTo.SupportServices.Licensing {
    
    [System.FlagsAttribute()]
    public enum Licenses {
 
        None = 0,

        LightFieldDataWorkspace = 1,

        LightFieldExperimentWorkspace = 2,

        Intellical = 4,

        Fergie = 8,

        Current = 32767,

        LegacyLightFieldDataWorkspace = 65536,

        LegacyLightFieldExperimentWorkspace = 131072,

        LegacyIntellical = 262144,

        Legacy = 2147418112,
    }
}
