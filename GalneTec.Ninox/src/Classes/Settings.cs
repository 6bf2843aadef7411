/*
 * Defines the detector's saved settings as a tree of serializable sections rooted in Settings:
 * common timing, ADC, readout, region of interest, sensor, trigger and corrections. The tree is
 * loaded and saved as JSON through JsonHelpers. The UI controls read and write these fields
 * directly through their parent's detector.Settings. A successful load guarantees at least one
 * custom region definition. A failed load returns null after replacing any old .backup with the
 * current file.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using ActiproSoftware.Windows.Controls.Ribbon.Primitives;
using PeldaRa.Controls.Editors;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library.Tools;

namespace GalneTec.Ninox.Classes
{
    public enum RegionOfInterestMode { FullSensor, FullSensorBinned, RowsBinned, Custom }
    public enum PixelDefectType { pixel, column }

    [Serializable]
    public class Settings : SettingsBase 
    {
        public static Settings LoadFromFile(string filename)
        {
            try
            {
                if (!System.IO.File.Exists(filename))
                    throw new Exception();

                Settings se = JsonHelpers.CreateFromJsonFile<Settings>(filename);
                // If the list deserializes as null, this access throws and the load is treated as
                // failed. Otherwise an empty list gets one default RegionDefinition, so the list
                // is never empty after a successful load.
                if(se.RegionOfInterest.CustomRegionOfInterests.Count == 0)
                    se.RegionOfInterest.CustomRegionOfInterests.Add(new RegionDefinition());

                return se;
            }
            catch (Exception exc)
            {
                // File.Move throws if the target exists, so the old backup is deleted first.
                // Unlike Properties, file errors here are not caught and propagate to the caller.
                if (System.IO.File.Exists(filename + @".backup"))
                    System.IO.File.Delete(filename + @".backup");
                if (System.IO.File.Exists(filename))
                    System.IO.File.Move(filename, filename + @".backup");
                return null;
            }
        }
        /// <summary>
        /// Returns false instead of throwing when serialization or the write fails.
        /// </summary>
        public bool SaveToFile(string filename)
        {
            try
            {
                JsonHelpers.WriteTextObject(filename, this);
                return true;
            }
            catch
            {
                return false;
            }
        }

        public SettingsCommon Common = new SettingsCommon();
        public SettingsADC ADC = new SettingsADC();
        public SettingsReadout Readout = new SettingsReadout();
        public SettingsRegionOfInterest RegionOfInterest = new SettingsRegionOfInterest();
        public SettingsSensor Sensor = new SettingsSensor();
        public SettingsTrigger Trigger = new SettingsTrigger();
        public SettingsCorrections Corrections = new SettingsCorrections();
    }

	[Serializable]
	public class SettingsCommon 
    {
		/// <summary>
		/// Always stored in milliseconds, whatever unit is shown. ExposureTimeUnit only records
		/// which unit the ExposureTime editor displays.
		/// </summary>
		public double ExposureTimeMilliseconds = 1.0;
        public TimeUnit ExposureTimeUnit = TimeUnit.millisecond;

        public int NumberOfAccumulations = 1;
        public bool AccumulationsInBackground = false;
        public bool AccumulationsCalcAverage = false;

        public int NumberOfFrames = 1;
        public bool FramesInBackground = false;
        public double NumberOfFramesDelay = 0;
        public TimeUnit NumberOfFramesDelayUnit = TimeUnit.millisecond;
    }
	
	[Serializable]
	public class SettingsADC 
    {
		/// <summary>
		/// Index that AnalogGain maps directly to its selector list's SelectedIndex.
		/// </summary>
		public int GainIndex = 0;
        public bool UseBiasStabilization = false;
		public int BiasValue = 0;
    }
	
	[Serializable]
	public class SettingsCorrections
    {
		/// <summary>
		/// Starts null, so settings that never set defects carry no array at all rather than an
		/// empty one.
		/// </summary>
		public PixelDefect[] PixelDefects = null;
	}
    [Serializable]
    public class PixelDefect 
    {
        public PixelDefectType type = PixelDefectType.pixel;
        public Point position = new Point();
    }

	[Serializable]
	public class SettingsReadout 
    {
        /// <summary>
        /// Index that ReadoutControlMode maps directly to its list's SelectedIndex.
        /// </summary>
        public int ModeIndex = 0;
    }
	
	[Serializable]
	public class SettingsRegionOfInterest {

        public RegionOfInterestMode Mode = RegionOfInterestMode.FullSensor;

        /// <summary>
        /// FullSensorBinned divides the active area by these with integer division, so zero throws.
        /// For example, a width of 2048 with FullSensorBinX 4 gives 512.
        /// </summary>
        public int FullSensorBinX = 1;
        public int FullSensorBinY = 1;

        /// <summary>
        /// Number of center rows to bin. The RowsBinned popup offers 1, 10, 64 or the full active
        /// height.
        /// </summary>
        public int RowsBinnedCenterHeight = 1;

        public List<RegionDefinition> CustomRegionOfInterests = new List<RegionDefinition>();

        public bool UseHardwareBinning = true;
	}

    [Serializable]
    public class SettingsSensor 
    {
        public double TemperatureSetPoint = -40.0;
        public bool DisableCoolingFan = false;

        /// <summary>
        /// Zero until set. The ROI controls build their chip size from the active width and height.
        /// </summary>
        public int ActiveAreaWidth = 0;
        public int ActiveAreaHeight = 0;
        public int InactiveAreaTopMargin = 0;
        public int InactiveAreaBottomMargin = 0;
        public int InactiveAreaLeftMargin = 0;
        public int InactiveAreaRightMargin = 0;
    }

    [Serializable]
    public class SettingsTrigger
    {
        public int TriggerResponseIndex = 0;
    }
}
