using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Threading;

using TorleTo.Interop.PI;
using TorleTo.SupportServices.Threading;


namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Primary interface for accessing individual attached cameras.  As configuration and configuration monitoring is done at this level, applications
    /// should use Dependency Injection to access this objects static Instance() method.  The DeviceManager should be Disposed when working with devices is complete if
    /// applications need to monitor a devices configuration property changes.
    /// </summary>
    public class DeviceManager : IDisposable
    {
        #region Interface

        /// <summary>
        /// Event that is raised when a configured PI camera device is attached.
        /// </summary>
        public event EventHandler<DeviceFoundEventArgs> DeviceFound;
        /// <summary>
        /// Event that is raised when a configured PI camera device is detached.
        /// </summary>
        public event EventHandler<DeviceLostEventArgs> DeviceLost;
        /// <summary>
        /// Event that is raised when a configured PI camera device faults.
        /// </summary>
        public event EventHandler<DeviceFaultedEventArgs> DeviceFaulted;


        #endregion

        #region Implementation

        /// <summary>
        /// Written by FoundCamera on the notification thread and polled by ConnectDemoCamera on the
        /// caller's thread. volatile makes sure the polling loop sees the cleared value.
        /// </summary>
        volatile bool _waitingForFoundCamera;

        readonly ReadOnlyCollection<CameraDevice> CameraDevicesReadOnly;
        readonly Collection<CameraDevice> cameraDevices;

        readonly ReadOnlyCollection<AccessoryDevice> AccessoryDevicesReadOnly;
        readonly Collection<AccessoryDevice> accessoryDevices;

        readonly Collection<CameraDevice> lostCameraDevices = new Collection<CameraDevice>();
        readonly ReadOnlyCollection<CameraDevice> lostCameraDevicesReadOnly;

        readonly Collection<AccessoryDevice> lostAccessoryDevices = new Collection<AccessoryDevice>();
        readonly ReadOnlyCollection<AccessoryDevice> lostAccessoryDevicesReadOnly;

        readonly ReadOnlyCollection<string> demoModels_;
        TorleTo.Interop.PI.NativeMethods InteropCamInit_ = new TorleTo.Interop.PI.NativeMethods();
        TorleTo.Interop.PI.InteropCamera interopCamera_ = new TorleTo.Interop.PI.InteropCamera();

        Builder builder;


        private DeviceManager()
        {
            PicamError ret = InteropCamInit_.Initialize();
            if (ret != PicamError.None) {
                handleError("Picam Initialization Failed", ret);
            }

            // Set only after Initialize succeeded. Dispose(bool) checks it, so a failed start
            // never closes devices or calls Uninitialize.
            inited_ = true;
            builder = new Builder(this);

            // Load the Lost device's list
            builder.GetUnavailableCameraList(ref lostCameraDevices);
            // ReadOnlyCollection wraps the live collection rather than copying it, so later Add
            // and Remove calls show through the public properties.
            this.lostCameraDevicesReadOnly = new ReadOnlyCollection<CameraDevice>(this.lostCameraDevices);
     
            // and then load the available devices
            this.cameraDevices = builder.GetCameraList();
            this.CameraDevicesReadOnly = new ReadOnlyCollection<CameraDevice>(this.cameraDevices);

            // Lost Accessories
            // and then load the accessoryLost list
            this.builder.GetUnavailableAccessoryList(ref lostAccessoryDevices);
            this.lostAccessoryDevicesReadOnly = new ReadOnlyCollection<AccessoryDevice>(this.lostAccessoryDevices);

            //Available Accessories
            // and then load the available devices
            this.accessoryDevices = this.builder.GetAccessoryList();
            this.AccessoryDevicesReadOnly = new ReadOnlyCollection<AccessoryDevice>(this.accessoryDevices);

            // This is a snapshot taken once at construction. The model list does not change
            // afterwards.
            this.demoModels_ = new ReadOnlyCollection<string>(this.builder.GetAvailableDemoCameraModelsList()); 
        }

        /// <summary>
        /// The finalizer only runs if Dispose() was never called, because Dispose() suppresses it.
        /// In that case devices are still closed and PICam is uninitialized.
        /// </summary>
        ~DeviceManager()
        {
            this.Dispose(false);
        }

        bool disposed_;
        bool inited_;

        /// <summary>
        /// Dispose all the configured devices as well as any other resources the manager may hold.
        /// </summary>
        public void Dispose()
        {
            // Take care with this class as it is a singleton. Handle requests against a single instance only, unless
            // designed to survive across test instances.
            if (this.disposed_)
            {
                return;
            }

            // Set before cleanup, so a second Dispose call returns even if the first one throws
            // partway through.
            this.disposed_ = true;
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        private void Dispose(bool disposing)
        {
            // The disposing flag is not used here; native devices are released on both the Dispose
            // and finalizer paths.
            if (this.inited_)
            {
                // This call unloads all cameras (RELEASE THE CAMERAS)
                long[] cameras;
                PicamError errcode = interopCamera_.GetOpenCameraDevices(out cameras);
                // If listing the open cameras fails, closing is skipped but Uninitialize still
                // runs. Close results are ignored so one failure does not stop the rest.
                if (errcode == PicamError.None)
                {
                    foreach (long camera in cameras)
                    {
                        interopCamera_.CloseCameraDevice(camera);
                    }
                }
                long[] accessories;
                errcode = InteropAccessory.GetOpenAccessoryDevices(out accessories);
                if (errcode == PicamError.None) { 
                    foreach (long accessory in accessories) {
                        InteropAccessory.CloseAccessory(accessory);
                    }
                }

                // Unloading Picam libraries
                InteropCamInit_.Uninitialize();
            }
        }

        #region Read only interface properties / Indexers


        /// <summary>
        /// Camera Devices readonly property.
        /// </summary>
        public ReadOnlyCollection<CameraDevice> CameraDevices
        {
            get
            {
                return CameraDevicesReadOnly;
            }
        }
        /// <summary>
        /// Returns a read-only collection of camera devices that are configured but NOT currently available.
        /// </summary>
        /// <remarks>
        /// This method supports FCIT testing.
        /// </remarks>
        public ReadOnlyCollection<CameraDevice> LostCameraDevices
        {
            get
            {
                return lostCameraDevicesReadOnly;
            }
        }


        /// <summary>
        /// Accessory Devices readonly property.
        /// </summary>
        public ReadOnlyCollection<AccessoryDevice> AccessoryDevices
        {
            get
            {
                return AccessoryDevicesReadOnly;
            }
        }
        /// <summary>
        /// Returns a read-only collection of accessory devices that are configured but NOT currently available.
        /// </summary>
        /// <remarks>
        /// This method supports FCIT testing.
        /// </remarks>
        public ReadOnlyCollection<AccessoryDevice> LostAccessoryDevices
        {
            get
            {
                return lostAccessoryDevicesReadOnly;
            }
        }


        #endregion //Read only interface properties / Indexers


        /// <summary>
        /// The device manager instance.
        /// </summary>
        /// <remarks>
        /// DeviceManager is a Singleton, implemented as a C# friendly Singleton.
        /// There can only ever be this single Instance of the device manager in the application. Applications should use
        /// Dependency Injection to access this object instance.
        /// Configuration is done at the Device Manager level, and if device settings are going to be monitored
        /// for changes the device manager should be Disposed when monitoring is no longer desired.
        /// </remarks>
        /// <returns>The singleton instance reference.</returns>
        public static DeviceManager Instance()
        {
            // Since it is a singleton, we use the singleton pattern, but the monostate pattern is another alternative.
            if (DeviceManager.instance_.Value.disposed_)
            {
                throw new ObjectDisposedException("DeviceManager");
            }

            return DeviceManager.instance_.Value;
        }


       

        /// <summary>
        /// Get the models available for creating demo cameras.
        /// </summary>
        public ReadOnlyCollection<string> AvailableDemoCameraModels { get { return demoModels_; } }

        /// <summary>
        /// Connect a demo camera.
        /// </summary>
        /// <param name="model">The selected model</param>
        /// <param name="serialNumber">The entered serial number</param>
        /// <returns>The connected camera object, or null if failed</returns>
        public CameraDevice ConnectDemoCamera(string model, string serialNumber)
        {
            Model emodel = NativeMethods.NameToModel(model);

            DeviceIdStruct outputId = new DeviceIdStruct();
            // The output id strings are prefilled to 64 characters before being passed by ref to
            // the interop call.
            outputId.sensorName = new String(' ', 64);
            outputId.serialNumber = new String(' ', 64);

            System.Text.StringBuilder serial = new System.Text.StringBuilder(serialNumber);

            // Demo serial numbers don't really count - CameraIDs are unique using serialnumber:interface
            string str = serialNumber;
            // For example, "1234" becomes "1234:Demo". That form is compared with the lost list,
            // while the interop call below gets the plain serial.
            str += ":Demo";

            bool IsLost = true;
            foreach (var lost in lostCameraDevices) {
                if (String.Compare(model, lost.Identification.CameraIDStruc.model.ToString()) == 0 
                    && String.Compare(str, lost.Identification.CameraIDStruc.serialNumber.ToString()) == 0) {
                        if (lost.IsCameraIDOpenElsewhere()) {
                            IsLost = false;
                            break;
                        }
                }
            }

            // Set this before the interop call, not after. FoundCamera clears it on the callback
            // thread and may do so before ConnectDemoCamera returns, so setting it later would
            // overwrite that clear and force the full wait.
            _waitingForFoundCamera = true; // will be set in foundCamera

            PicamError ret = interopCamera_.ConnectDemoCamera(emodel, serial, ref outputId);
            if (ret != PicamError.None) {
                handleError("Camera ConnectDemoCamera Failed", ret);
            }
            
            Identification identification_ = new Identification(outputId, null);

            // maxPasses counts passes of the wait loop. i runs from 0 to 700 inclusive, which is 701
            // sleeps of 10 ms, so the wait lasts about 7 seconds at most.
            int maxPasses = 700;
            for (int i = 0; _waitingForFoundCamera && i <= maxPasses; i++) {
                // IsLost is false only when a lost camera with the same model and "serial:Demo"
                // serial reported IsCameraIDOpenElsewhere. In that case the wait is skipped and
                // the lookup below runs at once.
                if (!IsLost) {
                    _waitingForFoundCamera = false;
                    break;
                }

                Thread.Sleep(10);
            }
            _waitingForFoundCamera = false;

            // The camera must already have been added to cameraDevices by FoundCamera. handleError
            // always throws, so a timeout ends in an IOException rather than a null return.
            CameraDevice cam = null;
            foreach (var tmpcam in cameraDevices) {
                if (tmpcam.IsIdentifiedAs(identification_)) {
                    cam = tmpcam;
                    break;
                }
            }
            if (cam == null) {
                handleError("Camera ConnectDemoCamera Failed", PicamError.UnexpectedError);
            }
            return cam; // The Notification method should have added the camera to the list already
        }

        /// <summary>
        /// Disconnects a virtual demo camera.
        /// </summary>
        /// <param name="camera"></param>
        public void DisconnectDemoCamera(CameraDevice camera)
        {
            // handleError always throws, so camera is never dereferenced while it is null.
            if (camera == null) {
                handleError("Camera DisConnectDemoCamera Failed", PicamError.NoCamerasAvailable);
            }

            // Nothing here changes cameraDevices or lostCameraDevices. They change only when a
            // Removed detection arrives through CameraDetection.
            PicamError ret = interopCamera_.DisconnectDemoCamera(camera.Identification.CameraIDStruc);
            if (ret != PicamError.None) {
                handleError("Camera DisconnectDemoCamera Failed", ret);
            }
        }

        /// <summary>
        /// Check is a given camera is a demo camera.
        /// </summary>
        /// <param name="camera">The camera to check</param>
        /// <returns>True if the camera is a demo camera.</returns>
        public bool IsDemoCamera(Camera camera)
        {
            int outputValue;
            PicamError ret = interopCamera_.IsDemoCamera(camera.Identification.CameraIDStruc, out outputValue);
            if (ret != PicamError.None) {
                handleError("Camera Is Demo Failed", ret);
            }

            // Any nonzero output counts as a demo camera.
            return (outputValue == 0) ? false : true;
        }

        internal void CameraDetection (DeviceIdStruct cameraId, long cameraHandle, DiscoveryAction action) {
            
            switch (action) {
                case DiscoveryAction.Found:
                    FoundCamera(cameraHandle, cameraId);
                    break;

                case DiscoveryAction.Lost:
                    LostCamera(cameraHandle, cameraId);
                    break;

                // A disconnection is reported as a fault. The camera stays in cameraDevices.
                case DiscoveryAction.Faulted:
                    CameraFaulted(cameraHandle, cameraId);
                    break;

                default:
                    // Any other action, Faulted included for accessories below, throws back
                    // to the caller of the detection method.
                    throw new NotSupportedException();
            }
        }

        internal void AccessoryDetection(AccessoryIDStruct accessoryID, long handle, DiscoveryAction action)
        {

            switch (action)
            {
                case DiscoveryAction.Found:
                    FoundAccessory(handle, accessoryID);
                    break;

                case DiscoveryAction.Lost:
                    LostAccessory(handle, accessoryID);
                    break;

                default:
                    throw new NotSupportedException();
            }
        }


        /// <summary>
        /// Camera detection logic.
        /// </summary>
        /// <param name="cameraId">Information about the camera. The cameraHandle is given when the device was opened for operations.</param>
        /// <param name="cameraHandle">The returned camera handle.</param>
        /// <returns>An integer result value.</returns>
        private int FoundCamera(long cameraHandle, DeviceIdStruct cameraId)
        {
            // Here a new camera has been found. The driver fires a notification upon a detect and this callback is invoked.
            // We need to then find or create a camera object for the detected camera.

            if (NativeMethods.TryModelToName(cameraId.model) == null) {
                return 0; // Nothing to do, camera is not one we support through this version of the library
            }

            CameraDevice cam_ = null;
            Identification cameraIdentification_ = new Identification(cameraId, null);

            foreach (var lost in lostCameraDevices) {
                if (lost.IsIdentifiedAs(cameraIdentification_)) {
                    cam_ = lost;
                    break; 
                }
            }

            // Only a zero handle creates a new camera object. A camera already in the lost list is
            // reused instead, so one device keeps one CameraDevice.
            if (cameraHandle == 0 && cam_ == null) {
                // This appears to be a non-existent camera
                cam_ = builder.CreateCamera(cameraId);
            }          

            if (cam_ == null) {
                foreach (var cam in cameraDevices) {
                    if (cam.IsIdentifiedAs(cameraIdentification_)) {
                        cam_ = cam;
                        break;
                    }
                }
            }

            // This is reached when the handle is nonzero and the camera is in neither list.
            if (cam_ == null) { // Null cameraHandle
                var ex = new ArgumentNullException("SensingDevices.DeviceManager.FoundCamera Null cameraHandle");
                throw ex;
            }

            // Remove from any "lost" list and add to the available list.
            lostCameraDevices.Remove(cam_);
            AddCamera(cam_);

            // This clears the wait for any supported camera found, not only the demo camera that
            // ConnectDemoCamera is waiting for.
            _waitingForFoundCamera = false;

            return 0;
        }

        private void AddCamera(CameraDevice CameraObj)
        {
            // This guards against a repeated Found notification. DeviceFound is still raised for a
            // camera that was already available.
            if (!cameraDevices.Contains(CameraObj)) {
                cameraDevices.Add(CameraObj);
            }

            var handler = this.DeviceFound;

            if (handler != null)
            {
                // Events run asynchronously on the camera's own dispatcher, so subscribers never
                // run on the detection callback thread. If nobody is subscribed when the camera is
                // added, nothing is queued.
                SynchronizingDispatcher td = CameraObj.CameraThreadDispatcher;
                DeviceFoundEventArgs args = new DeviceFoundEventArgs(CameraObj);
                if (td != null) {
                    // We build a closure for the handler to be run. We do not want to call back into the PICam runtime from this
                    // callback for maximum performance. The callback is coming from the PICam Runtime dispatch profiler.
                    //
                    // The synchronizing method is used with begin version. End is not required as it is asynchronous in operation
                    td.BeginInvoke<DeviceFoundEventArgs>(FireDeviceFoundEvent, args, null, null);
                } else {
                    // The camera has already been added to cameraDevices when this throws, and the
                    // exception goes back to the detection callback.
                    handleError("ThreadDispatcher NULL in AddCamera()", PicamError.UnexpectedNullPointer);
                }
                
            }
        }

        /// <summary>
        /// The handler is read again here because subscribers may change between queuing on the
        /// dispatcher and this call running.
        /// </summary>
        internal void FireDeviceFoundEvent(object args) {
            var handler = this.DeviceFound;
            if (handler != null) {
                handler(this, (DeviceFoundEventArgs)args);
            }
        }


        private int LostCamera(long cameraHandle, DeviceIdStruct cameraId)
        {
            if (NativeMethods.TryModelToName(cameraId.model) == null) {
                return 0; // Nothing to do, camera is not one we support through this version of the library
            }

            // For a camera removal event we start by setting the CameraIdentification
            Identification CameraIdentification = new Identification(cameraId, null);

            // We then need to scan available devices
            foreach (CameraDevice cam in cameraDevices.Concat(lostCameraDevices)) {
                if (cam.IsIdentifiedAs(CameraIdentification)) {
                    
                    // If not already in the lost list, add it
                    bool bFound = false;
                    foreach (CameraDevice lost in lostCameraDevices) {
                        if (lost.IsIdentifiedAs(CameraIdentification)) {
                            bFound = true;
                            break;
                        }
                    }
                    if (!bFound) {
                        lostCameraDevices.Add(cam);
                    }

                    // Removed the Camera
                    DelCamera(cam);

                    // Keep this break directly after the list changes. The Concat enumerator is
                    // still open over cameraDevices and lostCameraDevices, and advancing it after
                    // an Add or Remove would throw InvalidOperationException.
                    break;
                }
            }

            return 0;
        }

        /// <summary>
        /// Remove the Camera after device removal
        /// </summary>
        /// <param name="cam"></param>
        internal void DelCamera(CameraDevice cam)
        {
            // Remove is a no-op for a camera found only in the lost list, but DeviceLost is still
            // raised for it.
            cameraDevices.Remove(cam);

            var handler = this.DeviceLost;
            if (handler != null) {
                SynchronizingDispatcher td = cam.CameraThreadDispatcher;
                DeviceLostEventArgs args = new DeviceLostEventArgs(cam);
                if (td != null) {
                    // We build a closure for the handler to be run. We do not want to call back into the PICam runtime from this
                    // callback for maximum performance. The callback is coming from the PICam Runtime dispatch profiler.
                    //
                    // The synchronizing method is used with begin version. End is not required as it is asynchronous in operation
                    td.BeginInvoke<DeviceLostEventArgs>(FireDeviceLostEvent, args, null, null);
                } else {
                    handleError("ThreadDispatcher NULL in DelCamera()", PicamError.UnexpectedNullPointer);
                }
            }
        }

        internal void FireDeviceLostEvent(object args) {
            var handler = this.DeviceLost;
            if (handler != null) {
                handler(this, (DeviceLostEventArgs)args);
            }
        }

        private int CameraFaulted(long cameraHandle, DeviceIdStruct cameraId)
        {
            if (NativeMethods.TryModelToName(cameraId.model) == null) {
                return 0; // Nothing to do, camera is not one we support through this version of the library
            }

            // Camera Faulted Present, using CameraIdentification to find which fired
            Identification CameraIdentification = new Identification(cameraId, null);

            // Scan thru the camera list
            foreach (CameraDevice cam in cameraDevices) {
                if (cam.IsIdentifiedAs(CameraIdentification)) {
                    FaultCamera(cam);
                    break;
                }
            }

            return 0;
        }

        internal void FaultCamera(CameraDevice cam)
        {
            var handler = this.DeviceFaulted;
            if (handler != null)
            {
                SynchronizingDispatcher td = cam.CameraThreadDispatcher;
                DeviceFaultedEventArgs args = new DeviceFaultedEventArgs(cam);
                if (td != null) {
                    // We build a closure for the handler to be run. We do not want to call back into the PICam runtime from this
                    // callback as that will block the flow.
                    //
                    // The synchronizing method is used with begin version. End is not required as it is asynchronous in operation
                    td.BeginInvoke<DeviceFaultedEventArgs>(FireDeviceFaultedEvent, args, null, null);
                } else {
                    handleError("ThreadDispatcher NULL in FaultCamera()", PicamError.UnexpectedNullPointer);
                }
                
            }
        }

        internal void FireDeviceFaultedEvent(object args) {
            var handler = this.DeviceFaulted;
            if (handler != null) {
                handler(this, (DeviceFaultedEventArgs)args);
            }
        }

        /// <summary>
        /// Never returns. IncompatibleProgramRunning becomes IncompatibleProgramException; every other
        /// code becomes an IOException with a message such as "Camera Is Demo Failed Error "
        /// followed by the error name.
        /// </summary>
        private void handleError(String errStr, PicamError retCode)
        {
            String str = String.Format("{0} Error {1}", errStr, retCode.ToString());
            Exception ex = null;
            if (retCode == PicamError.IncompatibleProgramRunning) {
                ex = new IncompatibleProgramException("Failed to initialize: a program incompatible with picam is running");
            } else {
                ex = new IOException(str);
            }
            throw ex;
        }


        private int FoundAccessory(long accessoryHandle, AccessoryIDStruct accessoryId)
        {
            
            if (NativeMethods.TryModelToName(accessoryId.model) == null) {
                return 0; // Nothing to do, camera is not one we support through this version of the library
            }
            
            // For an accessory we map it to a AccessoryDevice
            // based on the provided AccessoryIdentification
            // We make this new accessory and add it to the accessoryDevices list, and fire the callback


            AccessoryDevice accessory_ = null;

            AccessoryIdentification accessoryIdentification_ = new AccessoryIdentification(accessoryId, null);
            foreach (var accLost in lostAccessoryDevices) {
                if (accLost.IsIdentifiedAs(accessoryIdentification_)) {
                    accessory_ = accLost;
                    break; 
                }
            }

            // Only the lost list is searched first. An accessory that is already available and
            // arrives with a nonzero handle falls through to the exception below.
            if (accessoryHandle == 0 && accessory_ == null) {
                // This appears to be a non-existent accessory
                accessory_ = builder.CreateAccessory(accessoryId);
            }

            if (accessory_ == null) { // Null accessoryHandle
                var ex = new ArgumentNullException("SensingDevices.DeviceManager.FoundAccessory Null accessoryHandle");
                throw ex;
            }

            // Remove from any "lost" list and add to the available list.
            lostAccessoryDevices.Remove(accessory_);
            AddAccessory(accessory_);

            return 0;
        }

        private void AddAccessory(AccessoryDevice accessoryDevice)
        {
            // Unlike AddCamera, there is no Contains check, so a repeated Found notification for
            // an available accessory puts it in the list a second time.
            this.accessoryDevices.Add(accessoryDevice);

            var handler = this.DeviceFound;

            if (handler != null)
            {
                SynchronizingDispatcher td = accessoryDevice.ThreadDispatcher;
                // handleError always throws, so BeginInvoke below never runs with a null
                // dispatcher.
                if (td == null) { 
                    handleError("ThreadDispatcher NULL in AddAccessory()", PicamError.UnexpectedNullPointer);
                }

                DeviceFoundEventArgs args = new DeviceFoundEventArgs(accessoryDevice);
                
                // We build a closure for the handler to be run. We do not want to call back into the PICam runtime from this
                // callback for maximum performance. The callback is coming from the PICam Runtime dispatch profiler.
                //
                // Invoke on our separate dispatch thread, ignoring the result.
                td.BeginInvoke<DeviceFoundEventArgs>(FireDeviceFoundEvent, args, null, null);
            }
        }

        private void LostAccessory(long accessoryHandle, AccessoryIDStruct accessoryId)
        {

            if (NativeMethods.TryModelToName(accessoryId.model) == null) {
                return; // Nothing to do, camera is not one we support through this version of the library
            }

            // For an accessory removal event we start by setting the accessoryIdentification
            AccessoryIdentification accessoryIdentification_ = new AccessoryIdentification(accessoryId, null);

            // We then need to scan available devices
            foreach (AccessoryDevice accessory in accessoryDevices.Concat(lostAccessoryDevices)) {
                if (accessory.IsIdentifiedAs(accessoryIdentification_)) {
                    
                    // If not already in the lost list, add it
                    bool bFound = false;
                    foreach (AccessoryDevice lost in lostAccessoryDevices) {
                        if (lost.IsIdentifiedAs(accessoryIdentification_)) {
                            bFound = true;
                            break;
                        }
                    }
                    if (!bFound) {
                        lostAccessoryDevices.Add(accessory);
                    }

                    // Removed the Accessory
                    DelAccessory(accessory);

                    // Keep this break directly after the list changes. The Concat enumerator is
                    // still open over both accessory lists, and advancing it after an Add or
                    // Remove would throw InvalidOperationException.
                    break;
                }
            }

        }

        /// <summary>
        /// Remove the Accessory after device removal
        /// </summary>
        /// <param name="accessory"></param>
        internal void DelAccessory(AccessoryDevice accessory)
        {
            accessoryDevices.Remove(accessory);

            var handler = this.DeviceLost;
            if (handler != null)
            {
                SynchronizingDispatcher td = accessory.ThreadDispatcher;
                if (td == null) {
                    handleError("ThreadDispatcher NULL in DelAccessory()", PicamError.UnexpectedNullPointer);
                }

                DeviceLostEventArgs args = new DeviceLostEventArgs(accessory);
                
                // We build a closure for the handler to be run. We do not want to call back into the PICam runtime from this
                // callback for maximum performance. The callback is coming from the PICam Runtime dispatch profiler.
                //
                // Invoke on our separate dispatch thread, ignoring the result.
                td.BeginInvoke<DeviceLostEventArgs>(FireDeviceLostEvent, args, null, null);
            }
        }


#endregion

        // Singleton per AppDomain
        private static Lazy<DeviceManager> instance_ =
            new Lazy<DeviceManager>(
                () =>
                {
                    // Lazy<T> runs this constructor once, thread-safely, on the first Instance()
                    // call. If it throws, Lazy caches the exception and every later Instance()
                    // call rethrows it.
                    return new DeviceManager();
                });
    }
}
