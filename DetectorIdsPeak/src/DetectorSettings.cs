/*
 * Holds the tunable acquisition and image-processing settings for a camera as plain public fields
 * with defaults. DetectorSettings extends SettingsBase and groups resolution, binning, exposure,
 * gain, orientation flags and nested sections for white balance, gamma, background and flatfield
 * correction.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows;
using PeldaRa.Library.Tools;
using PeldaRa.Hardware.Detector;
using peak.ipl;
using peak;
using PeldaRa.Library;
using System.Media;

namespace DetectorIdsPeak
{
    public class DetectorSettings : SettingsBase
    {
        public int ResolutionIndex = 0;
        public int Binning = 0; 
        public int Subsampling = 0; 
        /// <summary>
        /// Value starts at 20 inside a range of 0 to 100. Nothing in Param keeps Value between
        /// MinValue and MaxValue.
        /// </summary>
        public Param ExposureTime = new Param() { MinValue = 0, MaxValue = 100, Value = 20 };
        public bool UseAutomaticExposureTime = false;
        public int GainValue = 100;
        public int PixelclockValue = 35;
        /// <summary>
        /// Starts empty. Nothing in these classes fills it.
        /// </summary>
        public List<float> GainList = new List<float>();
        public bool RotateImage = false;
        public bool FlipHorizontal = false;
        public bool FlipVertical = false;
        public bool Grayscale = false;
        public SettingsWhiteBalance WhiteBalance = new SettingsWhiteBalance();
        public SettingsGammaCorrection GammaCorrection = new SettingsGammaCorrection();
        public SettingsBackground Background = new SettingsBackground();
        public SettingsFlatfield Flatfield = new SettingsFlatfield();
        public bool DoWhiteBalance = false;
        public bool DoGammaCorrection = false;
    }

    /// <summary>
    /// With useSeperateColors set, the per-channel values sit beside the single Value. All four
    /// start at 1.
    /// </summary>
    public class SettingsGammaCorrection
    {
        public bool isEnabled = false;
        public bool useSeperateColors = false;
        public double Value = 1;
        public double ValueRed = 1;
        public double ValueGreen = 1;
        public double ValueBlue = 1;
    }

    /// <summary>
    /// Value and each channel factor start at 1.
    /// </summary>
    public class SettingsWhiteBalance
    {
        public bool isEnabled = false;
        public double Value = 1;
        public double FactorRed = 1;
        public double FactorGreen = 1;
        public double FactorBlue = 1;
    }

    /// <summary>
    /// Background and flatfield sections have the same shape: an on/off flag, a file name (empty by
    /// default), and a smoothing radius and iteration count that both start at 5.
    /// </summary>
    public class SettingsBackground
    {
        public bool isEnabled = false;
        public string Filename = "";
        public int SmoothingRadius = 5;
        public int SmoothingIterations = 5;
    }

    public class SettingsFlatfield
    {
        public bool isEnabled = false;
        public string Filename = "";
        public int SmoothingRadius = 5;
        public int SmoothingIterations = 5;
    }

    public class Param
    {
        public double MinValue;
        public double MaxValue;
        public double Value;
    }
}
