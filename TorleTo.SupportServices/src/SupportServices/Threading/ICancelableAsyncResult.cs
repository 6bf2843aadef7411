/*
 * Extends IAsyncResult so a pending operation can be canceled and queried.
 */
namespace TorleTo.SupportServices.Threading {
    
    public interface ICancelableAsyncResult : System.IAsyncResult {
        
        void Cancel();
        
        bool IsCanceled {
            get;
        }
    }
}
