using System;
using System.Runtime.InteropServices;

namespace TorleTo.Interop.PI
{
    /// <summary>
    /// Instance wrappers over the native acquisition buffer, commit, start/stop and readout-count
    /// calls. The class holds no state, so every method just forwards its arguments to the matching
    /// native function.
    /// </summary>
    public sealed class InteropAcquisitionSetup
    {
        #region Extern Calls

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamAdvanced_GetAcquisitionBuffer(Int64 hcam, out InteropAcquisitionBufferStruct acqBuffer);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamAdvanced_SetAcquisitionBuffer(Int64 hcam, InteropAcquisitionBufferStruct acqBuffer);

        /// <summary>
        /// The native side keeps the delegate as a function pointer. The caller must hold a
        /// reference to it until UnregisterForAcquisitionUpdated has been called with that same
        /// instance.
        /// </summary>
        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamAdvanced_RegisterForAcquisitionUpdated(Int64 hcam, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate acqFunction);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamAdvanced_UnregisterForAcquisitionUpdated(Int64 hcam, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate acqFunction);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_StartAcquisition(Int64 hcam);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_AreParametersCommitted(Int64 hcam, out int committed);

        /// <summary>
        /// parameterName points to memory allocated by the native library and is returned raw. It
        /// is not freed here, so the caller owns its release and must read it while failedCount is
        /// greater than zero.
        /// </summary>
        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_CommitParameters(Int64 hcam, out IntPtr parameterName, out int failedCount);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_StopAcquisition(Int64 hcam);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_IsAcquisitionRunning(Int64 hcam, out int running);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamAdvanced_HasAcquisitionBufferOverrun(Int64 hcam, out int overrun);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamAdvanced_CanClearReadoutCountOnline(Int64 hcam, out int clearable);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamAdvanced_ClearReadoutCountOnline(Int64 hcam, out int cleared);
        #endregion

        #region Method Wrappers
        /// <summary>
        /// Determine the contiguous data acquisition buffer
        /// </summary>
        /// <param name="cameraHandle">the integer referencing a particular camera</param>
        /// <param name="acqBuffer">The acqButter determined, if any</param>
        /// <returns>error code from PICam</returns>
        public PicamError GetAcquisitionBuffer(Int64 cameraHandle, out InteropAcquisitionBufferStruct acqBuffer)
        {
            return PicamAdvanced_GetAcquisitionBuffer(cameraHandle, out acqBuffer);
        }

        /// <summary>
        /// Set the data acquisition buffer
        /// </summary>
        /// <param name="cameraHandle">The camera handle of the camera to buffer</param>
        /// <param name="acqBuffer">The Buffer to use for incoming data.</param>
        /// <returns>error code from PICam</returns>
        public PicamError SetAcquisitionBuffer(Int64 cameraHandle, InteropAcquisitionBufferStruct acqBuffer)
        {
            // The struct is passed by value. The buffer memory it describes must stay valid and
            // pinned for as long as acquisition can write into it.
            return PicamAdvanced_SetAcquisitionBuffer(cameraHandle, acqBuffer);
        }

        /// <summary>
        /// Wrapper method for PicamAdvanced_RegisterForAcquisitionUpdated
        /// </summary>
        /// <param name="hcam">Device handle</param>
        /// <param name="acqFunction">The function that will respond to the callback from Picam</param>
        /// <returns>error code from PICam</returns>
        public PicamError RegisterForAcquisitionUpdated(Int64 hcam, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate acqFunction)
        {
            return PicamAdvanced_RegisterForAcquisitionUpdated(hcam, acqFunction);
        }

        /// <summary>
        /// Wrapper method for PicamAdvanced_UnregisterForAcquisitionUpdated
        /// </summary>
        /// <param name="hcam">Device handle</param>
        /// <param name="acqFunction">The function that will respond to the callback from Picam</param>
        /// <returns>error code from PICam</returns>
        public PicamError UnregisterForAcquisitionUpdated(Int64 hcam, [MarshalAs(UnmanagedType.FunctionPtr)] Delegate acqFunction)
        {
            return PicamAdvanced_UnregisterForAcquisitionUpdated(hcam, acqFunction);
        }

