/*
 * Declares managed mirrors of a native camera library's codes and data. It holds enums for error
 * results, camera models, parameter identifiers, value types, access levels and acquisition error
 * bits, plus sequential-layout structs for constraints, pixel defects and diagnostics. Every enum
 * member has an explicit value, so a raw integer from native code can be cast straight to the
 * enum, and a managed value can be cast back to pass in. The structs depend on field order for
 * their layout, so their fields must stay in the order the native side expects. A delegate type
 * gives the signature of the acquisition update callback.
 */
using System;
using System.Linq;
using System.Diagnostics.Contracts;
using System.Runtime.InteropServices;

namespace TorleTo.Interop.PI
{
    /// <summary>
    /// Members are grouped by topic, not sorted by value; for example UnexpectedError = 4 comes
    /// before UnexpectedNullPointer = 3. A member's position says nothing about its code, and only
    /// the explicit number matters when converting. Casting an unlisted native code gives an enum
    /// value with no name, and its ToString returns the bare number, so use Enum.IsDefined to tell
    /// known codes from unknown ones.
    /// </summary>
    public enum PicamError
    {
        /// <summary>
        /// Zero is the enum's default, so an uninitialized PicamError field reads as None rather
        /// than as a failure.
        /// </summary>
        None = 0,
        UnexpectedError = 4,
        UnexpectedNullPointer = 3,
        InvalidPointer = 35,
        InvalidCount = 39,
        InvalidOperation = 42,
        OperationCanceled = 43,
        LibraryNotInitialized = 1,
        LibraryAlreadyInitialized = 5,
        InvalidEnumeratedType = 16,
        EnumerationValueNotDefined = 17,
        NotDiscoveringCameras = 18,
        AlreadyDiscoveringCameras = 19,
        NotDiscoveringAccessories = 48,
        AlreadyDiscoveringAccessories = 49,
        NoCamerasAvailable = 34,
        CameraAlreadyOpened = 7,
        InvalidCameraID = 8,
        NoAccessoriesAvailable = 45,
        AccessoryAlreadyOpened = 46,
        InvalidAccessoryID = 47,
        InvalidHandle = 9,
        DeviceCommunicationFailed = 15,
        DeviceDisconnected = 23,
        DeviceOpenElsewhere = 24,
        InvalidDemoModel = 6,
        InvalidDemoSerialNumber = 21,
        DemoAlreadyConnected = 22,
        DemoNotSupported = 40,
        OnlyDemoSupported = 55,
        ParameterHasInvalidValueType = 11,
        ParameterHasInvalidConstraintType = 13,
        ParameterDoesNotExist = 12,
        ParameterValueIsReadOnly = 10,
        InvalidParameterValue = 2,
        InvalidConstraintCategory = 38,
        ParameterValueIsIrrelevant = 14,
        ParameterIsNotOnlineable = 25,
        ParameterIsNotReadable = 26,
        ParameterIsNotWaitableStatus = 50,
        InvalidWaitableStatusParameterTimeOut = 51,
        InvalidParameterValues = 28,
        ParametersNotCommitted = 29,
        InvalidAcquisitionBuffer = 30,
        InvalidReadoutCount = 36,
        InvalidReadoutTimeOut = 37,
        InsufficientMemory = 31,
        AcquisitionInProgress = 20,
        AcquisitionNotInProgress = 27,
        TimeOutOccurred = 32,
        AcquisitionUpdatedHandlerRegistered = 33,
        InvalidAcquisitionState = 44,
        NondestructiveReadoutEnabled = 41,
        ShutterOverheated = 52,
        CenterWavelengthFaulted = 54,
        CameraFaulted = 53,
        /// <summary>
        /// Codes from 1001 upward form a second block listed after the 1 to 55 range; the two
        /// blocks do not overlap.
        /// </summary>
        IncompatibleProgramRunning = 1010,
        DeviceNotAddressable = 1009,
        FailedToAccessFile = 1005,
        FailedToParseFile = 1006,
        InvalidNvramSection = 1001,
        InvalidRegisterLogType = 1007,
        DiagnosticErrorCodeNotDefined = 1002,
        DiagnosticDoesNotExist = 1003,
        DiagnosticHasInvalidType = 1004,
        DiagnosticHasInvalidAccess = 1008
    }

