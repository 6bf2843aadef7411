/*
 * Wraps one camera reached through the interop layer. Opening the camera yields a handle, and that
 * handle is passed, together with the shared settings dictionary and the missing-settings list, to
 * a component factory that every settings group (acquisition, sensor, timing, readout and so on)
 * is built from. A flag keeps the groups from being built twice. Closing clears the dictionary,
 * drops every group and resets the handle to zero, which is all that IsOpen checks. Failed interop
 * calls during open or close become IOExceptions through handleError, while the connection queries
 * treat failures as false.
 */
using System;
using System.Linq;
using TorleTo.Interop.PI;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Collections.ObjectModel;
using TorleTo.SupportServices.Threading;

namespace TorleTo.SensingDevices
{
    /// <summary>
    /// Event data for an NVRAM write: the section, offset, bytes and count, all fixed when the
    /// object is constructed.
    /// </summary>
    public sealed class NvramUpdatedEventArgs : EventArgs
    {
        private NvramSection section_;
        private Int64 offset_;
        private Byte[] buffer_;
        private int count_;

        public NvramUpdatedEventArgs(NvramSection section, Int64 offset, Byte[] buffer, int count)
        {
            section_ = section;
	        offset_ = offset;
	        // ToArray copies the caller's array, so later changes by the sender do not reach
	        // handlers; a null buffer makes ToArray throw ArgumentNullException.
	        buffer_ = buffer.ToArray();
	        // Stored as given and not checked against the buffer length.
	        count_ = count;
        }

        public NvramSection Section
        {
            get { return section_; }
        }

        public Int64 Offset
        {
            get { return offset_; }
        }

        public Byte[] Buffer
        {
            // Hands out the stored copy itself, so a handler that writes into it changes what
            // later handlers see.
            get { return buffer_; }
        }

        public int Count
        {
            get { return count_; }
        }
    }

    /// <summary>
    /// The constructor is internal, so only code in this assembly can derive from this class or
    /// create instances of it.
    /// </summary>
    public abstract class Camera
    {
        /// <summary>
        /// Zero means not open. OpenCamera (through the interop out parameter) and
        /// InitializeCameraSettingsAs set it, and CloseCamera puts it back to zero.
        /// </summary>
        private Int64 handle;
        private Identification cameraId;
        private SynchronizingDispatcher threadDispatcher_;
        private bool cameraSettingsAttached_;
        private bool isCameraDeviceType_;

        private InteropCamera interopCamera = new InteropCamera();
        /// <summary>
        /// The same instance is handed to each factory, so the settings groups and this class share
        /// it.
        /// </summary>
        private Dictionary<string, Setting> paramAndItsSettingObj;
        private Collection<string> missingSetting;

        private Acquisition _Acquisition;
        private SensorInformation sensorInformation;
        private SensorLayout sensorLayout;
        private SensorTemperature sensorTemperature;
        private SensorCleaning sensorCleaning;
        private ShutterTiming shutterTiming;
        private ReadoutControl readoutControl;
        private HardwareIO hardwareIO;
        private Adc adc;
        private Intensifier intensifier;
        private Gating gating;
        private Spectrograph spectroscopy;

        /// <summary>
        /// The constructor sets this to false; once other code in the assembly sets it to true, the
        /// guarded getters throw ObjectDisposedException.
        /// </summary>
        internal bool disposed_ = true;

        internal Camera(Identification identification, bool isCameraDeviceType, SynchronizingDispatcher threadDispatcher)
        {
            cameraId = identification;
            isCameraDeviceType_ = isCameraDeviceType;
            disposed_ = false;
            threadDispatcher_ = threadDispatcher;

            // Starts empty, so Settings and UnavailableSettings return empty collections before
            // any settings are attached.
            paramAndItsSettingObj = new Dictionary<string, Setting>();
            missingSetting = new Collection<string>();
        }

        public Dictionary<string, Setting> Settings
        {
            get
            {
                if (disposed_)
                    throw new ObjectDisposedException(GetType().ToString());

                // Returns a shallow copy, so callers can add or remove entries without touching
                // the shared dictionary, though the Setting objects themselves are shared.
                return new Dictionary<string, Setting>(paramAndItsSettingObj);
            }
        }

        public ReadOnlyCollection<string> UnavailableSettings
        {
            get
            {
                if (disposed_)
                    throw new ObjectDisposedException(GetType().ToString());

                // Wraps the current collection rather than copying it, so names added later still
                // appear in a wrapper already handed out, until InitializeCameraSettings swaps in
                // a new collection.
                return new ReadOnlyCollection<string>(missingSetting);
            }
        }

        public bool IsIdentifiedAs(Identification testID)
        {
            return cameraId.EqualsIdentification(testID);
        }

