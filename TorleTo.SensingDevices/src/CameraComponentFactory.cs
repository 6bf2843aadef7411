/*
 * Builds setting objects for one camera's parameters by reflection and wires them to the native
 * change notifications. CreateObject first asks the camera whether the parameter exists, recording
 * absent names in the caller's missing list. It then constructs a read strategy and a wrapper and
 * takes the wrapper's instance; for a Setting result it registers access, relevance and value
 * callbacks, then caches the setting by name. The camera handle, dispatcher, settings dictionary
 * and missing list all come from the constructor and are shared with the caller, which sees every
 * addition.
 */
using TorleTo.Interop.PI;
using TorleTo.SupportServices.Threading;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Each delegate takes the camera handle and parameter id, then the value in the form its
    /// parameter type uses; RegisterForEvents wraps Setting handlers in the value access, int,
    /// large int, double and region of interest ones.
    /// </summary>
    internal delegate void IntegerHandler(Int64 cameraHandle, ParameterName parameterId, int value);
    internal delegate void DoubleHandler(Int64 cameraHandle, ParameterName parameterId, double value);
    internal delegate void Callback(Int64 cameraHandle, ParameterName parameterId, InteropCollectionConstraintStructs updateValue);
    internal delegate void CallbackRegionOfInterest(Int64 cameraHandle, ParameterName parameterId, IntPtr roi);
    internal delegate void CallbackInt(Int64 cameraHandle, ParameterName parameterId, int value);
    internal delegate void CallbackLargeInt(Int64 cameraHandle, ParameterName parameterId, long value);
    internal delegate void CallbackDouble(Int64 cameraHandle, ParameterName parameterId, double value);
    internal delegate void CallbackModulation(Int64 cameraHandle, ParameterName parameterId, InteropPicamModulationsConstraint updateValue);
    internal delegate void CallbackROI(Int64 cameraHandle, ParameterName parameterId, InteropRegionsOfInterestConstraint updateValue);
    internal delegate void CallbackRange(Int64 cameraHandle, ParameterName parameterId, RangeConstraintStruct updateValue);
    internal delegate void CallBackPulse(Int64 cameraHandle, ParameterName parameterId, InteropPulseConstraint updateValue);
    internal delegate void CallbackValueAccess(Int64 cameraHandle, ParameterName parameterId, ValueAccess value);

    internal class CameraComponentFactory
    {
        private Int64 handle_;
        private InteropCamera InteropCam = new InteropCamera();
        private InteropCameraParameterSetting InterCamParam = new InteropCameraParameterSetting();
        private InteropCameraCallback InterCamEventNotifier = new InteropCameraCallback();
        private Dictionary<string, Setting> CameraAndItsParamDict;
        private Collection<string> CameraAndItsMissingParams;
        private SynchronizingDispatcher threadDispatcher_;

        /// <summary>
        /// Keeps references to the caller's dictionary and missing list, not copies, so
        /// CreateObject fills both in place.
        /// </summary>
        internal CameraComponentFactory(Int64 handle, Dictionary<string, Setting> deviceSettingDictionary, Collection<string> deviceSettingsMissing, SynchronizingDispatcher threadDispatcher)
        {
            handle_ = handle;
            threadDispatcher_ = threadDispatcher;
            CameraAndItsParamDict = deviceSettingDictionary;
            CameraAndItsMissingParams = deviceSettingsMissing;
        }

        internal object CreateObject(ParameterName parameterId, string objname, Type type, Type objType, Type strategyType)
        {
            object returnValue = null;
            object iReadStrategy = null;
            object objectInstance = null;

            // An absent parameter returns null without creating anything; ObjectExist has already
            // added its name to the missing list.
            if (!ObjectExist(parameterId))
            {
                return returnValue;
            }

            try
            {
                Type[] typeArgument = new Type[1] { type };
                // Reference types use strategyType and objType as given, while value types close
                // them over type. For example, type double with open generic types S<> and W<>
                // yields S<double>(handle, id) and W<double>(handle, id, objname, strategy,
                // dispatcher).
                if (type.IsClass)
                {
                    iReadStrategy = Activator.CreateInstance(strategyType, handle_, parameterId);
                    // Constructor arguments are matched by position and type at run time; a
                    // wrapper or strategy without a matching constructor throws here and falls
                    // into the catch below.
                    objectInstance = Activator.CreateInstance(objType, handle_, parameterId, objname, iReadStrategy, threadDispatcher_);
                }
                else
                {
                    Type GenericStrategyType = strategyType.MakeGenericType(typeArgument);
                    Type GenericObjType = objType.MakeGenericType(typeArgument);

                    iReadStrategy = Activator.CreateInstance(GenericStrategyType, handle_, parameterId);
                    objectInstance = Activator.CreateInstance(GenericObjType, handle_, parameterId, objname, iReadStrategy, threadDispatcher_);
                }


                // The wrapper must derive from WrapperBase or the cast throws; the method returns
                // its GetInstance result, not the wrapper itself.
                returnValue = ((WrapperBase)(objectInstance)).GetInstance();

                Setting device = returnValue as Setting;
                // Non-Setting results are returned without event registration and without being
                // cached.
                if (device != null)
                {
                    RegisterForEvents(parameterId, device, type);

                    // The first setting stored under a name is kept; a later one with the same
                    // name is still registered and returned, but not cached.
                    if (!CameraAndItsParamDict.ContainsKey(device.Name))
                        CameraAndItsParamDict.Add(device.Name, device);
                }
            }
            catch (Exception exception)
            {
                string errStr = string.Format("CreateObject Error[{0}] Exception[{1}]", objType.Name, exception.Message);
                handleError(errStr, PicamError.UnexpectedError);
                // Rethrows the original exception after handleError, so the caller receives it
                // with its stack trace intact.
                throw;
            }

            return returnValue;
        }
 
        /// <summary>
        /// Every setting gets access and relevance callbacks; the value callback depends on type,
        /// and a type that matches none of the branches, such as string, gets only the first two.
        /// </summary>
        internal void RegisterForEvents(ParameterName parameterId, Setting setting, Type type)
        {
            try
            {
                // Register Access Event
                setting.CallBackAccess = new CallbackValueAccess(setting.OnValueAccessChanged);
                // Each delegate is stored in a property of the setting before it is passed to
                // native code, so it stays referenced for as long as the setting does.
                PicamError retCode;
                if ((retCode = InterCamEventNotifier.RegisterForValueAccessChanged(handle_, parameterId, setting.CallBackAccess)) != PicamError.None)
                {
                    String message = String.Format("CreateSetting RegisterForEvents Value Access {0}", parameterId.ToString());
                    handleError(message, retCode);
                }

                // Register Relevance Event
                setting.CallBackRelevance = new CallbackInt(setting.OnIsRelevantChanged);
                if ((retCode = InterCamEventNotifier.RegisterForIsRelevantChanged(handle_, parameterId, setting.CallBackRelevance)) != PicamError.None)
                {
                    String message = String.Format("CreateSetting RegisterForEvents Relevance {0}", parameterId.ToString());
                    handleError(message, retCode);
                }

                // int, bool and any enum share the int callback; for example, a bool parameter is
                // registered with RegisterIntValueUpdate. This test stands apart from the chain
                // below, but no type passes both.
                if (type.Equals(typeof(int)) || type.IsEnum || type.Equals(typeof(bool)))
                {
                    // Update Value Events - Boolean & Int
                    setting.CallBack = new CallbackInt(setting.OnValueChanged);
                    if ((retCode = InterCamEventNotifier.RegisterIntValueUpdate(handle_, parameterId, setting.CallBack)) != PicamError.None)
                    {
                        String message = String.Format("CreateSetting RegisterForEvents Int {0}", parameterId.ToString());
                        handleError(message, retCode);
                    }
                }

                // Only one of long, double, RegionOfInterestCollection and Pulse can match, so
                // setting.CallBack ends up holding a single value delegate.
                if (type.Equals(typeof(long)))
                {
                    // Update Value Events - Long
                    setting.CallBack = new CallbackLargeInt(setting.OnValueChanged);
                    if ((retCode = InterCamEventNotifier.RegisterLargeIntValueUpdate(handle_, parameterId, setting.CallBack)) != PicamError.None)
                    {
                        String message = String.Format("CreateSetting RegisterForEvents LargeInt {0}", parameterId.ToString());
                        handleError(message, retCode);
                    }
                }
                else if (type.Equals(typeof(double)))
                {
                    // Update Value Events - Double
                    setting.CallBack = new CallbackDouble(setting.OnValueChanged);
                    if ((retCode = InterCamEventNotifier.RegisterDblValueUpdate(handle_, parameterId, setting.CallBack)) != PicamError.None)
                    {
                        String message = String.Format("CreateSetting RegisterForEvents Double {0}", parameterId.ToString());
                        handleError(message, retCode);
                    }
                }
                else if (type.Equals(typeof(RegionOfInterestCollection)))
                {
                    // Update Value Events - ROI
                    setting.CallBack = new CallbackRegionOfInterest(setting.OnValueChanged);
                    if ((retCode = InterCamEventNotifier.RegisterForRoisValueChanged(handle_, parameterId, setting.CallBack)) != PicamError.None)
                    {
                        String message = String.Format("CreateSetting RegisterForEvents ROI {0}", parameterId.ToString());
                        handleError(message, retCode);
                    }
                }
                else if (type.Equals(typeof(Pulse)))
                {
                    // Update Value Events - Pulse
                    setting.CallBack = new CallbackRegionOfInterest(setting.OnValueChanged);
                    if ((retCode = InterCamEventNotifier.RegisterForPulseValueChanged(handle_, parameterId, setting.CallBack)) != PicamError.None)
                    {
                        String message = String.Format("CreateSetting RegisterForEvents ROI {0}", parameterId.ToString());
                        handleError(message, retCode);
                    }
                }
            }
            catch (Exception exception)
            {
                string errStr = string.Format("RegisterForEvents Error[{0}] Exception[{1}]", type.Name, exception.Message);
                handleError(errStr, PicamError.UnexpectedError);
                // As in CreateObject, the exception propagates; when the call comes from
                // CreateObject, it is reported and rethrown a second time there.
                throw;
            }
        }

        private bool ObjectExist(ParameterName parameterId)
        {
            PicamError retCode;
            int nExist;
            string parameter = String.Format("{0}", parameterId.ToString());

            if ((retCode = InterCamParam.CameraParameterExists(handle_, parameterId, out nExist)) != PicamError.None)
            {
                String message = String.Format("CreateSetting CameraParamExist {0}", parameter.ToString());
                handleError(message, retCode);
            }

            // Convert.ToBoolean maps any nonzero count to true, so only 0 marks the parameter as
            // missing.
            if (System.Convert.ToBoolean(nExist))
            {
                return true;
            }
            else
            {
                // The check keeps each missing name in the list once, even if CreateObject is
                // asked for the same parameter again.
                if (!CameraAndItsMissingParams.Contains(parameterId.ToString()))
                {
                    CameraAndItsMissingParams.Add(parameterId.ToString());
                }
                return false;
            }
        }

        /// <summary>
        /// Builds the text errStr + " Error " + code and returns, so callers continue after it; in
        /// CreateObject and RegisterForEvents it is the rethrow, not this call, that ends the
        /// operation.
        /// </summary>
        internal void handleError(string errStr, PicamError retCode)
        {
            String message = String.Format("{0} Error {1}", errStr, retCode.ToString());
        }
    }
}
