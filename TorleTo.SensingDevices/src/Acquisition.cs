/*
 * Wraps one camera's acquisition parameters and the native start, stop, buffer and callback calls
 * behind one object. The constructor stores the camera handle, clears any observer state, then
 * builds each parameter as a typed setting through the component factory. LoadCircularBuffer hands
 * the driver a memory block, and RegisterAcquisitionObserver hooks OnReceivedData to the driver.
 * Start caches the stride and frames per readout that OnReceivedData multiplies by. Each driver
 * update becomes an AcquiredData value plus an optional AcquisitionException, raised through
 * DataReceivedEvent. Every native call's status lands in the shared returnCode field, and
 * HandleError throws only when it is handed an exception.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.InteropServices;
using TorleTo.DataAcquisition;
using TorleTo.Interop.PI;

namespace TorleTo.SensingDevices
{
    public class Acquisition
    {
        /// <summary>
        /// Every native call in this class goes through this one instance and passes _hcam as the
        /// camera handle.
        /// </summary>
        private readonly InteropAcquisitionSetup _memoryLoader = new InteropAcquisitionSetup();

        private RegionsOfInterestSetting regionsOfInterest;
        private CollectionSetting<Boolean> normalizeOrientation;
        private CollectionSetting<Boolean> disableDataFormatting;
        private RangeSetting<Int64> readoutCount;
        private ReadOnlySetting<Int64> exactReadoutCountMaximum;
        private CollectionSetting<PhotonDetectionMode> photonDetectionMode;
        private RangeSetting<double> photonDetectionThreshold;
        private CollectionSetting<PixelFormat> pixelFormat;
        private ReadOnlySetting<Int32> frameSize;
        private ReadOnlySetting<Int32> frameStride;
        private ReadOnlySetting<Int32> framesPerReadout;
        private ReadOnlySetting<Int32> readoutStride;
        private ReadOnlySetting<Int32> pixelDepth;
        private ReadOnlySetting<Double> readoutRate;
        private ReadOnlySetting<Double> onlineReadoutRate;
        private ReadOnlySetting<Double> frameRate;
        private ReadOnlySetting<ReadoutOrientation> orientation;
        private CollectionSetting<TimeStamps> timeStampingStamps;
        private CollectionSetting<Int64> timeStampingResolution;
        private CollectionSetting<Int32> timeStampingBitDepth;
        private CollectionSetting<Boolean> frameTrackingEnabled;
        private CollectionSetting<Int32> frameTrackingBitDepth;
        private CollectionSetting<GateTracking> gateTracking;
        private CollectionSetting<Int32> gateTrackingBitDepth;
        private CollectionSetting<ModulationTracking> modulationTracking;
        private CollectionSetting<Int32> modulationTrackingBitDepth;

        /// <summary>
        /// Status of the most recent native call. Each method that calls the driver overwrites it,
        /// so it only describes the last call made.
        /// </summary>
        private PicamError returnCode;
        /// <summary>
        /// Camera handle copied from the Camera at construction and passed to every native call.
        /// </summary>
        long _hcam;
        /// <summary>
        /// Start address and one-past-end address of the block last given to LoadCircularBuffer,
        /// kept as plain integers.
        /// </summary>
        private long addressPtr;
        private long addressEnd;
        /// <summary>
        /// Backing delegate of DataReceivedEvent. Initialization sets it to null, which drops every
        /// subscriber at once.
        /// </summary>
        private AsyncCompletedEventHandler onReceivedDataEvent_;
        /// <summary>
        /// Holds the delegate handed to the driver, so it stays referenced while registered and can
        /// be passed back to unregister it. It is null until RegisterAcquisitionObserver runs and
        /// again after Initialization.
        /// </summary>
        private Delegate dataCallBack;

        public event AsyncCompletedEventHandler DataReceivedEvent
        {
            add { onReceivedDataEvent_ += value; }
            remove { onReceivedDataEvent_ -= value; }
        }

        /// <summary>
        /// Immutable snapshot of one driver update, passed to subscribers as the UserState of the
        /// event arguments. When the driver reports no available data, the position is IntPtr.Zero
        /// and the length, frame count and readout count are zero.
        /// </summary>
        public struct AcquiredData
        {
            private readonly long _readoutCount;
            private readonly IntPtr _msgPos;
            private readonly long _msgLen;
            private readonly long _numOfFrames;
            private readonly Int32 _running;
            private readonly Double _readoutRate;

            internal AcquiredData(IntPtr msgPos, long msgLen, long numOfFrames, Int32 running, Double readoutRate, long readoutCount)
            {
                _msgPos = msgPos;
                _msgLen = msgLen;
                _numOfFrames = numOfFrames;
                _running = running;
                _readoutRate = readoutRate;
                _readoutCount = readoutCount;
            }

            public long ReadOutCount
            {
                get { return _readoutCount; }
            }

            public IntPtr MessagePosition
            {
                get { return _msgPos; }
            }

            /// <summary>
            /// Readout count times the readout stride cached at Start.
            /// </summary>
            public long MessageLength
            {
                get { return _msgLen; }
            }

            /// <summary>
            /// Readout count times the frames per readout cached at Start.
            /// </summary>
            public long FramesReceived
            {
                get { return _numOfFrames; }
            }

            public int Running
            {
                // Raw running flag copied unchanged from the driver's status structure.
                get { return _running; }
            }

            public Double MeasuredReadoutRate
            {
                get { return _readoutRate; }
            }
        }

        /// <summary>
        /// Stores the handle before Initialization, because Initialization may call the driver with
        /// it. dataCallBack is still null at this point, so the unregister step inside
        /// Initialization does nothing.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling",
            Justification = "Covered in docu")]
        internal Acquisition(Camera camera, CameraComponentFactory creator)
        {
            _hcam = camera.Handle;

            Initialization();

            // Each call passes the parameter id, a dotted parameter path, the value type, and the
            // wrapper and strategy types. The result is cast to the field's type, so any mismatch
            // among these arguments fails with InvalidCastException here, during construction.
            regionsOfInterest = (RegionsOfInterestSetting)creator.CreateObject(ParameterName.RegionOfInterest,
                                           "Camera.ReadoutControl.RegionsOfInterest.Result", typeof(RegionOfInterestCollection),
                                           typeof(WrapperRegionsOfInterestSetting),
                                           typeof(ReadWriteRegionOfInterestCollectionStrategy));
            // Boolean and enum-valued settings such as this one are built with the int read-write
            // strategy.
            normalizeOrientation = (CollectionSetting<Boolean>)creator.CreateObject(ParameterName.NormalizeOrientation,
                                            "Camera.Acquisition.NormalizeOrientation", typeof(Boolean),
                                            typeof(WrapperCollectionSetting<>),
                                            typeof(ReadWriteIntStrategy<>));
            disableDataFormatting = (CollectionSetting<Boolean>)creator.CreateObject(ParameterName.DisableDataFormatting,
                                            "Camera.Acquisition.DisableDataFormatting", typeof(Boolean),
                                            typeof(WrapperCollectionSetting<>),
                                            typeof(ReadWriteIntStrategy<>));
            // Range settings pair the range wrapper with a read-write strategy. Int64 parameters
            // use the large-int strategies and Double parameters use the double strategies.
            readoutCount = (RangeSetting<Int64>)creator.CreateObject(ParameterName.ReadoutCount,
                                            "Camera.Acquisition.ReadoutCount", typeof(Int64), typeof(WrapperRangeSetting<>),
                                            typeof(ReadWriteLargeIntStrategy<>));
            exactReadoutCountMaximum = (ReadOnlySetting<Int64>)creator.CreateObject(ParameterName.ExactReadoutCountMaximum,
                                           "Camera.Acquisition.ExactReadoutCountMaximum", typeof(Int64),
                                           typeof(WrapperReadOnlySetting<>), typeof(ReadLargeIntStrategy<>));
            photonDetectionMode = (CollectionSetting<PhotonDetectionMode>)creator.CreateObject(ParameterName.PhotonDetectionMode,
                                          "Camera.Acquisition.PhotonDetection.Mode", typeof(PhotonDetectionMode),
                                          typeof(WrapperCollectionSetting<>),
                                          typeof(ReadWriteIntStrategy<>));
            photonDetectionThreshold = (RangeSetting<double>)creator.CreateObject(ParameterName.PhotonDetectionThreshold,
                                           "Camera.Acquisition.PhotonDetection.Threshold", typeof(double),
                                           typeof(WrapperRangeSetting<>), typeof(ReadWriteDoubleStrategy<>));
            pixelFormat = (CollectionSetting<PixelFormat>)creator.CreateObject(ParameterName.PixelFormat,
                                           "Camera.Acquisition.PixelFormat", typeof(PixelFormat),
                                           typeof(WrapperCollectionSetting<>),
                                           typeof(ReadWriteIntStrategy<>));
            // Read-only settings pair the read-only wrapper with a read strategy.
            frameSize = (ReadOnlySetting<Int32>)creator.CreateObject(ParameterName.FrameSize,
                                           "Camera.Acquisition.FrameSize", typeof(Int32), typeof(WrapperReadOnlySetting<>),
                                           typeof(ReadIntStrategy<>));
            frameStride = (ReadOnlySetting<Int32>)creator.CreateObject(ParameterName.FrameStride,
                                           "Camera.Acquisition.FrameStride", typeof(Int32), typeof(WrapperReadOnlySetting<>),
                                           typeof(ReadIntStrategy<>));
            framesPerReadout = (ReadOnlySetting<Int32>)creator.CreateObject(ParameterName.FramesPerReadout,
                                           "Camera.Acquisition.FramesPerReadout", typeof(Int32), typeof(WrapperReadOnlySetting<>),
                                           typeof(ReadIntStrategy<>));
            readoutStride = (ReadOnlySetting<Int32>)creator.CreateObject(ParameterName.ReadoutStride,
                                           "Camera.Acquisition.ReadoutStride", typeof(Int32), typeof(WrapperReadOnlySetting<>),
                                           typeof(ReadIntStrategy<>));
            pixelDepth = (ReadOnlySetting<Int32>)creator.CreateObject(ParameterName.PixelDepth,
                                           "Camera.Acquisition.PixelDepth", typeof(Int32), typeof(WrapperReadOnlySetting<>),
                                           typeof(ReadIntStrategy<>));
            readoutRate = (ReadOnlySetting<Double>)creator.CreateObject(ParameterName.ReadoutRate,
                                           "Camera.Acquisition.ReadoutRate", typeof(Double), typeof(WrapperReadOnlySetting<>),
                                           typeof(ReadDoubleStrategy<>));
            onlineReadoutRate = (ReadOnlySetting<Double>)creator.CreateObject(ParameterName.OnlineReadoutRate,
                                           "Camera.Acquisition.OnlineReadoutRate", typeof(Double),
                                           typeof(WrapperReadOnlySetting<>), typeof(ReadDoubleStrategy<>));
            frameRate = (ReadOnlySetting<Double>)creator.CreateObject(ParameterName.FrameRate,
                                           "Camera.Acquisition.FrameRate", typeof(Double), typeof(WrapperReadOnlySetting<>),
                                           typeof(ReadDoubleStrategy<>));
            orientation = (ReadOnlySetting<ReadoutOrientation>)creator.CreateObject(ParameterName.Orientation,
                                           "Camera.Acquisition.Orientation", typeof(ReadoutOrientation),
                                           typeof(WrapperReadOnlySetting<>),
                                           typeof(ReadIntStrategy<>));
            timeStampingStamps = (CollectionSetting<TimeStamps>)creator.CreateObject(ParameterName.TimeStamps,
                                            "Camera.Acquisition.TimeStamping.Stamps", typeof(TimeStamps),
                                            typeof(WrapperCollectionSetting<>),
                                            typeof(ReadWriteIntStrategy<>));
            timeStampingResolution = (CollectionSetting<Int64>)creator.CreateObject(ParameterName.TimeStampResolution,
                                            "Camera.Acquisition.TimeStamping.Resolution", typeof(Int64),
                                            typeof(WrapperCollectionSetting<>),
                                            typeof(ReadWriteLargeIntStrategy<>));
            timeStampingBitDepth = (CollectionSetting<Int32>)creator.CreateObject(ParameterName.TimeStampBitDepth,
                                            "Camera.Acquisition.TimeStamping.BitDepth", typeof(Int32),
                                            typeof(WrapperCollectionSetting<>), typeof(ReadWriteIntStrategy<>));
            frameTrackingEnabled = (CollectionSetting<Boolean>)creator.CreateObject(ParameterName.TagFrames,
                                            "Camera.Acquisition.FrameTracking.Enabled", typeof(Boolean),
                                            typeof(WrapperCollectionSetting<>),
                                            typeof(ReadWriteIntStrategy<>));
            frameTrackingBitDepth = (CollectionSetting<Int32>)creator.CreateObject(ParameterName.FrameTagBitDepth,
                                            "Camera.Acquisition.FrameTracking.BitDepth", typeof(Int32),
                                            typeof(WrapperCollectionSetting<>), typeof(ReadWriteIntStrategy<>));
            gateTracking = (CollectionSetting<GateTracking>)creator.CreateObject(ParameterName.GateTracking,
                                           "Camera.Acquisition.GateTracking", typeof(GateTracking),
                                           typeof(WrapperCollectionSetting<>),
                                           typeof(ReadWriteIntStrategy<>));
            gateTrackingBitDepth = (CollectionSetting<Int32>)creator.CreateObject(ParameterName.GateTrackingBitDepth,
                                           "Camera.Acquisition.GateTracking.BitDepth", typeof(Int32),
                                           typeof(WrapperCollectionSetting<>), typeof(ReadWriteIntStrategy<>));
            modulationTracking = (CollectionSetting<ModulationTracking>)creator.CreateObject(ParameterName.ModulationTracking,
                                           "Camera.Acquisition.ModulationTracking", typeof(ModulationTracking),
                                           typeof(WrapperCollectionSetting<>),
                                           typeof(ReadWriteIntStrategy<>));
            modulationTrackingBitDepth = (CollectionSetting<Int32>)creator.CreateObject(
                ParameterName.ModulationTrackingBitDepth, "Camera.Acquisition.ModulationTracking.BitDepth",
                typeof(Int32), typeof(WrapperCollectionSetting<>), typeof(ReadWriteIntStrategy<>));
        }

        /// <summary>
        /// Each property returns the setting object built in the constructor, the same instance on
        /// every read. Parameter changes go through that returned object.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate", Justification = "Covered in docu.")]
        public RegionsOfInterestSetting RegionsOfInterest
        {
            get { return regionsOfInterest; }
        }

        public CollectionSetting<Boolean> NormalizeOrientation
        {
            get { return normalizeOrientation; }
        }

        public CollectionSetting<Boolean> DisableDataFormatting
        {
            get { return disableDataFormatting; }
        }

        public RangeSetting<Int64> ReadoutCount
        {
            get { return readoutCount; }
        }

        public ReadOnlySetting<Int64> ExactReadoutCountMaximum
        {
            get { return exactReadoutCountMaximum; }
        }

        public CollectionSetting<PhotonDetectionMode> PhotonDetectionMode
        {
            get { return photonDetectionMode; }
        }

        public RangeSetting<Double> PhotonDetectionThreshold
        {
            get { return photonDetectionThreshold; }
        }

        public CollectionSetting<PixelFormat> PixelFormat
        {
            get { return pixelFormat; }
        }

        public ReadOnlySetting<Int32> FrameSize
        {
            get { return frameSize; }
        }

        public ReadOnlySetting<Int32> FrameStride
        {
            get { return frameStride; }
        }

        public ReadOnlySetting<Int32> FramesPerReadout
        {
            get { return framesPerReadout; }
        }

        public ReadOnlySetting<Int32> ReadoutStride
        {
            get { return readoutStride; }
        }

        public ReadOnlySetting<Int32> PixelDepth
        {
            get { return pixelDepth; }
        }

        public ReadOnlySetting<Double> ReadoutRate
        {
            get { return readoutRate; }
        }

        public ReadOnlySetting<Double> OnlineReadoutRate
        {
            get { return onlineReadoutRate; }
        }

        public ReadOnlySetting<Double> FrameRate
        {
            get { return frameRate; }
        }

        public ReadOnlySetting<ReadoutOrientation> Orientation
        {
            get { return orientation; }
        }

        public CollectionSetting<TimeStamps> TimeStampingStamps
        {
            get { return timeStampingStamps; }
        }

        public CollectionSetting<Int64> TimeStampingResolution
        {
            get { return timeStampingResolution; }
        }

        public CollectionSetting<Int32> TimeStampingBitDepth
        {
            get { return timeStampingBitDepth; }
        }

        public CollectionSetting<Boolean> FrameTrackingEnabled
        {
            get { return frameTrackingEnabled; }
        }

        public CollectionSetting<Int32> FrameTrackingBitDepth
        {
            get { return frameTrackingBitDepth; }
        }

        public CollectionSetting<GateTracking> GateTracking
        {
            get { return gateTracking; }
        }

        public CollectionSetting<Int32> GateTrackingBitDepth
        {
            get { return gateTrackingBitDepth; }
        }

        public CollectionSetting<ModulationTracking> ModulationTracking
        {
            get { return modulationTracking; }
        }

        public CollectionSetting<Int32> ModulationTrackingBitDepth
        {
            get { return modulationTrackingBitDepth; }
        }

        /// <summary>
        /// Called only from Start, so the callback keeps using these cached numbers until the next
        /// Start, even if the parameters change in between.
        /// </summary>
        private void CachePicamSettings()
        {
            ReadoutStrideValue = readoutStride.Value;
            FramesPerReadoutValue = framesPerReadout.Value;
        }

        /// <summary>
        /// Both are zero until the first Start, so a callback arriving before then reports zero
        /// length and zero frames.
        /// </summary>
        private Int32 ReadoutStrideValue { get; set; }
        private Int32 FramesPerReadoutValue { get; set; }

        public void Stop()
        {
            // A DeviceCommunicationFailed status ends Stop silently. Any other non-None status
            // throws InvalidOperationException through HandleError.
            returnCode = _memoryLoader.StopDataAcquisition(_hcam);
            if (returnCode == PicamError.DeviceCommunicationFailed) return;
            if (returnCode != PicamError.None)
            {
                HandleError("SensingDevice Acquisition",
                             "Error Stop data adapter" + returnCode,
                             new InvalidOperationException("SensingDevice Acquisition Error Stop data adapter"));
            }
        }

        public DateTimeOffset Start()
        {
            // Stride and frames per readout are cached before the driver starts, so they are in
            // place before the first callback can arrive.
            CachePicamSettings();
            returnCode = _memoryLoader.StartDataAcquisition(_hcam);

            if (returnCode != PicamError.None)
            {
                // HandleError gets no exception here and does not throw. The throw that follows
                // carries the status code in its message.
                HandleError("DataProvider", "Error StartDataAcquisition" + returnCode, null);
                throw new InvalidOperationException("Acquisition::Start - " + returnCode);
            }
            // Local time taken after the driver accepted the start.
            return System.DateTimeOffset.Now;
        }

        public void Initialization()
        {
            // Unregistering must come before clearing dataCallBack, because the unregister call
            // needs that delegate.
            returnCode = PicamError.None;
            UnRegisterAcquisitionObserver();
            onReceivedDataEvent_ = null;
            dataCallBack = null;
        }

        public bool IsAcquiring
        {
            get
            {
                int isRunning;
                // Queries the driver on every read. Convert.ToBoolean maps any nonzero flag to
                // true.
                returnCode = _memoryLoader.IsAcquisitionRunning(_hcam, out isRunning);
                return Convert.ToBoolean(isRunning);
            }
        }

        public bool CheckForDataOverrun()
        {
            int buffIsOverrun;
            // Asks the driver on each call; any nonzero overrun flag gives true.
            returnCode = _memoryLoader.HasAcquisitionBufferOverrun(_hcam, out buffIsOverrun);
            return Convert.ToBoolean(buffIsOverrun);
        }

        public bool CanClearReadoutCountOnline
        {
            get
            {
                int canClear;
                // A failing driver call throws IOException. Otherwise a nonzero flag means the
                // count can be cleared.
                returnCode = _memoryLoader.CanClearReadoutCountOnline(_hcam, out canClear);
                if (returnCode != PicamError.None)
                {
                    string msg = "Can Clear Readout Count Online " + returnCode;
                    HandleError("SensingDevice Acquisition", msg, new System.IO.IOException(msg));
                }
                return Convert.ToBoolean(canClear);
            }
        }

        public bool ClearReadoutCountOnline()
        {
            int Cleared;
            // A failing call throws IOException. Otherwise the return value is the driver's
            // cleared flag, with nonzero meaning true.
            returnCode = _memoryLoader.ClearReadoutCountOnline(_hcam, out Cleared);
            if (returnCode != PicamError.None)
            {
                string msg = "Clear Readout Count Online " + returnCode;
                HandleError("SensingDevice Acquisition", msg, new System.IO.IOException(msg));
            }
            return Convert.ToBoolean(Cleared);
        }

        // memory is an IntPtr representing the address of a memory block to which the 
        // acquired data can be written.  size is the number of writable bytes at the
        // referenced location.
        public void LoadCircularBuffer(IntPtr memory, long size)
        {
            // The size goes to the driver unchanged. For example, a block at address 1,000 with
            // size 500 gives addressPtr 1,000 and addressEnd 1,500.
            var buffer = new InteropAcquisitionBufferStruct();
            buffer.memory = memory;
            buffer.memorySize = size;

            addressPtr = buffer.memory.ToInt64();
            addressEnd = addressPtr + size;

            returnCode = _memoryLoader.SetAcquisitionBuffer(_hcam, buffer);

            // HandleError is passed no exception here, so a failing status only updates
            // returnCode.
            if (returnCode != PicamError.None)
            {
                HandleError("Acquisition::LoadCircularBuffer", "Error LoadCircularBuffer" + returnCode, null);
            }
        }

        // Removes old callback to the picam driver
        // If no callback subscribed then nothing happens
        public void UnRegisterAcquisitionObserver()
        {
            // A failed unregister is only recorded in returnCode, and dataCallBack keeps its
            // delegate; only Initialization clears it.
            if (dataCallBack != null)
            {
                returnCode = _memoryLoader.UnregisterForAcquisitionUpdated(_hcam, dataCallBack);
                if (returnCode != PicamError.None)
                {
                    HandleError("Acquisition::UnRegisterAcquisitionObserver",
                                 "Error UnRegisterAcquisitionObserver" + returnCode,
                                 null);
                }
            }
        }

        public void RegisterAcquisitionObserver()
        {
            // Wraps OnReceivedData in a fresh delegate and stores it in dataCallBack. This is the
            // same instance that UnRegisterAcquisitionObserver later hands back to the driver.
            dataCallBack = new RegisterAcquisitionUpdateCallback(OnReceivedData);

            returnCode = _memoryLoader.RegisterForAcquisitionUpdated(_hcam, dataCallBack);

            // A failed registration only updates returnCode, because HandleError is passed no
            // exception.
            if (returnCode != PicamError.None)
            {
                HandleError("Acquisition::LoadCircularBuffer", "Error LoadCircularBuffer" + returnCode, null);
            }
        }

        /// <summary>
        /// Handles one driver update. It reads the status structure, builds an AcquiredData from
        /// the available-data structure when one is given, turns the status error flags into an
        /// exception and raises DataReceivedEvent with both. Unlike availableData, dataStatus is
        /// read without a zero check.
        /// </summary>
        public void OnReceivedData(long handle, IntPtr availableData, IntPtr dataStatus)
        {
            var statusData =
                (InteropAcquisitionStatusDataStruct) Marshal.PtrToStructure(dataStatus,
                                                                             typeof (InteropAcquisitionStatusDataStruct));

            InteropPicamAvailableDataStruct dataAvail;

            AcquiredData acqdata;
            // Default for updates that carry no new data: the status fields are filled in, and the
            // position and counts are zero.
            acqdata = new AcquiredData(IntPtr.Zero, 0, 0, statusData.running, statusData.ReadoutRate, 0);

            //  To protect against crashes, only run Marshal code when availableData is not zero
            if (!availableData.Equals(IntPtr.Zero))
            {
                dataAvail =
                    (InteropPicamAvailableDataStruct)
                    Marshal.PtrToStructure(availableData, typeof (InteropPicamAvailableDataStruct));

                // For example, readout_count 3, a cached stride of 2,097,152 and 2 frames per
                // readout give a length of 6,291,456 and 6 frames. initial_readout becomes
                // MessagePosition.
                acqdata = new AcquiredData(dataAvail.initial_readout, dataAvail.readout_count*ReadoutStrideValue,
                    dataAvail.readout_count*FramesPerReadoutValue,
                    statusData.running, statusData.ReadoutRate, dataAvail.readout_count);
            }

            // A null result from ValidateStatus leaves Error null. Cancelled is always false, and
            // acqdata travels as UserState.
            var args = new AsyncCompletedEventArgs(ValidateStatus(statusData), false, acqdata);
            // Copying the delegate first means that an unsubscribe on another thread after the
            // null check cannot leave a null delegate to invoke.
            var handler = onReceivedDataEvent_;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        /// <summary>
        /// Returns null when the driver reports no errors. Otherwise it returns an
        /// AcquisitionException whose mask holds each recognised flag. For example, errors with
        /// DataLost and StopRequested set give DataLost | StopRequested. Flags outside the five
        /// tested still produce an exception, with a mask of None.
        /// </summary>
        private Exception ValidateStatus(InteropAcquisitionStatusDataStruct status)
        {
            if (status.errors != PicamAcquisitionErrorMask.None)
            {
                AcquisitionErrors errMask = AcquisitionErrors.None;
                if ((status.errors & PicamAcquisitionErrorMask.AcquisitionInProgress) ==
                    PicamAcquisitionErrorMask.AcquisitionInProgress)
                {
                    errMask |= AcquisitionErrors.AcquisitionInProgress;
                }
                if ((status.errors & PicamAcquisitionErrorMask.DataLost) == PicamAcquisitionErrorMask.DataLost)
                {
                    errMask |= AcquisitionErrors.DataLost;
                }
                if ((status.errors & PicamAcquisitionErrorMask.DataNotArriving) ==
                    PicamAcquisitionErrorMask.DataNotArriving)
                {
                    errMask |= AcquisitionErrors.DataNotArriving;
                }
                if ((status.errors & PicamAcquisitionErrorMask.CameraFaulted) ==
                    PicamAcquisitionErrorMask.CameraFaulted)
                {
                    errMask |= AcquisitionErrors.CameraFaulted;
                }
                if ((status.errors & PicamAcquisitionErrorMask.StopRequested) ==
                    PicamAcquisitionErrorMask.StopRequested)
                {
                    errMask |= AcquisitionErrors.StopRequested;
                }
                return new AcquisitionException("Acquisition: ValidateStatus", errMask);
            }
            return null;
        }

        /// <summary>
        /// Only the exception argument affects behaviour; sender and errStr are not read. A
        /// non-null ex is thrown, and a null ex makes the call do nothing.
        /// </summary>
        internal void HandleError(string sender, string errStr, Exception ex)
        {
            if (null != ex)
            {
                throw ex;
            }
        }
    }
}
