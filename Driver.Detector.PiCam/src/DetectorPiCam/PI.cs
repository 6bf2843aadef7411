using TorleTo.Interop.PI;
using PeldaRa.Library;

namespace DetectorPiCam
{
    /// <summary>
    /// Shared, process-wide instances of the PICam interop interfaces, so every part of the driver
    /// calls the library through the same objects.
    /// </summary>
    public static class PI
    {
        /// <summary>
        /// An instance of the camera interface
        /// </summary>
        public static InteropCamera Camera = new InteropCamera();

        /// <summary>
        /// An instance of the camera parameter setting interface
        /// </summary>
        public static InteropCameraParameterSetting CameraParameterSetting = new InteropCameraParameterSetting();

        /// <summary>
        /// An instance of the acquisition set up interface
        /// </summary>
        public static InteropAcquisitionSetup AcquisitionSetup = new InteropAcquisitionSetup();

        /// <summary>
        /// An instance of the camera validation interface
        /// </summary>
        public static InteropCameraValidate CameraValidate = new InteropCameraValidate();

        /// <summary>
        /// An instance of the camera callback interface
        /// </summary>
        public static InteropCameraCallback CameraCallback = new InteropCameraCallback();

        /// <summary>
        /// An instance of the constraints interface
        /// </summary>
        public static InteropConstraints Constraints = new InteropConstraints();

        /// <summary>
        /// An instance of the diagnostics interface
        /// </summary>
        public static InteropDiagnostics Diagnostics = new InteropDiagnostics();

        /// <summary>
        /// An instance of the internal access interface
        /// </summary>
        public static InteropInternalAccess InternalAccess = new InteropInternalAccess();

        /// <summary>
        /// An instance of the external library interface
        /// </summary>
        public static NativeMethods NativeMethods = new NativeMethods();
    }
}
