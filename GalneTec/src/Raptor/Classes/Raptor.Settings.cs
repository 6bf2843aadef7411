/*
 * Holds the camera's persisted configuration as JSON files in the shared camera settings folder. A
 * Settings object groups one sub-object per area: exposure, ADC, readout, region of interest,
 * sensor, trigger and corrections. A Properties object carries the serial number, the camera type
 * and the chip and pixel sizes. Both types resolve a bare filename against
 * Global.SettingsCamerasPath. Loading returns null on any failure, after moving an unreadable file
 * aside as "<name>.backup", and saving reports success as a bool. Detector.Open replaces a null
 * load result with a new default object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using PeldaRa.Controls.Editors;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library;

namespace GalneTec.Raptor.Classes;

[Serializable]
public class Settings : SettingsBase
{
    /// <summary>
    /// The path is prefixed inside the try, so the catch block works on the full path. A missing
    /// file is routed into the catch by the throw, where any old backup is deleted, nothing is
    /// moved and null is returned.
    /// </summary>
    public static Settings LoadFromFile(string filename)
    {
        try
        {
            filename = PeldaRa.Library.Global.SettingsCamerasPath + filename;
            if (!System.IO.File.Exists(filename))
                throw new Exception();
            var settings = PeldaRa.Library.Tools.JsonHelpers.CreateFromJsonFile<Settings>(filename);

            // Ensures at least one custom region after loading, because SetupAcquisition in Custom
            // mode reads the first entry and returns false when the list is empty.
            if (settings.RegionOfInterest.CustomRegionOfInterests.Count == 0)
                settings.RegionOfInterest.CustomRegionOfInterests.Add(new RegionDefinition());

            return settings;
        }
        catch (Exception)
        {
            // An existing backup is removed first because File.Move throws when the destination
            // exists. The bad file is then renamed, so the next load finds no file and the caller
            // starts from defaults.
            if (File.Exists(filename + ".backup"))
                File.Delete(filename + ".backup");
            if (File.Exists(filename))
                File.Move(filename, filename + ".backup");
            return null;
        }
    }

    /// <summary>
    /// Any write error is turned into false instead of an exception; the filename is again relative
    /// to SettingsCamerasPath.
    /// </summary>
    public bool SaveToFile(string filename)
    {
        try
        {
            filename = PeldaRa.Library.Global.SettingsCamerasPath + filename;
            PeldaRa.Library.Tools.JsonHelpers.WriteTextObject(filename, this);
            return true;
        }
        catch (Exception)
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
public class SettingsCorrections
{
    public PixelDefect[] PixelDefects = null;
}

[Serializable]
public class PixelDefect
{
    public PixelDefectType type = PixelDefectType.pixel;
    public Point position = new Point();
}

public enum PixelDefectType
{
    pixel,
    column
}

[Serializable]
public class SettingsCommon
{
    /// <summary>
    /// SetupAcquisition truncates this to whole milliseconds before sending it to the device, so
    /// 2.7 becomes 2.
    /// </summary>
    public double ExposureTimeMilliseconds = 1;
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
    public int GainIndex = 0;
    public bool UseBiasStabilization = false;
    public int BiasValue = 0;
}

[Serializable]
public class SettingsReadout
{
    public int ModeIndex = 0;
}

[Serializable]
public class SettingsRegionOfInterest
{
    /// <summary>
    /// Mode decides which of the following fields SetupAcquisition reads: FullSensorBinX/Y only in
    /// FullSensorBinned, RowsBinnedCenterHeight only in RowsBinned, and the first
    /// CustomRegionOfInterests entry only in Custom.
    /// </summary>
    public RegionOfInterestMode Mode = RegionOfInterestMode.FullSensor;
    public int FullSensorBinX = 1;
    public int FullSensorBinY = 1;
    public int RowsBinnedCenterHeight = 1;

    public List<RegionDefinition> CustomRegionOfInterests = new List<RegionDefinition>();
    public bool UseHardwareBinning = true;
}

public enum RegionOfInterestMode
{
    FullSensor,
    FullSensorBinned,
    RowsBinned,
    Custom
};

[Serializable]
public class SettingsSensor
{
    public double TemperatureSetPoint = -40;
    public bool DisableCoolingFan = false;
}

[Serializable]
public class SettingsTrigger
{
    public int TriggerResponseIndex = 0;
}

[Serializable]
public class Properties
{
    /// <summary>
    /// Unlike Settings.LoadFromFile, an existing backup is not deleted first, so the move sits in
    /// its own try. If File.Move fails, for example because a backup already exists, the error is
    /// swallowed and null is still returned.
    /// </summary>
    public static Properties LoadFromFile(string filename)
    {
        try
        {
            filename = PeldaRa.Library.Global.SettingsCamerasPath + filename;
            if (!System.IO.File.Exists(filename))
                throw new Exception();
            var prop = PeldaRa.Library.Tools.JsonHelpers.CreateFromJsonFile<Properties>(filename);
            return prop;
        }
        catch (Exception)
        {
            try
            {
                if (File.Exists(filename))
                    File.Move(filename, filename + ".backup");
            }
            catch (Exception)
            {
            }

            return null;
        }
    }

    public bool SaveToFile(string filename)
    {
        try
        {
            filename = PeldaRa.Library.Global.SettingsCamerasPath + filename;
            PeldaRa.Library.Tools.JsonHelpers.WriteTextObject(filename, this);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Detector.Open fills this from the device's serial number when it has to create fresh
    /// properties.
    /// </summary>
    public string SerialNumber = "";
    public MeldaRia.CamType CameraType = MeldaRia.CamType.Swir;
    /// <summary>
    /// SearchDetectors sets ChipSize and PixelSize from the device info; SetupAcquisition derives
    /// every region's bounds from ChipSize, so until then a zero size gives bounds such as x2 = -1.
    /// </summary>
    public Size ChipSize = new Size();
    public Size PixelSize = new Size();
}