        internal void InitializeCameraSettings()
        {
            if (!cameraSettingsAttached_)
            {
                // Fresh instances rather than Clear, so copies and wrappers handed out earlier
                // keep pointing at the old containers.
                paramAndItsSettingObj = new Dictionary<string, Setting>();
                missingSetting = new System.Collections.ObjectModel.Collection<string>();
                CreateAndAttachSettings();
                // Set only after CreateAndAttachSettings returns, so if a group's constructor
                // throws, the next call tries again with new containers.
                cameraSettingsAttached_ = true;
            }
        }

        /// <summary>
        /// Create setting instances by constructing each of the child
        /// setting type objects (such as Acquisition and SensorInformation)
        /// with a shared component factory.
        /// </summary>
        internal void CreateAndAttachSettings()
        {
            // The factory takes the handle's value at this moment, so the handle must be set
            // before settings are built; OpenCamera and InitializeCameraSettingsAs both set it
            // first.
            CameraComponentFactory factory = new CameraComponentFactory(
                handle,
                paramAndItsSettingObj,
                missingSetting,
                threadDispatcher_);

            // Only Acquisition also receives this camera; the other groups get the factory alone.
            _Acquisition = new Acquisition(this, factory);
            sensorInformation = new SensorInformation(factory);
            sensorLayout = new SensorLayout(factory);
            sensorTemperature = new SensorTemperature(factory);
            sensorCleaning = new SensorCleaning(factory);
            shutterTiming = new ShutterTiming(factory);
            readoutControl = new ReadoutControl(factory);
            hardwareIO = new HardwareIO(factory);
            adc = new Adc(factory);
            intensifier = new Intensifier(factory);
            gating = new Gating(factory);
            spectroscopy = new Spectrograph(factory);
        }

        /// <summary>
        /// Clear the registered settings and release the child setting
        /// type objects.
        /// </summary>
        internal void DetachAndDestroyCameraSettings()
        {
            string.Format("DetachAndDestroyCameraSettings {0} Handle {1}",
                (isCameraDeviceType_ ? "Device" : "Model"),
                Handle);

            // Only the dictionary is cleared; missingSetting keeps its names until the next
            // InitializeCameraSettings replaces it.
            if (cameraSettingsAttached_)
            {
                // Empties the shared dictionary in place: a Settings copy taken earlier keeps its
                // entries, but the instance the factory held now has none.
                paramAndItsSettingObj.Clear();
                _Acquisition = null;
                sensorInformation = null;
                sensorLayout = null;
                sensorTemperature = null;
                sensorCleaning = null;
                shutterTiming = null;
                readoutControl = null;
                hardwareIO = null;
                adc = null;
                intensifier = null;
                gating = null;
                spectroscopy = null;

                // Cleared so that the next OpenCamera or InitializeCameraSettingsAs builds a fresh
                // set of groups.
                cameraSettingsAttached_ = false;
            }
        }

        //----------------------------------------------------------------
        //    Get camera handle.
        //----------------------------------------------------------------
        internal Int64 Handle 
        { 
            get { return handle; }
        }

        public bool IsConnected
        {
            get
            {
                int state = 0;

                PicamError err;
                // Any interop error is read as not connected rather than thrown.
                if ((err = interopCamera.IsCameraIDConnected(this.Identification.CameraIDStruc, out state))
                    != PicamError.None)
                {
                    // ignore the error
                    state = 0;
                }

                // Any nonzero state counts as true: 1 gives true, 0 gives false.
                return Convert.ToBoolean(state);
            }
        }

        public bool IsCameraIDOpenElsewhere()
        {
            int state = 0;

            PicamError err;
            // As with IsConnected, an error reads as not open elsewhere.
            if ((err = interopCamera.IsCameraIDOpenElsewhere(this.Identification.CameraIDStruc, out state))
                != PicamError.None)
            {
                // ignore the error
                state = 0;
            }

            return Convert.ToBoolean(state);
        }

        /// <summary>
        /// Lets a subclass adopt a handle obtained another way and build settings against it
        /// without calling OpenCameraDevice. If settings are already attached, only the handle
        /// changes, and the existing groups keep the factory built with the old one.
        /// </summary>
        protected internal void InitializeCameraSettingsAs(Int64 handle)
        {
            this.handle = handle;
            InitializeCameraSettings();
        }

        //----------------------------------------------------------------
        //    Open connection to a camera.
        //
        //    can throw IOException
        //----------------------------------------------------------------
        protected bool OpenCamera()
        {
            bool retVal = false;

            // A nonzero handle is taken as already open, so a second call does not open the device
            // again.
            if (handle == 0)
            {
                PicamError err;
                if ((err = interopCamera.OpenCameraDevice(out handle, cameraId.CameraIDStruc))
                    != PicamError.None)
                {
                    // handleError always throws an IOException, so a failed open leaves here
                    // before any settings are built.
                    handleError("InteropCamera.OpenCameraDevice - failed", err);
                }
                else
                {
                    retVal = true;
                }
            }
            else
            {
                retVal = true;
            }

            string.Format("Camera.OpenCamera {0} returns Handle {1} ",
                (isCameraDeviceType_ ? "Device" : "Model"),
                handle);
            // Reached after a successful open or when the camera was already open; the attached
            // flag makes this build the settings at most once per attach.
            InitializeCameraSettings();

            return retVal;
        }