    /// <summary>
    /// Members sit in named families, most of them opened by a ...Series entry, but their numbers
    /// are not in order. For example, Pixis100B = 6 is listed before Pixis100R = 3, and the PIMte
    /// block in the 1400s precedes entries numbered from 0. Add new members by their exact number,
    /// not by position or by guessing a neighbouring value.
    /// </summary>
    public enum Model
    {
        PIMteSeries = 1400,
        PIMte1024Series = 1401,
        PIMte1024F = 1402,
        PIMte1024B = 1403,
        PIMte1024BR = 1405,
        PIMte1024BUV = 1404,
        PIMte1024FTSeries = 1406,
        PIMte1024FT = 1407,
        PIMte1024BFT = 1408,
        PIMte1300Series = 1412,
        PIMte1300B = 1413,
        PIMte1300R = 1414,
        PIMte1300BR = 1415,
        PIMte2048Series = 1416,
        PIMte2048B = 1417,
        PIMte2048BR = 1418,
        PIMte2KSeries = 1409,
        PIMte2KB = 1410,
        PIMte2KBUV = 1411,
        PIMte3Series = 2000,
        PIMte32048Series = 2001,
        PIMte32048B = 2002,
        PIMte34096Series = 2003,
        PIMte34096B = 2004,
        PIMte34096B_2 = 2005,
        /// <summary>
        /// PixisSeries holds 0, so default(Model), and any Model field never assigned, reads as
        /// PixisSeries rather than as an absent model.
        /// </summary>
        PixisSeries = 0,
        Pixis100Series = 1,
        Pixis100F = 2,
        Pixis100B = 6,
        Pixis100R = 3,
        Pixis100C = 4,
        Pixis100BR = 5,
        Pixis100BExcelon = 54,
        Pixis100BRExcelon = 55,
        PixisXO100B = 7,
        PixisXO100BR = 8,
        PixisXB100B = 68,
        PixisXB100BR = 69,
        Pixis256Series = 26,
        Pixis256F = 27,
        Pixis256B = 29,
        Pixis256E = 28,
        Pixis256BR = 30,
        PixisXB256BR = 31,
        Pixis400Series = 37,
        Pixis400F = 38,
        Pixis400B = 40,
        Pixis400R = 39,
        Pixis400BR = 41,
        Pixis400BExcelon = 56,
        Pixis400BRExcelon = 57,
        PixisXO400B = 42,
        PixisXB400BR = 70,
        Pixis512Series = 43,
        Pixis512F = 44,
        Pixis512B = 45,
        Pixis512BUV = 46,
        Pixis512BExcelon = 58,
        PixisXO512F = 49,
        PixisXO512B = 50,
        PixisXF512F = 48,
        PixisXF512B = 47,
        Pixis1024Series = 9,
        Pixis1024F = 10,
        Pixis1024B = 11,
        Pixis1024BR = 13,
        Pixis1024BUV = 12,
        Pixis1024BExcelon = 59,
        Pixis1024BRExcelon = 60,
        PixisXO1024F = 16,
        PixisXO1024B = 14,
        PixisXO1024BR = 15,
        PixisXF1024F  = 17,
        PixisXF1024B = 18,
        PixisXB1024BR = 71,
        Pixis1300Series = 51,
        Pixis1300F = 52,
        Pixis1300F_2 = 75,
        Pixis1300B = 53,
        Pixis1300BR = 73,
        Pixis1300BExcelon = 61,
        Pixis1300BRExcelon = 62,
        PixisXO1300B = 65,
        PixisXF1300B = 66,
        PixisXB1300R = 72,
        Pixis2048Series = 20,
        Pixis2048F = 21,
        Pixis2048B = 22,
        Pixis2048BR = 67,
        Pixis2048BExcelon = 63,
        Pixis2048BRExcelon = 74,
        PixisXO2048B = 23,
        PixisXF2048F  = 25,
        PixisXF2048B = 24,
        Pixis2KSeries = 32,
        Pixis2KF = 33,
        Pixis2KB = 34,
        Pixis2KBUV = 36,
        Pixis2KBExcelon = 64,
        PixisXO2KB = 35,
        QuadROSeries = 100,
        QuadRO4096 = 101,
        QuadRO4096_2 = 103,
        QuadRO4320 = 102,
        ProEMSeries = 200,
        ProEM512Series = 203,
        ProEM512B = 201,
        ProEM512BK = 205,
        ProEM512BExcelon = 204,
        ProEM512BKExcelon = 206,
        ProEM1024Series = 207,
        ProEM1024B = 202,
        ProEM1024BExcelon = 208,
        ProEM1600Series = 209,
        ProEM1600xx2B = 212,
        ProEM1600xx2BExcelon = 210,
        ProEM1600xx4B = 213,
        ProEM1600xx4BExcelon = 211,
        ProEMPlusSeries = 600,
        ProEMPlus512Series = 603,
        ProEMPlus512B = 601,
        ProEMPlus512BK = 605,
        ProEMPlus512BExcelon = 604,
        ProEMPlus512BKExcelon = 606,
        ProEMPlus1024Series = 607,
        ProEMPlus1024B = 602,
        ProEMPlus1024BExcelon = 608,
        ProEMPlus1600Series = 609,
        ProEMPlus1600xx2B = 612,
        ProEMPlus1600xx2BExcelon = 610,
        ProEMPlus1600xx4B = 613,
        ProEMPlus1600xx4BExcelon = 611,
        ProEMHSSeries = 1200,
        ProEMHS512Series = 1201,
        ProEMHS512B = 1202,
        ProEMHS512BK = 1207,
        ProEMHS512BExcelon = 1203,
        ProEMHS512BKExcelon = 1208,
        ProEMHS512B_2 = 1216,
        ProEMHS512BExcelon_2 = 1217,
        ProEMHS1024Series = 1204,
        ProEMHS1024B = 1205,
        ProEMHS1024BExcelon = 1206,
        ProEMHS1024B_2 = 1212,
        ProEMHS1024BExcelon_2 = 1213,
        ProEMHS1024B_3 = 1214,
        ProEMHS1024BExcelon_3 = 1215,
        ProEMHS1K10Series = 1209,
        ProEMHS1KB10 = 1210,
        ProEMHS1KB10Excelon = 1211,
        PIMax3Series = 300,
        PIMax31024I = 301,
        PIMax31024x256 = 302,
        PIMax4Series = 700,
        PIMax41024ISeries = 703,
        PIMax41024I = 701,
        PIMax41024IRF = 704,
        PIMax41024FSeries = 710,
        PIMax41024F = 711,
        PIMax41024FRF = 712,
        PIMax41024x256Series = 705,
        PIMax41024x256 = 702,
        PIMax41024x256RF = 706,
        PIMax42048Series = 716,
        PIMax42048F = 717,
        PIMax42048B = 718,
        PIMax42048FRF = 719,
        PIMax42048BRF = 720,
        PIMax4512EMSeries = 708,
        PIMax4512EM = 707,
        PIMax4512BEM = 709,
        PIMax41024EMSeries = 713,
        PIMax41024EM = 715,
        PIMax41024BEM = 714,
        PylonSeries = 400,
        Pylon100Series = 418,
        Pylon100F = 404,
        Pylon100B = 401,
        Pylon100BR = 407,
        Pylon100BExcelon = 425,
        Pylon100BRExcelon = 426,
        Pylon256Series = 419,
        Pylon256F = 409,
        Pylon256B = 410,
        Pylon256E = 411,
        Pylon256BR = 412,
        Pylon400Series = 420,
        Pylon400F = 405,
        Pylon400B = 402,
        Pylon400BR = 408,
        Pylon400BExcelon = 427,
        Pylon400BRExcelon = 428,
        Pylon1024Series = 421,
        Pylon1024B = 417,
        Pylon1024BExcelon = 429,
        Pylon1300Series = 422,
        Pylon1300F = 406,
        Pylon1300B = 403,
        Pylon1300R = 438,
        Pylon1300BR = 432,
        Pylon1300BExcelon = 430,
        Pylon1300BRExcelon = 433,
        Pylon2048Series = 423,
        Pylon2048F = 415,
        Pylon2048B = 434,
        Pylon2048BR = 416,
        Pylon2048BExcelon = 435,
        Pylon2048BRExcelon = 436,
        Pylon2KSeries = 424,
        Pylon2KF = 413,
        Pylon2KB = 414,
        Pylon2KBUV = 437,
        Pylon2KBExcelon = 431,
        PylonirSeries = 900,
        Pylonir1024Series = 901,
        Pylonir102422 = 902,
        Pylonir102417 = 903,
        PionirSeries = 500,
        Pionir640 = 501,
        NirvanaSeries = 800,
        Nirvana640 = 801,
        NirvanaSTSeries = 1300,
        NirvanaST640 = 1301,
        NirvanaLNSeries = 1100,
        NirvanaLN640 = 1101,
        NirvanaHSSeries = 2200,
        NirvanaHS = 2201,
        SophiaSeries = 1800,
        Sophia2048Series = 1801,
        Sophia2048B = 1802,
        Sophia2048BExcelon = 1803,
        SophiaXO2048B = 1804,
        SophiaXF2048B = 1805,
        SophiaXB2048B = 1806,
        Sophia2048HdrSeries = 1815,
        Sophia2048BHdr = 1816,
        Sophia2048BRHdr = 1817,
        Sophia2048BHdrExcelon = 1818,
        Sophia2048BRHdrExcelon = 1819,
        SophiaXO2048BHdr = 1820,
        SophiaXO2048BRHdr = 1821,
        SophiaXF2048BHdr = 1822,
        SophiaXF2048BRHdr = 1823,
        SophiaXB2048BHdr = 1824,
        SophiaXB2048BRHdr = 1825,
        Sophia2048135Series = 1807,
        Sophia2048135 = 1808,
        Sophia2048B135 = 1809,
        Sophia2048BR135 = 1810,
        Sophia2048BUV135 = 1844,
        Sophia2048B135Excelon = 1811,
        Sophia2048BR135Excelon = 1812,
        SophiaXO2048B135 = 1813,
        SophiaXO2048BR135 = 1814,
        Sophia2048B135Excelon_2 = 1840,
        Sophia4096Series = 1826,
        Sophia4096B = 1827,
        SophiaXO4096B = 1829,
        SophiaXF4096B = 1830,
        SophiaXB4096B = 1831,
        Sophia4096B_2 = 1841,
        Sophia4096HdrSeries = 1832,
        Sophia4096BHdr = 1833,
        Sophia4096BRHdr = 1834,
        SophiaXO4096BHdr = 1837,
        SophiaXO4096BRHdr = 1838,
        SophiaXF4096BHdr = 1839,
        SophiaXF4096BRHdr = 1828,
        SophiaXB4096BHdr = 1835,
        SophiaXB4096BRHdr = 1836,
        Sophia4096BHdr_2 = 1842,
        Sophia4096BRHdr_2 = 1843,
        BlazeSeries = 1500,
        Blaze100Series = 1507,
        Blaze100B = 1501,
        Blaze100BR = 1505,
        Blaze100HR = 1503,
        Blaze100BRLD = 1509,
        Blaze100BExcelon = 1511,
        Blaze100BRExcelon = 1513,
        Blaze100HRExcelon = 1515,
        Blaze100BRLDExcelon = 1517,
        Blaze400Series = 1508,
        Blaze400B = 1502,
        Blaze400BR = 1506,
        Blaze400HR = 1504,
        Blaze400BRLD = 1510,
        Blaze400BExcelon = 1512,
        Blaze400BRExcelon = 1514,
        Blaze400HRExcelon = 1516,
        Blaze400BRLDExcelon = 1518,
        FergieSeries = 1600,
        Fergie256Series = 1601,
        Fergie256B = 1602,
        Fergie256BR = 1607,
        Fergie256BExcelon = 1603,
        Fergie256BRExcelon = 1608,
        Fergie256FTSeries = 1604,
        Fergie256FFT = 1609,
        Fergie256BFT = 1605,
        Fergie256BRFT = 1610,
        Fergie256BFTExcelon = 1606,
        Fergie256BRFTExcelon = 1611,
        FergieIso81Series = 2100,
        FergieIso81256FTSeries = 2101,
        FergieIso81256BFTExcelon = 2102,
        FergieIso81256BRFTExcelon = 2103,
        FergieAccessorySeries = 1700,
        FergieLampSeries = 1701,
        FergieAEL = 1702,
        FergieQTH = 1703,
        FergieLaserSeries = 1704,
        FergieLaser785 = 1705,
        FergieLaser532 = 1706,
        KuroSeries = 1900,
        Kuro1200B = 1901,
        Kuro1608B = 1902,
        Kuro2048B = 1903,
        IntellicalAccessorySeries = 2600,
        IntellicalLampSeries = 2601,
        IntellicalSwirQTH = 2602,
        TpirSeries = 2300,
        Tpir785Series = 2301,
        Tpir785100 = 2302,
        Tpir785400 = 2303,
        TpirHRSeries = 2400,
        Tpir785HRSeries = 2401,
        Tpir785HR100 = 2402,
        Tpir785HR400 = 2403,
        EvolveSeries = 2900,
        Evolve10 = 2901,
        Evolve13 = 2902,
        Evolve16 = 2903,
        LansisSeries = 2700,
        Lansis261Series = 2701,
        LansisA261BR = 2702,
        LansisW261BR = 2703,
        LansisA261BRX = 2704,
        LansisW261BRX = 2705,
        Lansis207Series = 2706,
        LansisA207B = 2707,
        LansisW207B = 2708,
        LansisA207BX = 2709,
        LansisW207BX = 2710,
        Lansis424Series = 2711,
        LansisD424B = 2712,
        LansisD424BX = 2713,
        LansisD424BX_2 = 2714,
        CosmosSeries = 2800,
        Cosmos66Series = 2803,
        Cosmos66 = 2801,
        Cosmos66Dev = 2802,
        Cosmos42Series = 2804,
        Cosmos42 = 2805,
        Cosmos42Dev = 2806,
        /// <summary>
        /// RDP is the only negative member and sits outside every numbered family; a native code of
        /// -1 casts to it.
        /// </summary>
        RDP = -1
    }

