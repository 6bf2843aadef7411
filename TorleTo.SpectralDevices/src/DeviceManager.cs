using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

using TorleTo.SpectralDevices.Core.Device;

namespace TorleTo.SpectralDevices
{
    /// <summary>
    /// The process-wide list of spectral devices: monochromators, filter wheels, light sources and
    /// spectrometers without communication. Scans the hardware, and shares which devices are in use
    /// with other processes through the cross process file.
    /// </summary>
    public sealed class DeviceManager
    {
        private static readonly object instanceLock = new object();
        private static DeviceManager instance;

        private readonly object devicesLock = new object();
        private readonly List<SpectralDevice> devices = new List<SpectralDevice>();
        private readonly object scanLock = new object();
        private CommandQueue cmdQueue = new CommandQueue();
        private Builder builder;

        public static DeviceManager Instance()
        {
            lock (instanceLock)
            {
                return instance ?? (instance = new DeviceManager());
            }
        }

        private DeviceManager()
        {
            var path = GetCrossProcessPath();
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            CrossProcessFileHelper = new CrossProcessFileHelper(new Mutex(false, "SpectralDevicesCrossProcessFileMutex"), path);
            if (!File.Exists(path))
                CrossProcessFileHelper.InitializeCrossProcessFile();
        }

        /// <summary>The file in which the processes of this machine record the spectral devices they know and use.</summary>
        internal static string GetCrossProcessPath()
        {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "TorleTo", "SpectralDevices", "CrossProcessDevices.xml");
        }

        internal CrossProcessFileHelper CrossProcessFileHelper { get; private set; }

        public List<LightSourceDevice> LightSourceDevices
        {
            get { lock (devicesLock) { return devices.OfType<LightSourceDevice>().ToList(); } }
        }

        /// <summary>
        /// Looks for monochromators and filter wheels, light sources and the spectrometers listed
        /// in the file of devices without communication, and adds the new ones to the list.
        /// </summary>
        public void ScanForDevices()
        {
            lock (scanLock)
            {
                if (builder == null)
                    builder = new Builder(ref cmdQueue, this);

                builder.CountInstruments();
                builder.ScanPhysicalInstruments(this);
                builder.BuildPhysicalInstruments(this);
                string[] serials;
                builder.EnumerateLightSources(out serials);
                builder.BuildLightSourceDevices(this);
                OpaqueSpectrometer.FindOpaqueDevices(this, false);
            }
        }

        internal SpectralDevice FindDeviceBySerialNumber(string serialNumber)
        {
            lock (devicesLock)
            {
                return devices.FirstOrDefault(d => d.SerialNumber == serialNumber);
            }
        }

        internal void AddDevice(SpectralDevice device)
        {
            lock (devicesLock)
            {
                if (!devices.Contains(device))
                    devices.Add(device);
            }
        }

        /// <summary>Removes the device that sends the event, as when a light source is lost.</summary>
        internal void RemoveDevice(object sender, EventArgs e)
        {
            lock (devicesLock)
            {
                devices.Remove(sender as SpectralDevice);
            }
        }

        /// <summary>Takes over the in-use and connection state recorded for a known device.</summary>
        internal void DeviceStatusChangeHandler(CrossProcessDevice crossProcessDevice)
        {
            var device = FindDeviceBySerialNumber(crossProcessDevice.Tag.SerialNumber);
            if (device == null)
                return;
            device.IsOpenElsewhere = crossProcessDevice.InUse;
            device.IsConnected = crossProcessDevice.IsConnected;
        }

        /// <summary>
        /// Marks a known device as connected again; one that is open here is reopened and its
        /// state read back from the hardware.
        /// </summary>
        internal void Revive(string serialNumber)
        {
            var device = FindDeviceBySerialNumber(serialNumber);
            if (device == null)
                return;
            device.IsConnected = true;
            if (!device.IsOpen || builder == null)
                return;

            List<Action> actions = null;
            if (device is FilterWheelDevice)
                actions = builder.ReopenFilter((FilterWheelDevice)device);
            else if (device is MonochromatorDevice)
                actions = builder.ReopenMonochrometer((MonochromatorDevice)device);
            if (actions != null)
                actions.ForEach(a => a());
        }
    }
}
