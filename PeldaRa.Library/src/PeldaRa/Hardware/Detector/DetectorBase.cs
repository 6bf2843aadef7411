/*
 * Defines the data types shared by detector code: a demo detector description, a detector
 * exception, calibration and settings groups, event arguments for progress, errors, rests and
 * acquisitions, and the container for acquired frames. RegionDefinition describes a pixel region
 * with inclusive bounds and binning, and converts single regions and lists to and from text
 * separated by ';' and '|'. Parameter pairs an eParameters key with an untyped Value and converts
 * that value to and from text. It uses GetParameterType to pick the target type when parsing and
 * the runtime type when formatting, and it sends region lists through RegionDefinition's list
 * methods. SettingsUIBase is a user-control base whose virtual members return fixed defaults until
 * a derived control overrides them.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.IO;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml;
using System.Windows.Controls;

using PeldaRa.Document;
using PeldaRa.Hardware.Setup;
using PeldaRa.Library.Tools;

namespace PeldaRa.Hardware.Detector
{
    #region Nested structures
    // DemoDetector
    [Serializable]
    public class DemoDetector
    {
        /// <summary>
        /// The default demo chip is 1024 by 256 pixels, each 16 by 16; Size here is the WPF
        /// System.Windows.Size, holding a double width and height.
        /// </summary>
        public string Name = "Demo";
        public Size DetectorSize = new Size(1024, 256);
        public Size PixelSize = new Size(16, 16);

        /// <summary>
        /// XmlIgnore keeps the driver reference out of XmlSerializer output, so a deserialized
        /// DemoDetector has Driver null until it is set again.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public DetectorDriverBase Driver = null;

        #region Constructors

        // Default ctor
        public DemoDetector()
        { }

        // Ctor with all values
        public DemoDetector(string name, Size detectorSize, Size pixelSize)
        {
            Name = name;
            DetectorSize = detectorSize;
            PixelSize = pixelSize;
        }
        #endregion
    }
    #endregion

    // Exceptions
    #region Exceptions

    // DetectorException
    public class DetectorException : Exception
    {
        /// <summary>
        /// Carries the detector's error value. No message is passed to the base Exception, so its
        /// Message stays at the default text.
        /// </summary>
        public DetectorError Error;

        public DetectorException(DetectorError error)
        {
            Error = error;
        }
    }
    #endregion

    // Calibration
    #region Calibration
    public class Calibration
    {
        // wavelengthCalibration
        #region wavelengthCalibration
        public bool UseDetector_xCalibration = false;
        /// <summary>
        /// The nullable range bounds default to 0 and 1, and the label defaults to "Manual"; the y
        /// group below uses the same layout.
        /// </summary>
        public double? xCalibrationRangeFrom = 0;
        public double? xCalibrationRangeTo = 1;
        public string xCalibrationLabel = "Manual";
        #endregion

        // yCalibration
        #region yCalibration
        public bool UseDetector_yCalibration = false;
        public double? yCalibrationRangeFrom = 0;
        public double? yCalibrationRangeTo = 1;
        public string yCalibrationLabel = "Manual";
        #endregion

        // XCalObject
        #region XCalObject
        public PeldaRa.Document.Calibration xCalibrationObject = null;
        #endregion
    }
    #endregion

    // Settings
    #region Settings
    public class SettingsBase
    {
        /// <summary>
        /// Each settings group is created together with its field, so none of them is null on a new
        /// SettingsBase.
        /// </summary>
        public int AcquisitionModeIndex = 0;
        public SettingsDataFile DataFile = new SettingsDataFile();
        public SettingsData Data = new SettingsData();
        public SettingsView View = new SettingsView();
        public SettingsStepGlue StepGlue = new SettingsStepGlue();
        public SettingsScanning Scanning = new SettingsScanning();
    }

    public class SettingsView
    {
        public bool UseMultiplicationFactor = false;
        /// <summary>
        /// A factor of 1.0 leaves values unchanged, and UseMultiplicationFactor is off by default.
        /// </summary>
        public double MultiplicationFactor = 1.0d;
    }

    public class SettingsDataFile
    {
        public string Filename = "";
        public int ModeIndex = 0;
        public bool ConfirmBeforeOverwriting = false;
        public bool IsIncrementEnabled = true;
        public int IncrementValue = 0;
    }

    public class SettingsData
    {
        public bool Rotate = false;
        public bool FlipHorizontal = false;
        public bool FlipVertical = false;
    }

    public class SettingsStepGlue
    {
        public bool IsAvailable = false;
        public bool IsEnabled = false;
        public double WavelengthFrom = 400.0d;
        public double WavelengthTo = 500.0d;
        public double Overlap = 10.0d;
        public bool CorrectBaseline = false;
        public bool CorrectGlue = false;
        /// <summary>
        /// Skip counts default to 10 pixels at each edge, and SpecPositionsCalculated stays null
        /// until something fills it.
        /// </summary>
        public int SkipLeftPixels = 10;
        public int SkipRightPixels = 10;
        public double[] SpecPositionsCalculated = null;
    }

    public class SettingsScanning
    {
        public bool IsAvailable = false;
        public bool IsEnabled = false;
        public ScanningMode ScanningMode = ScanningMode.Absolute;
        public double AbsoluteFrom = 400.0d;
        public double AbsoluteTo = 500.0d;
        public double RelativeFrom = -3.0d;
        public double RelativeTo = 3.0d;
        public double StepSize = 0.1d;
    }
    #endregion

    // Events
    #region EventArgs

    // ProgressEventArgs
    public class ProgressEventArgs : EventArgs
    {
        public DetectorBase Detector;
        public int ProgressPercentValue;

        public ProgressEventArgs(DetectorBase detector, int progressPercentValue)
        {
            this.Detector = detector;
            ProgressPercentValue = progressPercentValue;
        }
    }

    // ErrorEventArgs
    public class ErrorEventArgs : EventArgs
    {
        public DetectorBase Detector;
        public int ErrorCode;
        public string ErrorString;

        public ErrorEventArgs(DetectorBase detector, int errorCode, string errorString)
        {
            this.Detector = detector;
            ErrorCode = errorCode;
            ErrorString = errorString;
        }
    }

    // RestEventArgs
    public class RestEventArgs : EventArgs
    {
        public DetectorBase Detector;
        public int Time;

        public RestEventArgs(DetectorBase detector, int time)
        {
            this.Detector = detector;
            Time = time;
        }
    }

    // AcquireEventArgs
    public class AcquireBeginEventArgs : EventArgs
    {
        public DetectorBase Detector;
        public bool Cancel;
        /// <summary>
        /// Cancel starts false in the constructor; frame and accumulation counts start at one each,
        /// with the current indices at 0.
        /// </summary>
        public int NoOfFrames = 1;
        public int NoOfAccumulations = 1;
        public int NoOfFrame = 0;
        public int NoOfAccumulation = 0;

        public AcquireBeginEventArgs(DetectorBase detector)
        {
            this.Detector = detector;
            Cancel = false;
        }
    }

    // AcquireEventArgs
    public class AcquireEventArgs : EventArgs
    {
        public DetectorBase Detector;
        public AcquireData Data;
        public bool Cancel;
        /// <summary>
        /// IncrementFrame, IsSaveFileEnable and IsOnEndAcquireEnable start true, while Cancel and
        /// FrameValuesChanged start false.
        /// </summary>
        public bool IncrementFrame = true;
        public bool FrameValuesChanged = false;
        public bool IsSaveFileEnable = true;
        public bool IsOnEndAcquireEnable = true;

        public AcquireEventArgs(DetectorBase detector, AcquireData data)
        {
            this.Detector = detector;
            Data = data;
            Cancel = false;
            FrameValuesChanged = false;
        }
    }

    // AcquireData
    public class AcquireData
    {
        /// <summary>
        /// Frames and RegionOfInterests start as empty lists rather than null, and Image stays null
        /// until it is set.
        /// </summary>
        public List<PeldaRa.Document.Frame> Frames = new List<PeldaRa.Document.Frame>();
        public ColorMode ColorMode;
        public long TimeStamp;

        // Record features
        public List<RegionDefinition> RegionOfInterests = new List<RegionDefinition>();
        public int NoOfFrames = 1;
        public int NoOfAccumulations = 1;
        public int NoOfFrame = 0;
        public int NoOfAccumulation = 0;
        public BitmapSource Image = null;
    }
    #endregion

    #region Structures
    /// <summary>
    /// Bounds are inclusive pixel indices and xbin/ybin are binning factors. Only the six fields
    /// are serialized to JSON, because every derived property carries JsonIgnore.
    /// </summary>
    [Serializable]
    public struct RegionDefinition
    {
        // Region bounds
        public UInt16 x1;
        public UInt16 x2;
        public UInt16 xbin;
        public UInt16 y1;
        public UInt16 y2;
        public UInt16 ybin;

        /// <summary>
        /// Arguments are x first, x last, x binning, then y first, y last, y binning; ToString
        /// writes and Parse reads the same order.
        /// </summary>
        public RegionDefinition(UInt16 firstPixelX, UInt16 lastPixelX, UInt16 binningX, UInt16 firstPixelY, UInt16 lastPixelY, UInt16 binningY)
        {
            x1 = firstPixelX; x2 = lastPixelX; xbin = binningX;
            y1 = firstPixelY; y2 = lastPixelY; ybin = binningY;
        }

        /// <summary>
        /// Binned width uses integer division over the inclusive span. Example: x1 0, x2 1023 and
        /// xbin 4 give 1024 / 4 = 256; with xbin 3 the result is 341 and the leftover pixel is
        /// dropped. A binning of zero returns 0 instead of dividing by zero, which is the case for
        /// a default RegionDefinition.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        public int Width
        {
            get
            {
                if (xbin == 0) return 0;
                return (x2 - x1 + 1) / xbin;
            }
        }

        /// <summary>
        /// Same as Width, applied to the y bounds. The UInt16 fields are promoted to int here, so
        /// y1 5 and y2 3 with ybin 1 give -1 rather than a wrapped value.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        public int Height
        {
            get
            {
                if (ybin == 0) return 0;
                return (y2 - y1 + 1) / ybin;
            }
        }

        /// <summary>
        /// Counts two bytes per binned pixel. Example: a region 256 binned pixels wide and 64 high
        /// gives 256 * 64 * 2 = 32768.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        public long DataLength
        {
            get { return (Width * Height * 2); }
        }

        /// <summary>
        /// The Raw variants ignore binning: bounds 0 to 1023 give 1024 for any xbin, and
        /// DataLengthRaw counts two bytes per unbinned pixel.
        /// </summary>
        [Newtonsoft.Json.JsonIgnoreAttribute]
        public int WidthRaw
        {
            get
            {
                return (x2 - x1 + 1);
            }
        }

        [Newtonsoft.Json.JsonIgnoreAttribute]
        public int HeightRaw
        {
            get
            {
                return (y2 - y1 + 1);
            }
        }

        [Newtonsoft.Json.JsonIgnoreAttribute]
        public long DataLengthRaw
        {
            get { return (WidthRaw * HeightRaw * 2); }
        }

        // ToString
        public override string ToString()
        {
            // Joins the zero-based values with ';' in constructor order; Parse reads this form
            // back.
            return x1 + ";" + x2 + ";" + xbin + ";" + y1 + ";" + y2 + ";" + ybin;
        }

        /// <summary>
        /// Writes a one-based form: bounds get +1 and bins are unchanged, so 0;1023;1;0;255;1
        /// becomes 1;1024;1;1;256;1. Parse does not undo the +1, so this text does not read back to
        /// the same region.
        /// </summary>
        public string ToFileInfoString()
        {
            return (x1 + 1) + ";" + (x2 + 1) + ";" + xbin + ";" + (y1 + 1) + ";" + (y2 + 1) + ";" + ybin;
        }

        // Parse
        public static Nullable<RegionDefinition> Parse(string s)
        {
            // Split string
            string[] sa = s.Split(';');
            // Any text that does not split into exactly six parts gives null. Six parts containing
            // a non-numeric piece, or one outside 0 to 65535, make UInt16.Parse throw instead.
            if (sa.Length != 6) return null;

            // Build
            RegionDefinition r = new RegionDefinition(UInt16.Parse(sa[0]), UInt16.Parse(sa[1]), UInt16.Parse(sa[2]), UInt16.Parse(sa[3]), UInt16.Parse(sa[4]), UInt16.Parse(sa[5]));

            // Return result
            return r;
        }

        // Parse list
        public static List<RegionDefinition> ParseList(string s)
        {
            // Split string
            string[] sa = s.Split('|');
            if (sa.Length == 0) return new List<RegionDefinition>();

            List<RegionDefinition> list = new List<RegionDefinition>();
            // Segments without exactly six parts are skipped silently. Example: "" splits into one
            // empty segment, Parse returns null for it and the result is an empty list;
            // "0;1;1;0;1;1|bad" gives one region.
            foreach (string r in sa)
            {
                Nullable<RegionDefinition> region = Parse(r);
                if (region.HasValue) list.Add(region.Value);
            }

            // Return
            return list;
        }

        // List list to string
        public static string ListToString(List<RegionDefinition> list)
        {
            // Each region is followed by '|' and the final separator is trimmed. An empty list
            // gives "", a single region has no separator, and ParseList reads the result back.
            string s = "";
            foreach (RegionDefinition r in list)
            {
                s += r.ToString();
                s += "|";
            }

            if (s.EndsWith("|")) s = s.TrimEnd(new char[1] { '|' });
            return s;
        }
    }
    #endregion

    // Parameter
    [Serializable]
    public class Parameter
    {
        /// <summary>
        /// Type selects the parsing type through GetParameterType, and Description is the text
        /// ToString returns.
        /// </summary>
        public eParameters Type;
        public string Description;

        /// <summary>
        /// NonSerialized keeps Value out of binary serialization, so only Type and Description
        /// survive it; ValueAsString provides the value as text.
        /// </summary>
        [NonSerialized]
        public object Value;

        public string ValueAsString
        {
            // Formats by the runtime type of Value, not by Type. Example: a boxed int reports
            // "Int32", which lower-cases to "int32" and goes to XML.ConvertToString. Any type not
            // listed returns an empty string.
            get
            {
                // Matches on the lower-cased short runtime type name. A generic List reports
                // "List`1", which is matched for region lists.
                switch (Value.GetType().Name.ToLower())
                {
                    case "bool": case "boolean":
                    case "float": case "double":
                    case "rect":
                    case "int": case "int32":
                        return XML.ConvertToString(Value);
                    case "float[]":
                        return XML.FloatArrayToString((float[])Value);
                    case "double[]":
                        return XML.DoubleArrayToString((double[])Value);
                    case "colormode":
                        return Enum.GetName(typeof(ColorMode), Value);
                    case "list<regiondefinition>": case "list`1":
                        return RegionDefinition.ListToString((List<RegionDefinition>)Value);
                    case "eacquisitionmode":
                        return Enum.GetName(typeof(eAcquisitionMode), Value);
                    case "string":
                        return (string)Value;
                    case "cyclebuffermode":
                        return Enum.GetName(typeof(CycleBufferMode), Value);
                }
                return "";
            }
            set
            {
                // The switch is on the parameter's declared type, or else the current Value's type;
                // without either the text is stored as is.
                System.Type t = GetParameterType(Type) ?? (Value != null ? Value.GetType() : typeof(string));
                // Example: ExposureNoOfAccumulations maps to int, whose name "Int32" lower-cases
                // to "int32", so "5" becomes a boxed int 5. ExposureRegionOfInterests maps to a
                // List named "List`1", which is parsed with ParseList. A type name not listed
                // leaves Value unchanged. Enum names go through Enum.Parse, which throws on text
                // that names no member.
                switch (t.Name.ToLower())
                {
                    case "bool": case "boolean":
                        Value = XML.ConvertFromString(typeof(bool), value);
                        break;
                    case "float":
                        Value = XML.ConvertFromString(typeof(float), value);
                        break;
                    case "double":
                        Value = XML.ConvertFromString(typeof(double), value);
                        break;
                    case "rect":
                        Value = XML.ConvertFromString(typeof(Rect), value);
                        break;
                    case "int":
                        Value = XML.ConvertFromString(typeof(int), value);
                        break;
                    case "int32":
                        Value = XML.ConvertFromString(typeof(int), value);
                        break;
                    case "float[]":
                        Value = XML.FloatArrayFromString(value);
                        break;
                    case "double[]":
                        Value = XML.DoubleArrayFromString(value);
                        break;
                    case "colormode":
                        Value = Enum.Parse(typeof(ColorMode), value);
                        break;
                    case "list<regiondefinition>": case "list`1":
                        Value = RegionDefinition.ParseList(value);
                        break;
                    case "eacquisitionmode":
                        Value = Enum.Parse(typeof(eAcquisitionMode), value);
                        break;
                    case "string":
                        Value = value;
                        break;
                    case "cyclebuffermode":
                        Value = Enum.Parse(typeof(CycleBufferMode), value);
                        break;
                }
            }
        }


        // Return type of parameter
        public static Type GetParameterType(eParameters param)
        {
            // Returns the declared value type for each listed parameter and null for every other
            // one, in which case the ValueAsString setter falls back to the current Value's type.
            // Several device properties are typed as string, so their text is stored unchanged.
            switch (param)
            {
                case eParameters.PropertyXPixelSize:
                case eParameters.PropertyYPixelSize:
                case eParameters.PropertyTemperature: return typeof(double);
                case eParameters.PropertyExposureMode:
                case eParameters.PropertyADCReadoutPort:
                case eParameters.PropertyADCRateResolution:
                case eParameters.PropertyADCGain:
                case eParameters.PropertyClearingMode:
                case eParameters.PropertyClearingCounts: return typeof(string);
                case eParameters.PropertyGain: return typeof(int);

                case eParameters.ExposureNoOfAccumulations: return typeof(int);
                case eParameters.ExposureAccumulationInBackground: return typeof(bool);

                case eParameters.ExposureTimeMilliseconds: return typeof(double);
                case eParameters.ExposureTimeDisplay: return typeof(double);
                case eParameters.ExposureTimeDisplayUnit: return typeof(string);

                case eParameters.ExposureNoOfFrames: return typeof(int);
                case eParameters.ExposureNoOfFramesDelayTimeMilliSeconds: return typeof(double);
                case eParameters.ExposureNoOfFramesDelayTimeDisplay: return typeof(double);
                case eParameters.ExposureNoOfFramesDelayTimeDisplayUnit: return typeof(string);

                case eParameters.ExposureRegionOfInterests: return typeof(List<RegionDefinition>);
                case eParameters.ExposureUseFullChip: return typeof(bool);

                case eParameters.ExposureUseCycleBuffer: return typeof(bool);
                case eParameters.ExposureCycleBufferMode: return typeof(CycleBufferMode);
                case eParameters.ExposureCycleBufferFrames: return typeof(int);

                case eParameters.DataAcquisitionMode: return typeof(eAcquisitionMode);
                case eParameters.DataColorMode: return typeof(ColorMode);
                case eParameters.DataUseSoftwareBinning: return typeof(bool);
                case eParameters.DataRotate: return typeof(bool);
                case eParameters.DataFlipHorizontal: return typeof(bool);
                case eParameters.DataFlipVertical: return typeof(bool);

                default: return null;
            }
        }

        /// <summary>
        /// Returns Description, so a Parameter displays as its description text.
        /// </summary>
        public override string ToString()
        {
            return Description;
        }
    }

    #region SettingsUIBase
    /// <summary>
    /// Base class for detector settings controls. Each virtual member returns a fixed default and
    /// ignores assignments until a derived control overrides it, so a plain SettingsUIBase reports
    /// one frame, one accumulation, zero exposure time and an all-zero region.
    /// </summary>
    public class SettingsUIBase : UserControl
    {
        // Access to Application
        public PeldaRa.Library.PlugInSystem.IApplication Application { get { return PeldaRa.Library.Global.application; } }

        // Returns true, if an acquisition is active in the detector
        public virtual bool IsAcquisitionActive { get; set; }

        // Init: Inits the user-interface; this method gets called from DetectorBase when the control gets initialized
        public virtual bool Init(DetectorBase detector) { return true; }

        // Exit: Free the user-interface from all local resources; this method gets called from DetectorBase when the control gets uninitialized
        public virtual void Exit() { }

        // SaveSettings: Store settings in detector object; this method gets called from DetectorBase when the control must save the current settings
        public virtual void SaveSettings() { }

        // GetSettings_ExposureTimeInMilliseconds: Gets ExposureTimeInMilliseconds from the basic settings
        public virtual double ExposureTimeInMilliseconds { get { return 0; } set { } }

        // GetSettings_UserShutter: Gets UserShutter from base settings
        public virtual bool UseClosedShutter { get { return false; } set { } }

        public virtual bool UseTriggerMode { get { return false; } set { } }

        // GetSettings_NoOfFrames: Gets NoOfFrames from advanced settings
        public virtual int NoOfFrames { get { return 1; } set { } }
        /// <summary>
        /// Returns 0 and ignores assignment, like the other defaults in this class; UseTriggerMode
        /// likewise stays false.
        /// </summary>
        public virtual double NoOfFramesTime { get { return 0; } set { } }

        // GetSettings_NoOfAccumulations:  Gets NoOfAccumulations from advanced settings
        public virtual int NoOfAccumulations { get { return 1; } set { } }

        // GetSettings_AccumulationsInBackground: Gets AccumulationsInBackground from advanced settings
        public virtual bool AccumulationsInBackground { get { return true; } set { } }

        // GetSettings_AccumulationsCalcAverage
        public virtual bool AccumulationsCalcAverage { get { return true; } set { } }

        // GetSettings_Temperature
        public virtual double Temperature { get { return 0; } set { } }

        /// <summary>
        /// A default RegionDefinition has zero binning, so its Width, Height and DataLength all
        /// come out as 0.
        /// </summary>
        public virtual RegionDefinition RegionOfInterest { get { return new RegionDefinition(); } set { } }
    }
    #endregion
}
