/*
 * Read strategy for a 64-bit integer camera parameter, identified by the camera handle and
 * parameter id given at construction. Each read goes straight to the camera through
 * InteropCameraParameterSetting, and handleError turns a failing return code from the value read
 * into a .NET exception. Status waiting and notifications are not offered: CanWaitForStatus
 * reports false, and the other status members throw InvalidOperationException.
 */
using System;
using System.IO;
using System.Collections.ObjectModel;
using TorleTo.Interop.PI;
using TorleTo.SupportServices.Utilities;

namespace TorleTo.SensingDevices
{
    internal class ReadLargeIntStrategy<T> : IReadStrategy<T>
    {
        #region Fields (5) 
        private long hcam;
        private ParameterName paramId;
        /// <summary>
        /// access and dynamicsMask are buffers filled by reference in GetAccess and
        /// GetSettingDynamics. Each call overwrites them, so they hold the last value read.
        /// </summary>
        private TorleTo.Interop.PI.ValueAccess access;
        private DynamicsMask dynamicsMask;

        private InteropCameraParameterSetting InteropCamSetting = new InteropCameraParameterSetting();
        #endregion Fields 

        #region Constructors (1) 
        public ReadLargeIntStrategy(long hwnd, ParameterName _paramId)
        {
            hcam = hwnd;
            paramId = _paramId;
        }
        #endregion Constructors 

        #region Methods 

        public bool RegisterForStatusNotification(T valueForNotification, Delegate callbackToRegister)
        {
            throw new InvalidOperationException("RegisterForStatusNotification for value is not supported!");
        }
        public bool CancelStatusNotification(T valueForNotification, Delegate callbackThatWasRegistered)
        {
            throw new InvalidOperationException("CancelStatusNotification for value is not supported!");
        }
        public int EstimateTimeForStatus(T valueToWaitFor)
        {
            throw new InvalidOperationException("EstimateTimeForStatus for value is not supported!");
        }
        /// <summary>
        /// Callers can test this flag before calling WaitForStatus or the notification members,
        /// which throw in this class.
        /// </summary>
        public bool CanWaitForStatus
        {
            get { return false; }
        }
        public ReadOnlyCollection<T> StatusPurview
        {
            get { throw new InvalidOperationException("Waiting for value is not supported!"); }
        }
        public bool WaitForStatus(T valueToWaitFor, int timeMilliseconds)
        {
            throw new InvalidOperationException("Waiting for value is not supported!");
        }
        public T GetTypedValue()
        {
            PicamError retCode = PicamError.None;
            Int64 retValue;

            if ((retCode = InteropCamSetting.GetLargeIntegerParameter(hcam, paramId, out retValue)) != PicamError.None)
            {
                string errstr = string.Format("ReadLargeIntStrategy SetRWTypedValue {0}", paramId.ToString());
                handleError(errstr, retCode);
            }
            // The Int64 is boxed and then unboxed as T, so this succeeds only when T is long; any
            // other T throws InvalidCastException.
            return (T)(object)retValue;
        }

        public bool GetIsRelevant(Delegate pfunc)
        {
            // The delegate is called with no arguments and must return a bool; any other return
            // type makes the cast throw.
            return (bool)pfunc.DynamicInvoke();
        }

        public ValueAccess GetAccess()
        {
            InteropCamSetting.GetParameterValueAccess(hcam, paramId, ref access);
            // The cast keeps the numeric value, so native access codes map onto ValueAccess by
            // number.
            return (ValueAccess)access;
        }

        public SettingDynamics GetSettingDynamics()
        {
            InteropCamSetting.GetSettingDynamicsMask(hcam, paramId, ref dynamicsMask);
            return (SettingDynamics)dynamicsMask;
        }

        private void handleError(string errStr, PicamError retCode)
        {
            string errMsg = string.Format("{0} Error {1}", errStr, retCode.ToString());
            // Error names that contain "Invalid" become ArgumentException, UnexpectedNullPointer becomes
            // ArgumentNullException, and everything else is treated as a device I/O failure.
            if (retCode.ToString().Contains("Invalid"))
                throw new ArgumentException(errMsg);
            else if (PicamError.UnexpectedNullPointer == retCode)
                throw new ArgumentNullException(errMsg);
            else
                throw new IOException(errMsg);

        }
        #endregion Methods 
    }
}
