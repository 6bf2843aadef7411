using System;

using TorleTo.SpectralDevices.Core.Device;

namespace TorleTo.SpectralDevices
{
    /// <summary>
    /// Provides event data for the DeviceLost event of the SpectralDeviceManager class.
    /// </summary>
    public class DeviceLostEventArgs : EventArgs
    {
        /// <summary>
        /// Backing store for the MonochromatorDeviceLost property.
        /// </summary>
        private readonly MonochromatorDevice monochromator = null;

        /// <summary>
        /// Backing store for the FilterWheelDeviceLost property.
        /// </summary>
        private readonly FilterWheelDevice filter = null;

        /// <summary>
        /// Backing store for the OpaqueSpectrometerLost property.
        /// </summary>
        private readonly OpaqueSpectrometer opaqueSpectLost = null;

        /// <summary>
        /// Backing store for the LightSourceDeviceLost property.
        /// </summary>
        private readonly LightSourceDevice lightSourceDevice = null;

        /// <summary>
        /// Opaque Spectrometer that was lost
        /// </summary>
        public OpaqueSpectrometer OpaqueSpectrometerLost
        {
            get { return opaqueSpectLost; }
        }

        /// <summary>
        /// Monochromator that was lost
        /// </summary>
        public MonochromatorDevice MonochromatorDeviceLost
        {
            get { return monochromator; }
        }

        /// <summary>
        /// Filter Wheel that was lost
        /// </summary>
        public FilterWheelDevice FilterWheelDeviceLost
        {
            get { return filter; }
        }

        /// <summary>
        /// Light Source device that was lost
        /// </summary>
        public LightSourceDevice LightSourceDeviceLost
        {
            get { return lightSourceDevice; }
        }

        /// <summary>
        /// Creates a new instance of the DeviceLostEventArgs class.
        /// </summary>
        internal DeviceLostEventArgs(SpectralDevice obj)
        {
            // Every property starts out null, so after this constructor exactly one of them is
            // set.
            monochromator = null;
            opaqueSpectLost = null;
            filter = null;
            lightSourceDevice = null;

            // Casting through object lets each type test compile however these classes relate to
            // SpectralDevice, so the check happens only at run time. The first matching branch
            // wins, which matters if a device passes more than one test. A null argument fails
            // every test and ends in the exception below.
            if ((object)obj is MonochromatorDevice)
            {
                monochromator = (MonochromatorDevice)(object)obj;
            }
            else if ((object)obj is FilterWheelDevice)
            {
                filter = (FilterWheelDevice)(object)obj;
            }
            else if ((object)obj is OpaqueSpectrometer)
            {
                opaqueSpectLost = (OpaqueSpectrometer)(object)obj;
            }
            else if ((object)obj is LightSourceDevice)
            {
                lightSourceDevice = (LightSourceDevice)(object)obj;
            }
            else
            {
                // The error is raised so that no event is built with all four properties null.
                throw new InvalidCastException("Spectral Device Manager: Can't identify type of device lost");
            }
        }

        /// <summary>
        /// Creates a new instance of the DeviceLostEventArgs class.
        /// </summary>
        internal DeviceLostEventArgs(OpaqueSpectrometer ospec)
        {
            // Only the spectrometer property is set here, and the other three stay null.
            this.opaqueSpectLost = ospec;
        }

        /// <summary>
        /// Creates a new instance of the DeviceLostEventArgs class.
        /// </summary>
        internal DeviceLostEventArgs(LightSourceDevice lsd)
        {
            // Only the light source property is set here, and the other three stay null.
            lightSourceDevice = lsd;
        }

        /// <summary>
        /// Creates a new instance of the DeviceLostEventArgs class.
        /// </summary>
        internal DeviceLostEventArgs(MonochromatorDevice monochromator, FilterWheelDevice filter)
        {
            // This is the only constructor that can set two properties at once: a monochromator
            // together with its filter wheel. Either argument may be null.
            this.monochromator = monochromator;
            this.filter = filter;
        }
    }
}
