using System;
using System.Runtime.InteropServices;
using System.Text;

namespace TorleTo.Interop.PI
{
    /// <summary>
    /// Instance wrappers over camera and demo-camera native calls. Handles are 64-bit values issued
    /// by the native library, and the class itself holds no state.
    /// </summary>
    public sealed class InteropCamera
    {
        #region "External Methods"

        /// <summary>
        /// The StringBuilder is marshalled as a native character buffer. The id parameter is passed
        /// by ref so that native code can fill in the new camera's identifier.
        /// </summary>
        [DllImport("PiCam.Dll")]
        [return:MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_ConnectDemoCamera(Model model, StringBuilder serial_number, ref DeviceIdStruct id);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_DisconnectDemoCamera(DeviceIdStruct id);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_IsDemoCamera(DeviceIdStruct id, out int demo);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamAdvanced_OpenCameraDevice(DeviceIdStruct CameraID, out Int64 hcam);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamAdvanced_GetCameraModel(Int64 hcam, out Int64 CameraModelHwnd);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamAdvanced_CloseCameraDevice(Int64 hcam);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_DestroyHandles(IntPtr handle_array);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamAdvanced_GetOpenCameraDevices(out IntPtr device_array, out int device_count);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_IsCameraConnected(Int64 hcam, out int connected);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_IsCameraFaulted(Int64 hcam, out int faulted);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_IsCameraIDConnected(DeviceIdStruct id, out int connected);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError Picam_IsCameraIDOpenElsewhere(DeviceIdStruct id, out int open_elsewhere);

        [DllImport("PiCam.Dll")]
        [return: MarshalAs(UnmanagedType.I4)]
        private static extern PicamError PicamAdvanced_GetHandleType(Int64 hcam, out HandleType type);
        #endregion

        #region "Method Wrappers"

        /// <summary>
        /// Wrapper method for the extern Picam_ConnectDemoCamera
        /// </summary>
        /// <param name="model">Type of camera to create</param>
        /// <param name="serial_number">Serial number of the camera.</param>
        /// <param name="id">DeviceIdStruct created from the calliing method</param>
        /// <returns></returns>
        public PicamError ConnectDemoCamera(Model model, StringBuilder serial_number, ref DeviceIdStruct id)
        {
            return Picam_ConnectDemoCamera(model, serial_number, ref id);
        }

        /// <summary>
        /// Calls the wrapper interface that then calls the various camera functions
        /// </summary>
        /// <param name="id">The ID of the Device to disconnect</param>
        /// <returns>Method error code</returns>
        public PicamError DisconnectDemoCamera(DeviceIdStruct id)
        {
            return Picam_DisconnectDemoCamera(id);
        }

        /// <summary>
        /// Calls the wrapper interface that then calls the various camera functions
        /// </summary>
        /// <param name="id">The Camera ID structure</param>
        /// <param name="demo">0 or 1 if the camera is demo camera</param>
        /// <returns>Method error code</returns>
        public PicamError IsDemoCamera(DeviceIdStruct id, out int demo)
        {
            return Picam_IsDemoCamera(id, out demo);
        }

        /// <summary>
        /// Calls the wrapper interface that then calls the various camera functions
        /// </summary>
        /// <param name="cameraHandle">The Camera Handler is returned from the method.</param>
        /// <param name="cameraId">The camera Id the represents the camera to connect.</param>
        /// <returns>Method error code</returns>
        public PicamError OpenCameraDevice(out Int64 cameraHandle, DeviceIdStruct cameraId)
        {
            // The argument order is swapped from the native call, which takes the ID first and the
            // out handle second.
            return PicamAdvanced_OpenCameraDevice(cameraId, out cameraHandle);
        }

        /// <summary>
        /// Calls the wrapper interface that then calls the various camera functions
        /// </summary>
        /// <param name="cameraHandle">The handle of the camera to get</param>
        /// <param name="cameraModelHandle">The model object representing the camera.</param>
        /// <returns>Method error code</returns>
        public PicamError GetModelHwnd(Int64 cameraHandle, out Int64 cameraModelHandle)
        {
            return PicamAdvanced_GetCameraModel(cameraHandle, out cameraModelHandle);
        }

        /// <summary>
        /// Calls the wrapper interface that then calls the various camera functions
        /// </summary>
        /// <param name="cameraHandle">Handle to the camera to close</param>
        /// <returns>Method error code</returns>
        public PicamError CloseCameraDevice(Int64 cameraHandle)
        {
            return PicamAdvanced_CloseCameraDevice(cameraHandle);
        }

        /// <summary>
        /// Return a list of the currently open camera handles.  The camera handle is an integer that represents all the camear realted resources.
        /// </summary>
        /// <param name="devices">The list of open handles.</param>
        /// <returns></returns>
        public PicamError GetOpenCameraDevices(out Int64[] devices)
        {
            // Same copy-then-free pattern as accessory handles. On error the result is an empty
            // array, and destroy is called only for a non-empty native list.
            IntPtr devicePointer;
            int deviceCount;

            PicamError errorResult = PicamAdvanced_GetOpenCameraDevices(out devicePointer, out deviceCount);
            if (errorResult != PicamError.None)
            {
                devices = new Int64[0];
            }
            else
            {
                devices = new Int64[deviceCount];
                if (deviceCount != 0)
                {
                    // This copies deviceCount Int64 handles. For example, 2 open cameras means 16
                    // bytes are read before the native array is freed.
                    Marshal.Copy(devicePointer, devices, 0, deviceCount);
                    Picam_DestroyHandles(devicePointer);
                }
            }

            return errorResult;
        }

        /// <summary>
        /// Determines if a camera with the given handle is connected.
        /// </summary>
        /// <param name="cameraHandle">The camera to determine the connection status of.</param>
        /// <param name="connected">The return value of the whether the camera is connected.</param>
        /// <returns>Method Error Code</returns>
        public PicamError IsCameraConnected(Int64 cameraHandle, out int connected)
        {
            return Picam_IsCameraConnected(cameraHandle, out connected);
        }

        /// <summary>
        /// Determines if a camera with the given handle is faulted.
        /// </summary>
        /// <param name="cameraHandle">The camera to determine the faulted status of.</param>
        /// <param name="faulted">The return value of the whether the camera is faulted.</param>
        /// <returns>Method Error Code</returns>
        public PicamError IsCameraFaulted(Int64 cameraHandle, out int faulted)
        {
            return Picam_IsCameraFaulted(cameraHandle, out faulted);
        }

        /// <summary>
        /// The CameraID being checked for connection status
        /// </summary>
        /// <param name="id">The CameraID being ceck for connection status</param>
        /// <param name="connected">Whether the CameraID is connected</param>
        /// <returns>Method Error Code</returns>
        public PicamError IsCameraIDConnected(DeviceIdStruct id, out int connected)
        {
            return Picam_IsCameraIDConnected(id, out connected);
        }

        /// <summary>
        /// Whether the current camera is open elsewhere
        /// </summary>
        /// <param name="id">The Cameras identifier</param>
        /// <param name="open_elsewhere">whether the given camera ID is open elsewhere</param>
        /// <returns>Method Error Code</returns>
        public PicamError IsCameraIDOpenElsewhere(DeviceIdStruct id, out int open_elsewhere)
        {
            return Picam_IsCameraIDOpenElsewhere(id, out open_elsewhere);
        }

        /// <summary>
        /// The camera handle whose handle-type needs to be retrieved
        /// </summary>
        /// <param name="cameraHandle">The camera handle whose handle-type needs to be retrieved</param>
        /// <param name="type">The type of handle</param>
        /// <returns></returns>
        public PicamError GetHandleType(Int64 cameraHandle, out HandleType type)
        {
            return PicamAdvanced_GetHandleType(cameraHandle, out type);
        }

        #endregion
    }
}
