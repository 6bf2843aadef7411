/*
 * Exposes the PiCam native library's camera-parameter functions to .NET code. Most public methods
 * pass a camera handle and a ParameterName to one DllImport entry point and return its PicamError
 * unchanged. Scalar getters and setters move values straight across. The ROI, pulse and
 * default-value getters return raw IntPtr results, which DestroyRois or DestroyPulse can release.
 * The modulation and status-purview methods marshal data themselves: they copy a native array into
 * managed memory and then release the native block, or they build a native buffer from managed
 * structs and free it after the call. The class has no fields, so calls share no state.
 */
using System;
using System.Runtime.InteropServices;

namespace TorleTo.Interop.PI
{
    /// <summary>
    /// PI Camera class provides the interop function calls for camera parameter setting functions
    /// </summary>
    public sealed class InteropCameraParameterSetting
    {
        #region DLLImports 

        #region Diagnostic
        /// <summary>
        /// Every import here returns a 4-byte integer that the marshaller reads as the PicamError
        /// enum, and each reports its answer through an out or ref argument. In this one, exists
        /// receives a flag where 1 means true and 0 means false.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_DoesParameterExist")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_DoesParameterExist(
                  long hcam ,
                  ParameterName param_id ,
                  out int exists);

 
        /// <summary>
        /// Asks whether the parameter can be changed while the camera is online, and returns the
        /// answer as an integer flag in onlineable.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_CanSetParameterOnline")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_CanSetParameterOnline(
                   long hcam ,
                   ParameterName param_id ,
                   out int onlineable);

        #endregion


        /// <summary>
        /// The three value getters differ only in the type of their out argument: a 32-bit int, a
        /// 64-bit Int64 or a double.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_GetParameterIntegerValue")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_GetParameterIntegerValue(
             long hcam,
             ParameterName paramId,
             out int value);

        /// <summary>
        /// Reads a parameter as a 64-bit integer and writes it into the out argument.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_GetParameterLargeIntegerValue")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_GetParameterLargeIntegerValue(
            long hcam,
             ParameterName paramId,
             out Int64 value);
 
        /// <summary>
        /// Reads a parameter as a double-precision value and writes it into the out argument.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_GetParameterFloatingPointValue")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_GetParameterFloatingPointValue(
             long hcam,
             ParameterName paramId,
             out double value);

        /// <summary>
        /// Reports the value type of a parameter in the out argument, so a caller can pick the
        /// matching getter or setter.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_GetParameterValueType")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_GetParameterValueType(
                   long hcam,
                   ParameterName paramId,
                   out ValueType type);

        /// <summary>
        /// The mask is passed by ref, so the caller's variable goes in as a pointer and the native
        /// call overwrites it in place.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "PicamAdvanced_GetParameterDynamics")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError PicamAdvanced_GetParameterDynamics(
            long hcam,
            ParameterName paramId,
            ref DynamicsMask dynamicSetting);
 
        /// <summary>
        /// Like the dynamics import, access is passed by ref and is filled by the native side.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_GetParameterValueAccess")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_GetParameterValueAccess(
            long hcam,
            ParameterName paramId,
            ref ValueAccess access);

         /// <summary>
         /// The three setters pass their value by value in the matching width, and only the
         /// PicamError comes back.
         /// </summary>
         [DllImport("PiCam.Dll", EntryPoint = "Picam_SetParameterIntegerValue")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_SetParameterIntegerValue(
             long hcam,
             ParameterName paramId,
             int value);

        /// <summary>
        /// Sets a parameter from a 64-bit integer.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_SetParameterLargeIntegerValue")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_SetParameterLargeIntegerValue(
            long hcam,
             ParameterName paramId,
             Int64 value);
 
        /// <summary>
        /// Sets a parameter from a double.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_SetParameterFloatingPointValue")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_SetParameterFloatingPointValue(
             long hcam,
             ParameterName paramId,
             double value);

        /// <summary>
        /// The CanSet imports check a candidate value and report the answer as an integer flag in
        /// settable.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_CanSetParameterIntegerValue")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_CanSetParameterIntegerValue(
             long hcam,
             ParameterName paramId,
             int value,
             out int settable);

        /// <summary>
        /// Checks a candidate 64-bit integer value and reports whether it can be set.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_CanSetParameterLargeIntegerValue")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_CanSetParameterLargeIntegerValue(
            long hcam,
             ParameterName paramId,
             Int64 value,
             out int settable);
 
        /// <summary>
        /// Checks a candidate double value and reports whether it can be set.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_CanSetParameterFloatingPointValue")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_CanSetParameterFloatingPointValue(
             long hcam,
             ParameterName paramId,
             double value,
             out int settable);
 
        /// <summary>
        /// Passing the ROI struct by ref makes the marshaller hand the native function a pointer to
        /// the caller's struct.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_SetParameterRoisValue")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_SetParameterRoisValue(
            long hcam,
            ParameterName paramId,
            ref InteropRegionsOfInterestStructs regionsOfInterest);

        /// <summary>
        /// The out IntPtr points to a block owned by the native library, and Picam_DestroyRois is
        /// the matching release call.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_GetParameterRoisValue")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_GetParameterRoisValue(
            long hcam,
            ParameterName paramId,
            out IntPtr regionsOfInterest);

        /// <summary>
        /// Releases an ROI block that was returned through an IntPtr by the ROI value or
        /// default-value getter.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_DestroyRois")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_DestroyRois(
            IntPtr regionsOfInterest);

        /// <summary>
        /// Checks a candidate ROI set, passed by ref, and reports in settable whether it can be
        /// set.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_CanSetParameterRoisValue")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_CanSetParameterRoisValue(
            long hcam,
            ParameterName paramId,
            ref InteropRegionsOfInterestStructs regionsOfInterest,
            out int settable);

        /// <summary>
        /// Writes a pulse value from a managed struct that is passed by reference.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_SetParameterPulseValue")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_SetParameterPulseValue(
                    long hcam,
                    ParameterName paramId,
                    ref InteropPulseStruct pulse);

        /// <summary>
        /// Returns the current pulse as a pointer to native memory, which Picam_DestroyPulses
        /// releases.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_GetParameterPulseValue")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_GetParameterPulseValue(
                  long hcam,
                  ParameterName paramId,
                  out IntPtr pulse);

        /// <summary>
        /// Releases a pulse block returned by the pulse getters.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_DestroyPulses")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_DestroyPulses(
                 IntPtr pulse);

         /// <summary>
         /// Checks a candidate pulse and reports in settable whether it can be set.
         /// </summary>
         [DllImport("PiCam.Dll", EntryPoint = "Picam_CanSetParameterPulseValue")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_CanSetParameterPulseValue(
            long hcam,
            ParameterName paramId,
            ref InteropPulseStruct pulse,
            out int settable);

        /// <summary>
        /// Releases the modulations block that both modulation getters return. GetModulationsValue
        /// and GetDefaultModulations call it only after they have copied out every element.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_DestroyModulations")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_DestroyModulations(
            IntPtr modulations);

        /// <summary>
        /// camera is declared Int64, which in C# is the same type as long, so the wrapper's long
        /// handle passes through without conversion.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_GetParameterModulationsValue")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_GetParameterModulationsValue(
            Int64 camera,
            ParameterName parameter,
            out IntPtr modulations);

        /// <summary>
        /// The modulations header is passed by ref. It holds a count and a pointer to a native
        /// buffer that the wrapper fills before the call.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_SetParameterModulationsValue")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_SetParameterModulationsValue( 
            Int64 camera,
            ParameterName parameter,
            ref InteropPicamModulations modulations);

        /// <summary>
        /// Takes the same header layout as the setter and also returns an integer flag in settable.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_CanSetParameterModulationsValue")]
        [return: MarshalAs(UnmanagedType.I4)]
         static extern PicamError Picam_CanSetParameterModulationsValue(
            Int64 camera,
            ParameterName parameter,
            ref InteropPicamModulations modulations,
            out int settable);

        /// <summary>
        /// Returns the default modulations in the same header-plus-array layout as the
        /// current-value getter.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_GetParameterModulationsDefaultValue")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_GetParameterModulationsDefaultValue(
            Int64 camera,
            ParameterName parameter,
            out IntPtr modulations);

        /// <summary>
        /// The default-value getters mirror the current-value getters: scalar defaults come back in
        /// out values, and ROI and pulse defaults come back as native pointers.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_GetParameterIntegerDefaultValue")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_GetParameterIntegerDefaultValue(
             Int64 hcam,
            ParameterName paramId,
            out Int32 defaultValue);

        /// <summary>
        /// Returns the 64-bit integer default for a parameter.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_GetParameterLargeIntegerDefaultValue")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_GetParameterLargeIntegerDefaultValue(
             Int64 hcam,
             ParameterName paramId,
             out Int64 defaultValue);
 
        /// <summary>
        /// Returns the double default for a parameter.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_GetParameterFloatingPointDefaultValue")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_GetParameterFloatingPointDefaultValue(
             Int64 hcam,
             ParameterName paramId,
             out double defaultValue);

        /// <summary>
        /// Returns the default ROIs as a pointer to native memory.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_GetParameterRoisDefaultValue")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_GetParameterRoisDefaultValue(
             Int64 hcam,
             ParameterName paramId,
             out IntPtr roiDefaults);

        /// <summary>
        /// Returns the default pulse as a pointer to native memory.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_GetParameterPulseDefaultValue")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_GetParameterPulseDefaultValue(
             Int64 hcam,
             ParameterName paramId,
             out IntPtr defaultValue);

        /// <summary>
        /// Takes only the handle, because it acts on every parameter of the camera at once.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_RestoreParametersToDefaultValues")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_RestoreParametersToDefaultValues(
            Int64 hcam);

        /// <summary>
        /// Reports as an integer flag whether the status parameter supports waiting.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_CanWaitForStatusParameter")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_CanWaitForStatusParameter(
            Int64 hcam,
            ParameterName paramId,
            out int canWait);

        /// <summary>
        /// Releases the purview block returned by Picam_GetStatusParameterPurview.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_DestroyStatusPurviews")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_DestroyStatusPurviews(
            IntPtr pointer);

        /// <summary>
        /// Returns a pointer to a native purview structure, which GetStatusPurview reads as a count
        /// plus a values pointer.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_GetStatusParameterPurview")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_GetStatusParameterPurview(
            Int64 hcam,
            ParameterName paramId,
            out IntPtr pointer);

         /// <summary>
         /// timeout is passed as a 32-bit integer, and the wrapper names it in milliseconds.
         /// </summary>
         [DllImport("PiCam.Dll", EntryPoint = "Picam_WaitForStatusParameterValue")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_WaitForStatusParameterValue(
            Int64 hcam,
            ParameterName paramId,
            Int32 value,
            Int32 timeout);

        /// <summary>
        /// Returns an estimate, in milliseconds, of how long the status parameter will take to
        /// reach value.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_EstimateTimeToStatusParameterValue")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError Picam_EstimateTimeToStatusParameterValue(
            Int64 hcam,
            ParameterName paramId,
            Int32 value,
            out Int32 timeEstimateMilliseconds);

        /// <summary>
        /// The delegate is marshalled as a native function pointer. The managed delegate has to
        /// stay referenced for as long as native code may call it, or the garbage collector can
        /// reclaim it.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "PicamAdvanced_CancelNotifyWhenStatusParameterValue")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError PicamAdvanced_CancelNotifyWhenStatusParameterValue(
            long deviceOrAccessory,
            ParameterName parameter,
            int value,
            [MarshalAs(UnmanagedType.FunctionPtr)] Delegate functionPtr);

        /// <summary>
        /// Registers the same kind of function-pointer callback, which fires when the status
        /// parameter reaches value. It is undone by the cancel import above with matching
        /// arguments.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "PicamAdvanced_NotifyWhenStatusParameterValue")]
        [return: MarshalAs(UnmanagedType.I4)]
        static extern PicamError PicamAdvanced_NotifyWhenStatusParameterValue(
            long deviceOrAccessory,
            ParameterName parameter,
            int value,
            [MarshalAs(UnmanagedType.FunctionPtr)] Delegate functionPtr);
        
       
        #endregion

        #region Wrapper Camera Methods

        /// <summary>
        /// Camera parameter exists
        /// </summary>
        /// <param name="cameraHandle">input camera handle</param>
        /// <param name="parameterId">Parameter</param>
        /// <param name="exists">1 = true, 0 = false</param>
        /// <returns>PicamError</returns>
        ///

        public PicamError CameraParameterExists(
            long cameraHandle,
            ParameterName parameterId,
            out int exists)
        {
            string.Format("-> CameraParameterExists {0}", parameterId.ToString());
           // exists is assigned only by the native call, and the PicamError goes back to the
           // caller unchanged.
           return Picam_DoesParameterExist(
                        cameraHandle,
                        parameterId,
                        out exists);

        }
        
        /// <summary>
        /// Parameter can be set online
        /// </summary>
        /// <param name="cameraHandle">input camera handle</param>
        /// <param name="parameterId">input parameter id</param>
        /// <param name="onlineable">1 = true, 0 = false</param>
        /// <returns>Picam error</returns>
        public PicamError CanSetParameterOnline(
           long cameraHandle,
            ParameterName parameterId,
            out int onlineable)
        {
            string.Format("-> CanSetParameterOnline {0}", parameterId.ToString());
            // onlineable comes back as an int rather than a bool, so callers test it against zero.
            return Picam_CanSetParameterOnline(
                       cameraHandle,
                       parameterId,
                       out onlineable);
        }

       
        /// <summary>
        ///  Getting Parameter Value
        /// </summary>
        /// <param name="cameraHandle">input </param>
        /// <param name="parameterId">input</param>
        /// <param name="value">output</param>
        /// <returns>Picam error</returns>
        public PicamError GetIntegerParameter(
        long  cameraHandle,
        ParameterName parameterId,
        out int value)
        {
            string.Format("-> GetIntegerParameter int {0}", parameterId.ToString());
            // Pure pass-through: no range checks are made here, and an unsupported parameter is
            // reported only through the returned PicamError.
            return  Picam_GetParameterIntegerValue(
                  cameraHandle,
                  parameterId,
                  out value);
        }

        /// <summary>
        /// The 64-bit counterpart of GetIntegerParameter, for parameters whose values do not fit in
        /// 32 bits.
        /// </summary>
        public PicamError GetLargeIntegerParameter(
            long  cameraHandle, 
            ParameterName parameterId, 
            out Int64 value)
        {
            string.Format("-> GetLargeIntegerParameter int64 {0}", parameterId.ToString());
            return Picam_GetParameterLargeIntegerValue(
                   cameraHandle, 
                   parameterId, 
                   out value);
        }
        /// <summary>
        /// The floating-point counterpart of the integer getters.
        /// </summary>
        public PicamError GetDoubleParameter(
            long  cameraHandle, 
            ParameterName parameterId, 
            out double value)
        {
            string.Format("-> GetDoubleParameter double {0}", parameterId.ToString());
            return Picam_GetParameterFloatingPointValue(
                   cameraHandle, 
                   parameterId, 
                   out value);           
        }

        /// <summary>
        /// The returned ValueType says which of the typed getters and setters fits this parameter.
        /// </summary>
        public PicamError GetParameterType(
            long  cameraHandle,
            ParameterName parameterId,
            out ValueType type)
        {
            string.Format("-> GetParameterType type {0}", parameterId.ToString());
            return Picam_GetParameterValueType(
                      cameraHandle,
                     parameterId,
                     out type);
        }

        /// <summary>
        /// dynamicSetting is passed by ref, so the caller must initialise it before the call, and
        /// the native function overwrites it.
        /// </summary>
        public PicamError GetSettingDynamicsMask(
            long  cameraHandle,
            ParameterName parameterId,
            ref DynamicsMask dynamicSetting)
        {
            string.Format("-> GetParameterDynamicsMask Access {0}", parameterId.ToString());
            return PicamAdvanced_GetParameterDynamics(
                        cameraHandle,
                        parameterId,
                        ref dynamicSetting);
       }

        /// <summary>
        /// access follows the same by-ref pattern as the dynamics mask.
        /// </summary>
        public PicamError GetParameterValueAccess(
            long  cameraHandle,
            ParameterName parameterId,
            ref ValueAccess access)
        {
            string.Format("-> Picam_GetParameterValueAccess Access {0}", parameterId.ToString());
            return Picam_GetParameterValueAccess(
                        cameraHandle,
                       parameterId,
                       ref access);
        }




        /// <summary>
        /// Sets a 32-bit value directly. Callers that want to check first can use
        /// CanSetParameterInteger.
        /// </summary>
        public PicamError SetParameterInteger(
            long  cameraHandle, 
            ParameterName parameterId, 
            Int32 value)
        {
            string.Format("-> SetParameterInteger int {0} = {1}", parameterId.ToString(), value.ToString() );
           return Picam_SetParameterIntegerValue(
                   cameraHandle, 
                   parameterId, 
                   value); 
        }
        /// <summary>
        /// Sets a 64-bit value directly.
        /// </summary>
        public PicamError SetParameterLargeInteger(
            long  cameraHandle, 
            ParameterName parameterId, 
            Int64 value)
        {
            string.Format("-> SetParameterLargeInteger int64 {0} = {1}", parameterId.ToString(), value.ToString());
            return Picam_SetParameterLargeIntegerValue(cameraHandle,parameterId,value);
        }

        /// <summary>
        /// Sets a double value directly.
        /// </summary>
        public PicamError SetParameterDouble(
            long  cameraHandle,
            ParameterName parameterId,
            double value)
        {
             string.Format("-> SetParameterDouble double {0} = {1}", parameterId.ToString(), value.ToString());
            return Picam_SetParameterFloatingPointValue(cameraHandle,parameterId,value);
        }

        /// <summary>
        /// Checks whether value would be accepted. The int flag is passed through as-is, unlike the
        /// modulation check, which converts it to bool.
        /// </summary>
        public PicamError CanSetParameterInteger(
            long  cameraHandle,
            ParameterName parameterId,
            int value,
            out int settable)
        {
            string.Format("-> CanSetParameterInteger int {0} = {1}", parameterId.ToString(), value.ToString());
            return Picam_CanSetParameterIntegerValue(cameraHandle,parameterId,value,out settable);
          }

        /// <summary>
        /// The 64-bit variant of the settable check.
        /// </summary>
        public PicamError CanSetParameterLargeInteger(
            long  cameraHandle,
            ParameterName parameterId,
            Int64 value,
            out int settable)
        {
            string.Format("-> CanSetParameterLargeInteger int64 {0} = {1}", parameterId.ToString(), value.ToString());
            return Picam_CanSetParameterLargeIntegerValue(cameraHandle,parameterId,value,out settable);
          }
        /// <summary>
        /// The double variant of the settable check.
        /// </summary>
        public PicamError CanSetParameterDouble(
            long  cameraHandle,
            ParameterName parameterId,
            double value,
            out int settable)
        {
            string.Format("-> CanSetParameterDouble double {0} = {1}", parameterId.ToString(), value.ToString());
            return  Picam_CanSetParameterFloatingPointValue(cameraHandle,parameterId,value,out settable);
        }

        /// <summary>
        /// The caller's ROI struct is passed by ref, so any pointers inside it must stay valid for
        /// the duration of the call.
        /// </summary>
        public PicamError SetParameterRegionsOfInterest(
            long  cameraHandle, 
            ParameterName parameterId, 
            ref InteropRegionsOfInterestStructs regionsOfInterest)
        {
                 string.Format("-> SetParameterRegionsOfInterest {0} ", parameterId.ToString());
                 return Picam_SetParameterRoisValue(cameraHandle, parameterId, ref regionsOfInterest);
        }

        /// <summary>
        /// The returned pointer refers to native memory. Read it with Marshal.PtrToStructure, then
        /// release it with DestroyRois.
        /// </summary>
        public PicamError GetParameterRegionsOfInterest(
            long  cameraHandle,
            ParameterName parameterId,
            out IntPtr regionsOfInterest)
        {
             string.Format("-> GetParameterRegionsOfInterest {0} ", parameterId.ToString());
            return Picam_GetParameterRoisValue(
                        cameraHandle,
                        parameterId,
                        out regionsOfInterest);
        }


        /// <summary>
        /// Passes the pointer straight to the native release function. Reading through it
        /// afterwards would touch freed memory.
        /// </summary>
        public PicamError DestroyRois(IntPtr regionsOfInterest)
        {
            string.Format("-> DestroyRois {0} ", regionsOfInterest.ToString());
            return Picam_DestroyRois(regionsOfInterest);
        }

         /// <summary>
         /// Checks an ROI set by ref and returns the settable flag as an int.
         /// </summary>
         public PicamError CanSetParameterRegionsOfInterest(
            long  cameraHandle,
            ParameterName parameterId,
            ref InteropRegionsOfInterestStructs regionsOfInterest,
            out int settable)
        {
            string.Format("-> CanSetParameterRegionsOfInterest {0} ", parameterId.ToString());
            return Picam_CanSetParameterRoisValue(
                       cameraHandle,
                       parameterId,
                       ref regionsOfInterest,
                       out settable);
        }       

         /// <summary>
         /// Writes the caller's pulse struct by reference.
         /// </summary>
         public PicamError SetParameterPulseValue(
                    long  cameraHandle,
                    ParameterName parameterId,
                    ref InteropPulseStruct pulse)
         {
             string.Format("-> SetParameterPulse {0} ", parameterId.ToString());
             return Picam_SetParameterPulseValue(cameraHandle, parameterId, ref pulse);

         }
 
         /// <summary>
         /// Like the ROI getter, this returns a native pointer that DestroyPulse releases.
         /// </summary>
         public PicamError GetParameterPulseValue(
                    long  cameraHandle,
                    ParameterName parameterId,
                    out IntPtr pulse)
         {
             string.Format("-> GetParameterPulseValue {0} ", parameterId.ToString());
             return Picam_GetParameterPulseValue(
                        cameraHandle,
                        parameterId,
                        out pulse);

         }

         /// <summary>
         /// Releases a pulse block obtained from the pulse getters.
         /// </summary>
         public PicamError DestroyPulse(IntPtr pulse)
         {
             string.Format("-> DestroyPulse {0} ", pulse.ToString());
            return Picam_DestroyPulses(pulse);
         }

        /// <summary>
        /// Checks a pulse struct and reports the settable flag as an int.
        /// </summary>
        public PicamError CanSetParameterPulseValue(
                   long  cameraHandle,
                   ParameterName parameterId,
                   ref InteropPulseStruct pulse,
                   out int settable)
        {
            string.Format("-> CanSetParameterPulse {0} ", parameterId.ToString());
            return Picam_CanSetParameterPulseValue(
                        cameraHandle,
                        parameterId,
                        ref pulse,
                        out settable);
        }

        /// <summary>
        /// Reads the current modulations into a managed array. Unlike the ROI and pulse getters, it
        /// copies every element out before releasing the native block, so the caller never holds
        /// native memory.
        /// </summary>
        public PicamError GetModulationsValue(
            long cameraHandle,
            ParameterName parametername,
            out InteropPicamModulation[] modulations
            )
        {
            // Starting with an empty array means the caller receives a non-null, zero-length array
            // when the native call fails.
            modulations = new InteropPicamModulation[0];
            PicamError err;
            // The out argument overwrites this value, so it needs no particular initial value.
            IntPtr modulationArray = new IntPtr();
            err = Picam_GetParameterModulationsValue(
                cameraHandle, 
                parametername, 
                out modulationArray);

            // The returned pointer is read only on success, so a failed call never dereferences
            // it.
            if (err == PicamError.None)
            {
                //create InteropPicamModulations Structure (native array)
                InteropPicamModulations actual = (InteropPicamModulations)Marshal.PtrToStructure(
                    modulationArray, typeof(InteropPicamModulations));
                //allocate an array of InteropPicamModulation with the correctly interpreted size
                modulations = new InteropPicamModulation[actual.modulation_count];

                // Elements are stored back to back starting at modulation_array, so the read walks
                // forward one struct size at a time.
                IntPtr modulationPointer = actual.modulation_array;
                // loop over the array and read the values, do not forget to combine pointers
                for (int i = 0; i < actual.modulation_count; i++)
                {
                    // Each element is read at the current address. With a struct size S and a
                    // count of 3, the reads happen at base, base plus S and base plus 2S.
                    modulations[i] = (InteropPicamModulation)Marshal.PtrToStructure(modulationPointer, typeof(InteropPicamModulation));
                    // increase modulation pointer to get next structure
                    modulationPointer = (IntPtr)((long)modulationPointer + Marshal.SizeOf(typeof(InteropPicamModulation)));
                }
                
                // release memory
                err = Picam_DestroyModulations(modulationArray);
                              

            }
            // On success, err has been replaced by the result of Picam_DestroyModulations, so a
            // failed release shows up as an error even though modulations is already filled.
            return err;
        }

        /// <summary>
        /// Builds a native modulations buffer from managed structs, passes its header to the native
        /// setter, then frees the buffer. The buffer exists only for the duration of the call.
        /// </summary>
        public PicamError SetModulationsValue(
            long cameraHandle, 
            ParameterName parameterName, 
            InteropPicamModulation[] modulationArray)
        {            
            // Calculate the (native) size of all modulations --> pinning the structures is not allowed since they contain pointers...
            int modSize = Marshal.SizeOf(typeof(InteropPicamModulation));
            // The allocation is element size times element count. An empty array asks for zero
            // bytes and leaves the count at zero, and a null array throws when its Length is read.
            IntPtr arrayPtr = Marshal.AllocCoTaskMem(modSize*modulationArray.Length);
            // The header struct carries only the count and the pointer to the buffer, and is
            // passed by ref below.
            InteropPicamModulations modulation = new InteropPicamModulations();
            modulation.modulation_count = modulationArray.Length;
            modulation.modulation_array = arrayPtr;
            //Copy each modulation into the array memory
            for (int i = 0; i < modulationArray.Length; i++)
            {
                // The fDeleteOld argument is false because the memory is freshly allocated and
                // holds no earlier structure to clean up. For example, with a 24-byte element,
                // index 2 is written 48 bytes past the start.
                Marshal.StructureToPtr(modulationArray[i], new IntPtr(modulation.modulation_array.ToInt64() + (i * modSize)), false);
            }
           
            // call picam function, don't forget ref
            PicamError err = Picam_SetParameterModulationsValue(
                cameraHandle, 
                parameterName, 
                ref modulation);
                        
            // free memory
            Marshal.FreeCoTaskMem(arrayPtr);
            // The native call's result is returned after the buffer is freed. The free does not
            // change err.
            return err;
        }

        /// <summary>
        /// Uses the same buffer-building steps as SetModulationsValue, then turns the native
        /// integer flag into a bool.
        /// </summary>
        public PicamError CanSetParameterModulationsValue(
            long cameraHandle, 
            ParameterName parameterName, 
            InteropPicamModulation[] modulations, 
            out bool settable)
        {
            // The header is filled in two steps: the buffer pointer now, and the count after the
            // copy loop. Both are in place before the native call reads them.
            InteropPicamModulations modulation = new InteropPicamModulations();
            // Calculate the (native) size of all modulations --> pinning the structures is not allowed since they contain pointers...
            int modSize = Marshal.SizeOf(typeof(InteropPicamModulation));
            // size is the total byte count of the buffer. It is zero for an empty input, and the
            // loop below is then skipped.
            int size = modSize * modulations.Length;
            // This memory is owned here and is freed with FreeCoTaskMem once the native check
            // returns.
            IntPtr arrayPtr = Marshal.AllocCoTaskMem(size);
            modulation.modulation_array = arrayPtr;
            //Copy each modulation into the array memory
            for (int i = 0; i < modulations.Length; i++)
            {
                // Each struct goes at its own offset, i times modSize, matching the contiguous
                // layout the native side reads.
                Marshal.StructureToPtr(modulations[i], new IntPtr(modulation.modulation_array.ToInt64() + (i * modSize)), false);
            }
            // The count must match the number of structs copied, or the native side would read
            // past the written region or stop short of it.
            modulation.modulation_count = modulations.Length;
            // call picam function, don't forget ref
            int set;
            // set receives the native flag, and err is kept separately so it can be returned after
            // the cleanup.
            PicamError err = Picam_CanSetParameterModulationsValue(
                cameraHandle, 
                parameterName, 
                ref modulation,
                out set);

            // Any nonzero value counts as true. For example, 1 gives true and 0 gives false.
            settable = (set == 0) ? false : true;

            // free memory
            Marshal.FreeCoTaskMem(arrayPtr);
            // The buffer is already released at this point, so err is the only remaining result.
            return err;
        }

        /// <summary>
        /// Mirrors GetModulationsValue but reads the parameter's default modulations instead of its
        /// current ones.
        /// </summary>
        public PicamError GetDefaultModulations(
            long cameraHandle, 
            ParameterName parameterName, out InteropPicamModulation[] modulations)
        {
            // A zero-length array is the result seen by the caller when the native call fails.
            modulations = new InteropPicamModulation[0];
            IntPtr modulationArray = new IntPtr();
            // modulationArray is dereferenced below only if this call reports no error.
            PicamError err = Picam_GetParameterModulationsDefaultValue(cameraHandle, parameterName, out modulationArray);
            
            //create InteropPicamModulations Structure (native array)
            if (err == PicamError.None)
            {
                // The header gives the element count and the address of the first element.
                InteropPicamModulations actual = (InteropPicamModulations)Marshal.PtrToStructure(modulationArray, typeof(InteropPicamModulations));
                //allocate an array of InteropPicamModulation with the correctly interpreted size
                modulations = new InteropPicamModulation[actual.modulation_count];

                // The walk starts at the first element and advances by the managed-computed native
                // struct size.
                IntPtr modulationPointer = actual.modulation_array;
                // loop over the array and read the values, do not forget to combine pointers
                for (int i = 0; i < actual.modulation_count; i++)
                {
                    // Each element is copied into managed memory before the native block is
                    // destroyed.
                    modulations[i] = (InteropPicamModulation)Marshal.PtrToStructure(modulationPointer, typeof(InteropPicamModulation));
                    // increase modulation pointer to get next structure
                    modulationPointer = (IntPtr)((long)modulationPointer + Marshal.SizeOf(typeof(InteropPicamModulation)));
                }
                // As in GetModulationsValue, the release result becomes the returned error.
                err = Picam_DestroyModulations(modulationArray);
            }
            // Returns either the query error or the release result.
            return err;
        }

        #region convert 

        /// <summary>
        /// Copies the scalar fields of the interop modulation constraint directly. Each range-typed
        /// field goes through InteropConstraints.GetRangeData, which writes into the target field
        /// by ref.
        /// </summary>
        public ModulationConstraintStruct ConvertModulationInteropConstraint(InteropPicamModulationsConstraint result)
        {
            // The new struct starts with default field values, and each assignment below
            // overwrites one of them.
            ModulationConstraintStruct constraint = new ModulationConstraintStruct();
            constraint.scope = result.scope;
            constraint.severity = result.severity;
            constraint.emptySet = result.emptySet;
            constraint.maximum_modulation_count = result.maximum_modulation_count;
            
            // The range fields are passed by ref, so GetRangeData writes directly into this
            // struct's fields rather than returning a copy.
            InteropConstraints.GetRangeData(result.duration_constraint, ref constraint.duration_constraint);
            InteropConstraints.GetRangeData(result.frequency_constraint, ref constraint.frequency_constraint);
           InteropConstraints.GetRangeData(result.phase_constraint, ref constraint.phase_constraint);
            InteropConstraints.GetRangeData(result.output_signal_frequency_constraint, ref constraint.output_signal_frequency_constraint);
            
            return constraint;
        }

        /// <summary>
        /// Converts a pulse constraint the same way: scalar fields are assigned directly and range
        /// fields are filled through GetRangeData.
        /// </summary>
        public PulseConstraintStruct ConvertPulseInteropConstraint(InteropPulseConstraint result)
        {
            // Fields not assigned below keep their default values.
            PulseConstraintStruct constraint = new PulseConstraintStruct();        
            constraint.scope = result.scope;
            constraint.severity = result.severity;
            constraint.emptySet = result.emptySet;
            constraint.maxDuration = result.maxDuration;
            constraint.minDuration = result.minDuration;

            // Width and delay are the two range fields that are converted by ref.
            InteropConstraints.GetRangeData(result.widthConstraint, ref constraint.widthConstraint); 
            InteropConstraints.GetRangeData(result.delayConstraint, ref constraint.delayConstraint);

            return constraint;
        }

        #endregion

        /// <summary>
        /// A pass-through to the native integer default getter, with nothing added.
        /// </summary>
        public PicamError GetParameterIntegerDefaultValue(
             long  cameraHandle,
            ParameterName parameterId,
            out int defaultValue)
        {
            string.Format("-> GetParameterIntegerDefaultValue {0} ", parameterId.ToString());
            return Picam_GetParameterIntegerDefaultValue(
                        cameraHandle,
                       parameterId,
                       out defaultValue);
        }

        /// <summary>
        /// A pass-through for 64-bit defaults.
        /// </summary>
        public PicamError GetParameterLargeIntegerDefaultValue(
            long  cameraHandle, 
            ParameterName parameterId,
            out Int64 defaultValue)
        {
            string.Format("-> GetParameterLargeIntegerDefaultValue {0} ", parameterId.ToString());
            return Picam_GetParameterLargeIntegerDefaultValue(
                 cameraHandle, 
                 parameterId, 
                 out defaultValue);
        }

        /// <summary>
        /// A pass-through for double defaults.
        /// </summary>
        public PicamError GetParameterFloatingPointDefaultValue(
            long  cameraHandle, 
            ParameterName parameterId, 
            out double defaultValue)
        {
            string.Format("-> GetParameterFloatingPointDefaultValue {0} ", parameterId.ToString());
            return Picam_GetParameterFloatingPointDefaultValue(
                cameraHandle, 
                parameterId,
                 out defaultValue);
        }

        /// <summary>
        /// Returns native memory, which DestroyRois can release.
        /// </summary>
        public PicamError GetParameterRoisDefaultValue(
            long  cameraHandle,
            ParameterName parameterId,
            out IntPtr roiDefaults)
        {
             string.Format("-> GetParameterRoisDefaultValue {0} ", parameterId.ToString());
            return Picam_GetParameterRoisDefaultValue(
                        cameraHandle,
                       parameterId,
                       out roiDefaults);
        }

        /// <summary>
        /// Returns native memory, which DestroyPulse can release.
        /// </summary>
        public PicamError GetParameterPulseDefaultValue(
            long  cameraHandle,
            ParameterName parameterId,
            out IntPtr defaultValue)
        {
             string.Format("-> GetParameterPulseDefaultValue {0} ", parameterId.ToString());
            return Picam_GetParameterPulseDefaultValue(
                        cameraHandle,
                        parameterId,
                       out defaultValue);
        }

        /// <summary>
        /// Affects all parameters of the given camera handle at once, and returns only the native
        /// status.
        /// </summary>
        public PicamError RestoreParametersToDefault(long  cameraHandle)
        {
                    return Picam_RestoreParametersToDefaultValues(cameraHandle);
        }

        /// <summary>
        /// Converts the native integer flag into a bool, so callers do not have to compare it with
        /// zero.
        /// </summary>
        public PicamError CanWaitForStatusParameter(
            long  cameraHandle,
           ParameterName parameterId,
           out bool canWait)
        {
            string.Format("-> CanWaitForStatusParameter {0} ", parameterId.ToString());
            // can is assigned by the native call through its out argument before it is read.
            int can;
           PicamError err = Picam_CanWaitForStatusParameter(
                        cameraHandle,
                        parameterId,
                        out can);
           // Zero maps to false and any other value maps to true.
           canWait = can == 0 ? false : true;
           return err;
        }

        /// <summary>
        /// Copies the purview, the list of values the status parameter can take, into a managed int
        /// array. Unlike the modulation getters, it leaves purview null on failure.
        /// </summary>
        public PicamError GetStatusPurview(
            long  cameraHandle,
            ParameterName parameterId,
            out int[] purview)
        {
            purview = null;
            string.Format("-> GetStatusPurview {0} ", parameterId.ToString());
            // The pointer is filled by the native call and is read only when that call succeeds.
            IntPtr ptr = IntPtr.Zero;
            // err holds the query result and is the value returned. The release call's result is
            // not stored in it.
            PicamError err = Picam_GetStatusParameterPurview(cameraHandle,parameterId,out ptr);
            if (err == PicamError.None)
            {
                // The native structure supplies valueCount and a pointer to the values.
                InteropPicamStatusPurview iPsp = (InteropPicamStatusPurview)Marshal.PtrToStructure(ptr, typeof(InteropPicamStatusPurview));
                // The managed array is sized exactly to valueCount, so a count of 0 gives an empty
                // array.
                purview = new int[iPsp.valueCount];
                // Copies valueCount 32-bit integers from the native values pointer. This must
                // happen before the release call below frees the structure read at 824.
                Marshal.Copy(iPsp.valuesArray, purview, 0, iPsp.valueCount);
                Picam_DestroyStatusPurviews(ptr);
            }
            return err;
        }

        /// <summary>
        /// Blocks inside the native call until the value is reached or the timeout in milliseconds
        /// runs out. The outcome is reported only through PicamError.
        /// </summary>
        public PicamError WaitForStatusParameterValue(
            long  cameraHandle,
            ParameterName parameterId,
            Int32 value,
            Int32 timeOutMs)
        {
            string.Format("-> WaitForStatusParameterValue {0} ", parameterId.ToString());
            return Picam_WaitForStatusParameterValue(
                                cameraHandle,
                                parameterId,
                               value,
                               timeOutMs);
        }

        /// <summary>
        /// Returns the estimate through the out value without waiting.
        /// </summary>
        public PicamError EstimateTimeToStatusParameterValue(
            long  cameraHandle,
            ParameterName parameterId,
            Int32 value,
            out Int32 timeEstimateMilliseconds)
        {
             string.Format("-> EstimateTimeToStatusParameterValue {0} ", parameterId.ToString());
            return Picam_EstimateTimeToStatusParameterValue(
                                cameraHandle,
                                parameterId,
                               value,
                               out timeEstimateMilliseconds);
        }

        /// <summary>
        /// Removes a registration made by RegisterForStatusNotification. It passes the same handle,
        /// parameter, value and delegate on to the native function.
        /// </summary>
        public PicamError CancelStatusNotification(
            long cameraHandle, 
            ParameterName parameterId, 
            int value, 
            [MarshalAs(UnmanagedType.FunctionPtr)] 
            Delegate valueUpdate)
        {
            string.Format("-> CancelStatusNotification for Value {0} and ID {1}",value, parameterId);
            // The delegate is marshalled as a function pointer, so it should be the same instance
            // that was registered.
            return PicamAdvanced_CancelNotifyWhenStatusParameterValue(cameraHandle, parameterId, value, valueUpdate);
        }

        /// <summary>
        /// Registers a callback for when the status parameter reaches value. The caller must keep
        /// the delegate referenced until it is cancelled.
        /// </summary>
        public PicamError RegisterForStatusNotification(
            long cameraHandle, 
            ParameterName parameterId, 
            int value, 
            [MarshalAs(UnmanagedType.FunctionPtr)] 
            Delegate valueUpdate)
        {
             string.Format("-> RegisterForStatusNotification for Value {0} and ID {1}", value, parameterId);
            // Returns the native status of the registration directly.
            return PicamAdvanced_NotifyWhenStatusParameterValue(cameraHandle, parameterId, value, valueUpdate);
        }

      

        #endregion

    }
}
