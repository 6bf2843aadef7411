using System;

namespace PeldaRa.Hardware.Detector
{
	/// <summary>
	/// Takes the same argument type as AcquireBeginEventHandler, so one handler method can serve
	/// both.
	/// </summary>
	public delegate void AcquireBeforeSetupEventHandler(AcquireBeginEventArgs e);
    public delegate void AcquireBeginEventHandler(AcquireBeginEventArgs e);
	/// <summary>
	/// The end handler takes AcquireEventArgs rather than AcquireBeginEventArgs.
	/// </summary>
	public delegate void AcquireEndEventHandler(AcquireEventArgs e);
    /// <summary>
    /// Carries no arguments; subscribers get no detail about the event.
    /// </summary>
    public delegate void DefaultEventHandler();
	public delegate void ErrorEventHandler(ErrorEventArgs e);
	/// <summary>
	/// Passes the changed Parameter itself rather than an event-args object.
	/// </summary>
	public delegate void ParameterChangedEventHandler(Parameter param);
    public delegate void RestEventHandler(RestEventArgs e);
	public delegate void ProgressEventHandler(ProgressEventArgs e);

	/// <summary>Definition of detector errors.</summary>
	public enum DetectorError
	{
        /// <summary>
        /// Description holds the text shown for each value; None is 0 and so the default.
        /// </summary>
        [System.ComponentModel.Description("None")]
        None,
        [System.ComponentModel.Description("Acquisition was canceled")]
        Canceled
	}
	
	/// <summary>Scanning mode definition for detector attribute.</summary>
	public enum ScanningMode { Absolute, Relative }

	/// <summary>Constants for detector aquiring mode.</summary>
	public enum CycleBufferMode
	{
		/// <summary>Acquire false value</summary>
		NONE = 0,

		/// <summary>Acquire frames and overwrite buffer</summary>
		OVERWRITE = 1,

		/// <summary>Acquire frames and don't overwrite buffer</summary>
		NO_OVERWRITE = 2,

		/// <summary>Acquire frames and overwrite buffer, but do no readout</summary>
		OVERWRITE_SAVE_MODE = 0xFE,

		/// <summary>Acquire frames and do not overwrite buffer with complete readout</summary>
		NO_OVERWRITE_COMPLETE_READOUT = 0xFF,

		// Modes the detectors and the acquisition control use.
		Trigger = 3, CycleModeDefault = 4, UseInternalBuffers = 5, CCS_NO_CIRC_CONTINUOUS = 6, AutomaticFromMode = 7
	}

	/// <summary>Static parameter definition.</summary>
	public enum eParameters
	{
		/// <summary>CCD pixel x-size in micrometers.</summary>
		PropertyXPixelSize,
		/// <summary>CCD pixel y-size in micrometers.</summary>
		PropertyYPixelSize,
		/// <summary>CCD temperature in Celsius.</summary>
		PropertyTemperature,
		/// <summary>Units of CCD exposure.</summary>
		PropertyExposureMode,
		/// <summary>CCD analog digital converter readout port.</summary>
		PropertyADCReadoutPort,
		/// <summary>CCD converter resolution in bit.</summary>
		PropertyADCRateResolution,
		/// <summary>ADC gain.</summary>
		PropertyADCGain,
		/// <summary>Acquisition gain.</summary>
		PropertyGain,
		/// <summary>Type of clearing mode.</summary>
		PropertyClearingMode,
		/// <summary>Amount of clearing cycles.</summary>
		PropertyClearingCounts,
		/// <summary>Readout time.</summary>
		PropertyReadoutTime,
		/// <summary>Calculated CCD frame rate.</summary>
		PropertyFrameRateCalculated,
		/// <summary>Number of detector accumulations.</summary>
		ExposureNoOfAccumulations,
		/// <summary>Indicates acquisition in background.</summary>
		ExposureAccumulationInBackground,
		/// <summary>Indicates to calculate average of each pixel.</summary>
		ExposureAccumulationsCalcAverage,

		/// <summary>Exposure time of a single frame in millisecond.</summary>
		ExposureTimeMilliseconds,
		/// <summary>Magnitiude of exposure displayed to GUI.</summary>
		ExposureTimeDisplay,
		/// <summary>Unit of exposure displayed to GUI.</summary>
		ExposureTimeDisplayUnit,

