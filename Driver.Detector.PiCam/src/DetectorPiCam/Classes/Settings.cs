/*
 * Holds the user-chosen acquisition configuration for the PICam detector, grouped by area and
 * saved as JSON. Settings.LoadFromFile deserializes a file and makes sure at least one custom
 * region of interest exists; SaveToFile writes the object back. SettingsSensor.ReadoutDefaults
 * seeds the sensor geometry and clean values from the camera, so Properties.ReadoutFromDetector
 * must have run first.
 */
using System;
using System.Windows;
using System.Collections.Generic;
using System.Linq;

using PeldaRa.Hardware.Detector;
using PeldaRa.Library.Tools;

namespace DetectorPiCam.Classes
{
    /// <summary>
    /// The root of the saved settings. Each group is created non-null, so a new Settings can be
    /// used without loading a file.
    /// </summary>
    [Serializable]
    public class Settings : SettingsBase
    {
        public SettingsCommon Common = new SettingsCommon();
        public SettingsADC ADC = new SettingsADC();
        public SettingsReadout Readout = new SettingsReadout();
        public SettingsGating Gating = new SettingsGating();
        public SettingsRegionOfInterest RegionOfInterest = new SettingsRegionOfInterest();
        public SettingsSensor Sensor = new SettingsSensor();
        public SettingsShutter Shutter = new SettingsShutter();
        public SettingsTrigger Trigger = new SettingsTrigger();
        public SettingsCorrections Corrections = new SettingsCorrections();


        /// <summary>
        /// Returns null for a missing or unreadable file. Unlike Properties.LoadFromFile, the
        /// backup handling runs outside any try. An earlier .backup is deleted first so the rename
        /// can succeed, and an I/O error in either step reaches the caller instead of producing
        /// null.
        /// </summary>
        static public Settings LoadFromFile(string filename)
        {
            try
            {
                if (!System.IO.File.Exists(filename)) throw new Exception();

                Settings result = JsonHelpers.CreateFromJsonFile<Settings>(filename);

                // An empty list read from the file gets one default RegionDefinition. If
                // deserialization leaves RegionOfInterest or its list null, this Count access
                // throws and the file is handled like a parse failure.
                if (result.RegionOfInterest.CustomRegionOfInterests.Count == 0)
                {
                    result.RegionOfInterest.CustomRegionOfInterests.Add(new RegionDefinition());
                }

                return result;
            }
            catch (Exception)
            {
                // remove any previous back up file
                if (System.IO.File.Exists(filename + ".backup")) System.IO.File.Delete(filename + ".backup");

                // backup the file in case the next time something goes wrong, we don't lose it
                if (System.IO.File.Exists(filename)) System.IO.File.Move(filename, filename + ".backup");

                return null;
            }
        }

