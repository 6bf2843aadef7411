using System;
using System.Collections.ObjectModel;
using TorleTo.Interop.PI;
using TorleTo.SupportServices.Threading;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Builds a system list of camera and accessory devices.
    /// </summary>
    internal class Builder
    {
        private Collection<CameraDevice> cameraList;

        private CameraFactory cameraFactory;
        private AccessoryFactory accessoryFactory;

        /// <summary>
        /// The same interop camera instance is handed by ref to the camera factory, so the factory
        /// can reach it from there.
        /// </summary>
        InteropCamera InteropCam = new InteropCamera();

        internal Builder(DeviceManager deviceManager)
        {
            this.cameraFactory = new CameraFactory(deviceManager, ref InteropCam);
            this.accessoryFactory = new AccessoryFactory(deviceManager);
        }

        /// <summary>
        /// Rebuilds the list every time it is called and stores the latest result in cameraList.
        /// </summary>
        internal Collection<CameraDevice> GetCameraList()
        {
            this.cameraList = this.cameraFactory.BuildCameraList();
            return this.cameraList;
        }

        internal Collection<AccessoryDevice> GetAccessoryList()
        {
            return this.accessoryFactory.BuildAccessoryList();
        }

        /// <summary>
        /// The factory fills the list the caller passes in rather than returning a new one.
        /// </summary>
        internal void GetUnavailableCameraList(ref Collection<CameraDevice> cameraLostList)
        {
            this.cameraFactory.BuildUnavailableCameraList(ref cameraLostList);
        }

        internal void GetUnavailableAccessoryList(ref Collection<AccessoryDevice> accessoryLostList)
        {
            this.accessoryFactory.BuildUnavailableAccessoryList(ref accessoryLostList);
        }

        internal Collection<String> GetAvailableDemoCameraModelsList()
        {
            return this.cameraFactory.GetAvailableDemoCameraModelsList();
        }
        
		/// <summary>
		/// Builds a camera device from a valid camera identification.
		/// </summary>
		/// <param name="CamID">A <see cref="DeviceIdStruct"/> that
		/// identifies a camera device.</param>
		/// <returns>
		/// A <see cref="CameraDevice"/> for the camera represented by the
		/// camera identification structure.
		/// </returns>
        internal CameraDevice CreateCamera(DeviceIdStruct CamID)
        {
			// Construct the identification string for the camera
            string s = string.Format("{0}: {1}", CamID.model.ToString(), CamID.serialNumber);

            // new dispatching thread with unique name
            var threadDispatcher =
                new SynchronizingDispatcher(s);

            // construct identification object
            Identification Id = new Identification(CamID, threadDispatcher);

            // The device and its model share one dispatcher, so calls to both run on the same
            // thread.
            CameraDevice device = this.cameraFactory.CreateCamera(Id, threadDispatcher);

            CameraModel camera = this.cameraFactory.CreateModelCamera(Id, threadDispatcher);

            // The device and model are linked both ways before the device is returned; a caller
            // never sees one half missing.
            device.Model = camera;
            camera.Device = device;

            return device;
        }


        /// <summary>
        /// Each accessory also gets its own dispatcher, named from its model and serial number.
        /// </summary>
        internal AccessoryDevice CreateAccessory(AccessoryIDStruct accessoryId)
        {
            string s = string.Format("{0}: {1}", accessoryId.model.ToString(),
                accessoryId.serialNumber);

            //new dispatching thread with unique name
            var threadDispatcher =
                new SynchronizingDispatcher(s);

            AccessoryIdentification Id = new AccessoryIdentification(accessoryId, threadDispatcher);

            return this.accessoryFactory.CreateAccessory(Id, threadDispatcher);
        }
    }
}