		/// <summary>
		/// The members have implicit values, so inserting one anywhere shifts the number of every
		/// later parameter.
		/// </summary>
		ExposureFramesInBackground,
		/// <summary>Number of frames.</summary>
		ExposureNoOfFrames,
		/// <summary>Seconds to wait, before frames are acquired.</summary>
		ExposureNoOfFramesDelayTimeMilliSeconds,
		/// <summary>Magnitude of delay displayed to GUI.</summary>
		ExposureNoOfFramesDelayTimeDisplay,
		/// <summary>Unit of delay displayed to GUI.</summary>
		ExposureNoOfFramesDelayTimeDisplayUnit,
		/// <summary>Region of interest.</summary>
		ExposureRegionOfInterests,
		/// <summary>Indicates to use full chip.</summary>
		ExposureUseFullChip,
		/// <summary>Pixel binning on x-axis.</summary>
		ExposureBinningX,
		/// <summary>Pixel binning on y-axis (spectrometer mode).</summary>
		ExposureFullVerticalBinning,
		/// <summary>Indicates to bin CCD. Rows are selectable.</summary>
		ExposureRowsBinned,
		/// <summary>Number of rows used for binning.</summary>
		ExposureRowsBinnedValue,
		/// <summary>Use detector cycle buffer.</summary>
		ExposureUseCycleBuffer,
		/// <summary>Cycle buffer lock mode.</summary>
		ExposureCycleBufferMode,
		/// <summary>Number of cycle buffer frames.</summary>
		ExposureCycleBufferFrames,

		/// <summary>
		/// StepGlue and Scanning force ExposureNoOfFrames, ExposureAccumulationInBackground and
		/// ExposureNoOfFramesDelayTimeMilliSeconds before acquiring, with the third argument set to
		/// true.
		/// </summary>
		AcquisitionRestart,
		AcquisitionShutterIsClosed,
		AcquisitionUseExternalTrigger,

		/// <summary>Scanning mode used for scanning acquisition.</summary>
		ScanningMode,
		/// <summary>From value for acquisition in nm.</summary>
		ScanningModeFrom,
		/// <summary>To value for acquisition in nm.</summary>
		ScanningModeTo,
		/// <summary>Step size for acquisition in nm.</summary>
		ScanningModeStep,

		/// <summary>Spectrahub high voltage usage.</summary>
		SpectraHubUseHighVoltage,
		/// <summary>Spectrahub high voltage value.</summary>
		SpectraHubHighVoltage,

		/// <summary>Update during acquisition.</summary>
		UpdateDuringAcquisition,

		DummyDataIndex,

		/// <summary>Acquisition mode.</summary>
		DataAcquisitionMode,
		/// <summary>Color mode.</summary>
		DataColorMode,
		/// <summary>Software binning use.</summary>
		DataUseSoftwareBinning,
		/// <summary>Rotation of a document (deg.).</summary>
		DataRotate,
		/// <summary>Flip document horizontally.</summary>
		DataFlipHorizontal,
		/// <summary>Flip document vertically.</summary>
		DataFlipVertical,

		// Parameters that acquisition plug-ins and detectors use beyond the ones above.
		CorrExposureTime, CorrExposureTimeDelay, ExpTimeAccumulationFrames, AccumulationFrames, Iterations, CropMode, AutoExposure, Exposure, MinShutter, FocusFrameHeightBin, ManualExposeSequence, DET_DATA_AUTO_SAVE, DET_ON_CHIP_ACQ_TIME, FastReadoutMode, CAPTURE_FOCUS_IMAGE, ADVANCED_TVB_ALL_FRAMES, InAnalysis, LoopCnt, SynchronizeMode, DualFrame, ACQUISITION_ROI_COUNT, FRAME_TO_SEQ_ENABLED, FRAME_TO_SEQ_INDEX, EnableCosmicRayRemovalFilter, paExpectedAcqTime, paFrameKinects, paUseShutterOnly, IMAGE_READOUT_LINES, SPECTROMETER_CENTER_WAVELENGTH, MaxHeight, SetFullResImage, continuousRenderLoop
	}

	/// <summary>Point Detector scanning mode normal or reverse.</summary>
	public enum eScanningMode
	{
		/// <summary>Single wavelength. Currently used only in win32com detectors</summary>
		Single,
		/// <summary>scanning mode is on. From, to and step is used</summary>
		Scanning
	}
	/// <summary>
	/// Spectroscopy is 0 and therefore the default.
	/// </summary>
	public enum eAcquisitionMode
	{
		Spectroscopy, Imaging,
		Single, Snap, ContinousMode, Video, FullvsPartial, StandardCCDMode, eEdge, SpectralImaging
	}

	/// <summary>Defines usage of detector used for displaying standard microscope images (display checkbox). Detector used for magnetic or scope camera.</summary>
	public enum eDetectorUsage { Default, Microscope, Alignment }
}