        /// <summary>
        /// This begins the acquisition
        /// </summary>
        /// <param name="hcam">The Camera Handle</param>
        /// <returns>error code from PICam</returns>
        public PicamError StartDataAcquisition(Int64 hcam)
        {
            // The out value from AreParametersCommitted can be checked first, and CommitParameters
            // can be used to push uncommitted values before starting.
            return Picam_StartAcquisition(hcam);
        }

        /// <summary>
        /// Is checked to determine if the parameter set is the same as the camera sees it
        /// </summary>
        /// <param name="cameraHandle">The camera handle</param>
        /// <param name="committed">1 if committed 0 if not</param>
        /// <returns>error code from PICam</returns>
        public PicamError AreParametersCommitted(Int64 cameraHandle, out int committed)
        {
            return Picam_AreParametersCommitted(cameraHandle, out committed);
        }

        /// <summary>
        /// Commits the parameter values in the collecion to the device. If there are values that won't commit (off chip lowpass) the will be returned here.
        /// </summary>
        /// <param name="hcam">device handle</param>
        /// <param name="parameterName">the address of the array of parameters that failed to commit.</param>
        /// <param name="failedCount">the count of parameters that failed to commit.</param>
        /// <returns>error code from PICam</returns>
        public PicamError CommitParameters(Int64 hcam, out IntPtr parameterName, out int failedCount)
        {
            return Picam_CommitParameters(hcam, out parameterName, out failedCount);
        }

        /// <summary>
        /// Terminates a data acquisition.
        /// </summary>
        /// <param name="hcam">The device handle for the camera.</param>
        /// <returns>error code from PICam</returns>
        public PicamError StopDataAcquisition(Int64 hcam)
        {
            return Picam_StopAcquisition(hcam);
        }

        /// <summary>
        /// Checks to see if the camera is in Acquisition mode.
        /// </summary>
        /// <param name="hcam">The camera handle for a specific camera.</param>
        /// <param name="running">The intiger is the camera is in acquistion mode.</param>
        /// <returns>error code from PICam</returns>
        public PicamError IsAcquisitionRunning(Int64 hcam, out int running)
        {
            return Picam_IsAcquisitionRunning(hcam, out running);
        }

        /// <summary>
        /// Reports whether or not the acquiion buffer overran during acqisition.
        /// </summary>
        /// <param name="hcam">The camera handle for the device.</param>
        /// <param name="overrun">The returned value indicating an overrun.</param>
        /// <returns>error code from PICam</returns>
        public PicamError HasAcquisitionBufferOverrun(Int64 hcam, out int overrun)
        {
            return PicamAdvanced_HasAcquisitionBufferOverrun(hcam, out overrun);
        }

        /// <summary>
        /// Can the Pixel Count be cleared online
        /// </summary>
        /// <param name="hcam">Camera handle for associated camera</param>
        /// <param name="clearable">the return value=1 the count can be cleared</param>
        /// <returns>error code from PICam</returns>
        public PicamError CanClearReadoutCountOnline(Int64 hcam, out int clearable)
        {
            return PicamAdvanced_CanClearReadoutCountOnline(hcam, out clearable);
        }

        /// <summary>
        /// Zeroes the pixel readout count while data acquisition is active
        /// </summary>
        /// <param name="hcam">Camera handle for associated camera</param>
        /// <param name="cleared">the return value total pixels have been cleared online</param>
        /// <returns>error code from PICam</returns>
        public PicamError ClearReadoutCountOnline(Int64 hcam, out int cleared)
        {
            return PicamAdvanced_ClearReadoutCountOnline(hcam, out cleared);
        }
        #endregion
    }
}