        //--------------------------------------------------------------------
        //    Close the open camera device if there is one.
        //
        //    can throw IOException
        //--------------------------------------------------------------------
        protected bool CloseCamera()
        {
            PicamError err;
            bool wasOpen = false;

            string.Format("Camera.CloseCamera Handle {0}", Handle);
            // Only device-type cameras go through CloseCameraDevice; for any other camera the
            // handle is simply dropped below.
            if (this.IsOpen && IsCameraDeviceType)
            {
                if ((err = interopCamera.CloseCameraDevice(handle)) != PicamError.None)
                {
                    // A failed close throws here, so the settings stay attached and the handle
                    // keeps its value.
                    handleError("CloseCameraDevice Failed", err);
                }
            }

            // Settings are detached before the handle is zeroed, so a later open rebuilds them
            // against the new handle.
            DetachAndDestroyCameraSettings();
            handle = 0;
            return wasOpen;
        }

        public bool IsOpen
        {
            get
            {
                // Reflects only whether a handle is held; the device itself is not queried.
                bool isOpen = (handle == 0 ? false : true);
                return isOpen;
            }
        }

        public bool IsCameraDeviceType
        {
            get
            {
                return isCameraDeviceType_;
            }
        }

        internal SynchronizingDispatcher CameraThreadDispatcher
        {
            get
            {
                if (disposed_)
                    throw new ObjectDisposedException(GetType().ToString());

                return threadDispatcher_;
            }
        }

        public Identification Identification
        {
            get { return cameraId; }
        }

        // expose the DataReceivedEvent of the Acquisition object
        public event AsyncCompletedEventHandler DataReceivedEvent
        {
            add
            {
                // Forwards to the current Acquisition. Before settings are attached, or after they
                // are detached, _Acquisition is null and subscribing throws
                // NullReferenceException; handlers are not carried over when the groups are
                // rebuilt.
                _Acquisition.DataReceivedEvent += value;
            }
            remove
            {
                _Acquisition.DataReceivedEvent -= value;
            }
        }

        public Acquisition Acquisition
        {
            get 
            {
                // This and the other group getters return null while settings are not attached,
                // that is, before an open or after a close.
                if (disposed_)
                    throw new ObjectDisposedException(GetType().ToString());

                return _Acquisition; 
            }
        }

        public SensorInformation SensorInformation
        {
            get 
            {
                if (disposed_)
                    throw new ObjectDisposedException(GetType().ToString());

                return sensorInformation; 
            }
        }

        public SensorLayout SensorLayout
        {
            get 
            {
                if (disposed_)
                    throw new ObjectDisposedException(GetType().ToString());

                return sensorLayout; 
            }
        }

        public SensorTemperature SensorTemperature
        {
            get 
            {
                if (disposed_)
                    throw new ObjectDisposedException(GetType().ToString());

                return sensorTemperature; 
            }
        }

        public SensorCleaning SensorCleaning
        {
            get 
            {
                if (disposed_)
                    throw new ObjectDisposedException(GetType().ToString());

                return sensorCleaning; 
            }
        }

        public ShutterTiming ShutterTiming
        {
            get 
            {
                if (disposed_)
                    throw new ObjectDisposedException(GetType().ToString());

                return shutterTiming; 
            }
        }

        public ReadoutControl ReadoutControl
        {
            get 
            {
                if (disposed_)
                    throw new ObjectDisposedException(GetType().ToString());

                return readoutControl; 
            }
        }

        
        public HardwareIO HardwareIO
        {
            get 
            {
                if (disposed_)
                    throw new ObjectDisposedException(GetType().ToString());

                return hardwareIO; 
            }
        }

        public Adc Adc
        {
            get 
            {
                if (disposed_)
                    throw new ObjectDisposedException(GetType().ToString());

                return adc; 
            }
        }

        public Intensifier Intensifier
        {
            get 
            {
                if (disposed_)
                    throw new ObjectDisposedException(GetType().ToString());

                return intensifier; 
            }
        }

        public Gating Gating
        {
            get 
            {
                if (disposed_)
                    throw new ObjectDisposedException(GetType().ToString());

                return gating; 
            }
        }

        public Spectrograph Spectrograph
        {
            get 
            {
                if (disposed_)
                    throw new ObjectDisposedException(GetType().ToString());

                return spectroscopy; 
            }
        }

        internal void handleError(string errStr, PicamError retCode)
        {
            // The message is the caller's text, then "Error", then the enum member's name.
            string msg = string.Format("{0} Error {1}",
                errStr,
                retCode.ToString());

            IOException ioe = new IOException(msg);

            // Always throws, and the open and close paths rely on this to skip their success
            // steps.
            throw ioe;
        }
    };
}
