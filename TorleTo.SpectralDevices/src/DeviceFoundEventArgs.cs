namespace TorleTo.SpectralDevices
{
    using System;
    using TorleTo.SpectralDevices.Core.Device;

    /// <summary>
    /// This class carries the spectraldevice information to the user
    /// when DeviceManager discovers a spectral device.
    /// </summary>
    public class DeviceFoundEventArgs : EventArgs
    {
        private readonly MonochromatorDevice monochromator;
        private readonly OpaqueSpectrometer opaqueSpectrometer;
        private readonly FilterWheelDevice filterWheel;
        private readonly LightSourceDevice lightSourceDevice;
        /// <summary>
        /// MonochromatorDeviceFound is the property that can be used to find the found device.
        /// </summary>
        public MonochromatorDevice MonochromatorDeviceFound
        {
            get { return monochromator; }
        }

		/// <summary>
		/// OpaqueSpectrometerFound is the property that can be used to find the found device.
		/// </summary>
		public OpaqueSpectrometer OpaqueSpectrometerFound
        {
            get { return opaqueSpectrometer; }
        }

		/// <summary>
		/// FilterWheelDeviceFound is the property that can be used to find the found device.
		/// </summary>
		public FilterWheelDevice FilterWheelDeviceFound
        {
            get { return filterWheel; }
        }

		/// <summary>
		/// LightSourceDeviceFound is the property that can be used to find the found device.
		/// </summary>
		public LightSourceDevice LightSourceDeviceFound
        {
            get { return lightSourceDevice; }
        }

        /// <summary>
        /// Exactly one of the four properties ends up non-null; the others stay null, so handlers
        /// must check each one.
        /// </summary>
        internal DeviceFoundEventArgs(SpectralDevice devObj)
        {
            this.lightSourceDevice = null;
            this.monochromator = null;
            this.opaqueSpectrometer = null;
            this.filterWheel = null;

            // OpaqueSpectrometer is tested before MonochromatorDevice, so it must stay first if it
            // derives from it; otherwise it would be reported as a monochromator.
            if (devObj is OpaqueSpectrometer)
            {
                opaqueSpectrometer = (OpaqueSpectrometer)devObj;
            }
            else if (devObj is MonochromatorDevice)
            {
                monochromator = (MonochromatorDevice)devObj;
            }
            else if (devObj is FilterWheelDevice)
            {
                filterWheel = (FilterWheelDevice)devObj;
            }
            else if (devObj is LightSourceDevice)
            {
                lightSourceDevice = (LightSourceDevice)devObj;
            }
            else
                throw new System.InvalidCastException("Device Manager: Unknown device type");
        }

    }
}
