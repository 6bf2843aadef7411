/*
 * Selects Hertz or Kilohertz, with zero kept as a hidden unset marker.
 */
namespace TorleTo.SupportServices.Utilities {
    
    public enum FrequencyUnit {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        
        Hertz = 1,
        
        Kilohertz = 2,
    }
}
