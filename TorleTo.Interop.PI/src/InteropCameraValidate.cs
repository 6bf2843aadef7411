using System;
using System.Linq;
using System.Runtime.InteropServices;


namespace TorleTo.Interop.PI
{
    /// <summary>
    /// Stateless wrapper over the driver's validation, refresh and commit calls. The camera handle
    /// is passed in on every call. Each Validate method hands back a driver-owned pointer, and the
    /// caller must release it with the matching Free method.
    /// </summary>
    public sealed class InteropCameraValidate
    {
        /// <summary>
        /// The result is allocated by the driver and must be released through
        /// Picam_DestroyDependentValidationResult. It must not be freed with a .NET allocator.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "PicamAdvanced_ValidateDependentParameter")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamAdvanced_ValidateDependentParameter(
            System.Int64 hcam,
            ParameterName paramId,
            out IntPtr ptr
            );

        /// <summary>
        /// Pairs only with the pointer returned by PicamAdvanced_ValidateDependentParameter.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_DestroyDependentValidationResult")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_DestroyDependentValidationResult(IntPtr memory);

        /// <summary>
        /// Returns one driver block covering every dependent parameter. It is released with
        /// Picam_DestroyDependentValidationResults, not the singular form.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "Picam_ValidateAllDependentParameters")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_ValidateAllDependentParameters(
            System.Int64 hcam,
            out IntPtr ptr
            );

        [DllImport("PiCam.Dll", EntryPoint = "Picam_DestroyDependentValidationResults")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_DestroyDependentValidationResults(IntPtr memory);

        /// <summary>
        /// Each validation entry point has its own destroy function. Mixing a pointer with the
        /// wrong destroy call hands the driver memory of a different layout.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "PicamAdvanced_ValidateParameter")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamAdvanced_ValidateParameter(
            System.Int64 hcam,
            ParameterName paramId,
            out IntPtr ptr
            );

        [DllImport("PiCam.Dll", EntryPoint = "Picam_DestroyValidationResults")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_DestroyValidationResults(IntPtr memory);

        [DllImport("PiCam.Dll", EntryPoint = "Picam_DestroyValidationResult")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_DestroyValidationResult(IntPtr memory);

        /// <summary>
        /// The pointer written here is released through Picam_DestroyValidationResults.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "PicamAdvanced_ValidateParameters")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamAdvanced_ValidateParameters(
            System.Int64 hcam,
            out IntPtr ptr
            );

        /// <summary>
        /// Overwrites the library's copy of one parameter with the value read back from the device.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "PicamAdvanced_RefreshParameterFromCameraDevice")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamAdvanced_RefreshParameterFromCameraDevice
        (
            System.Int64 hcam,
            ParameterName paramId
        );

        [DllImport("PiCam.Dll", EntryPoint = "PicamAdvanced_RefreshParametersFromCameraDevice")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamAdvanced_RefreshParametersFromCameraDevice
        (
            System.Int64 hcam
        );

        /// <summary>
        /// Sends every parameter held by the library to the device in one call.
        /// </summary>
        [DllImport("PiCam.Dll", EntryPoint = "PicamAdvanced_CommitParametersToCameraDevice")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamAdvanced_CommitParametersToCameraDevice
        (
            System.Int64 hcam
        );

        /// <summary>
        /// Validate a dependent parameter
        /// </summary>
        /// <param name="cameraHandle">the connected camera handle</param>
        /// <param name="parameterId">parameter Id number</param>
        /// <param name="resultStruc">return result structure</param>
        /// <param name="ptr">returns memory pointer to free</param>
        /// <returns>Picam error condition code</returns>
        public PicamError ValidateDependentParameter(
            System.Int64 cameraHandle,
            ParameterName parameterId,
            ref InteropDependentValidationResult resultStruc,
            out IntPtr ptr
            )
        {
            // Keeps the driver's status so the caller receives it unchanged. No exception is
            // raised for a failed validation.
            PicamError apiError = PicamError.None;

            // The result struct is read only when the driver reports success. On failure,
            // resultStruc keeps whatever the caller passed in.
            if ((apiError = PicamAdvanced_ValidateDependentParameter(cameraHandle, parameterId, out ptr)) == PicamError.None)
            {
                // Success with a null pointer returns None and leaves resultStruc unchanged.
                // Callers must not assume the struct was filled just because the status is None.
                if (ptr.Equals(System.IntPtr.Zero))
                    return apiError;

                // PtrToStructure copies the top-level fields only. Any pointers inside the struct
                // still point into driver memory, so ptr must stay unreleased until the caller has
                // finished reading through them.
                resultStruc = (InteropDependentValidationResult)Marshal.PtrToStructure(ptr, typeof(InteropDependentValidationResult));
            }
            return apiError;
        }

        /// <summary>
        /// release memory
        /// </summary>
        /// <param name="memory">memory pointer as returned</param>
        /// <returns>Picam error condition code</returns>
        public PicamError FreeDependentValidationResult(
            IntPtr memory
            )
        {
            PicamError apiError;
            // A failed release is turned into an ArgumentException. So whenever this method
            // returns normally, the value it returns is None.
            if ((apiError = Picam_DestroyDependentValidationResult(memory)) != PicamError.None)
            {
                ArgumentException ex = new ArgumentException("Memory release failed " + memory.ToString());
                throw ex;
            }
            return apiError;
        }

        /// <summary>
        /// Validate all parameters dependents
        /// </summary>
        /// <param name="cameraHandle">the connected camera handle</param>
        /// <param name="resultStruc">return result structure</param>
        /// <param name="ptr">returns memory pointer to free</param>
        /// <returns>Picam error condition code</returns>
        public PicamError ValidateAllDependentParameter(
            System.Int64 cameraHandle,
            ref InteropDependentValidationResults resultStruc,
            out IntPtr ptr
            )
        {
            PicamError apiError = PicamError.None;

            // Same pattern as the single-parameter form: the struct is read only on success with a
            // non-null pointer.
            if ((apiError = Picam_ValidateAllDependentParameters(cameraHandle, out ptr)) == PicamError.None)
            {
                if (ptr.Equals(System.IntPtr.Zero))
                    return apiError;

                // Nested arrays in the results struct still live in driver memory until
                // FreeDependentValidationResults is called with ptr.
                resultStruc = (InteropDependentValidationResults)Marshal.PtrToStructure(ptr, typeof(InteropDependentValidationResults));
            }
            return apiError;
        }

        /// <summary>
        /// release memory
        /// </summary>
        /// <param name="memory">memory pointer as returned</param>
        /// <returns>Picam error condition code</returns>
        public PicamError FreeDependentValidationResults(
            IntPtr memory
            )
        {
            PicamError apiError;
            // As with the other Free methods, a nonzero destroy status throws, so the return value
            // is always None.
            if ((apiError = Picam_DestroyDependentValidationResults(memory)) != PicamError.None)
            {
                ArgumentException ex = new ArgumentException("Memory release failed " + memory.ToString());
                throw ex;
            }
            return apiError;
        }

        /// <summary>
        /// Validates a parameter
        /// </summary>
        /// <param name="cameraHandle">the connected camera handle</param>
        /// <param name="parameterId">parameter Id number</param>
        /// <param name="resultStruc">return result structure</param>
        /// <param name="ptr">returns memory pointer to free</param>
        /// <returns>Picam error condition code</returns>
        public PicamError ValidateParameter(
            System.Int64 cameraHandle,
            ParameterName parameterId,
            ref InteropValidationResult resultStruc,
            out IntPtr ptr
            )
        {
            PicamError apiError = PicamError.None;

            // On success with a non-null pointer, the single validation result is copied into
            // resultStruc.
            if ((apiError = PicamAdvanced_ValidateParameter(cameraHandle, parameterId, out ptr)) == PicamError.None)
            {
                if (ptr.Equals(System.IntPtr.Zero))
                    return apiError;

                // Release ptr with FreeValidationResult (singular), not FreeValidationResults.
                resultStruc = (InteropValidationResult)Marshal.PtrToStructure(ptr, typeof(InteropValidationResult));
            }
            return apiError;
        }

        /// <summary>
        /// release memory
        /// </summary>
        /// <param name="memory">memory pointer as returned</param>
        /// <returns>Picam error condition code</returns>
        public PicamError FreeValidationResults(
            IntPtr memory
            )
        {
            PicamError apiError;
            // Pairs with pointers from ValidateAllParameters. Passing a single-result pointer here
            // sends the wrong layout to the driver.
            if ((apiError = Picam_DestroyValidationResults(memory)) != PicamError.None)
            {
                ArgumentException ex = new ArgumentException("Memory release failed " + memory.ToString());
                throw ex;
            }
            return apiError;
        }

        /// <summary>
        /// release memory
        /// </summary>
        /// <param name="memory">memory pointer as returned</param>
        /// <returns>Picam error condition code</returns>
        public PicamError FreeValidationResult(
            IntPtr memory
            )
        {
            PicamError apiError;
            // Pairs with pointers from ValidateParameter.
            if ((apiError = Picam_DestroyValidationResult(memory)) != PicamError.None)
            {
                ArgumentException ex = new ArgumentException("Memory release failed " + memory.ToString());
                throw ex;
            }
            return apiError;
        }

        /// <summary>
        /// Validate all the camera settings
        /// </summary>
        /// <param name="cameraHandle">the connected camera handle</param>
        /// <param name="resultStruc">return result structure</param>
        /// <param name="ptr">returns memory pointer to free</param>
        /// <returns>Picam error condition code</returns>
        public PicamError ValidateAllParameters(
            System.Int64 cameraHandle,
            ref InteropValidationResults resultStruc,
            out IntPtr ptr
            )
        {
            PicamError apiError = PicamError.None;

            // A non-None status returns at once, and resultStruc is left as the caller passed it.
            if ((apiError = PicamAdvanced_ValidateParameters(cameraHandle, out ptr)) == PicamError.None)
            {
                if (ptr.Equals(System.IntPtr.Zero))
                    return apiError;
                // The copied struct stays valid for reading only until ptr is released with
                // FreeValidationResults.
                resultStruc = (InteropValidationResults)Marshal.PtrToStructure(ptr, typeof(InteropValidationResults));
            }
            return apiError;
        }

        /// <summary>
        /// Refreshes the specified parameter from the camera device
        /// </summary>
        /// <param name="cameraHandle">the connected camera handle</param>
        /// <param name="parameterId">parameter Id number</param>
        /// <returns>Picam error condition code</returns>
        public PicamError RefreshParameter(
            System.Int64 cameraHandle,
            ParameterName parameterId
            )
        {
            // The driver status is returned as is. Unlike the Free methods, a failure here does
            // not throw.
            return PicamAdvanced_RefreshParameterFromCameraDevice(cameraHandle, parameterId);
        }

        /// <summary>
        /// Refreshes all parameters from the camera device
        /// </summary>
        /// <param name="cameraHandle">the connected camera handle</param>
        /// <returns>Picam error condition code</returns>
        public PicamError RefreshParameters(
            System.Int64 cameraHandle
            )
        {
            return PicamAdvanced_RefreshParametersFromCameraDevice(cameraHandle);
        }

        /// <summary>
        /// Sends all parameters to the camera device
        /// </summary>
        /// <param name="cameraHandle">the connected camera handle</param>
        /// <returns>Picam error condition code</returns>
        public PicamError CommitAllParameters(
            System.Int64 cameraHandle
            )
        {
            // Only this call writes to the device. Changes to parameters in the library take
            // effect on the camera only after a commit.
            return PicamAdvanced_CommitParametersToCameraDevice(cameraHandle);
        }

    }
}
