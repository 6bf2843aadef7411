using ATMCD64CS;
using System;
using System.Xml.Serialization;
using PeldaRa.Controls.Editors;
using PeldaRa.Hardware.Detector;

namespace DetectorAndor
{
    /// <summary>
    /// Class Detector Settings
    /// </summary>
    public class DetectorSettings : SettingsBase
    {
        #region Properties
        /// <summary>
        /// General Settings
        /// </summary>
        public SettingsGeneral General = new SettingsGeneral();
        /// <summary>
        /// Timing Settings
        /// </summary>
        public SettingsTiming Timing = new SettingsTiming();
        /// <summary>
        /// A/D Converter Settings
        /// </summary>
        public SettingsADC ADC = new SettingsADC();
        /// <summary>
        /// Image Settings
        /// </summary>
        public SettingsImage Image = new SettingsImage();
        /// <summary>
        /// Region of Interest Settings
        /// </summary>
        public SettingsROI ROI = new SettingsROI();
        #endregion
    }

    #region Settings
    /// <summary>
    /// Settings
    /// </summary>
    [Serializable]
    public class SettingsGeneral
    {
        /// <summary>
        /// Exoposure Time in (use 'ExposureTimeUnit' for unit)
        /// </summary>
        public double ExposureTime = 0;
        /// <summary>
        /// Exoposure Time unit (Default: 'Second')
        /// </summary>
        public TimeUnit ExposureTimeUnit = TimeUnit.second;
        /// <summary>
        /// Number of accumlations; default: 1
        /// </summary>
        public int NumberOfAccumulations = 1;
        /// <summary>
        ///  AccumulationsInBackground
        /// </summary>
        public bool AccumulationsInBackground = false;
        /// <summary>
        /// AccumulationsCalcAverage
        /// </summary>
        public bool AccumulationsCalcAverage = false;
        /// <summary>
        /// Number of Frames
        /// </summary>
        public int NumberOfFrames = 1;
        /// <summary>
        /// Delay between frames (use 'NumberOfFramesDelayUnit' for unit)
        /// </summary>
        public double NumberOfFramesDelay = 0.0;
        /// <summary>
        /// Unit of the Delay between frames. Default is 'Second'
        /// </summary>
        public TimeUnit NumberOfFramesDelayUnit = TimeUnit.second;
        /// <summary>
        /// Current TemperatureSetPoint
        /// </summary>
        public double TemperatureSetPoint = 0;
        /// <summary>
        /// Last Value of the Sensor Temperature
        /// </summary>
        public double TemperatureLastValue = 0;
        /// <summary>
        /// SelectedCoolingFanModeIndex
        /// </summary>
        public int CoolingFanModeIndex = 0;
        /// <summary>
        /// CorrectBias
        /// </summary>
        public bool CorrectBias = false;
        /// <summary>
        /// BiasValue (BIAS_Percent)
        /// </summary>
        public int BiasValue = 0;
        /// <summary>
        /// SelectedVerticalShiftRateIndex
        /// </summary>
        public int SelectedVerticalShiftRateIndex = 0;
        /// <summary>
        /// SensorCustomMaskedTop
        /// </summary>
        public int SensorCustomMaskedTop = 1;
        /// <summary>
        /// SensorCustomMaskedHeight
        /// </summary>
        public int SensorCustomMaskedHeight = 0;
        /// <summary>
        /// SensorUseCroppedMode
        /// </summary>
        public bool SensorUseCroppedMode = false;
        /// <summary>
        /// Correct In GaAs SawTooth Pattern
        /// </summary>
        public bool CorrectInGaAsSawToothPattern = false;
        /// <summary>
        /// EM Gain Is Enabled
        /// </summary>
        public bool EMGainIsEnabled = false;
        /// <summary>
        /// EM Gain Value
        /// </summary>
        public int EMGainValue = 0;
    }

    /// <summary>
    /// Settings
    /// </summary>
    [Serializable]
    public class SettingsTiming
    {
        /// <summary>
        /// SelectedModeIndex
        /// </summary>
        public int SelectedModeIndex = 0;
        /// <summary>
        /// SelectedShutterControlIndex
        /// Shutter Mode
        /// </summary>
        public int SelectedShutterControlIndex = 0;
    }

    /// <summary>
    /// Settings
    /// </summary>
    [Serializable]
    public class SettingsADC
    {
        /// <summary>
        /// SelectedSpeedIndex
        /// </summary>
        public int SelectedSpeedIndex = 0;
        /// <summary>
        /// SelectedGainIndex
        /// </summary>
        public int SelectedGainIndex = 0;
    }

    /// <summary>
    /// Settings
    /// </summary>
    [Serializable]
    public class SettingsImage
    {
        /// <summary>
        /// Rotate
        /// </summary>
        public bool Rotate = false;
        /// <summary>
        /// FlipHorizontal
        /// </summary>
        public bool FlipHorizontal = false;
        /// <summary>
        /// FlipVertical
        /// </summary>
        public bool FlipVertical = false;
    }