    /// <summary>
    /// Identifiers are large fixed integers passed through unchanged. They are not consecutive, so
    /// they cannot serve as array indexes or be iterated as a range, and a new member must copy the
    /// exact number rather than extend a sequence.
    /// </summary>
    public enum ParameterName
    {
        ExposureTime = 33685527,
        ShutterTimingMode = 50593816,
        ShutterOpeningDelay = 33685550,
        ShutterClosingDelay = 33685529,
        ShutterDelayResolution = 50462767,
        InternalShutterType = 17039499,
        InternalShutterStatus = 17039513,
        ExternalShutterType = 17039512,
        ExternalShutterStatus = 17039514,
        ActiveShutter = 50593947,
        InactiveShutterTimingModeResult = 17039516,
        GatingMode = 50593885,
        RepetitiveGate = 84344926,
        SequentialStartingGate = 84344927,
        SequentialEndingGate = 84344928,
        SequentialGateStepCount = 33947745,
        SequentialGateStepIterations = 33947746,
        DifStartingGate = 84344934,
        DifEndingGate = 84344935,
        EnableIntensifier = 50528342,
        IntensifierStatus = 17039447,
        IntensifierGain = 33620056,
        EMIccdGainControlMode = 50593915,
        EMIccdGain = 33620092,
        PhosphorDecayDelay = 33685593,
        PhosphorDecayDelayResolution = 50462810,
        BracketGating = 50528356,
        IntensifierOptions = 17039461,
        EnableModulation = 50528367,
        ModulationDuration = 33685622,
        ModulationFrequency = 33685616,
        RepetitiveModulationPhase = 33685617,
        SequentialStartingModulationPhase = 33685618,
        SequentialEndingModulationPhase = 33685619,
        CustomModulationSequence = 101187703,
        PhotocathodeSensitivity = 17039467,
        GatingSpeed = 17039468,
        PhosphorType = 17039469,
        IntensifierDiameter = 16908398,
        AdcSpeed = 50462753,
        AdcBitWidth = 50397218,
        AdcGain = 50593827,
        AdcMode = 50593828,
        EMGain = 33620021,
        CorrectPixelBias = 50528362,
        CorrectPixelIntensity = 50528424,
        TriggerSource = 50593871,
        TriggerResponse = 50593822,
        TriggerDetermination = 50593823,
        TriggerFrequency = 33685584,
        TriggerTermination = 50593873,
        TriggerCoupling = 50593874,
        TriggerThreshold = 33685587,
        TriggerDelay = 33685668,
        OutputSignal = 50593824,
        InvertOutputSignal = 50528308,
        OutputSignal2 = 50593942,
        InvertOutputSignal2 = 50528407,
        EnableAuxOutput = 50528417,
        AuxOutput = 84344923,
        EnableSyncMaster = 50528340,
        SyncMaster2Delay = 33685589,
        EnableModulationOutputSignal = 50528372,
        ModulationOutputSignalFrequency = 33685621,
        ModulationOutputSignalAmplitude = 33685624,
        AnticipateTrigger = 50528387,
        DelayFromPreTrigger = 33685636,
        ReadoutMode = 50593818,
        ReadoutTimeCalculation = 16908315,
        ReadoutPortCount = 50397212,
        ReadoutOrientation = 17039414,
        KineticsWindowHeight = 33620024,
        SeNsRWindowHeight = 33620131,
        VerticalShiftRate = 50462733,
        Accumulations = 33947740,
        EnableNondestructiveReadout = 50528384,
        NondestructiveReadoutPeriod = 33685633,
        RegionOfInterest = 67436581,
        NormalizeOrientation = 50528295,
        DisableDataFormatting = 50528311,
        ReadoutCount = 33947688,
        ExactReadoutCountMaximum = 17170509,
        PhotonDetectionMode = 50593917,
        PhotonDetectionThreshold = 33685630,
        PixelFormat = 50593833,
        FrameSize = 16842794,
        FrameStride = 16842795,
        FramesPerReadout = 16842796,
        ReadoutStride = 16842797,
        PixelDepth = 16842800,
        ReadoutRate = 16908338,
        OnlineReadoutRate = 16908387,
        FrameRate = 16908339,
        Orientation = 17039398,
        TimeStamps = 50593860,
        TimeStampResolution = 50724933,
        TimeStampBitDepth = 50397254,
        TagFrames = 50528327,
        FrameTagBitDepth = 50397256,
        GateTracking = 50593896,
        GateTrackingBitDepth = 50397289,
        ModulationTracking = 50593913,
        ModulationTrackingBitDepth = 50397306,
        SensorType = 17039417,
        CcdCharacteristics = 17039418,
        SensorActiveWidth = 16842811,
        SensorActiveHeight = 16842812,
        SensorActiveExtendedHeight = 16842911,
        SensorActiveLeftMargin = 16842813,
        SensorActiveTopMargin = 16842814,
        SensorActiveRightMargin = 16842815,
        SensorActiveBottomMargin = 16842816,
        SensorMaskedHeight = 16842817,
        SensorMaskedTopMargin = 16842818,
        SensorMaskedBottomMargin = 16842819,
        SensorSecondaryMaskedHeight = 16842801,
        SensorSecondaryActiveHeight = 16842826,
        PixelWidth = 16908297,
        PixelHeight = 16908298,
        PixelGapWidth = 16908299,
        PixelGapHeight = 16908300,
        ApplicableStarDefectMapID = 16842918,
        ActiveWidth = 33619969,
        ActiveHeight = 33619970,
        ActiveExtendedHeight = 33620128,
        ActiveLeftMargin = 33619971,
        ActiveTopMargin = 33619972,
        ActiveRightMargin = 33619973,
        ActiveBottomMargin = 33619974,
        MaskedHeight = 33619975,
        MaskedTopMargin = 33619976,
        MaskedBottomMargin = 33620041,
        SecondaryMaskedHeight = 33620043,
        SecondaryActiveHeight = 33620044,
        CleanChunkParallelStrips = 33619985,
        CleanChunkCount = 33619986,
        CleanSerialRegister = 50528275,
        CleanCycleCount = 33619988,
        CleanCycleParallelStrips = 33619989,
        CleanBeforeExposure = 50528334,
        CleanUntilTrigger = 50528278,
        StopCleaningOnPreTrigger = 50528386,
        TemperatureSetPoint = 33685518,
        TemperatureReading = 16908303,
        TemperatureStatus = 17039376,
        DisableCoolingFan = 50528285,
        CoolingFanStatus = 17039522,
        EnableSensorWindowHeater = 50528383,
        VacuumStatus = 17039525,
        CenterWavelengthSetPoint = 33685644,
        CenterWavelengthReading = 16908429,
        CenterWavelengthStatus = 17039509,
        GratingType = 17039502,
        GratingCoating = 17039503,
        GratingGrooveDensity = 16908432,
        GratingBlazingWavelength = 16908433,
        FocalLength = 16908434,
        InclusionAngle = 16908435,
        SensorAngle = 16908436,
        LaserOutputMode = 50593929,
        LaserPower = 33685642,
        LaserWavelength = 16908455,
        LaserStatus = 17039517,
        InputTriggerStatus = 17039518,
        LightSource = 50593925,
        LightSourceStatus = 17039494,
        Age = 16908423,
        LifeExpectancy = 16908424,
        /// <summary>
        /// None is the only small value and also the enum default, so an unset ParameterName reads
        /// as None.
        /// </summary>
        None = 0
    }

