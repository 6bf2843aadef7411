using System;

namespace TorleTo.DataStorage
{
    /// <summary>Enumeration of calibration types.</summary>
    public enum CalibrationType
    {
        /// <summary>Not initialized.</summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )] UninitializedEnum=0,
        /// <summary>No calibration.</summary>
        None ,
        /// <summary>Wavelength calibration.</summary>
        Wavelength ,
        /// <summary>ExposureStarted time stamp calibration.</summary>
        ExposureStartedTimeStamp ,
        /// <summary>ExposureEnded time stamp calibration.</summary>
        ExposureEndedTimeStamp ,
        /// <summary>Frame tracking number calibration.</summary>
        FrameTrackingNumber ,
        /// <summary>Gate tracking delay offset calibration.</summary>
        GateTrackingDelay ,
        /// <summary>Gate tracking width offset calibration.</summary>
        GateTrackingWidth ,
        /// <summary>Modulation tracking phase calibration.</summary>
        ModulationTrackingPhase
    };
    /// <summary>Enumeration of CSV data layouts.</summary>
    public enum CsvDataLayout
    {
        /// <summary>Not initialized.</summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )] UninitializedEnum=0 ,
        /// <summary>Data values are placed in table layout.</summary>
        Table ,
        /// <summary>Data values are placed in matrix layout in order from left to right and then from top to bottom.</summary>
        Matrix
    };
    /// <summary>Enumeration of CSV field separators.</summary>
    public enum CsvFieldSeparator
    {
        /// <summary>Not initialized.</summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )] UninitializedEnum=0,
        /// <summary>Automatic</summary>
        Auto ,
        /// <summary>Horizontal Tab</summary>
        Tab,
    };
    /// <summary>Enumeration of CSV header formats.</summary>
    public enum CsvHeaderFormat
    {
        /// <summary>Not initialized.</summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )] UninitializedEnum=0 ,
        /// <summary>No format.</summary>
        None,
        /// <summary>Short format.</summary>
        Short,
        /// <summary>Long format.</summary>
        Long
    };
    /// <summary>Enumeration of CSV number formats.</summary>
    public enum CsvNumberFormat
    {
        /// <summary>Not initialized.</summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )] UninitializedEnum=0,
        /// <summary>Global</summary>
        Global,
        /// <summary>Regional</summary>
        Regional
    };
    /// <summary>Enumeration of CSV numeric precisions.</summary>
    public enum CsvNumericPrecision
    {
        /// <summary>Not initialized.</summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )] UninitializedEnum=0 ,
        /// <summary>Full precision.</summary>
        Full,
        /// <summary>Zero decimal places.</summary>
        WholeNumber,
        /// <summary>One decimal place.</summary>
        OneDecimalPlace,
        /// <summary>Two decimal places.</summary>
        TwoDecimalPlaces,
        /// <summary>Three decimal places.</summary>
        ThreeDecimalPlaces,
        /// <summary>Four decimal places.</summary>
        FourDecimalPlaces,
        /// <summary>Five decimal places.</summary>
        FiveDecimalPlaces,
        /// <summary>Six decimal places.</summary>
        SixDecimalPlaces,
        /// <summary>Seven decimal places.</summary>
        SevenDecimalPlaces,
        /// <summary>Eight decimal places.</summary>
        EightDecimalPlaces
    };
    /// <summary>Enumeration of data file information errors.</summary>
    public enum DataFileInfoError
    {
        /// <summary>Not initialized.</summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )] UninitializedEnum=0,
        /// <summary>No error.</summary>
        None,
        /// <summary>File does not exist.</summary>
        FileDoesNotExist,
        /// <summary>File is not accessible (file access permissions, file or device access contention).</summary>
        FileNotAccessible,
        /// <summary>File is invalid.</summary>
        FileInvalid,
        /// <summary>File version is too old.</summary>
        FileVersionTooOld,
        /// <summary>File version is too new.</summary>
        FileVersionTooNew
    };
    /// <summary>Enumeration of defect map file information errors.</summary>
    public enum DefectMapFileInfoError
    {
        /// <summary>Not initialized.</summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )] UninitializedEnum=0,
        /// <summary>No error.</summary>
        None,
        /// <summary>File does not exist.</summary>
        FileDoesNotExist,
        /// <summary>File is not accessible (file access permissions, file or device access contention).</summary>
        FileNotAccessible,
        /// <summary>File is invalid.</summary>
        FileInvalid,
        /// <summary>File type header does not start the file.</summary>
        FileTypeHeaderExpected,
        /// <summary>File type header is invalid.</summary>
        FileTypeHeaderInvalid,
        /// <summary>File format version item does not follow header.</summary>
        VersionExpected,
        /// <summary>File format version item is invalid.</summary>
        VersionInvalid,
        /// <summary>File format version is too new.</summary>
        VersionTooNew,
        /// <summary>Sensor information item does not follow version.</summary>
        SensorInformationExpected,
        /// <summary>Sensor information is invalid.</summary>
        SensorInformationInvalid,
        /// <summary>Defect table header item does not follow sensor information.</summary>
        TableHeaderExpected,
        /// <summary>Defect table header item is invalid.</summary>
        TableHeaderInvalid,
        /// <summary>Defect table entry item missing.</summary>
        TableEntryMissing,
        /// <summary>Defect table entry item unexpected.</summary>
        TableEntryUnexpected,
        /// <summary>Defect table entry item is invalid.</summary>
        TableEntryInvalid,
        /// <summary>Defect table entry refers to a pixel outside of the sensor bounds.</summary>
        TableEntryOutOfSensorBounds,
        /// <summary>Cluster section type is invalid.</summary>
        ClusterSectionTypeInvalid,
        /// <summary>Cluster sections are disjoint.</summary>
        ClusterSectionDisjoint
    };
    /// <summary>Enumeration of export contrast scaling methods.</summary>
    public enum ExportAutoScaleContrastMethod
    {
        /// <summary>Not initialized.</summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )] UninitializedEnum=0 ,
        /// <summary>Minimum and maximum data values are mapped to minimum and maximum data format values.</summary>
        OptimalScale,
        /// <summary>Minimum and maximum data format values are used to scale all frame data.</summary>
        FullScale
    };
    /// <summary>Enumeration of export data partition algorithms.</summary>
    public enum ExportDataPartition
    {
        /// <summary>Not initialized.</summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )] UninitializedEnum=0 ,
        /// <summary>Data is placed into single file.</summary>
        OneFile ,
        /// <summary>Data is placed into one file per frame.</summary>
        OneFilePerFrame ,
        /// <summary>Data is placed into one file per region.</summary>
        OneFilePerRegion ,
        /// <summary>Data is placed into one file per region per frame.</summary>
        OneFilePerRegionPerFrame
    };
    /// <summary>Enumeration of export formats.</summary>
    public enum ExportFormat
    {
        /// <summary>Not initialized.</summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )] UninitializedEnum=0,
        /// <summary>FITS format.</summary>
        Fits,
        /// <summary>SPC format.</summary>
        Spc,
        /// <summary>TIFF format.</summary>
        Tiff,
        /// <summary>CSV format.</summary>
        Csv,
        /// <summary>AVI format.</summary>
        Avi,
        /// <summary>MP4 format.</summary>
        Mp4,
        /// <summary>Origin format.</summary>
        Origin,
        /// <summary>Igor Professional format.</summary>
        Igor
    };
    /// <summary>Enumeration of export locations.</summary>
    public enum ExportLocation
    {
        /// <summary>Not initialized.</summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )] UninitializedEnum=0,
        /// <summary>Experiment data directory.</summary>
        ExperimentDataDirectory,
        /// <summary>Custom directory.</summary>
        CustomDirectory
    };
    /// <summary>Enumeration of file types.</summary>
    public enum FileType
    {
        /// <summary>Not initialized.</summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )] UninitializedEnum=0,
        /// <summary>SPE 2.x file.</summary>
        Spe,
        /// <summary>TIF file.</summary>
        Tif,
        /// <summary>FITS file.</summary>
        Fits,
        /// <summary>SPC file.</summary>
        Spc,
        /// <summary>TXT file.</summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )] Txt,
        /// <summary>CSV file.</summary>
        Csv,
        /// <summary>AVI file.</summary>
        Avi
    };
    /// <summary>Enumeration of Igor Professional formats.</summary>
    [Flags]
    public enum IgorDataFormats
    {
        /// <summary>None.</summary>
        None = 0x00000000 ,
        /// <summary>One-dimensional format.</summary>
        Waves1D = 0x00000001 ,
        /// <summary>Two-dimensional format.</summary>
        Waves2D = 0x00000002 ,
        /// <summary>Three-dimensional format.</summary>
        Waves3D = 0x00000004
    };
    /// <summary>Enumeration of Origin formats.</summary>
    [Flags]
    public enum OriginDataFormats
    {
        /// <summary>None.</summary>
        None = 0x00000000 ,
        /// <summary>Data in workbook format.</summary>
        Workbook = 0x00000001 ,
        /// <summary>Data in matrix format.</summary>
        Matrix = 0x00000002
    };
    /// <summary>Enumeration of pixel data formats.</summary>
    public enum PixelDataFormat
    {
        /// <summary>Not initialized.</summary>
        [System.ComponentModel.EditorBrowsable( System.ComponentModel.EditorBrowsableState.Never )] UninitializedEnum=0,
        /// <summary>Monochrome unsigned 16-bit integral.</summary>
        MonochromeUnsigned16,
        /// <summary>Monochrome unsigned 32-bit integral.</summary>
        MonochromeUnsigned32,
        /// <summary>Monochrome floating 32-bit real.</summary>
        MonochromeFloating32
    };
}
