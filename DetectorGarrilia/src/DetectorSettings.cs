/*
 * Holds plain, serializable field containers for one detector: the grouped settings that
 * DetectorSettings collects (general, timing, ADC, image, region of interest and pixel defects),
 * and the properties read from the driver. DetectorSettings derives from SettingsBase and creates
 * one instance of each group when it is built, so every group starts with its field defaults. Most
 * members are public fields with no logic. The exceptions are the ExposureTimeMillis conversion
 * and Chip.GetUsedSize.
 */
using System;
using System.Linq;

using System.Xml.Serialization;

using System.Windows;

using PeldaRa.Library;
using PeldaRa.Library.Tools;
using PeldaRa.Hardware.Detector;
using PeldaRa.Controls.Editors;
using System.Security.Cryptography;

namespace DetectorGarrilia
{
    public class DetectorSettings : SettingsBase
    {
        /// <summary>
        /// Each group field starts as a fresh instance holding its defaults. PixelDefects alone
        /// starts null, so code reading it must treat null as no defects.
        /// </summary>
        public SettingsGeneral General = new SettingsGeneral();
		public SettingsTiming Timing = new SettingsTiming();
		public SettingsADC ADC = new SettingsADC();
		public SettingsImage Image = new SettingsImage();
		public SettingsROI ROI = new SettingsROI();
		public PixelDefect[] PixelDefects = null;
    }

	#region settings from ini file
	[Serializable]
	public class SettingsGeneral
	{
		/// <summary>
		/// ExposureTime is meaningful only together with ExposureTimeUnit. ExposureTimeMillis
		/// rounds the raw number with Math.Round, whose default rounds halves to even (2.5 gives 2,
		/// 3.5 gives 4), and it ignores the unit.
		/// </summary>
		public double ExposureTime = 0;
        public TimeUnit ExposureTimeUnit = TimeUnit.millisecond;
        /// <summary>ExposureTime (ms) as the whole milliseconds the camera takes.</summary>
        [XmlIgnore] public int ExposureTimeMillis { get { return (int)Math.Round(ExposureTime); } }
		/// <summary>
		/// Accumulation and frame counts default to 1, so an untouched group asks for a single
		/// frame with no accumulation.
		/// </summary>
		public int NumberOfAccumulations = 1;
		public bool AccumulationsInBackground = false;
		public bool AccumulationsCalcAverage = false;
		public int NumberOfFrames = 1;
		public double NumberOfFramesDelay = 0;
		public TimeUnit NumberOfFramesDelayUnit = TimeUnit.millisecond;
		public double TemperatureSetPoint = 0;
        public double TemperatureLastValue = 0;
        public int CoolingFanModeIndex = 0;
        public bool CorrectBias = false;
        /// <summary>
        /// The custom masked region defaults to top 1 and height 0.
        /// </summary>
        public int SensorCustomMaskedTop = 1;
        public int SensorCustomMaskedHeight = 0;
        public bool SensorUseCroppedMode = false;
        // InGaAs specific
        public bool CorrectInGaAsSawToothPattern = false;
        public bool EMGainIsEnabled = false;
        public int EMGainValue = 0;
    }
	[Serializable]
	public class SettingsTiming
	{
        public int SelectedTriggerModeIndex = 0;
        /// <summary>
        /// Option indexes are positions in lists of choices. Shutter control starts at position 2,
        /// while trigger mode and the ADC indexes start at 0.
        /// </summary>
        public int SelectedShutterControlIndex = 2;
		public int ShutterOpenTime = 20;
		public int ShutterCloseTime = 50;
	}
	[Serializable]
	public class SettingsADC
	{
        public int SelectedCapacityIndex = 0;
        public int SelectedSpeedIndex = 0;
		public int SelectedGainIndex = 0;
    }
	[Serializable]
	public class SettingsImage
	{
		public bool Rotate = false;
		public bool FlipHorizontal = false;
		public bool FlipVertical = false;

    }
	[Serializable]
	public class SettingsROI
	{
		/// <summary>
		/// Defaults select the whole sensor: UseFullChip is true, Mode is FullSensor, binning is 1
		/// by 1, and ROIs stays null until regions are defined.
		/// </summary>
		public bool UseFullChip = true;
		public eAcquisitionMode AcquisitionMode = eAcquisitionMode.Spectroscopy;
		public bool UseSoftwareBinning = false;
		public RegionDefinition[] ROIs = null;
		public RegionOfInterestMode Mode = RegionOfInterestMode.FullSensor;
		public int FullSensorBinX = 1;
		public int FullSensorBinY = 1;
		// for spezial ROI modes
		public int RowsBinnedCenterHeight = 1;
		/// <summary>
		/// The special-mode heights and positions default to 1, and averaging of the binned rows is
		/// on.
		/// </summary>
		public int SpecialBinHeight = 1;
		public int SpecialPosY = 1;
		public int SpecialPosBinY = 1;
		public bool SpecialPosBinYAverage = true;
    }
	#endregion
	[Serializable]
	public class PixelDefect
	{
		public PixelDefectType type = PixelDefectType.pixel;
		/// <summary>
		/// A new defect is a single pixel at position (0, 0).
		/// </summary>
		public Point position = new Point();
    }

	#region dynamic settings from driver
	[Serializable]
    public class DetectorProperties
    {
        /// <summary>
        /// Serialnumber, the range limits and the binning maxima start empty or zero and are filled
        /// from the driver.
        /// </summary>
        public string Serialnumber = "";
        public Features Features = new Features();
        public Chip ChipInfo = new Chip();
		public EnumerationObject[] SensorOutputModes = null;
        public double TemperatureMinValue = 0;
        public double TemperatureMaxValue = 0;
        public int BinningXMax = 0;     // for cropping, before binning (effective rows)
        public int BinningYMax = 0;     // for cropping, after binning (effective columns)
    }
    [Serializable]
    public class Chip
    {
        public Size Size = new Size();
        public string Name = "";
        public int BytesPerPixel = 0;
        public Skip Skip;
        public Size PixelSize = new Size();

        /// <summary>
        /// The usable width drops the skipped columns at both edges, and the height is unchanged.
        /// For example, a width of 1024 with Skip.Left 4 and Skip.Right 4 gives 1016.
        /// </summary>
        public Size GetUsedSize()
        {
            return new Size(Size.Width - (Skip.Left + Skip.Right), Size.Height);
        }
    }
    [Serializable]
    public class Features
    {
        public bool GainAvailable = false;
        public bool CapacityModeAvailable = false;
        public bool BinningXAvailable = false;
        public bool CropXAvailable = false;
    }
    #endregion

}
