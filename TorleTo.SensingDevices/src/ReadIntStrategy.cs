using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.IO;
using TorleTo.Interop.PI;

namespace TorleTo.SensingDevices
{
    /// <summary>
    ///This class supports reading any 32-bit integer value that used in a state (status) parameter.
    ///The generic type is the type that implements IConvertible interface (Minimally, int, uint, enum);
    ///I would have preferred int, uint or enum only, but .Net restriction on generic type to primitive types
    ///is not allowed by standrad Microsoft.
    ///
    ///Use for to read status class. 
    ///
    ///Not to be used with any other value!
    ///
    /// </summary>
    /// <typeparam name="T">IConvertible interface</typeparam>
    /// 
    internal class ReadIntStrategy<T> : IReadStrategy<T>
    {
        private InteropCameraParameterSetting interopCamSetting_ = new InteropCameraParameterSetting();
        private Int64 hCam_;
        private ParameterName paramId_;
        private TorleTo.Interop.PI.ValueAccess access_;
        private DynamicsMask dynamicsMask_;
        private bool canWait_;
        private ReadOnlyCollection<T> statusPurview_;
        /// <summary>
        /// RegisterForStatusNotification.
        /// </summary>
        /// <param name="valueForNotification">the value for notification</param>
        /// <param name="callbackToRegister">callbackToRegister: callback function that was registered</param>
        /// <returns>true</returns>
        public bool RegisterForStatusNotification(T valueForNotification, Delegate callbackToRegister)
        {
            // The value is boxed and unboxed to Int32, so T must box to exactly Int32; an enum or
            // uint argument throws InvalidCastException here.
            PicamError retCode = interopCamSetting_.RegisterForStatusNotification(hCam_, paramId_, (Int32)(object)valueForNotification, callbackToRegister);
            if (retCode != PicamError.None)
            {
                // handleError always throws, so the return below is reached only on success.
                handleError("ReadIntStrategy RegisterForStatusNotification " + paramId_.ToString(), retCode);
            }
            return true;
        }
        /// <summary>
        /// CancelStatusNotification.
        /// </summary>
        /// <param name="valueForNotification">the value for notification</param>
        /// <param name="callbackThatWasRegistered">callbackThatWasRegistered: callback
        ///Function that was registered</param>
        /// <returns>true</returns>
        public bool CancelStatusNotification(T valueForNotification, Delegate callbackThatWasRegistered)
        {
            // This calls the cancel entry point with the same arguments as
            // RegisterForStatusNotification.
            PicamError retCode = interopCamSetting_.CancelStatusNotification(hCam_, paramId_, (Int32)(object)valueForNotification, callbackThatWasRegistered);
            if (retCode != PicamError.None)
            {
                handleError("ReadIntStrategy CancelStatusNotification " + paramId_.ToString(), retCode);
            }
            return true;
        }
        /// <summary>
        /// EstimateTimeForStatus.
        /// </summary>
        /// <param name="valueToWaitFor">the value to wait for</param>
        /// <returns>the estimated time in milliseconds</returns>
        public Int32 EstimateTimeForStatus(T valueToWaitFor)
        {
            Int32 estimatedMsec;
            // The same Int32 unboxing rule as in RegisterForStatusNotification applies to
            // valueToWaitFor.
            PicamError retCode = interopCamSetting_.EstimateTimeToStatusParameterValue(hCam_, paramId_, (Int32)(object)valueToWaitFor, out estimatedMsec);
            if (retCode != PicamError.None)
            {
                handleError("ReadIntStrategy EstimateTimeForStatus " + paramId_.ToString(), retCode);
            }
            return estimatedMsec;
        }
        /// <summary>
        /// CanWaitForStatus.
        /// </summary>
        /// <returns>boolean</returns>
        public bool CanWaitForStatus
        {
            get
            {
                return canWait_;
            }
        }
        /// <summary>
        /// StatusPurview.
        /// </summary>
        /// <returns>Collection of T</returns>
        public ReadOnlyCollection<T> StatusPurview
        {
            get
            {
                // The purview is loaded only when waiting is supported, so without this check
                // callers would get null.
                if (!canWait_)
                    throw new System.InvalidOperationException("Status purview is not supported!");
                return statusPurview_;
            }
        }
        /// <summary>
        /// WaitForStatus.
        /// </summary>
        /// <param name="valueToWaitFor">the value to wait for</param>
        /// <param name="timeMilliseconds">the timeout time in milliseconds</param>
        /// <returns>true if the value was reached, false on timeout</returns>
        public bool WaitForStatus(T valueToWaitFor, Int32 timeMilliseconds)
        {
            // Checked before the interop call so unsupported parameters fail with
            // InvalidOperationException rather than a device error.
            if (!canWait_)
                throw new System.InvalidOperationException("Waiting for value is not supported!");
            PicamError retCode = interopCamSetting_.WaitForStatusParameterValue(hCam_, paramId_, (Int32)(object)valueToWaitFor, timeMilliseconds);
            switch (retCode)
            {
                case PicamError.None:
                    { 
                        return true; 
                    }
                // A timeout is reported as false so callers can poll again without catching an
                // exception.
                case PicamError.TimeOutOccurred:
                    {  
                        return false;  // not necessarily an error
                    }
                default:
                {
                    // handleError always throws, which is why the return after the switch is never
                    // reached.
                    handleError("ReadIntStrategy WaitForStatus " + paramId_.ToString(), retCode);
                    break;
                }
            }
            return false; // does not happen
        }
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="hwnd">camera handle</param>
        /// <param name="_paramId">paramId</param>
        public ReadIntStrategy(Int64 hwnd, ParameterName _paramId)
        {
            hCam_ = hwnd;
            paramId_ = _paramId;
            // The return code of this call is ignored; canWait_ keeps whatever value the out
            // parameter receives.
            interopCamSetting_.CanWaitForStatusParameter(hCam_, paramId_, out canWait_);
            if (canWait_)
            {
                Int32[] statusPurviewArray;
                PicamError retCode = interopCamSetting_.GetStatusPurview(hCam_, paramId_, out statusPurviewArray);
                if (retCode != PicamError.None)
                {
                    handleError("ReadIntStrategy GetStatusPurview " + paramId_.ToString(), retCode);
                    // Unreachable in practice because handleError throws, which also makes the
                    // constructor throw.
                    return;
                }
                // Each Int32 is boxed and cast to T, so T must be Int32 or this throws
                // InvalidCastException; the list is materialized once and kept read-only.
                statusPurview_ = statusPurviewArray.Select(s => (T)(object)s).ToList().AsReadOnly();
            }
        }
        /// <summary>
        /// GetTypedValue.
        /// </summary>
        /// <returns>The value.</returns>
        public T GetTypedValue()
        {
            Int32 un32Val;
            String msgHeader;
            PicamError retCode = interopCamSetting_.GetIntegerParameter(hCam_, paramId_, out un32Val);
            if ( retCode != PicamError.None)
            {
              msgHeader = String.Format("ReadIntStrategy SetRWTypedValue {0}", paramId_.ToString());
              handleError(msgHeader, retCode);
            }
            Object returnValue = un32Val;
            // An unboxing cast from a boxed Int32, which succeeds only when T is Int32.
            return (T)returnValue;
        }
        /// <summary>
        /// GetIsRelevant invokes the callback and returns its result.
        /// </summary>
        /// <returns>bool</returns>
        public bool GetIsRelevant(Delegate pfunc)
        {
            // The delegate must take no arguments and return a bool, or DynamicInvoke or the cast
            // throws.
            return (bool)pfunc.DynamicInvoke(new object[] { });
        }

