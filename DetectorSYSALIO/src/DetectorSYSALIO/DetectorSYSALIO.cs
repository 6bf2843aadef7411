/*
 * Holds the plug-in entry point and the data classes that Detector serialises to its per-camera
 * XML file. Registration hands a new Driver to the host. DetectorSettings groups the option sets
 * that the settings control edits and that Detector's Set* steps turn into SDK calls.
 * DetectorSettingsROI turns the region choice into two views: the raw sensor region to crop and
 * bin, and the binned region reported to the host. Global offers a static Settings instance stored
 * next to the assembly, members forwarded to the host library, and helpers that build WPF Image
 * controls.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Imaging;
using PeldaRa.Controls.Editors;
using PeldaRa.Hardware.Detector;



namespace DetectorSYSALIO
{
    public class Registration : PeldaRa.Library.PlugInSystem.PlugInBaseRegister
    {
        /// <summary>
        /// Each call registers a new Driver, whose constructor posts a message to the splash
        /// window.
        /// </summary>
        public void main()
        {
            RegisterDriverDetectorPlugIn(new Driver());
        }


    }


    /// <summary>
    /// Root of the per-camera XML file. Detector.LoadSettings replaces the whole object, and
    /// Detector.SaveSettings writes it back.
    /// </summary>
    public class DetectorSettings : SettingsBase
    {
        public DetectorSettingsGeneral General = new DetectorSettingsGeneral();
        public DetectorSettingsTiming Timing = new DetectorSettingsTiming();
        public DetectorSettingsROI ROI = new DetectorSettingsROI();
        public DetectorSettingsSensorControl SensorControl = new DetectorSettingsSensorControl();
        public DetectorSettingsIntensifierControl IntensifierControl = new DetectorSettingsIntensifierControl();
        public DetectorSettingsRecordingControl RecordingControl = new DetectorSettingsRecordingControl();
        public DetectorSettingsIOControl IOControl = new DetectorSettingsIOControl();




        public SettingsImage Image = new SettingsImage();
    }

    public class DetectorSettingsGeneral
    {
        /// <summary>
        /// Held in milliseconds, and SetTiming divides it by 1000 for the camera.
        /// </summary>
        public double ExposureTimeMilliseconds = 50;
        public TimeUnitShortTime ExposureTimeUnit = TimeUnitShortTime.microsecond;
        public int NumberOfAccumulations = 1;
        public bool AccumulationsInBackground = false;
        public bool AccumulationsCalcAverage = false;
        public int NumberOfFrames = 1;
        public double NumberOfFramesDelay = 0;
        public TimeUnit NumberOfFramesDelayUnit = TimeUnit.millisecond;
    }
    public class DetectorSettingsTiming
    {
        /// <summary>
        /// SetTiming divides this by 1000 to give the camera's delay in seconds.
        /// </summary>
        public double DelayMilliseconds = 0;
        public TimeUnitShortTime DelayUnit = TimeUnitShortTime.microsecond;
        public int TriggerModeIndex = 0;
  
    }
    public class DetectorSettingsROI
    {
        /// <summary>
        /// Counts inclusive bounds, optionally divided by a binning factor with integer division:
        /// Left 1 and Right 2048 give 2048, or 682 with binning 3. A binning of 0 throws
        /// DivideByZeroException.
        /// </summary>
        public int GetWidth(int? binning=null)
        {
            if (!binning.HasValue) return Right - Left + 1;
            else return (Right - Left + 1) / binning.Value;
        }
        public int GetHeight(int? binning=null)
        {
            if (!binning.HasValue) return Bottom - Top + 1;
            else return (Bottom - Top + 1) / binning.Value;
        }
        /// <summary>
        /// Gives the region in binned image coordinates, which SetupAcquisition reports as the ROI
        /// parameter. For FullSensorBinned with a 2048-wide sensor and FullSensorBinX 2, x runs
        /// 0..1023. RowsBinned collapses to the single row y = 0 that is left after binning, and a
        /// bin of 0 in FullSensorBinned divides by zero.
        /// </summary>
        public PeldaRa.Hardware.Detector.RegionDefinition GetRegionDefinition(Detector det)
        {
            PeldaRa.Hardware.Detector.RegionDefinition result = new PeldaRa.Hardware.Detector.RegionDefinition();
            int w = (int)det.size.Width;
            int h = (int)det.size.Height;
            switch (Mode)
            {
                case RegionOfInterestMode.FullSensor:
                    result.x1 = 0;
                    result.x2 = (ushort)(w-1);
                    result.y1 = 0;
                    result.y2 = (ushort)(h-1);
                    result.xbin = 1;
                    result.ybin = 1;
                    break;
                case RegionOfInterestMode.FullSensorBinned:
                    result.xbin = (ushort)FullSensorBinX;
                    result.ybin = (ushort)FullSensorBinY;
                    result.x1 = 0;
                    result.x2 = (ushort)(w / result.xbin - 1);
                    result.y1 = 0;
                    result.y2 = (ushort)(h / result.ybin - 1);
                    break;
                case RegionOfInterestMode.RowsBinned:
                    int centerY = h / 2;
                    int height = RowsBinnedCenterHeight / 2;
                    result.x1 = 0;
                    result.x2 = (ushort)(w -1);
                    result.y1 = 0;
                    result.y2 = 0;
                    result.xbin = 1;
                    result.ybin = 1;
                    break;
                // Settings bounds are 1-based and the region is 0-based, so Left 1 and Right 2048
                // become x1 0 and x2 2047. Custom bounds are not divided by the bin factors here.
                case RegionOfInterestMode.Custom:
                    result.x1 = (ushort)(Left - 1);
                    result.x2 = (ushort)(Right-1);
                    result.y1 = (ushort)(Top-1);
                    result.y2 = (ushort)(Bottom-1);
                    result.xbin = (ushort)BinningX;
                    result.ybin = (ushort)BinningY;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Gives the raw sensor region and the bin factors that AcquireFrame crops with and then
        /// bins by.
        /// </summary>
        public PeldaRa.Hardware.Detector.RegionDefinition GetRegionToMeasure(Detector det)
        {
            PeldaRa.Hardware.Detector.RegionDefinition result = new PeldaRa.Hardware.Detector.RegionDefinition();
            int w = (int)det.size.Width;
            int h = (int)det.size.Height;

            

            switch (Mode)
            {
                case RegionOfInterestMode.FullSensor:
                    result.x1 = 0;
                    result.x2 = (ushort)(w - 1);
                    result.y1 = 0;
                    result.y2 = (ushort)(h - 1);
                    result.xbin = 1;
                    result.ybin = 1;
                    break;

                case RegionOfInterestMode.FullSensorBinned:
                    result.x1 = 0;
                    result.x2 = (ushort)(w - 1);
                    result.y1 = 0;
                    result.y2 = (ushort)(h - 1);
                    result.xbin = (ushort)FullSensorBinX;
                    result.ybin = (ushort)FullSensorBinY;
                    break;

                // Takes a band of RowsBinnedCenterHeight rows around the sensor middle, binned
                // into one row. A height of 2048 and 10 rows give y1 = 1024 - 5 = 1019 and y2 =
                // 1028, while 9 rows give 1020..1028.
                case RegionOfInterestMode.RowsBinned:
                    int centerY = h / 2;
                    int height = RowsBinnedCenterHeight / 2;
                    result.xbin = 1;
                    result.ybin = (ushort)RowsBinnedCenterHeight;
                    result.x1 = 0;
                    result.x2 = (ushort)(w - 1);
                    result.y1 = (ushort)(centerY - height);
                    result.y2 = (ushort)(result.y1 + RowsBinnedCenterHeight - 1);
                    break;
                case RegionOfInterestMode.Custom:
                    result.x1 = (ushort)(Left - 1);
                    result.x2 = (ushort)(Right - 1);
                    result.y1 = (ushort)(Top - 1);
                    result.y2 = (ushort)(Bottom - 1);
                    result.xbin = (ushort)BinningX;
                    result.ybin = (ushort)BinningY;
                    break;
            }
            return result;
        }

        /// <summary>
        /// Selects the branch both region methods take, and the default reads the whole sensor.
        /// </summary>
        public RegionOfInterestMode Mode = RegionOfInterestMode.FullSensor;

        /// <summary>
        /// 1-based inclusive bounds, used only in Custom mode.
        /// </summary>
        public int Left = 1;
        public int Right = 2048;
        public int Top = 1;
        public int Bottom = 2048;
        public int BinningX = 1;
        public int BinningY = 1;
        public int FormatIndex = 0;

        /// <summary>
        /// Bin factors used only in FullSensorBinned mode.
        /// </summary>
        public int FullSensorBinX = 1;
        public int FullSensorBinY = 1;


        /// <summary>
        /// Number of sensor rows binned into one row in RowsBinned mode.
        /// </summary>
        public int RowsBinnedCenterHeight = 10;
    }


    public class DetectorSettingsSensorControl
    {
        public bool UseDoubleImage = false;
        public bool UseBWNoiseFilter = true;
        /// <summary>
        /// Detector.Open overwrites these two for the camera names it recognises, before any saved
        /// file is loaded.
        /// </summary>
        public Int16 MinTemp = -25;
        public Int16 MaxTemp = 20;
        public Int16 TempSetPoint = 20;
    }

    public class DetectorSettingsIntensifierControl
    {
        /// <summary>
        /// SetIntensifier sends these only when the camera answers the gating-mode query.
        /// </summary>
        public double IntensifierVoltage = 900;
        public bool GatingMode = false;
        public double PhosphorDecayMicroseconds = 10;
    }

    public class DetectorSettingsRecordingControl
    {
        public int RecorderModeIndex = 0;
        public int TimeStampIndex = 0;
    }

    public class DetectorSettingsIOControl
    {
        public int TriggerExternalSignalIndex = 0;
        public bool UseTriggerExternal = true;
        public int BusyGlobalOutSignalIndex = 0;
        public bool UseBusyGlobalOut = false;
        /// <summary>
        /// Sixteen slots, all null until filled. SetHardwareIO skips null slots but still counts
        /// them, so a slot's position is the index the generic SDK call receives.
        /// </summary>
        public DetectorSettingIOSignal[] IOSignals = new DetectorSettingIOSignal[16];
    }

    /// <summary>
    /// A Filter of -1 selects the dedicated per-index SDK calls, which use PolarityValue and
    /// SignalTypeValue. Any other Filter selects the generic call, which turns SignalType, Polarity
    /// and Filter into powers of two.
    /// </summary>
    public class DetectorSettingIOSignal
    {
        public int Index = -1;
        public bool IsEnabled = false;
        public int Input = 0;
        public int SignalType = -1;
        public int Polarity = -1;
        public int Filter = -1;
        public int SignalTypeValue = -1;
        public int PolarityValue = -1;
        public int FilterValue = -1;
    }

    [Serializable()]
    public class SettingsImage
    {
        public bool Rotate = false;
        public bool FlipHorizontal = false;
        public bool FlipVertical = false;
    }



    /// <summary>
    /// Separate from the per-camera DetectorSettings. This static Settings lives in a file named
    /// after the assembly, with .xml in place of .dll.
    /// </summary>
    public static class Global
    {
        public static Settings Settings = new Settings();
        public static PeldaRa.Library.PlugInSystem.IApplication application { get { return PeldaRa.Library.Global.application; } }
        /// <summary>
        /// Add and remove go straight to the library event, so a handler attached here is attached
        /// there and receives its events.
        /// </summary>
        public static event System.Windows.RoutedEventHandler UserModeChanged
        {
            add { PeldaRa.Library.Global.UserModeChanged += value; }
            remove { PeldaRa.Library.Global.UserModeChanged -= value; }
        }

        /// <summary> 
        /// This function loads Settings from the DLL-XML File
        /// </summary>
        public static void LoadSettings()
        {
            string xmlFile = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            // Keeps the current Settings when the file is missing.
            if (System.IO.File.Exists(xmlFile)) Settings = PeldaRa.Library.Tools.XmlSerializationHelper.Deserialize<Settings>(xmlFile);
        }

        /// <summary> 
        /// This function Saves the Settings to the DLL-XML File
        /// </summary>
        public static void SaveSettings()
        {
            string xmlFile = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", ".xml");
            PeldaRa.Library.Tools.XmlSerializationHelper.Serialize(xmlFile, Settings);
        }

        /// <summary> 
        /// This function creates an Image control with a drop shadow from a URI
        /// </summary>
        public static Image GetImageFromURI(string uri)
        {
            // An empty uri returns null, not an Image. Stretch.None shows the bitmap at its own
            // size.
            Image result = null;
            if (uri != "")
            {
                DropShadowEffect bitmapEffect = new DropShadowEffect();
                bitmapEffect.Color = Colors.LightGray;
                bitmapEffect.Opacity = 0.9;
                bitmapEffect.ShadowDepth = 2;


                result = new Image();
                result.Source = new BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
                result.Stretch = Stretch.None;
                result.SnapsToDevicePixels = true;
                result.Effect = bitmapEffect;
            }
            return result;
        }

        /// <summary> 
        /// This function creates an Image control with a drop shadow and the given size from a URI
        /// </summary>
        public static Image GetImageFromURI(string uri, double width, double height)
        {
            // Stretch.Fill scales the bitmap to the given size, and NaN for a dimension leaves
            // that dimension unset.
            Image result = null;
            if (uri != "")
            {
                DropShadowEffect bitmapEffect = new DropShadowEffect();
                bitmapEffect.Color = Colors.LightGray;
                bitmapEffect.Opacity = 0.9;
                bitmapEffect.ShadowDepth = 2;


                result = new Image();
                result.SnapsToDevicePixels = true;
                result.Source = new BitmapImage(new Uri(uri, UriKind.RelativeOrAbsolute));
                result.Effect = bitmapEffect;
                result.Stretch = Stretch.Fill;
                if(!double.IsNaN(width))result.Width = width;
                if (!double.IsNaN(height)) result.Height = height;
            }
            return result;
        }

    }


    public class Settings
    {
        public Settings()
        {
  
 
        }
    }

}
