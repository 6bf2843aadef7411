/*
 * Declares enumerations for calibration accuracy, mode, quality and viability, light and time
 * units, notification frequency, feature provider and intensity calibration optimization, plus
 * ExperimentSettingNames, a static class of constant dotted keys for experiment settings. Each
 * enumeration puts a hidden UninitializedEnum at zero, so a field left at its default reads as
 * that member and the named members count up from one. CalibrationMode pins Factory to 5, the
 * value it would get anyway after Fixed 1, Broadband 2, FixedIntensity 3 and StepAndGlueIntensity
 * 4. A new member inserted after StepAndGlueIntensity would also take 5 and share Factory's value.
 * Each key constant's name is its key text with any leading Camera.Experiment. or
 * Spectrometer.Experiment. removed and the remaining dots dropped.
 */
using System;

namespace TorleTo.ExperimentControl
{
    /// <summary>Enumeration of calibration accuracies.</summary>
    public enum CalibrationAccuracy
    {
        /// <summary>Not initialized.</summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )] UninitializedEnum=0 ,
        /// <summary>Low accuracy.</summary>
        Coarse ,
        /// <summary>Medium accuracy.</summary>
        Medium ,
        /// <summary>High accuracy.</summary>
        Fine
    };
    /// <summary>Enumeration of calibration modes.</summary>
    public enum CalibrationMode
    {
        /// <summary>Not initialized.</summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )] UninitializedEnum=0 ,
        /// <summary>Fixed.</summary>
        Fixed ,
        /// <summary>Broadband.</summary>
        Broadband ,
        /// <summary>Single with intensity.</summary>
        FixedIntensity ,
        /// <summary>Multiple with intensity.</summary>
        StepAndGlueIntensity ,
        /// <summary>Factory.</summary>
        Factory
            = 5
    };
    /// <summary>Enumeration of calibration possible change.</summary>
    public enum AdvancedCalibrationViabilityChange
    {
        /// <summary>Not initialized.</summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )] UninitializedEnum=0,
        /// <summary>Change calibration mode to Fixed.</summary>
        Fixed,
        /// <summary>Change calibration mode to Broadband.</summary>
        Broad,
        /// <summary>Change calibration mode to Fixed or Broadband.</summary>
        Both
    };
    /// <summary>Enumeration of calibration quality.</summary>
    public enum CalibrationQuality
    {
        /// <summary>Not initialized.</summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )] UninitializedEnum=0,
        /// <summary>Calibration is not applicable.</summary>
        NotApplicable,
        /// <summary>Calibration is good.</summary>
        Good,
        /// <summary>Calibration is usable.</summary>
        Usable,
        /// <summary>Calibration is not usable.</summary>
        Unusable
    };
    /// <summary>Enumeration of calibration viability.</summary>
    public enum CalibrationViability
    {
        /// <summary>Not initialized.</summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )] UninitializedEnum=0 ,
        /// <summary>Calibration is good.</summary>
        Good ,
        /// <summary>Not enough lines</summary>
        NotEnoughLines ,
        /// <summary>Not valid in step and glue mode</summary>
        NotValidInStepAndGlueMode ,
        /// <summary>Invalid secondary emission file</summary>
        InvalidSecondaryEmissionFile ,
        /// <summary>Secondary emission not valid</summary>
        NotValidInSecondaryEmissionMode ,
        /// <summary>Not valid for current light source</summary>
        NotValidForCurrentLightSource
    };
    /// <summary>Enumeration of unit used to express bandwidths and wavelengths.</summary>
    public enum LightUnit
    {
        /// <summary>Not initialized.</summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )] UninitializedEnum=0 ,
        /// <summary>Units of electron volts.</summary>
        ElectronVolts ,
        /// <summary>Units of angstroms.</summary>
        Angstroms ,
        /// <summary>Units of nanometers.</summary>
        Nanometers ,
        /// <summary>Units of microns.</summary>
        Microns ,
        /// <summary>Absolute wavenumbers.</summary>
        AbsoluteWavenumbers ,
        /// <summary>Relative wavenumbers.</summary>
        RelativeWavenumbers
    };
    /// <summary>Enumeration of notification frequencies.</summary>
    public enum NotificationFrequency
    {
        /// <summary>Not initialized.</summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )] UninitializedEnum=0 ,
        /// <summary>Notification is sent only when acquisition is complete.</summary>
        CompletionOnly ,
        /// <summary>Notification is sent when acquisition is complete and periodically during acquisition.</summary>
        Periodically
    };
    /// <summary>Enumeration of time units used to express time spans.</summary>
    public enum TimeUnit
    {
        /// <summary>Not initialized.</summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )] UninitializedEnum=0 ,
        /// <summary>Units of picoseconds.</summary>
        Picoseconds ,
        /// <summary>Units of nanoseconds.</summary>
        Nanoseconds ,
        /// <summary>Units of microseconds.</summary>
        Microseconds ,
        /// <summary>Units of milliseconds.</summary>
        Milliseconds ,
        /// <summary>Units of seconds.</summary>
        Seconds ,
        /// <summary>Units of minutes.</summary>
        Minutes ,
        /// <summary>Units of hours.</summary>
        Hours
    };
    /// <summary>Enumeration of experiment setting parameter keys.</summary>
    public static class ExperimentSettingNames
    {
        /// <summary>
        /// Because these are const fields, each caller gets the key text copied in at compile time,
        /// so a changed key string reaches another assembly only after that assembly is rebuilt.
        /// This Calibrations.XAxes key is distinct from the CSV Matrix.XAxes and
        /// FormatOptions.Axes.XAxis export keys further down.
        /// </summary>
        public const System.String AcquisitionCalibrationsXAxes =
            "Camera.Experiment.Acquisition.Calibrations.XAxes" ;
        /// <summary>
        /// Worked example of the naming rule:
        /// Camera.Experiment.Acquisition.EnableIntermediateFrameUpdates loses its root and its dots
        /// to give AcquisitionEnableIntermediateFrameUpdates, so a new key's constant name can be
        /// built the same way.
        /// </summary>
        public const System.String AcquisitionEnableIntermediateFrameUpdates =
            "Camera.Experiment.Acquisition.EnableIntermediateFrameUpdates" ;
        /// <summary>
        /// FrameSize, FrameStride and the two Frames keys below are sibling leaves under
        /// Camera.Experiment.Acquisition; like every key here, the class names them but fixes no
        /// value type for any of them.
        /// </summary>
        public const System.String AcquisitionFrameSize =
            "Camera.Experiment.Acquisition.FrameSize" ;
        public const System.String AcquisitionFrameStride =
            "Camera.Experiment.Acquisition.FrameStride" ;
        public const System.String AcquisitionFramesToInitiallyDiscard =
            "Camera.Experiment.Acquisition.FramesToInitiallyDiscard" ;
        public const System.String AcquisitionFramesToStore =
            "Camera.Experiment.Acquisition.FramesToStore" ;
        /// <summary>
        /// The five Notification keys share the prefix Camera.Experiment.Acquisition.Notification.,
        /// so grouping this class's keys by that prefix picks up exactly these five.
        /// </summary>
        public const System.String AcquisitionNotificationAttachScreenShot =
            "Camera.Experiment.Acquisition.Notification.AttachScreenShot" ;
        public const System.String AcquisitionNotificationElapsedInterval =
            "Camera.Experiment.Acquisition.Notification.ElapsedInterval" ;
        public const System.String AcquisitionNotificationEmailAddresses =
            "Camera.Experiment.Acquisition.Notification.EmailAddresses" ;
        public const System.String AcquisitionNotificationEnabled =
            "Camera.Experiment.Acquisition.Notification.Enabled" ;
        /// <summary>
        /// The constant's last word matches the NotificationFrequency enumeration in this file, yet
        /// the shown code does not tie the two; this is only the key text.
        /// </summary>
        public const System.String AcquisitionNotificationFrequency =
            "Camera.Experiment.Acquisition.Notification.Frequency" ;
        public const System.String AcquisitionOrientationLightPathOrientation =
            "Camera.Experiment.Acquisition.Orientation.LightPathOrientation" ;
        /// <summary>
        /// This key's text begins with the whole LightPathOrientation key above, so a plain
        /// StartsWith test against that key also matches this one; only a comparison of whole keys
        /// tells them apart.
        /// </summary>
        public const System.String AcquisitionOrientationLightPathOrientationUncorrected =
            "Camera.Experiment.Acquisition.Orientation.LightPathOrientationUncorrected" ;
        /// <summary>
        /// Orientation.Result and OutputFiles.Result below share the leaf Result, so the leaf alone
        /// does not identify a setting; only the full dotted key does.
        /// </summary>
        public const System.String AcquisitionOrientationResult =
            "Camera.Experiment.Acquisition.Orientation.Result" ;
        /// <summary>
        /// AllResults, ExportResults and RawResults are three distinct leaves under OutputFiles,
        /// separate from the Result and ResultRaw keys that follow.
        /// </summary>
        public const System.String AcquisitionOutputFilesAllResults =
            "Camera.Experiment.Acquisition.OutputFiles.AllResults" ;
        public const System.String AcquisitionOutputFilesExportResults =
            "Camera.Experiment.Acquisition.OutputFiles.ExportResults" ;
        public const System.String AcquisitionOutputFilesRawResults =
            "Camera.Experiment.Acquisition.OutputFiles.RawResults" ;
        public const System.String AcquisitionOutputFilesResult =
            "Camera.Experiment.Acquisition.OutputFiles.Result" ;
        /// <summary>
        /// The OutputFiles.Result key is a prefix of this ResultRaw key, so prefix matching on
        /// Result also hits this one.
        /// </summary>
        public const System.String AcquisitionOutputFilesResultRaw =
            "Camera.Experiment.Acquisition.OutputFiles.ResultRaw" ;
        /// <summary>
        /// This key sits directly under Acquisition, not under OutputFiles, so it is not picked up
        /// by grouping on the OutputFiles prefix.
        /// </summary>
        public const System.String AcquisitionSaveNondestructiveReadoutFrames =
            "Camera.Experiment.Acquisition.SaveNondestructiveReadoutFrames" ;
        public const System.String AcquisitionPixelFormat =
            "Camera.Experiment.Acquisition.PixelFormat" ;
        public const System.String AcquisitionPixelDepth =
            "Camera.Experiment.Acquisition.PixelDepth" ;
        /// <summary>
        /// The fifteen keys from here through TimeFormat all sit under
        /// Camera.Experiment.FileNameGeneration; AttachDate and AttachTime are separate keys from
        /// DateFormat and TimeFormat.
        /// </summary>
        public const System.String FileNameGenerationAttachDate =
            "Camera.Experiment.FileNameGeneration.AttachDate" ;
        public const System.String FileNameGenerationAttachIncrement =
            "Camera.Experiment.FileNameGeneration.AttachIncrement" ;
        public const System.String FileNameGenerationAttachTime =
            "Camera.Experiment.FileNameGeneration.AttachTime" ;
        public const System.String FileNameGenerationBaseFileName =
            "Camera.Experiment.FileNameGeneration.BaseFileName" ;
        public const System.String FileNameGenerationDateFormat =
            "Camera.Experiment.FileNameGeneration.DateFormat" ;
        public const System.String FileNameGenerationDirectory =
            "Camera.Experiment.FileNameGeneration.Directory" ;
        public const System.String FileNameGenerationExampleFileName =
            "Camera.Experiment.FileNameGeneration.ExampleFileName" ;
        public const System.String FileNameGenerationFileFormatLocation =
            "Camera.Experiment.FileNameGeneration.FileFormatLocation" ;
        /// <summary>
        /// FileType here is a key string; the FileType enumeration in TorleTo.DataStorage is a
        /// different symbol, and nothing in this class links the two.
        /// </summary>
        public const System.String FileNameGenerationFileType =
            "Camera.Experiment.FileNameGeneration.FileType" ;
        /// <summary>
        /// IncrementMinimumDigits and IncrementNumber differ right after Increment, so neither key
        /// text is a prefix of the other.
        /// </summary>
        public const System.String FileNameGenerationIncrementMinimumDigits =
            "Camera.Experiment.FileNameGeneration.IncrementMinimumDigits" ;
        public const System.String FileNameGenerationIncrementNumber =
            "Camera.Experiment.FileNameGeneration.IncrementNumber" ;
        /// <summary>
        /// This SaveRawData leaf is under FileNameGeneration and is a different key from
        /// Camera.Experiment.AutomaticallySaveData at the end of the class.
        /// </summary>
        public const System.String FileNameGenerationSaveRawData =
            "Camera.Experiment.FileNameGeneration.SaveRawData" ;
        /// <summary>
        /// TempResultantFileName and TempResultantRawFileName differ in the middle, so neither is a
        /// prefix of the other, unlike the OutputFiles Result and ResultRaw pair.
        /// </summary>
        public const System.String FileNameGenerationTempResultantFileName =
            "Camera.Experiment.FileNameGeneration.TempResultantFileName" ;
        public const System.String FileNameGenerationTempResultantRawFileName =
            "Camera.Experiment.FileNameGeneration.TempResultantRawFileName" ;
        public const System.String FileNameGenerationTimeFormat =
            "Camera.Experiment.FileNameGeneration.TimeFormat" ;
        /// <summary>
        /// The OnlineCorrections keys come in per-correction groups: Background, Flatfield and
        /// IntensityCalibration each have ReferenceFile and ReferenceFileDate keys, while Blemish
        /// uses DefinitionFile and DefinitionFileDate.
        /// </summary>
        public const System.String OnlineCorrectionsBackgroundCorrectionEnabled =
            "Camera.Experiment.OnlineCorrections.BackgroundCorrection.Enabled" ;
        public const System.String OnlineCorrectionsBackgroundCorrectionReferenceFile =
            "Camera.Experiment.OnlineCorrections.BackgroundCorrection.ReferenceFile" ;
        /// <summary>
        /// The ReferenceFile key is a prefix of this ReferenceFileDate key, so matching must use
        /// the full key; the same holds for each File and FileDate pair in this class.
        /// </summary>
        public const System.String OnlineCorrectionsBackgroundCorrectionReferenceFileDate =
            "Camera.Experiment.OnlineCorrections.BackgroundCorrection.ReferenceFileDate" ;
        public const System.String OnlineCorrectionsBlemishCorrectionEnabled =
            "Camera.Experiment.OnlineCorrections.BlemishCorrection.Enabled" ;
        public const System.String OnlineCorrectionsBlemishCorrectionDefinitionFile =
            "Camera.Experiment.OnlineCorrections.BlemishCorrection.DefinitionFile" ;
        public const System.String OnlineCorrectionsBlemishCorrectionDefinitionFileDate =
            "Camera.Experiment.OnlineCorrections.BlemishCorrection.DefinitionFileDate" ;
        /// <summary>
        /// CosmicRayCorrection has no file key; its group is Enabled, KernelSize and Method.
        /// </summary>
        public const System.String OnlineCorrectionsCosmicRayCorrectionEnabled =
            "Camera.Experiment.OnlineCorrections.CosmicRayCorrection.Enabled" ;
        public const System.String OnlineCorrectionsCosmicRayCorrectionKernelSize =
            "Camera.Experiment.OnlineCorrections.CosmicRayCorrection.KernelSize" ;
        public const System.String OnlineCorrectionsCosmicRayCorrectionMethod =
            "Camera.Experiment.OnlineCorrections.CosmicRayCorrection.Method" ;
        public const System.String OnlineCorrectionsFlatfieldCorrectionEnabled =
            "Camera.Experiment.OnlineCorrections.FlatfieldCorrection.Enabled" ;
        public const System.String OnlineCorrectionsFlatfieldCorrectionReferenceFile =
            "Camera.Experiment.OnlineCorrections.FlatfieldCorrection.ReferenceFile" ;
        public const System.String OnlineCorrectionsFlatfieldCorrectionReferenceFileDate =
            "Camera.Experiment.OnlineCorrections.FlatfieldCorrection.ReferenceFileDate" ;
        /// <summary>
        /// This IntensityCalibration key lives under Camera.Experiment.OnlineCorrections and
        /// differs from the Spectrometer.Experiment.IntensityCalibration keys near the end; unlike
        /// the other correction groups it has no Enabled key in this class.
        /// </summary>
        public const System.String OnlineCorrectionsIntensityCalibrationReferenceFile =
            "Camera.Experiment.OnlineCorrections.IntensityCalibration.ReferenceFile" ;
        public const System.String OnlineCorrectionsIntensityCalibrationReferenceFileDate =
            "Camera.Experiment.OnlineCorrections.IntensityCalibration.ReferenceFileDate" ;
        /// <summary>
        /// OrientationCorrection has an Enabled key plus three separate transform keys, and all
        /// four are distinct from the Acquisition.Orientation keys above.
        /// </summary>
        public const System.String OnlineCorrectionsOrientationCorrectionEnabled =
            "Camera.Experiment.OnlineCorrections.OrientationCorrection.Enabled" ;
        public const System.String OnlineCorrectionsOrientationCorrectionFlipHorizontally =
            "Camera.Experiment.OnlineCorrections.OrientationCorrection.FlipHorizontally" ;
        public const System.String OnlineCorrectionsOrientationCorrectionFlipVertically =
            "Camera.Experiment.OnlineCorrections.OrientationCorrection.FlipVertically" ;
        public const System.String OnlineCorrectionsOrientationCorrectionRotateClockwise =
            "Camera.Experiment.OnlineCorrections.OrientationCorrection.RotateClockwise" ;
        /// <summary>
        /// The CsvFormatOptions keys run from here to the last Units precision key, all under
        /// Camera.Experiment.OnlineExport.CsvFormatOptions, and are separate from the general
        /// FormatOptions keys that follow.
        /// </summary>
        public const System.String OnlineExportCsvFormatOptionsDataLayout =
            "Camera.Experiment.OnlineExport.CsvFormatOptions.DataLayout" ;
        /// <summary>
        /// Selected and Result are sibling leaves under FieldSeparator, so they are two separate
        /// settings; the CsvFieldSeparator enumeration in TorleTo.DataStorage is not referenced
        /// here.
        /// </summary>
        public const System.String OnlineExportCsvFormatOptionsFieldSeparatorSelected =
            "Camera.Experiment.OnlineExport.CsvFormatOptions.FieldSeparator.Selected" ;
        public const System.String OnlineExportCsvFormatOptionsFieldSeparatorResult =
            "Camera.Experiment.OnlineExport.CsvFormatOptions.FieldSeparator.Result" ;
        public const System.String OnlineExportCsvFormatOptionsHeaderFormat =
            "Camera.Experiment.OnlineExport.CsvFormatOptions.HeaderFormat" ;
        /// <summary>
        /// Four keys sit under CsvFormatOptions.Matrix, while Table.Columns below is the only key
        /// under Table.
        /// </summary>
        public const System.String OnlineExportCsvFormatOptionsMatrixIncludeFormatMarkers =
            "Camera.Experiment.OnlineExport.CsvFormatOptions.Matrix.IncludeFormatMarkers" ;
        public const System.String OnlineExportCsvFormatOptionsMatrixMetadataColumns =
            "Camera.Experiment.OnlineExport.CsvFormatOptions.Matrix.MetadataColumns" ;
        public const System.String OnlineExportCsvFormatOptionsMatrixXAxes =
            "Camera.Experiment.OnlineExport.CsvFormatOptions.Matrix.XAxes" ;
        public const System.String OnlineExportCsvFormatOptionsMatrixYAxes =
            "Camera.Experiment.OnlineExport.CsvFormatOptions.Matrix.YAxes" ;
        /// <summary>
        /// NumberFormat has Selected and WindowsRegion leaves but no Result leaf, unlike
        /// FieldSeparator.
        /// </summary>
        public const System.String OnlineExportCsvFormatOptionsNumberFormatSelected =
            "Camera.Experiment.OnlineExport.CsvFormatOptions.NumberFormat.Selected" ;
        public const System.String OnlineExportCsvFormatOptionsNumberFormatWindowsRegion =
            "Camera.Experiment.OnlineExport.CsvFormatOptions.NumberFormat.WindowsRegion" ;
        public const System.String OnlineExportCsvFormatOptionsTableColumns =
            "Camera.Experiment.OnlineExport.CsvFormatOptions.Table.Columns" ;
        /// <summary>
        /// The Units subgroup pairs quantity keys with Precision keys whose text extends them, such
        /// as ExposureEndedTimeStamp and ExposureEndedTimeStampPrecision, so a prefix test on the
        /// quantity key also matches its Precision key.
        /// </summary>
        public const System.String OnlineExportCsvFormatOptionsUnitsExposureEndedTimeStamp =
            "Camera.Experiment.OnlineExport.CsvFormatOptions.Units.ExposureEndedTimeStamp" ;
        public const System.String OnlineExportCsvFormatOptionsUnitsExposureEndedTimeStampPrecision =
            "Camera.Experiment.OnlineExport.CsvFormatOptions.Units.ExposureEndedTimeStampPrecision" ;
        public const System.String OnlineExportCsvFormatOptionsUnitsExposureStartedTimeStamp =
            "Camera.Experiment.OnlineExport.CsvFormatOptions.Units.ExposureStartedTimeStamp" ;
        public const System.String OnlineExportCsvFormatOptionsUnitsExposureStartedTimeStampPrecision =
            "Camera.Experiment.OnlineExport.CsvFormatOptions.Units.ExposureStartedTimeStampPrecision" ;
        public const System.String OnlineExportCsvFormatOptionsUnitsGateTrackingDelay =
            "Camera.Experiment.OnlineExport.CsvFormatOptions.Units.GateTrackingDelay" ;
        public const System.String OnlineExportCsvFormatOptionsUnitsGateTrackingDelayPrecision =
            "Camera.Experiment.OnlineExport.CsvFormatOptions.Units.GateTrackingDelayPrecision" ;
        public const System.String OnlineExportCsvFormatOptionsUnitsGateTrackingWidth =
            "Camera.Experiment.OnlineExport.CsvFormatOptions.Units.GateTrackingWidth" ;
        public const System.String OnlineExportCsvFormatOptionsUnitsGateTrackingWidthPrecision =
            "Camera.Experiment.OnlineExport.CsvFormatOptions.Units.GateTrackingWidthPrecision" ;
        /// <summary>
        /// IntensityPrecision is the only Precision key here without a unit partner; no
        /// Units.Intensity key exists in this class.
        /// </summary>
        public const System.String OnlineExportCsvFormatOptionsUnitsIntensityPrecision =
            "Camera.Experiment.OnlineExport.CsvFormatOptions.Units.IntensityPrecision" ;
        /// <summary>
        /// Wavelength is a prefix of both WavelengthLaserLine and WavelengthPrecision, so three
        /// keys start with this text; WavelengthLaserLine has no Precision key of its own.
        /// </summary>
        public const System.String OnlineExportCsvFormatOptionsUnitsWavelength =
            "Camera.Experiment.OnlineExport.CsvFormatOptions.Units.Wavelength" ;
        public const System.String OnlineExportCsvFormatOptionsUnitsWavelengthLaserLine =
            "Camera.Experiment.OnlineExport.CsvFormatOptions.Units.WavelengthLaserLine" ;
        public const System.String OnlineExportCsvFormatOptionsUnitsWavelengthPrecision =
            "Camera.Experiment.OnlineExport.CsvFormatOptions.Units.WavelengthPrecision" ;
        public const System.String OnlineExportEnabled =
            "Camera.Experiment.OnlineExport.Enabled" ;
        /// <summary>
        /// The text Camera.Experiment.OnlineExport.Format is a prefix of every FormatOptions key
        /// below with no dot at the boundary, so a StartsWith test on this key matches those too,
        /// though not the CsvFormatOptions keys.
        /// </summary>
        public const System.String OnlineExportFormat =
            "Camera.Experiment.OnlineExport.Format" ;
        /// <summary>
        /// AlwaysAutoScale and AutoScaleContrastMethod are sibling leaves under FormatOptions,
        /// outside the CSV group.
        /// </summary>
        public const System.String OnlineExportFormatOptionsAlwaysAutoScale =
            "Camera.Experiment.OnlineExport.FormatOptions.AlwaysAutoScale" ;
        public const System.String OnlineExportFormatOptionsAutoScaleContrastMethod =
            "Camera.Experiment.OnlineExport.FormatOptions.AutoScaleContrastMethod" ;
        public const System.String OnlineExportFormatOptionsAxesXAxis =
            "Camera.Experiment.OnlineExport.FormatOptions.Axes.XAxis" ;
        public const System.String OnlineExportFormatOptionsFrameRate =
            "Camera.Experiment.OnlineExport.FormatOptions.FrameRate" ;
        public const System.String OnlineExportFormatOptionsIncludeExperimentInformation =
            "Camera.Experiment.OnlineExport.FormatOptions.IncludeExperimentInformation" ;
        /// <summary>
        /// The FormatOptions.Units keys repeat all six CSV unit names under a different parent, so
        /// the same last segment names two distinct settings, and this group has no Precision keys.
        /// </summary>
        public const System.String OnlineExportFormatOptionsUnitsExposureEndedTimeStamp =
            "Camera.Experiment.OnlineExport.FormatOptions.Units.ExposureEndedTimeStamp" ;
        public const System.String OnlineExportFormatOptionsUnitsExposureStartedTimeStamp =
            "Camera.Experiment.OnlineExport.FormatOptions.Units.ExposureStartedTimeStamp" ;
        public const System.String OnlineExportFormatOptionsUnitsGateTrackingDelay =
            "Camera.Experiment.OnlineExport.FormatOptions.Units.GateTrackingDelay" ;
        public const System.String OnlineExportFormatOptionsUnitsGateTrackingWidth =
            "Camera.Experiment.OnlineExport.FormatOptions.Units.GateTrackingWidth" ;
        public const System.String OnlineExportFormatOptionsUnitsWavelength =
            "Camera.Experiment.OnlineExport.FormatOptions.Units.Wavelength" ;
        public const System.String OnlineExportFormatOptionsUnitsWavelengthLaserLine =
            "Camera.Experiment.OnlineExport.FormatOptions.Units.WavelengthLaserLine" ;
        /// <summary>
        /// Igor and Origin each have one DataFormats key under their own format options parent; the
        /// IgorDataFormats and OriginDataFormats flag enumerations in TorleTo.DataStorage share the
        /// idea but are not linked by this class.
        /// </summary>
        public const System.String OnlineExportIgorFormatOptionsDataFormats =
            "Camera.Experiment.OnlineExport.IgorFormatOptions.DataFormats" ;
        public const System.String OnlineExportOriginFormatOptionsDataFormats =
            "Camera.Experiment.OnlineExport.OriginFormatOptions.DataFormats" ;
        /// <summary>
        /// OutputOptions has four sibling leaves: CustomDirectory, DataPartition, ExportedFilesOnly
        /// and Location.
        /// </summary>
        public const System.String OnlineExportOutputOptionsCustomDirectory =
            "Camera.Experiment.OnlineExport.OutputOptions.CustomDirectory" ;
        public const System.String OnlineExportOutputOptionsDataPartition =
            "Camera.Experiment.OnlineExport.OutputOptions.DataPartition" ;
        public const System.String OnlineExportOutputOptionsExportedFilesOnly =
            "Camera.Experiment.OnlineExport.OutputOptions.ExportedFilesOnly" ;
        public const System.String OnlineExportOutputOptionsLocation =
            "Camera.Experiment.OnlineExport.OutputOptions.Location" ;
        /// <summary>
        /// The OnlineProcessing keys form three groups under Camera.Experiment.OnlineProcessing:
        /// CrossSection with four leaves, Formulas with three and FrameCombination with two.
        /// </summary>
        public const System.String OnlineProcessingCrossSectionDirection =
            "Camera.Experiment.OnlineProcessing.CrossSection.Direction" ;
        public const System.String OnlineProcessingCrossSectionEnabled =
            "Camera.Experiment.OnlineProcessing.CrossSection.Enabled" ;
        public const System.String OnlineProcessingCrossSectionFrameCrossSectionSize =
            "Camera.Experiment.OnlineProcessing.CrossSection.FrameCrossSectionSize" ;
        public const System.String OnlineProcessingCrossSectionMethod =
            "Camera.Experiment.OnlineProcessing.CrossSection.Method" ;
        public const System.String OnlineProcessingFormulasCustomFormula =
            "Camera.Experiment.OnlineProcessing.Formulas.CustomFormula" ;
        public const System.String OnlineProcessingFormulasEnabled =
            "Camera.Experiment.OnlineProcessing.Formulas.Enabled" ;
        public const System.String OnlineProcessingFormulasProcessingInformation =
            "Camera.Experiment.OnlineProcessing.Formulas.ProcessingInformation" ;
        public const System.String OnlineProcessingFrameCombinationFramesCombined =
            "Camera.Experiment.OnlineProcessing.FrameCombination.FramesCombined" ;
        public const System.String OnlineProcessingFrameCombinationMethod =
            "Camera.Experiment.OnlineProcessing.FrameCombination.Method" ;
        /// <summary>
        /// The Environment keys have no Camera or Spectrometer root and no Experiment segment, so
        /// the member name is the whole key with its dot removed.
        /// </summary>
        public const System.String EnvironmentScratchDirectory =
            "Environment.ScratchDirectory" ;
        public const System.String EnvironmentWorkingDirectory =
            "Environment.WorkingDirectory" ;
        /// <summary>
        /// From here the keys use the Spectrometer.Experiment root, which is stripped when forming
        /// member names just as Camera.Experiment is above.
        /// </summary>
        public const System.String IntensityCalibrationDate =
            "Spectrometer.Experiment.IntensityCalibration.Date" ;
        public const System.String IntensityCalibrationEnabled =
            "Spectrometer.Experiment.IntensityCalibration.Enabled" ;
        /// <summary>
        /// Inside ExperimentSettingNames the simple name IntensityCalibrationNormalization means
        /// this constant, so code in this class must qualify the enumeration of that name in
        /// TorleTo.DataProcessing with its namespace.
        /// </summary>
        public const System.String IntensityCalibrationNormalization =
            "Spectrometer.Experiment.IntensityCalibration.Normalization" ;
        /// <summary>
        /// The enumeration IntensityCalibrationOptimization in this same namespace shares this
        /// name; outside this class the plain name means the enumeration, and this key must be
        /// written ExperimentSettingNames.IntensityCalibrationOptimization.
        /// </summary>
        public const System.String IntensityCalibrationOptimization =
            "Spectrometer.Experiment.IntensityCalibration.Optimization" ;
        public const System.String IntensityCalibrationOrientation =
            "Spectrometer.Experiment.IntensityCalibration.Orientation" ;
        /// <summary>
        /// StepAndGlue has four current keys here; the two obsolete center-wavelength keys further
        /// down are different strings, not aliases of StartingWavelength and EndingWavelength.
        /// </summary>
        public const System.String StepAndGlueCenterWavelengths =
            "Spectrometer.Experiment.StepAndGlue.CenterWavelengths" ;
        public const System.String StepAndGlueEnabled =
            "Spectrometer.Experiment.StepAndGlue.Enabled" ;
        public const System.String StepAndGlueEndingWavelength =
            "Spectrometer.Experiment.StepAndGlue.EndingWavelength" ;
        public const System.String StepAndGlueStartingWavelength =
            "Spectrometer.Experiment.StepAndGlue.StartingWavelength" ;
        /// <summary>
        /// The WavelengthCalibration keys run through SecondaryEmissionFile.ReferenceFileDate; the
        /// CalibrationMode, CalibrationQuality and CalibrationViability enumerations in this file
        /// are not referenced by them.
        /// </summary>
        public const System.String WavelengthCalibrationCalculatedCenterWavelength =
            "Spectrometer.Experiment.WavelengthCalibration.CalculatedCenterWavelength" ;
        public const System.String WavelengthCalibrationDate =
            "Spectrometer.Experiment.WavelengthCalibration.Date" ;
        public const System.String WavelengthCalibrationDetectorAngle =
            "Spectrometer.Experiment.WavelengthCalibration.DetectorAngle" ;
        public const System.String WavelengthCalibrationError =
            "Spectrometer.Experiment.WavelengthCalibration.Error" ;
        public const System.String WavelengthCalibrationFocalLength =
            "Spectrometer.Experiment.WavelengthCalibration.FocalLength" ;
        public const System.String WavelengthCalibrationInclusionAngle =
            "Spectrometer.Experiment.WavelengthCalibration.InclusionAngle" ;
        public const System.String WavelengthCalibrationMode =
            "Spectrometer.Experiment.WavelengthCalibration.Mode" ;
        public const System.String WavelengthCalibrationOrientation =
            "Spectrometer.Experiment.WavelengthCalibration.Orientation" ;
        /// <summary>
        /// SecondaryEmissionFile adds one segment below WavelengthCalibration, and its
        /// ReferenceFile text is a prefix of the ReferenceFileDate key that follows.
        /// </summary>
        public const System.String WavelengthCalibrationSecondaryEmissionFileReferenceFile =
            "Spectrometer.Experiment.WavelengthCalibration.SecondaryEmissionFile.ReferenceFile" ;
        public const System.String WavelengthCalibrationSecondaryEmissionFileReferenceFileDate =
            "Spectrometer.Experiment.WavelengthCalibration.SecondaryEmissionFile.ReferenceFileDate" ;
        /// <summary>
        /// Obsolete makes each use of this constant raise a compiler warning naming
        /// StepAndGlueEndingWavelength, and EditorBrowsable Never hides it from code completion;
        /// its key text still differs from the replacement's, so code moved to the replacement
        /// reads and writes a different key.
        /// </summary>
        [Obsolete( "Use StepAndGlueEndingWavelength instead." ),System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
        public const System.String StepAndGlueEndingCenterWavelength =
            "Spectrometer.Experiment.StepAndGlue.EndingCenterWavelength" ;
        /// <summary>
        /// Same pattern as the previous constant: its text ends in StartingCenterWavelength, while
        /// the replacement ends in StartingWavelength.
        /// </summary>
        [Obsolete( "Use StepAndGlueStartingWavelength instead." ),System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
        public const System.String StepAndGlueStartingCenterWavelength =
            "Spectrometer.Experiment.StepAndGlue.StartingCenterWavelength" ;
        /// <summary>
        /// No replacement is named; callers that use it still compile, each use giving the obsolete
        /// warning.
        /// </summary>
        [Obsolete( "This setting has been removed." ),System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )]
        public const System.String WavelengthCalibrationLightSource =
            "Spectrometer.Experiment.WavelengthCalibration.LightSource" ;
        /// <summary>
        /// These last keys return to the Camera.Experiment root; FrameSettings has two leaves,
        /// Automatic and BurstFramesCount.
        /// </summary>
        public const System.String FrameSettingsAutomatic =
            "Camera.Experiment.FrameSettings.Automatic" ;
        public const System.String FrameSettingsBurstFramesCount =
            "Camera.Experiment.FrameSettings.BurstFramesCount" ;
        /// <summary>
        /// The member name repeats Acquisition because both the group DataAcquisition and the leaf
        /// AcquisitionMode contain it.
        /// </summary>
        public const System.String DataAcquisitionAcquisitionMode =
            "Camera.Experiment.DataAcquisition.AcquisitionMode" ;
        /// <summary>
        /// This key sits directly under Camera.Experiment with no group segment, so its member name
        /// is just the leaf.
        /// </summary>
        public const System.String AutomaticallySaveData =
            "Camera.Experiment.AutomaticallySaveData";
    };
    /// <summary>Enumeration of feature providers.</summary>
    public enum FeatureProvider
    {
        /// <summary>Not initialized.</summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )] UninitializedEnum=0,
        /// <summary>Hardware provides the feature.</summary>
        Hardware,
        /// <summary>Software provides the feature.</summary>
        Software
    };
    /// <summary>Enumeration of intensity calibration optimizations.</summary>
    public enum IntensityCalibrationOptimization
    {
        /// <summary>Not initialized.</summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )] UninitializedEnum=0,
        /// <summary>Automatic</summary>
        Auto ,
        /// <summary>Visible Wavelengths</summary>
        Visible ,
        /// <summary>Near-infrared Wavelengths</summary>
        NearInfrared
    };
}
