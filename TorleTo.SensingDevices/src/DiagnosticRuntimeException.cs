using System;
using TorleTo.Interop.PI;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Exception used for indicating execution errors provided by the camera device.
    /// For example, when the diagnostic is not available, the device might return an execution error
    /// when trying to run the diagnostic.
    /// </summary>
    /// 
    public sealed class DiagnosticRuntimeException : Exception
    {
        private static InteropDiagnostics interopDiags = new InteropDiagnostics();
        
        private static String GetErrorString(Int32 errorCode)
        {
            String errMsg = String.Empty;
            // The device is asked to translate its numeric error code into message text.
            PicamError retError = interopDiags.GetDiagnosticErrorCodeString(errorCode, out errMsg);
            if (retError != PicamError.None)
            {
                string temp = string.Format("PICAM Error {0}", retError.ToString());
                // A lookup failure surfaces as ArgumentException from the constructor call instead
                // of the diagnostic error.
                throw new System.ArgumentException(temp, "errorCode");
            }
            return errMsg;
        }
        internal DiagnosticRuntimeException(int diagnosticErrorCode) : base(GetErrorString(diagnosticErrorCode))
        {
        }
    }
}