        /// <summary>
        /// GetAccess.
        /// </summary>
        /// <returns>access_</returns>
        public ValueAccess GetAccess()
        {
            // access_ is refreshed from the device on every call, and the return code is ignored.
            interopCamSetting_.GetParameterValueAccess(hCam_, paramId_, ref access_);
            return (ValueAccess)access_;
        }
        /// <summary>
        /// GetSettingDynamics.
        /// </summary>
        /// <returns>dynamicsMask_.</returns>
        public SettingDynamics GetSettingDynamics()
        {
            interopCamSetting_.GetSettingDynamicsMask(hCam_, paramId_, ref dynamicsMask_);
            return (SettingDynamics)dynamicsMask_;
        }

        private void handleError(string errStr, PicamError retCode)
        {
            String errMessage = String.Format("{0} Error {1}", errStr, retCode.ToString());
            // Any code whose name contains "Invalid" becomes ArgumentException, including
            // InvalidParameterValue, so the ArgumentNullException branch below is never taken.
            if (retCode.ToString().Contains("Invalid"))
            {
                throw new System.ArgumentException(errMessage);
            }
            else if (PicamError.InvalidParameterValue == retCode)
            {
                throw new System.ArgumentNullException(errMessage);
            }
            // All remaining codes are reported as IOException.
            throw new System.IO.IOException(errMessage);
        }
    }
}