        /// <summary>
        /// Writes this object to filename as JSON. Any exception is swallowed and reported as
        /// false.
        /// </summary>
        public bool SaveToFile(string filename)
        {
            try
            {
                JsonHelpers.WriteTextObject(filename, this);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    [Serializable]
    public class SettingsCommon
    {
        public double ExposureTimeMilliseconds = 0;
        public PeldaRa.Controls.Editors.TimeUnit ExposureTimeUnit = PeldaRa.Controls.Editors.TimeUnit.millisecond;
        public int NumberOfAccumulations = 1;
        public int OnCCDAccumulations = 1;
        public bool AccumulationsInBackground = false;
        public bool AccumulationsCalcAverage = false;

        public int NumberOfFrames = 1;
        public bool FramesInBackground = false;
        public double NumberOfFramesDelay = 0;
        public PeldaRa.Controls.Editors.TimeUnit NumberOfFramesDelayUnit = PeldaRa.Controls.Editors.TimeUnit.millisecond;

        public bool UseSafeMode = false;

        public bool EnableIntensifier = false;
        public bool EnableRFModulation = false;
        public int IntensifierGain = 1;
        public int emICCDGain = 1;
        public double PhosphorDecayDelay = -1;
        public double PhosphorDecayDelayResolution = -1;
    }

    [Serializable]
    public class SettingsADC
    {
        public int AdcIndex = -1;
        public int SpeedIndex = -1;
        public int GainIndex = -1;
        public int EMGain = 0;
        public bool UseBiasStabilization = true;
        public int BiasValue = 0;
        public int ReadoutPortsUsed = -1;
    }

    [Serializable]
    public class SettingsReadout
    {
        public int ModeIndex = 0;
        public int KineticsWindowHeight = 1;
        public double KineticsStorageShiftRate = 0;
    }

    [Serializable]
    public class SettingsGating
    {
        public int ModeIndex = 0;

        public double RepetitiveGateDelay = -1;
        public double RepetitiveGateWidth = -1;
        public double SequentialStartGateDelay = -1;
        public double SequentialStartGateWidth = -1;
        public double SequentialEndGateDelay = -1;
        public double SequentialEndGateWidth = -1;
        public double ModulationDuration = -1;
        public double ModulationFrequency = -1;
        public double ModulationPhase = -1;
        public double SequentialStartingModulationPhase = -1;
        public double SequentialEndingModulationPhase = -1;
        public double CustomDuration = -1;
        public double CustomFrequency = -1;
    }


    [Serializable]
    public class SettingsRegionOfInterest
    {
        public RegionOfInterestMode Mode = RegionOfInterestMode.FullSensor;
        public int FullSensorBinX = 1;
        public int FullSensorBinY = 1;
        public int RowsBinnedCenterHeight = 1;
        /// <summary>
        /// Never empty after LoadFromFile, which adds a default RegionDefinition to an empty list;
        /// a newly constructed Settings still starts with an empty list.
        /// </summary>
        public List<RegionDefinition> CustomRegionOfInterests = new List<RegionDefinition>();
        public bool UseHardwareBinning = true;
    }

    [Serializable]
    public class SettingsSensor
    {
        public double TemperatureSetPoint = 0;
        public bool DisableCoolingFan = false;

        public int MaskedAreaHeight = 0;   // the difference between active and masked height are the optically blind rows
        public int MaskedAreaTopMargin = 0;
        public int MaskedAreaBottomMargin = 0;

        public int ActiveAreaWidth = 0;
        public int ActiveAreaHeight = 0;
        public int InactiveAreaTopMargin = 0;
        public int InactiveAreaBottomMargin = 0;
        public int InactiveAreaLeftMargin = 0;
        public int InactiveAreaRightMargin = 0;

        public double VerticalShiftTime = 0;
        public int CleanCycles = 1;
        public int CleanCycleHeight = 1;
        public int CleanFinalSectionHeight = 1;
        public int CleanFinalSections = 1;

        public bool CleanSerialRegister = true;
        public bool CleanUntilTrigger = true;
        public bool CleanBeforeExposure = false;

        /// <summary>
        /// Copies the camera's default sensor geometry and clean values into these fields and
        /// returns true, or false if anything throws. Each group is gated by one parameter in
        /// detector.Properties.AvailableParameters, so Properties must already be read. The other
        /// parameters in a group are assumed to exist. A missing default makes .Value throw, which
        /// ends the method with false, and fields set before that point keep their new values.
        /// </summary>
        public bool ReadoutDefaults(Detector detector)
        {
            try
            {
                if (detector.Properties.AvailableParameters.Contains(PiCam.PicamParameter.PicamParameter_MaskedHeight))
                {
                    MaskedAreaHeight = PiCam.GetParameterIntegerDefaultValue(detector.handle, PiCam.PicamParameter.PicamParameter_MaskedHeight).Value;
                    MaskedAreaTopMargin = PiCam.GetParameterIntegerDefaultValue(detector.handle, PiCam.PicamParameter.PicamParameter_MaskedTopMargin).Value;
                    MaskedAreaBottomMargin = PiCam.GetParameterIntegerDefaultValue(detector.handle, PiCam.PicamParameter.PicamParameter_MaskedBottomMargin).Value;
                }
                // The ActiveWidth check also covers ActiveHeight, and ActiveHeight is read first.
                if (detector.Properties.AvailableParameters.Contains(PiCam.PicamParameter.PicamParameter_ActiveWidth))
                {
                    ActiveAreaHeight = PiCam.GetParameterIntegerDefaultValue(detector.handle, PiCam.PicamParameter.PicamParameter_ActiveHeight).Value;
                    ActiveAreaWidth = PiCam.GetParameterIntegerDefaultValue(detector.handle, PiCam.PicamParameter.PicamParameter_ActiveWidth).Value;
                }
                // ActiveLeftMargin alone gates all four margin reads.
                if (detector.Properties.AvailableParameters.Contains(PiCam.PicamParameter.PicamParameter_ActiveLeftMargin))
                {
                    InactiveAreaTopMargin = PiCam.GetParameterIntegerDefaultValue(detector.handle, PiCam.PicamParameter.PicamParameter_ActiveTopMargin).Value;
                    InactiveAreaBottomMargin = PiCam.GetParameterIntegerDefaultValue(detector.handle, PiCam.PicamParameter.PicamParameter_ActiveBottomMargin).Value;
                    InactiveAreaLeftMargin = PiCam.GetParameterIntegerDefaultValue(detector.handle, PiCam.PicamParameter.PicamParameter_ActiveLeftMargin).Value;
                    InactiveAreaRightMargin = PiCam.GetParameterIntegerDefaultValue(detector.handle, PiCam.PicamParameter.PicamParameter_ActiveRightMargin).Value;
                }


                // The vertical shift default is read without a parameter check. A result without a
                // value leaves VerticalShiftTime unchanged.
                Nullable<double> tmpdouble = PiCam.GetParameterFloatingPointDefaultValue(detector.handle, PiCam.PicamParameter.PicamParameter_VerticalShiftRate);
                if (tmpdouble != null && tmpdouble.HasValue) VerticalShiftTime = tmpdouble.Value;

                // These take DefaultInteger from the Properties.Sensor ranges instead of asking
                // the camera, so each one becomes 0 when its range was never filled.
                if (detector.Properties.AvailableParameters.Contains(PiCam.PicamParameter.PicamParameter_CleanCycleCount)) CleanCycles = detector.Properties.Sensor.CleanCycles.DefaultInteger;
                if (detector.Properties.AvailableParameters.Contains(PiCam.PicamParameter.PicamParameter_CleanCycleHeight)) CleanCycleHeight = detector.Properties.Sensor.CleanCycleHeight.DefaultInteger;
                if (detector.Properties.AvailableParameters.Contains(PiCam.PicamParameter.PicamParameter_CleanSectionFinalHeight)) CleanFinalSectionHeight = detector.Properties.Sensor.CleanFinalSectionHeight.DefaultInteger;
                if (detector.Properties.AvailableParameters.Contains(PiCam.PicamParameter.PicamParameter_CleanSectionFinalHeightCount)) CleanFinalSections = detector.Properties.Sensor.CleanFinalSections.DefaultInteger;

                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    [Serializable]
    public class SettingsShutter
    {
        public int ModeIndex = -1;
        public double OpeningDelay = 0;
        public double ClosingDelay = 0;
    }

    [Serializable]
    public class SettingsTrigger
    {
        public int TriggerSourceIndex = -1;
        public int TriggerResponseIndex = -1;
        public int TriggerDeterminationIndex = -1;
        public int TriggerOutputSignalIndex = -1;
        public int TriggerCouplingIndex = -1;
        public int TriggerTerminationIndex = -1;
        public double TriggerFrequency = 6;
        public double TriggerThreshold = 1;
        public bool TriggerInvertOutputSignal = false;
        public bool TriggerEnableSyncMaster = false;
        public double TriggerOutSyncMasterDelay = -1;
        public double AuxOutputGateDelay = -1;
        public double AuxOutputGateWidth = -1;
    }

    [Serializable]
    public class SettingsCorrections
    {
        public PixelDefect[] PixelDefects = null;
    }

    [Serializable]
    public class PixelDefect
    {
        /// <summary>
        /// One defective sensor element: its kind, which defaults to pixel, and its position as a
        /// System.Windows.Point, whose coordinates are doubles.
        /// </summary>
        public PixelDefectType type = PixelDefectType.pixel;
        public Point position = new Point();
    }
}
