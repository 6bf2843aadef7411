namespace TorleTo.SensingDevices
{
    using System;

    /// <summary>
    /// Provides information for the DeviceFaulted event.
    /// </summary>
    public class DeviceFaultedEventArgs : EventArgs
    {

        /// <summary>
        /// Gets Camera device faulted.
        /// </summary>
        public CameraDevice CameraDeviceFaulted { get; private set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceFaultedEventArgs"/> class.
        /// </summary>
        /// <param name="camera">
        /// The camera.
        /// </param>
        internal DeviceFaultedEventArgs(CameraDevice camera)
        {
            // The property is assigned before the null check, but the check then throws, so no
            // instance is ever created with a null camera.
            this.CameraDeviceFaulted = camera;

            if (camera == null)
            {
                // The exception passes the message as its parameter name, and that message names
                // DeviceFoundEventArgs rather than this class.
                throw new ArgumentNullException("Can not create DeviceFoundEventArgs with null device!");
            }
        }
    }
}
