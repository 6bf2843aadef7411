/*
 * Lists the kinds of path an activation context can refer to; zero is a hidden unset marker and
 * None is 1.
 */
namespace TorleTo.SupportServices.Win32 {
    
    
    public enum ActivationContextPathType {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        
        None = 1,
        
        Win32File = 2,
        
        Url = 3,
        
        Assembly = 4,
    }
}
