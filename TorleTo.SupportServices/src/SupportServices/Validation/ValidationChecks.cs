/*
 * Declares the error and warning codes for checks on data processes, file paths, modulation and
 * pulse settings, regions of interest and string formulas. It also declares two flags enums that
 * choose which path rules and region rules to apply. Codes are grouped in blocks of one hundred
 * per kind of check, and the listing order does not follow the numbers, so values must be matched
 * by number. In every non-flags enum, zero is UninitializedEnum, which marks a value that was
 * never set.
 */
namespace TorleTo.SupportServices.Validation {
    
    /// <summary>
    /// The blocks are 1–7 data file, 101–120 defect map file, 201 cosmic ray, 301 frame
    /// combination, 401–403 software binning, 501–504 historic data process, 601 cross section,
    /// 701–705 cropping, 801–802 FFT, 901 region extraction, 1001 derivative, 1101–1102 formula,
    /// 1201 pointwise binary and 1301–1302 frame history. Integer division by 100 gives the block:
    /// 703 / 100 = 7, the cropping block.
    /// </summary>
    public enum DataProcessError {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        UninitializedEnum = 0,

        /// <summary>
        /// Listed first but numbered in the 500 block; position in the listing carries no meaning.
        /// </summary>
        HistoricDataProcessDoesNotExist = 501,

        HistoricDataProcessInvalidRegionFormats = 502,

        HistoricDataProcessNotEnoughFramesToOverlap = 503,

        HistoricDataProcessFrameFlowsDoNotOverlap = 504,

        /// <summary>
        /// Data-file codes occupy block 0, so they start at 1.
        /// </summary>
        DataFilePathMalformed = 1,

        DataFileDoesNotExist = 2,

        DataFileNotAccessible = 3,

        DataFileInvalid = 4,

        DataFileTooOld = 5,

        DataFileTooNew = 6,

        DataFileInvalidRegionFormats = 7,

        DefectMapFilePathMalformed = 101,

        DefectMapFileDoesNotExist = 102,

        DefectMapFileNotAccessible = 103,

        DefectMapFileInvalid = 104,

        DefectMapFileTooNew = 105,

        /// <summary>
        /// Codes 106 to 113 come in Expected/Invalid pairs for the type header, version, sensor
        /// information and table header sections.
        /// </summary>
        DefectMapFileTypeHeaderExpected = 106,

        DefectMapFileTypeHeaderInvalid = 107,

        DefectMapFileVersionExpected = 108,

        DefectMapFileVersionInvalid = 109,

        DefectMapFileSensorInformationExpected = 110,

        DefectMapFileSensorInformationInvalid = 111,

        DefectMapFileTableHeaderExpected = 112,

        DefectMapFileTableHeaderInvalid = 113,

        DefectMapFileTableEntryMissing = 114,

        DefectMapFileTableEntryUnexpected = 115,

        DefectMapFileTableEntryInvalid = 116,

        DefectMapFileTableEntryOutOfSensorBounds = 117,

        DefectMapFileClusterSectionTypeInvalid = 118,

        DefectMapFileClusterSectionDisjoint = 119,

        DefectMapFileDifferentSensor = 120,

        CosmicRayKernelSizeOutOfRange = 201,

        /// <summary>
        /// Cropping codes 701 to 705 run count, X, Y, width, height.
        /// </summary>
        CroppingAreaCountOutOfRange = 701,

        CroppingAreaXOutOfRange = 702,

        CroppingAreaYOutOfRange = 703,

        CroppingAreaWidthOutOfRange = 704,

        CroppingAreaHeightOutOfRange = 705,

        CrossSectionFrameSizeOutOfRange = 601,

        DerivativeInvalidRegionFormats = 1001,

        FastFourierTransformPairingMismatch = 801,

        FastFourierTransformLayoutChangedBeforeInverse = 802,

        FrameCombinationFramesCombinedOutOfRange = 301,

        FrameHistoryFrameNumberOutOfRange = 1301,

        FrameHistoryHistoricFrameOffsetOutOfRange = 1302,

        PointwiseBinaryProcessDivideByZero = 1201,

        RegionExtractionRegionIndexOutOfRange = 901,

        SoftwareBinningCountOutOfRange = 401,

        SoftwareBinningXBinningOutOfRange = 402,

        SoftwareBinningYBinningOutOfRange = 403,

        FormulaCurrentFrameInputMissing = 1101,

        FormulaOutputNotBasedOnInitialInput = 1102,
    }
    
    /// <summary>
    /// Warnings are numbered separately from DataProcessError: 1–3 data file mismatches, 101 defect
    /// map, 201–202 general process, 301 pointwise binary, 401 threshold. So warning 201 has no
    /// relation to error 201, CosmicRayKernelSizeOutOfRange.
    /// </summary>
    public enum DataProcessWarning {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        
        DataProcessNoOperation = 201,
        
        DataProcessGeneratesConstant = 202,
        
        DataFileMismatchSensorSize = 1,
        
        DataFileMismatchOrientation = 2,
        
        DataFileMismatchRegions = 3,
        
        DefectMapFileNoDefects = 101,
        
        PointwiseBinaryProcessComparisonOutOfRange = 301,
        
        ThresholdComparisonOutOfRange = 401,
    }
    
    /// <summary>
    /// Four range failures numbered 1 to 4 in listing order.
    /// </summary>
    public enum ModulationError {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        UninitializedEnum = 0,

        DurationOutOfRange = 1,
  
        FrequencyOutOfRange = 2,
   
        PhaseOutOfRange = 3,

        OutputFrequencyOutOfRange = 4,
    }

