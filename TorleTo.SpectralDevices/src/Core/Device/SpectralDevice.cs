/*
 * Base class that tracks whether a device is open in this process, in use elsewhere and connected.
 * It mirrors changes into the cross-process file held by the DeviceManager. The constructor seeds
 * the connection state and writes the device entry. After that, Open, Close and the IsConnected
 * setter keep the file's InUse and IsConnected flags in step. The state properties share one
 * static lock.
 */
namespace TorleTo.SpectralDevices.Core.Device
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Base of all spectral devices; keeps the open and connection state and mirrors it in the cross process file.
    /// </summary>
    public abstract class SpectralDevice : IDisposable
    {
        /// <summary>
        /// Static, so every device instance in the process serializes on the same lock.
        /// </summary>
        private static readonly object stateLock_ = new object();
        private bool isOpenHere_;
        private bool inUseElseWhere_;
        private bool isConnected_;
        protected bool isDisposed;
        internal Tag tag;
        private DeviceManager DevMgr;

        internal virtual int monoEnum
        {
            set { tag.MonoEnum = value; }
        }

        public string SerialNumber
        {
            get { return tag.SerialNumber; }
        }

        public string ModelName
        {
            get { return tag.ModelName; }
        }

        public string PortName
        {
            get { return tag.PortName; }
        }

        /// <summary>
        /// DevMgr must be assigned before IsConnected, because the setter writes to the file
        /// through it. When the device is not reported available, the connection flag comes from
        /// the file; for example, a device recorded there as connected stays connected here. The
        /// entry is written as in use when it is open here or in use anywhere.
        /// </summary>
        internal SpectralDevice(Tag deviceTag, bool deviceAvailable, bool keepDeviceOpen, bool skipCrossProcessUpdate, DeviceManager dm, bool inUseAnywhere = false)
        {
            DevMgr = dm;
            tag = deviceTag;
            if (deviceAvailable)
                IsConnected = deviceAvailable;
            else
                IsConnected = dm.CrossProcessFileHelper.IsConnected(deviceTag.SerialNumber);

            isOpenHere_ = keepDeviceOpen;
            DeviceDetectedByScan = false;
            if (!skipCrossProcessUpdate)
                dm.CrossProcessFileHelper.UpdateOrAddDevice(tag, isOpenHere_ || inUseAnywhere, IsConnected);
        }

        internal bool DeviceDetectedByScan { get; set; }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Closes only when disposing and open here. isDisposed is set on every call, so a second
        /// call does nothing.
        /// </summary>
        public virtual void Dispose(bool disposeUnmanaged)
        {
            if (!isDisposed)
            {
                if (disposeUnmanaged && isOpenHere_)
                    Close();
            }
            isDisposed = true;
        }

        /// <summary>
        /// Always false while the device is open here, both on read and on write.
        /// </summary>
        public bool IsOpenElsewhere
        {
            get
            {
                lock (stateLock_)
                {
                    if (IsOpen)
                        return false;
                    return inUseElseWhere_;
                }
            }
            internal set
            {
                lock (stateLock_)
                {
                    if (IsOpen)
                        inUseElseWhere_ = false;
                    else
                        inUseElseWhere_ = value;
                }
            }
        }

        public bool IsConnected
        {
            get
            {
                lock (stateLock_)
                {
                    return isConnected_;
                }
            }
            // Compares and stores under the lock, but updates the file outside it, and only when
            // the value actually changes.
            internal set
            {
                var changed = false;
                lock (stateLock_)
                {
                    if (isConnected_ != value)
                    {
                        isConnected_ = value;
                        changed = true;
                    }
                }
                if (changed)
                {
                    if (value)
                        DevMgr.CrossProcessFileHelper.Connect(tag.SerialNumber);
                    else
                        DevMgr.CrossProcessFileHelper.Disconnect(tag.SerialNumber);
                }
            }
        }

        internal bool IsReallyOpen
        {
            get
            {
                lock (stateLock_)
                {
                    return isConnected_ && IsOpen;
                }
            }
        }

        public bool IsOpen
        {
            get
            {
                lock (stateLock_)
                {
                    return isOpenHere_;
                }
            }
            // Changes only the local flag; unlike Open and Close, it does not touch the file.
            internal set
            {
                lock (stateLock_)
                {
                    if (isOpenHere_ != value)
                        isOpenHere_ = value;
                }
            }
        }

        /// <summary>
        /// The file's InUse flag is cleared while stateLock_ is held.
        /// </summary>
        public virtual void Close()
        {
            lock (stateLock_)
            {
                if (isOpenHere_)
                {
                    isOpenHere_ = false;
                    DevMgr.CrossProcessFileHelper.FreeDevice(tag.SerialNumber);
                }
            }
        }

        /// <summary>
        /// Returns -1 when the device is open elsewhere. Otherwise it marks the device open here,
        /// sets InUse in the file and returns 0.
        /// </summary>
        public virtual int Open()
        {
            if (IsOpenElsewhere)
                return -1;

            lock (stateLock_)
            {
                isOpenHere_ = true;
            }
            DevMgr.CrossProcessFileHelper.UseDevice(tag.SerialNumber);
            return 0;
        }

        /// <summary>
        /// Linear search for an entry with the given serial.
        /// </summary>
        internal static bool InRefoundList(List<Refound> refl, string serial)
        {
            for (var i = 0; i < refl.Count; i++)
            {
                if (refl[i].Serial == serial)
                    return true;
            }
            return false;
        }
    }
}