    /// <summary>
    /// Inside this namespace the simple name ValueType binds to this enum, not to System.ValueType,
    /// because types of the enclosing namespace are found before those imported by using
    /// directives. Code here that needs the system type must write System.ValueType. No member is
    /// zero, so default(ValueType) is an unnamed value.
    /// </summary>
    public enum ValueType
    {
        Integer = 1,
        Boolean = 3,
        Enumeration = 4,
        LargeInteger = 6,
        FloatingPoint = 2,
        Rois = 5,
        Pulse = 7,
        Modulations = 8
    }

    /// <summary>
    /// Values are separate codes, not bit flags. ReadOnly | ReadWrite evaluates to 3 and so equals
    /// ReadWriteTrivial, so compare members with == instead of combining them. No member is zero,
    /// so an uninitialized ValueAccess has no name.
    /// </summary>
    public enum ValueAccess
    {
        ReadOnly = 1,
        ReadWriteTrivial = 3,
        ReadWrite = 2
    }

    // Typed constraints are used to read constraints values and also to construct
    // new constraints before writing them. All constraints structures include a 
    // scope and a severity so that appropriate values may be written without having 
    // to read the constraint from the camera too. More complex constraints will 
    // include the category and the value type.
    [StructLayout(LayoutKind.Sequential)]
    public struct RangeConstraintStruct
    {
        /// <summary>
        /// Sequential layout marshals fields in declaration order, so reordering or inserting a
        /// field shifts every later offset the native side reads. Each enum field here is forced to
        /// a 4-byte integer.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public ConstraintScope scope;
        [MarshalAs(UnmanagedType.I4)]
        public ConstraintSeverity severity;
        /// <summary>
        /// Held as a 4-byte int instead of a bool so its marshalled size is fixed at I4.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int emptySet; // boolean
        /// <summary>
        /// minimum, maximum and increment are all doubles, so integer-valued parameters also travel
        /// as doubles through this struct.
        /// </summary>
        [MarshalAs(UnmanagedType.R8)]
        public double minimum;
        [MarshalAs(UnmanagedType.R8)]
        public double maximum;
        [MarshalAs(UnmanagedType.R8)]
        public double increment;
        /// <summary>
        /// ByValArray with SizeConst = 1 embeds exactly one double inline in the struct rather than
        /// a pointer. Allocate the managed array with one element before the struct is passed to
        /// native code.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public double[] excludedValues;
        /// <summary>
        /// The count is a separate 4-byte int paired with the array above; it is not derived from
        /// the array's Length.
        /// </summary>
        [MarshalAs(UnmanagedType.I4)]
        public int excludedValueCount;
        /// <summary>
        /// Uses the same one-element inline layout as excludedValues and is paired with
        /// outlyingValueCount below.
        /// </summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 1)]
        public double[] outlyingValues;
        [MarshalAs(UnmanagedType.I4)]
        public int outlyingValueCount;
    }

