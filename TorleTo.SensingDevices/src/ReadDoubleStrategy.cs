/*
 * Reads one floating-point camera parameter through the native setting interface, for a fixed
 * camera handle and parameter id. GetTypedValue fetches the number and returns it as T. GetAccess
 * and GetSettingDynamics ask for metadata about the same parameter. No waiting or notification is
 * offered: CanWaitForStatus is false and every other wait member throws InvalidOperationException.
 * A failed read becomes a managed exception through handleError.
 */
using System;
using System.IO;
using TorleTo.Interop.PI;
using System.Collections.ObjectModel;

using TorleTo.SupportServices;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// ReadDoubleStrategy
    /// </summary>
    internal class ReadDoubleStrategy<T> : IReadStrategy<T>
    {
        #region local private field

        /// <summary>
        /// Each strategy instance owns its own interop helper, and every native call goes through
        /// it.
        /// </summary>
        private InteropCameraParameterSetting InteropCamSetting = new InteropCameraParameterSetting();

        /// <summary>
        /// The camera handle and parameter id are set only in the constructor, and every native
        /// call uses them.
        /// </summary>
        private long hcam;
        private TorleTo.Interop.PI.ParameterName paramId;
        /// <summary>
        /// These fields are reused as ref buffers by GetAccess and GetSettingDynamics, so each call
        /// overwrites the value left by the previous one.
        /// </summary>
        private TorleTo.Interop.PI.ValueAccess access;
        private TorleTo.Interop.PI.DynamicsMask dynamicsMask;

        #endregion

        #region constructor
        /// <summary>
        /// public constructor
        /// </summary>
        public ReadDoubleStrategy(long hwnd, TorleTo.Interop.PI.ParameterName parameterName)
        {
            // constructor initialization
            hcam = hwnd;
            paramId = parameterName;
        }
        #endregion

        #region IWaitable interface implementation
        /// <summary>
        /// /Is notify supported
        /// </summary>
        public bool RegisterForStatusNotification(T valueForNotification, Delegate callbackToRegister)
        {
            // Status notification is not offered for this value type, so registering always
            // throws.
            throw new InvalidOperationException("RegisterForStatusNotification for value is not supported!");
        }

        /// <summary>
        /// Is cancel notify supported
        /// </summary>
        public bool CancelStatusNotification(T valueForNotification, Delegate callbackThatWasRegistered)
        {
            throw new InvalidOperationException("CancelStatusNotification for value is not supported!");
        }

        /// <summary>
        /// EstimateTimeForStatus
        /// </summary>
        public int EstimateTimeForStatus(T valueToWaitFor)
        {
            throw new InvalidOperationException("EstimateTimeForStatus for value is not supported!");
        }

        /// <summary>
        /// property CanWaitForStatus
        /// </summary>
        public bool CanWaitForStatus
        {
            get
            {
                // Callers can check this before any wait member, since each of those throws.
                return false;
            }
        }

        /// <summary>
        /// property StatusPurview
        /// </summary>
        public ReadOnlyCollection<T> StatusPurview
        {
            get
            {
                throw new InvalidOperationException("Waiting for value is not supported!");
            }
        }

        /// <summary>
        /// WaitForStatus
        /// </summary>
        public bool WaitForStatus(T valueToWaitFor, int timeMilliseconds)
        {
            throw new InvalidOperationException("Waiting for value is not supported!");
        }
        #endregion

        #region IReadable interface implementation

        /// <summary>
        /// GetValue
        /// </summary>
        public T GetTypedValue()
        {
            double t;
            String errString;

            // The native call writes the parameter's current value into t. Any return code other
            // than None counts as failure.
            TorleTo.Interop.PI.PicamError retCode = InteropCamSetting.GetDoubleParameter(hcam, paramId, out t);
            if (TorleTo.Interop.PI.PicamError.None != retCode)
            {
                errString = string.Format("ReadDoubleStrategy SetRTypedValue {0}", paramId.ToString());
                // handleError always throws, so the conversion below runs only after a successful
                // read.
                handleError(errString, retCode);
            }
            // The double is boxed and then unboxed as T. This works only when T is double; for any
            // other T, such as int, the unbox throws InvalidCastException.
            object input = t;
            return (T)input;
        }

        /// <summary>
        /// GetRelevant
        /// </summary>
        public bool GetIsRelevant(Delegate pfunc)
        {
            // The delegate is called with no arguments and its result is cast to bool. A delegate
            // that needs arguments, or returns something other than a bool, throws.
            return (bool)pfunc.DynamicInvoke();
        }

        /// <summary>
        /// GetAccess
        /// </summary>
        public ValueAccess GetAccess()
        {
            // The native call fills the access field. The cast then turns the interop enum into
            // the returned ValueAccess by its underlying value.
            InteropCamSetting.GetParameterValueAccess(hcam, paramId, ref access);
            return (ValueAccess)access;
        }

        /// <summary>
        /// GetSettingDynamics
        /// </summary>
        public SettingDynamics GetSettingDynamics()
        {
            // The cast converts the native dynamics mask to SettingDynamics by its numeric value,
            // so flag bits carry over one to one.
            InteropCamSetting.GetSettingDynamicsMask(hcam, paramId, ref dynamicsMask);
            return (SettingDynamics)dynamicsMask;
        }

        #endregion

        #region private helper methods
        /// <summary>
        /// Turns a native error code into an exception and never returns normally. Any code whose
        /// enum name contains "Invalid" becomes ArgumentException. UnexpectedNullPointer becomes
        /// ArgumentNullException. Every other code becomes IOException. The message joins the given
        /// text with the code name.
        /// </summary>
        private void handleError(String errStr, PicamError retCode)
        {

            String message = String.Format("{0} Error {1}", errStr, retCode.ToString());
            if (retCode.ToString().Contains("Invalid"))
            {
                throw new ArgumentException(message);
            }
            if (PicamError.UnexpectedNullPointer == retCode)
            {
                throw new ArgumentNullException(message);
            }
            else
            {
                throw new IOException(message);
            }
        }
        #endregion


    }
}
