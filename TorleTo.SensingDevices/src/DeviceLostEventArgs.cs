using System;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Defines event parameters for the <see cref="DeviceManager.DeviceLostEvent"/>.
    /// </summary>
    public class DeviceLostEventArgs : EventArgs
    {
        /// <summary>
        /// Gets a <see cref="CameraDevice"/> representing Lost Camera.
        /// </summary>
        public CameraDevice CameraDeviceLost { get; private set; }

        /// <summary>
        /// Gets a <see cref="AccessoryDevice"/> representing Lost Accessory.
        /// </summary>
        public AccessoryDevice AccessoryDeviceLost { get; private set; }

        /* 
         * Hide constructors from external assemblies.
         */


        internal DeviceLostEventArgs(CameraDevice camera)
        {
            this.CameraDeviceLost = camera;
            this.AccessoryDeviceLost = null;

            // The property is assigned before this check, but the throw stops the object from ever
            // being returned.
            if (camera == null)
            {
                // The message names DeviceFoundEventArgs, although this class is
                // DeviceLostEventArgs.
                throw new ArgumentNullException("Can not create DeviceFoundEventArgs with null device!");
            }
        }

        internal DeviceLostEventArgs(AccessoryDevice accessory)
        {
            this.CameraDeviceLost = null;
            this.AccessoryDeviceLost = accessory;

            if (accessory == null)
            {
                throw new ArgumentNullException("Can not create DeviceFoundEventArgs with null device!");
            }
        }
    }
}