    /// <summary>
    /// Two 16-bit coordinates packed into 4 bytes, so x and y can only hold values from -32768 to
    /// 32767.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PixelLocationStruct
    {
        public short x;
        public short y;
    }

    /// <summary>
    /// start is embedded by value, so the struct takes 8 bytes: 4 for the location and 4 for width.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct RowDefectStruct
    {
        public PixelLocationStruct start;
        public int width;
    }

    /// <summary>
    /// Same shape as RowDefectStruct, with height in place of width, so both structs take 8 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ColumnDefectStruct
    {
        public PixelLocationStruct start;
        public int height;
    }

    /// <summary>
    /// A 4-byte location followed by three 4-byte floats, 16 bytes in all; the floats are single
    /// precision, unlike the doubles in RangeConstraintStruct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct StarDefectStruct
    {
        public PixelLocationStruct center;
        public float bias;
        public float adjacentFactor;
        public float diagonalFactor;
    }

    /// <summary>
    /// Each array carries its own Length, so there are no count fields as in RangeConstraintStruct.
    /// default(PixelDefectMapStruct) leaves all three arrays null, so readers must treat null as
    /// well as zero-length arrays as an empty map.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PixelDefectMapStruct
    {
        public ColumnDefectStruct[] columnDefects;
        public RowDefectStruct[] rowDefects;
        public PixelLocationStruct[] pointDefects;
    }