    /// <summary>
    /// Codes for a failed path check: malformed, missing, on a network, or without an extension.
    /// </summary>
    public enum PathError {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        
        MalformedPath = 1,
        
        DoesNotExist = 2,
        
        IsNetworkPath = 3,
        
        ExtensionMissing = 4,
    }
    
    /// <summary>
    /// The rules combine bitwise, so MustExist | NetworkNotAllowed equals 3 and requests both
    /// checks. Here zero is None rather than an unset marker, so a default value applies no rule.
    /// </summary>
    [System.FlagsAttribute()]
    public enum PathValidationRules {
        
        None = 0,
        
        MustExist = 1,
        
        NetworkNotAllowed = 2,
    }
    
    /// <summary>
    /// Listing order differs from the numbers: PulseFailsToReachMinimumDuration is 4 but sits
    /// before PulseExceedsMaximumDuration, which is 3.
    /// </summary>
    public enum PulseError {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        UninitializedEnum = 0,

        DelayOutOfRange = 1,

        WidthOutOfRange = 2,

        PulseFailsToReachMinimumDuration = 4,

        PulseExceedsMaximumDuration = 3,
    }
    
    /// <summary>
    /// Values 1–5 are horizontal checks and 6–10 are the same checks on the vertical axis, each
    /// offset by 5: XOutOfRange 1 pairs with YOutOfRange 6, and WidthCannotBeBinned 5 pairs with
    /// HeightCannotBeBinned 10. Values 11–14 cover symmetry.
    /// </summary>
    public enum RegionOfInterestError {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        
        XOutOfRange = 1,

        WidthOutOfRange = 2,

        XBinningOutOfRange = 3,

        ColumnsOutOfRange = 4,

        WidthCannotBeBinned = 5,

        YOutOfRange = 6,

        HeightOutOfRange = 7,

        YBinningOutOfRange = 8,

        RowsOutOfRange = 9,

        HeightCannotBeBinned = 10,

        ColumnsAssymmetric = 11,

        RowsAssymmetric = 12,

        XBinningBreaksSymmetry = 13,

        YBinningBreaksSymmetry = 14,
    }
    
    /// <summary>
    /// Errors about a set of regions taken together: how many there are and whether their binning
    /// lines up.
    /// </summary>
    public enum RegionOfInterestGroupError {
        
        UninitializedEnum = 0,
        
        RegionsCountOutOfRange = 1,

        XBinningMisalignment = 2,

        YBinningMisalignment = 3,
    }
    
    /// <summary>
    /// The flags are powers of two, so enabling all five gives 31, while a default value of None
    /// checks nothing.
    /// </summary>
    [System.FlagsAttribute()]
    public enum RegionsOfInterestValidationRules {
        
        None = 0,
        
        XBinningAlignment = 1,
        
        YBinningAlignment = 2,

        HorizontalSymmetry = 4,

        VerticalSymmetry = 8,
  
        SymmetryBoundsBinning = 16,
    }
    
    /// <summary>
    /// Numbered 1 to 63 with no gaps; 1–6 are crop and binning parameters, and Unknown (63) comes
    /// last.
    /// </summary>
    public enum StringFormulaSyntaxError {
        
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
        UninitializedEnum = 0,
        
        InvalidCropXOrigin = 1,

        InvalidCropYOrigin = 2,

        InvalidCropWidth = 3,

        InvalidCropHeight = 4,

        InvalidXBinning = 5,

        InvalidYBinning = 6,

        InvalidParameter = 7,

        IllegalValue = 8,

        Grammar = 9,

        IllegalNumber = 10,

        IllegalCharLeftSideOfEquation = 11,

        IllegalVariableName = 12,

        MissingClosingQuotationMark = 13,

        MissingClosingBracket = 14,

        MissingClosingBrace = 15,

        MissingClosingParen = 16,

        MissingClosingAngle = 17,

        InvalidSpecifierType = 18,

        InvalidSpecifierList = 19,

        FunctionMissingOpenParen = 20,

        FunctionMissingClosingParen = 21,

        FunctionParameterType = 22,

        FunctionParameterList = 23,

        AssignmentDouble = 24,

        AssignmentType = 25,

        VariableUndefined = 26,

        VariableNotUsed = 27,

        MissingKeywordInput = 28,

        KeywordInputCannotBeAssigned = 29,

        MissingKeywordOutput = 30,

        MultipleKeywordOutput = 31,

        KeywordOutputCannotBeUsedInExpression = 32,

        KeywordUsage = 33,

        ExtraParen = 34,

        ExtraBracket = 35,

        ExtraBrace = 36,

        ExtraAngleBracket = 37,

        MissingExpression = 38,

        MissingVariable = 39,

        InvalidFunction = 40,

        InvalidNumberOfParameters = 41,

        InvalidReduceMethod = 42,

        InvalidDifferentiateMethod = 43,

        InvalidCombineFramesMethod = 44,

        InvalidFFTMethod = 45,

        InvalidFilePath = 46,

        InvalidOrientationMethod = 47,

        InvalidRegionOfInterest = 48,

        InvalidFrameSelection = 49,

        InvalidFutureHistorySelected = 50,

        InvalidCosmicRayMethod = 51,

        OperandMustBeDataSource = 52,

        OperandMustBeConstant = 53,

        OperandMustBeIntegerGreaterThanZero = 54,

        OperandMustBeDataSourceOrConstant = 55,

        OperandMustBeKeyword = 56,

        OperandMustBeFile = 57,

        StepSizeIncorrect = 58,

        VariableReassigned = 59,

        MissingAssignment = 60,
        
        HistoricalFormulaNotSupportedWithoutProcesses = 61,
        
        UndefinedCharacter = 62,
        
        Unknown = 63,
    }
}
