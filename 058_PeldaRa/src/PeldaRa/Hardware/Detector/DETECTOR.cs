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

		// Names the detectors and the acquisition control use.
		None = NONE, none = NONE, CycleModeOff = NONE, On = OVERWRITE, NativeContinuous = OVERWRITE, CCS_CLEAR_CONTINUOUS = OVERWRITE,
		appendLoop = OVERWRITE, SoftwareTrigger = OVERWRITE, CIRC_NO_OVERWRITE = NO_OVERWRITE, CCS_CIRC_NO_OVERWRITE = NO_OVERWRITE,
		Save = OVERWRITE_SAVE_MODE, CycleModeAll = NO_OVERWRITE_COMPLETE_READOUT, Flush = NO_OVERWRITE_COMPLETE_READOUT,
		Trigger = 3, triggered = Trigger, CycleModeDefault = 4, UseInternalBuffers = 5, CCS_NO_CIRC_CONTINUOUS = 6, AutomaticFromMode = 7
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

		// Parameters that plug-ins set under other names.
		PixelSizeX = PropertyXPixelSize, Pixel_Size_X = PropertyXPixelSize, pixelX = PropertyXPixelSize, PixelWidth = PropertyXPixelSize, PixelWidthInMicrons = PropertyXPixelSize, PixelSizeWidth = PropertyXPixelSize, Pixel_Size_In_Width = PropertyXPixelSize, PixelSizeInMicrometerHoriziontal = PropertyXPixelSize, Sensor_PixelWidth = PropertyXPixelSize, XCCD_PIXEL_SIZE = PropertyXPixelSize, INTENSIFIER_GAIN = PropertyXPixelSize,
		PixelSizeY = PropertyYPixelSize, Pixel_Size_Y = PropertyYPixelSize, pixelY = PropertyYPixelSize, PixelHeight = PropertyYPixelSize, PixelHeightInMicrons = PropertyYPixelSize, PixelSizeHeight = PropertyYPixelSize, Pixel_Size_In_Height = PropertyYPixelSize, PixelSizeInMicrometerVertical = PropertyYPixelSize, Sensor_PixelHeight = PropertyYPixelSize, YCCD_PIXEL_SIZE = PropertyYPixelSize, READOUT_RATE = PropertyYPixelSize,
		Temperature = PropertyTemperature, temperature = PropertyTemperature, DetectorTemperature = PropertyTemperature, Detector_Temperature = PropertyTemperature, DET_Temperature_Actual = PropertyTemperature,
		ExposureMode = PropertyExposureMode, exposureMode = PropertyExposureMode, Exposure_Mode = PropertyExposureMode, ADC_ExposureMode = PropertyExposureMode, ControllerStatus = PropertyExposureMode,
		ReadoutPort = PropertyADCReadoutPort, Readout_Port = PropertyADCReadoutPort, adcPortState = PropertyADCReadoutPort, ADC_Quality = PropertyADCReadoutPort,
		RateResolution = PropertyADCRateResolution, Rate_Resolution = PropertyADCRateResolution, readoutRate = PropertyADCRateResolution, ADC_Speed = PropertyADCRateResolution, DET_ACTUAL_ADC_SPEED = PropertyADCRateResolution,
		ADC_Gain = PropertyADCGain, readoutGain = PropertyADCGain,
		Gain = PropertyGain,
		Sensor_ClearingMode = PropertyClearingMode, clearCycles = PropertyClearingMode,
		Sensor_Cleans = PropertyClearingCounts, clearCounts = PropertyClearingCounts,
		ReadoutTime = PropertyReadoutTime, readoutTime = PropertyReadoutTime, Readout_Time_in_ms = PropertyReadoutTime, Speed_CalculatedReadoutTimeInMs = PropertyReadoutTime,
		CalculatedFrameRate = PropertyFrameRateCalculated, Calculated_Frames_Per_Second = PropertyFrameRateCalculated, FPS = PropertyFrameRateCalculated, Speed_CalculatedFramesPerSecond = PropertyFrameRateCalculated,
		NoOfAccumulations = ExposureNoOfAccumulations, NO_OF_ACCUMULATIONS = ExposureNoOfAccumulations, No_of_Accumulations = ExposureNoOfAccumulations, NumberOfAccumulations = ExposureNoOfAccumulations, Accumulations = ExposureNoOfAccumulations, accumulations = ExposureNoOfAccumulations, ACCUMULATIONS = ExposureNoOfAccumulations, AccumulationCount = ExposureNoOfAccumulations, Common_NumberOfAccumulations = ExposureNoOfAccumulations, CONTROL2_NUMBER_OF_ACCUMULATIONS = ExposureNoOfAccumulations, NumberOfAccumulationsInSensor = ExposureNoOfAccumulations, DET_DATA_FRAMES_ACQ = ExposureNoOfAccumulations,
		AccumulationInBackground = ExposureAccumulationInBackground, AccumulateInBackground = ExposureAccumulationInBackground, AccumulationsInBackground = ExposureAccumulationInBackground, accumulationsInBackground = ExposureAccumulationInBackground, Accumulations_in_Background = ExposureAccumulationInBackground, ACCUMULATIONS_IN_BACK = ExposureAccumulationInBackground, ACCUMULATIONS_IN_BACKGROUND = ExposureAccumulationInBackground, Common_NumberOfAccumulationsBackground = ExposureAccumulationInBackground, AccumulationsInSysBGEnabled = ExposureAccumulationInBackground, AverageAccumulationsInBackground = ExposureAccumulationInBackground,
		AccumulationCalcAverage = ExposureAccumulationsCalcAverage, AccumulationsCalcAverage = ExposureAccumulationsCalcAverage, AccumulationsCalcMean = ExposureAccumulationsCalcAverage, averageAccumulations = ExposureAccumulationsCalcAverage, AVERAGE_ACCUMULATIONS = ExposureAccumulationsCalcAverage, CalcAverageAccumulations = ExposureAccumulationsCalcAverage, CalcAverageIfAccumulation = ExposureAccumulationsCalcAverage, CalcAverageUsedAccumulations = ExposureAccumulationsCalcAverage, Calc_average_if_Accumulations_are_used = ExposureAccumulationsCalcAverage, CALC_AVERAGE = ExposureAccumulationsCalcAverage, Common_NumberOfAccumulationsCalcAverage = ExposureAccumulationsCalcAverage, AccumulationNeedsAdding = ExposureAccumulationsCalcAverage,
		ExposureTimeInMilliseconds = ExposureTimeMilliseconds, ExpasureTimeInMilliseconds = ExposureTimeMilliseconds, Exposure_Time_in_Milliseconds = ExposureTimeMilliseconds, ExposeTimeInMs = ExposureTimeMilliseconds, Common_ExposureTimeInMs = ExposureTimeMilliseconds, exposureTimeMsValue = ExposureTimeMilliseconds, EXPOSURE_TIME = ExposureTimeMilliseconds, ExposureTime = ExposureTimeMilliseconds, Exposure_Time = ExposureTimeMilliseconds, DET_EXPOSURE_TIME = ExposureTimeMilliseconds, paExposureTime = ExposureTimeMilliseconds, ACQUISITION_TIME = ExposureTimeMilliseconds,
		ExposureTimeInSettings = ExposureTimeDisplay, Exposure_Time_ms = ExposureTimeDisplay, Exposure_Time_set_in_Settings = ExposureTimeDisplay, exposureTimeValue = ExposureTimeDisplay,
		ExposureTimeUnit = ExposureTimeDisplayUnit, Exposure_Time_Unit = ExposureTimeDisplayUnit, exposureTimeUnit = ExposureTimeDisplayUnit, Common_ExposureTimeUnit = ExposureTimeDisplayUnit,
		FramesInBackground = ExposureFramesInBackground, FRAMES_IN_BACKGROUND = ExposureFramesInBackground, Common_NumberOfFramesBackground = ExposureFramesInBackground,
		NoOfFrames = ExposureNoOfFrames, NO_OF_FRAMES = ExposureNoOfFrames, No_Of_Frames = ExposureNoOfFrames, NumberOfFrames = ExposureNoOfFrames, numFrames = ExposureNoOfFrames, FRAMES = ExposureNoOfFrames, FRAME_COUNT = ExposureNoOfFrames, FrameCount = ExposureNoOfFrames, Common_NumberOfFrames = ExposureNoOfFrames, DET_SET_NUMBER_OF_FRAMES = ExposureNoOfFrames, NoFrames = ExposureNoOfFrames, ABSoluteNumberOfFrames = ExposureNoOfFrames, paFrames = ExposureNoOfFrames,
		TimeDelayInMilliSeconds = ExposureNoOfFramesDelayTimeMilliSeconds, NumberOfFramesDelayMilliseconds = ExposureNoOfFramesDelayTimeMilliSeconds, NumberOfFramesDelay_Millisec = ExposureNoOfFramesDelayTimeMilliSeconds, FrameDelayInMilliseconds = ExposureNoOfFramesDelayTimeMilliSeconds, FrameDelayInMilliseonds = ExposureNoOfFramesDelayTimeMilliSeconds, FrameRepeatDelayInMs = ExposureNoOfFramesDelayTimeMilliSeconds, INTERFRAME_DELAY_MSEC = ExposureNoOfFramesDelayTimeMilliSeconds, No_Of_Frames_Delay = ExposureNoOfFramesDelayTimeMilliSeconds, TimeDelayBetweenFramesInMSec = ExposureNoOfFramesDelayTimeMilliSeconds, TimeFromOneToOtherFrameInMs = ExposureNoOfFramesDelayTimeMilliSeconds, framesDelayMsValue = ExposureNoOfFramesDelayTimeMilliSeconds, Common_NumberOfFramesDelay = ExposureNoOfFramesDelayTimeMilliSeconds, FRAME_DELAY = ExposureNoOfFramesDelayTimeMilliSeconds,
		TimeDelay = ExposureNoOfFramesDelayTimeDisplay, NumberOfFramesDelay = ExposureNoOfFramesDelayTimeDisplay, FrameDelay = ExposureNoOfFramesDelayTimeDisplay, FrameDelayInTimeUnit = ExposureNoOfFramesDelayTimeDisplay, FrameRepeatDelay = ExposureNoOfFramesDelayTimeDisplay, INTERFRAME_DELAY = ExposureNoOfFramesDelayTimeDisplay, RepititiveWaitTime = ExposureNoOfFramesDelayTimeDisplay, TRIGGER_DELAY = ExposureNoOfFramesDelayTimeDisplay, TimeDelayBetweenFramesInSec = ExposureNoOfFramesDelayTimeDisplay, TimeFromOneToOtherFrame = ExposureNoOfFramesDelayTimeDisplay, Time_from_one_to_the_other_frame = ExposureNoOfFramesDelayTimeDisplay, framesDelay = ExposureNoOfFramesDelayTimeDisplay, Common_NumberOfFramesDelayMilliseconds = ExposureNoOfFramesDelayTimeDisplay,
		TimeDelayUnit = ExposureNoOfFramesDelayTimeDisplayUnit, NumberOfFramesDelayUnit = ExposureNoOfFramesDelayTimeDisplayUnit, NumberOfFramesDelayUnitValue = ExposureNoOfFramesDelayTimeDisplayUnit, FrameDelayUnit = ExposureNoOfFramesDelayTimeDisplayUnit, FrameDelayTimeUnit = ExposureNoOfFramesDelayTimeDisplayUnit, FrameRepeatDelayUnit = ExposureNoOfFramesDelayTimeDisplayUnit, INTERFRAME_DELAY_UNIT = ExposureNoOfFramesDelayTimeDisplayUnit, RepititiveWaitUnit = ExposureNoOfFramesDelayTimeDisplayUnit, TRIGGER_DELAY_UNIT = ExposureNoOfFramesDelayTimeDisplayUnit, TimeDelayBetweenFramesUnit = ExposureNoOfFramesDelayTimeDisplayUnit, TimeUnitForDelay = ExposureNoOfFramesDelayTimeDisplayUnit, Time_from_one_to_the_other_frame_unit = ExposureNoOfFramesDelayTimeDisplayUnit, framesDelayUnit = ExposureNoOfFramesDelayTimeDisplayUnit, Common_NumberOfFramesDelayUnit = ExposureNoOfFramesDelayTimeDisplayUnit,
		RegionOfInterests = ExposureRegionOfInterests, RegionOfInterestList = ExposureRegionOfInterests, RegionOfsInterest = ExposureRegionOfInterests, RegionsOfInterest = ExposureRegionOfInterests, Region_of_Interest = ExposureRegionOfInterests, REGION_OF_INTEREST = ExposureRegionOfInterests, REGION_OF_INTERESTS = ExposureRegionOfInterests, region_of_interests = ExposureRegionOfInterests, RegionList = ExposureRegionOfInterests, Regions = ExposureRegionOfInterests, ROI = ExposureRegionOfInterests, ROIs = ExposureRegionOfInterests, ROIS = ExposureRegionOfInterests, Roi = ExposureRegionOfInterests, paRegionDefinition = ExposureRegionOfInterests,
		UseFullChip = ExposureUseFullChip, useFullChip = ExposureUseFullChip,
		Binning_xDirection = ExposureBinningX, xAxisBinning = ExposureBinningX,
		UseFVB = ExposureFullVerticalBinning, IsUseFVB = ExposureFullVerticalBinning, Exposure_UseFVB = ExposureFullVerticalBinning,
		IsUseRowsBinned = ExposureRowsBinned,
		NumberOfRowsForBinning = ExposureRowsBinnedValue,
		UseCycleBuffer = ExposureUseCycleBuffer, useCycleBuffer = ExposureUseCycleBuffer, IsUseCircularBuffer = ExposureUseCycleBuffer, UseCycleBufferForFastAcquisition = ExposureUseCycleBuffer, UseCycleBufferAndFrameAppendingForFastAcquisition = ExposureUseCycleBuffer, paEnableCycleBuffer = ExposureUseCycleBuffer,
		CycleBufferMode = ExposureCycleBufferMode, cycleBufferMode = ExposureCycleBufferMode,
		CycleBufferNoOfFrames = ExposureCycleBufferFrames, NoOfFramesCyclebuffer = ExposureCycleBufferFrames, NoOfFramesForCircularBuffer = ExposureCycleBufferFrames, NumberOfFramesCycleBuffer = ExposureCycleBufferFrames, NumberOfFramesForCycleBuffer = ExposureCycleBufferFrames,
		Restart = AcquisitionRestart, RestartAcquisition = AcquisitionRestart, restartAcquisition = AcquisitionRestart,
		ShutterClosed = AcquisitionShutterIsClosed, ShutterIsOpenDuringGrabing = AcquisitionShutterIsClosed, Shutter_IsClosedDontOpenDuringAcq = AcquisitionShutterIsClosed, LeaveShutterOpenDuringAcquisition = AcquisitionShutterIsClosed,
		UseExternalTrigger = AcquisitionUseExternalTrigger, UseTrigger = AcquisitionUseExternalTrigger, IsTriggerCamera = AcquisitionUseExternalTrigger, TriggeredByExternalSignal = AcquisitionUseExternalTrigger, IS_EXTERNAL_TRIGGERED = AcquisitionUseExternalTrigger, ExternalTriggerActive = AcquisitionUseExternalTrigger, ExternalTriggerEnabled = AcquisitionUseExternalTrigger, ExternalTriggerMode = AcquisitionUseExternalTrigger, Exposure_UseSimpleTriggering = AcquisitionUseExternalTrigger,
		SCANNING_MODE = ScanningMode,
		EXPERIMENT_WAVELENGTH_FROM = ScanningModeFrom,
		EXPERIMENT_WAVELENGTH_TO = ScanningModeTo,
		EXPERIMENT_WAVELENGTH_STEP = ScanningModeStep,
		HIGH_VOLTAGE_ENABLE_NEW = SpectraHubUseHighVoltage,
		HIGH_VOLTAGE_NEW = SpectraHubHighVoltage,
		AcquisitionMode = DataAcquisitionMode, acquisitionMode = DataAcquisitionMode, Acquisition_Mode = DataAcquisitionMode, ACQUISITION_MODE = DataAcquisitionMode, AquisitionMode = DataAcquisitionMode, DetectorAcquisitionMode = DataAcquisitionMode,
		ColorMode = DataColorMode, COLOR_MODE = DataColorMode, Acquisition_Color_Mode = DataColorMode, DET_COLOR_MODE = DataColorMode, Spectra_ColorMode = DataColorMode,
		UseSoftwareBinning = DataUseSoftwareBinning, softwarebinning = DataUseSoftwareBinning,
		Data_Rotate = DataRotate, Image_Rotate = DataRotate, ROTATE_90 = DataRotate, Rotate90Degrees = DataRotate, RotateImage = DataRotate, imageRotate90Degrees = DataRotate, rotate90 = DataRotate, FlipRotation90 = DataRotate,
		FlipHorizontal = DataFlipHorizontal, FlipHorizontally = DataFlipHorizontal, flipHorizontal = DataFlipHorizontal, Data_FlipHorizontal = DataFlipHorizontal, Image_FlipHorizontal = DataFlipHorizontal, FLIP_H = DataFlipHorizontal, FLIP_LR = DataFlipHorizontal, imageVerticalFlip = DataFlipHorizontal,
		FlipVertical = DataFlipVertical, FlipVertically = DataFlipVertical, flipVertical = DataFlipVertical, Data_FlipVertical = DataFlipVertical, Image_FlipVertical = DataFlipVertical, FLIP_V = DataFlipVertical, imageHorizontalFlip = DataFlipVertical,

		// Parameters that acquisition plug-ins and detectors use beyond the ones above.
		CorrExposureTime, CorrExposureTimeDelay, ExpTimeAccumulationFrames, AccumulationFrames, Iterations, CropMode, AutoExposure, Exposure, MinShutter, FocusFrameHeightBin, ManualExposeSequence, DET_DATA_AUTO_SAVE, DET_ON_CHIP_ACQ_TIME, FastReadoutMode, CAPTURE_FOCUS_IMAGE, ADVANCED_TVB_ALL_FRAMES, InAnalysis, LoopCnt, SynchronizeMode, DualFrame, ACQUISITION_ROI_COUNT, FRAME_TO_SEQ_ENABLED, FRAME_TO_SEQ_INDEX, EnableCosmicRayRemovalFilter, paExpectedAcqTime, paFrameKinects, paUseShutterOnly, IMAGE_READOUT_LINES, SPECTROMETER_CENTER_WAVELENGTH, MaxHeight, SetFullResImage, continuousRenderLoop
	}

	/// <summary>Point Detector scanning mode normal or reverse.</summary>
	public enum eScanningMode
	{
		/// <summary>Single wavelength. Currently used only in win32com detectors</summary>
		Single,
		/// <summary>scanning mode is on. From, to and step is used</summary>
		Scanning,
		SingleShot = Single
	}
	/// <summary>
	/// Spectroscopy is 0 and therefore the default.
	/// </summary>
	public enum eAcquisitionMode
	{
		Spectroscopy, Imaging,
		ACQUISITION_SPECTROSCOPY = Spectroscopy, Spectral = Spectroscopy, SpectralImage = Spectroscopy, RowsBinned = Spectroscopy, ImageMode = Spectroscopy,
		ACQUISITION_IMAGING = Imaging, Image = Imaging, AreaMode = Imaging, ImageBinned = Imaging, Frames = Imaging,
		Single, SingleFrame = Single, Snap, ContinousMode, Video, FullvsPartial, StandardCCDMode, eEdge, SpectralImaging
	}

	/// <summary>Defines usage of detector used for displaying standard microscope images (display checkbox). Detector used for magnetic or scope camera.</summary>
	public enum eDetectorUsage { Default, Microscope, Alignment }
}