    /// <summary>
    /// default(StarDefectMapStruct) has id 0 and a null starDefects array, so an unfilled value
    /// looks like map 0 with no entries rather than failing.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct StarDefectMapStruct
    {
        public int id;
        public StarDefectStruct[] starDefects;
    }

    /// <summary>
    /// Values are distinct powers of two, so several conditions can be OR-ed into one mask and
    /// tested with (mask &amp; DataLost) != 0. Without a [Flags] attribute, ToString on a
    /// combination such as DataLost | DataNotArriving (0x01 | 0x04 = 5) returns "5" instead of the
    /// member names.
    /// </summary>
    public enum PicamAcquisitionErrorMask
    {
        /// <summary>
        /// A mask equal to None has no bit set. HasFlag(None) returns true for every value, so it
        /// cannot test for the absence of errors; compare the mask with None instead.
        /// </summary>
        None = 0,
        CameraFaulted = 0x10,
        ConnectionLost = 0x02,
        ShutterOverheated = 0x08,
        DataLost = 0x01,
        DataNotArriving = 0x04,
        AcquisitionInProgress = 0x20,
        StopRequested = 0x40
    }

    /// <summary>
    /// No CharSet is given, so StructLayout uses the default Ansi charset and the string fields
    /// marshal as pointers to narrow, null-terminated strings.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PicamDiagnosticItem
    {
        public int ID;
        public string Name;
        public string Description;
    }

    /// <summary>
    /// Type and Access are plain ints, not ValueType or ValueAccess, so any conversion to those
    /// enums is left to the code that reads the struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct PicamDiagnostic
    {
        public int ID;
        public string Name;
        public string Description;
        public int Type;
        public int Access;
        /// <summary>
        /// default(PicamDiagnostic) leaves Groups null, so code that walks the groups must treat
        /// null as no groups.
        /// </summary>
        public PicamDiagnosticItem[] Groups;
    }

    /// <summary>
    /// handle is a 64-bit value, and available and status are raw unmanaged pointers the handler
    /// must read itself, for example with Marshal.PtrToStructure. An instance handed to native code
    /// must stay referenced for as long as native code may call it, because the function pointer
    /// produced for it does not keep the delegate alive.
    /// </summary>
    public delegate void RegisterAcquisitionUpdateCallback(long handle, IntPtr available, IntPtr status);
}