    /// <summary>
    /// Settings
    /// </summary>
    [Serializable]
    public class SettingsROI
    {
        /// <summary>
        /// Use Full Chip (No ROI is applied)
        /// </summary>
        public bool UseFullChip = true;
        /// <summary>
        /// Acquisition Mode (default: 'Single')
        /// </summary>
        public eAcquisitionMode AcquisitionMode = eAcquisitionMode.Single;
        /// <summary>
        /// Use Software Binning
        /// </summary>
        public bool UseSoftwareBinning = false;
        /// <summary>
        /// List of Regions Of Interest
        /// </summary>
        public RegionDefinition[] ROIs = null;
        /// <summary>
        /// Possible Modes
        /// </summary>
        public RegionOfInterestMode Mode = RegionOfInterestMode.FullSensor;
        /// <summary>
        /// FullSensorBinX
        /// </summary>
        public int FullSensorBinX = 1;
        /// <summary>
        /// FullSensorBinY
        /// </summary>
        public int FullSensorBinY = 1;
        /// <summary>
        /// RowsBinnedCenterHeight
        /// </summary>
        public int RowsBinnedCenterHeight = 1;
    }

    /// <summary>
    /// Class Detector Properties
    /// </summary>
    [Serializable]
    public class DetectorProperties
    {
        /// <summary>
        /// SerialNumber
        /// </summary>
        public string Serialnumber = "";
        /// <summary>
        /// Chip
        /// </summary>
        public Chip ChipInfo = new Chip();
        /// <summary>
        /// AndorCapabilities
        /// </summary>
        public AndorSDK.AndorCapabilities Capabilities;
        /// <summary>
        /// All available Modes
        /// </summary>
        public EnumerationObject[] Timing_Modes = null;
        /// <summary>
        /// All available Readout Modes
        /// </summary>
        public EnumerationObject[] ADC_ReadoutModes = null;
        /// <summary>
        /// Available AD Channels
        /// </summary>
        public AD_Channel[] ADC_AD_Channels = null;
        /// <summary>
        /// Known Pixel Definects (Bugs)
        /// </summary>
        public PixelDefect[] PixelDefects = null;
        /// <summary>
        /// Temperature Minimum
        /// </summary>
        public double TemperatureMinValue = 0;
        /// <summary>
        /// Temperature Maximum
        /// </summary>
        public double TemperatureMaxValue = 0;
        /// <summary>
        /// Possible VS-Speeds
        /// </summary>
        public float[] VerticalShiftRates = null;
        /// <summary>
        /// Minimum EM Gain
        /// </summary>
        public int EMGainMin = 0;
        /// <summary>
        /// Maximum EM Gain
        /// </summary>
        public int EMGainMax = 0;
    }

    /// <summary>
    /// Chip
    /// </summary>
    [Serializable]
    public class Chip
    {
        /// <summary>
        /// Size of chip
        /// </summary>
        public System.Windows.Size Size;

        /// <summary>
        /// Skipped Pixels of the Chip Size
        /// </summary>
        public Skip Skip;

        /// <summary>
        /// Pixelsize
        /// </summary>
        public System.Windows.Size PixelSize;

        /// <summary>
        /// Aktual used size
        /// </summary>
        public System.Windows.Size GetUsedSize()
        {
            // Only the horizontal skips are removed, and height is returned unchanged. Width 1024
            // with Skip.Left 4 and Skip.Right 4 gives 1016. A negative width makes the Size
            // constructor throw ArgumentException.
            return new System.Windows.Size(this.Size.Width - this.Skip.Left - this.Skip.Right, this.Size.Height);
        }

        /// <summary>
        /// Name of chip
        /// </summary>
        public string Name = "";
    }

    /// <summary>
    /// A/D Channel
    /// </summary>
    [Serializable]
    public class AD_Channel
    {
        /// <summary>
        /// Each entry in DetectorProperties.ADC_AD_Channels carries its own bit depth, gain limit,
        /// speed and bias list.
        /// </summary>
        public int BitDepth;
        public int GainMax;
        public float HSSpeed;
        public string ReadoutRate;
        /// <summary>
        /// This has no initializer, so it is null until filled, and readers must check for null.
        /// </summary>
        public int[] BIASValues;
    }

    /// <summary>
    /// Pixel Defect (Bugs)
    /// </summary>
    [Serializable]
    public class PixelDefect
    {
        /// <summary>
        /// New defects default to the pixel type.
        /// </summary>
        public PixelDefectType type = PixelDefectType.pixel;
        /// <summary>
        /// Defaults to (0, 0), so an unset position cannot be told apart from a defect at that
        /// point.
        /// </summary>
        public System.Windows.Point position = new System.Windows.Point(0, 0);
    }
    #endregion
}
