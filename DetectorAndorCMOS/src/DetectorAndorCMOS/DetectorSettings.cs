/*
 * Defines the per-detector settings that are persisted. DetectorSettings derives from SettingsBase
 * and groups six sections: general, timing, ADC, image, ROI and gating. Each section is a
 * Serializable class of public fields with defaults. Many fields ending in Index store a position
 * in a list of choices rather than the chosen value, so their meaning depends on the order of the
 * list they index. Range carries limits, a step and defaults for a numeric value.
 */
using System;

using System.Xml.Serialization;

using PeldaRa.Library.Tools;
using PeldaRa.Controls.Editors;
using PeldaRa.Hardware.Detector;

namespace DetectorAndorCMOS
{
    /// <summary>
    /// Holds a minimum and maximum with a step size, plus a default in both integer and floating
    /// form. Increment starts at 1 and every other field starts at 0.
    /// </summary>
    [Serializable]
    public class Range 
    {
        public double Minimum = 0;
        public double Maximum = 0;
        public double Increment = 1;
        public int DefaultInteger = 0;
        public double DefaultDouble = 0;
    }

    /// <summary>
    /// Contains the settings which are saved in the settings file.
    /// </summary>
    public class DetectorSettings : SettingsBase
    {
        #region SettingsGeneral
        /// <summary>
        /// Each section is created when the object is constructed, so a new DetectorSettings never
        /// has a null section.
        /// </summary>
        public SettingsGeneral General = new SettingsGeneral();
        #endregion

        #region SettingsTiming
        public SettingsTiming Timing = new SettingsTiming();
        #endregion

        #region SettingsADC
        public SettingsADC ADC = new SettingsADC();
        #endregion

        #region SettingsImage
        public SettingsImage Image = new SettingsImage();
        #endregion

        #region SettingsROI
        public SettingsROI ROI = new SettingsROI();
        #endregion
        
        #region SettingsGating
        public SettingsGating Gating = new SettingsGating();
        #endregion
    }

    [Serializable]
    public class SettingsGeneral
    {
        public double ExposureTime = 0.0;
        /// <summary>
        /// ExposureTime is only meaningful together with ExposureTimeUnit, so the default means 0
        /// milliseconds.
        /// </summary>
        public TimeUnit ExposureTimeUnit = TimeUnit.millisecond;
        /// <summary>
        /// Accumulations and frames both default to one, so an untouched setting acquires a single
        /// frame.
        /// </summary>
        public int NumberOfAccumulations = 1;
        public bool AccumulationsInBackground = false;
        public bool AccumulationsCalcAverage = false;
        public int NumberOfFrames = 1;
        /// <summary>
        /// The delay between frames is read in NumberOfFramesDelayUnit, in the same way the
        /// exposure time uses its own unit.
        /// </summary>
        public double NumberOfFramesDelay = 0;
        public TimeUnit NumberOfFramesDelayUnit = TimeUnit.millisecond;

        public double TemperatureSetPoint = 0.0;
        /// <summary>
        /// Stored separately from the set point, so the last measured temperature persists
        /// alongside the requested one.
        /// </summary>
        public double TemperatureLastValue = 0.0;
        public int CoolingFanModeIndex = 0;

        public bool CorrectBias = false;
        public int BiasValue = 0;
        
       

        public int SelectedVerticalShiftRateIndex = 0;
        /// <summary>
        /// The masked top row defaults to 1 while the masked height defaults to 0.
        /// </summary>
        public int SensorCustomMaskedTop = 1;
        public int SensorCustomMaskedHeight = 0;
        public bool SensorUseCroppedMode = false;
    }

    [Serializable]
    public class SettingsTiming
    {
        public int SelectedTriggerModeIndex = 0;
        /// <summary>
        /// Unlike the other selection indices, the shutter control starts at position 1, not 0.
        /// </summary>
        public int SelectedShutterControlIndex = 1;
    }

    [Serializable]
    public class SettingsADC
    {
        public int SelectedReadoutIndex = 0;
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
        /// By default the whole chip is used in FullSensor mode, and ROIs stays null until regions
        /// are defined.
        /// </summary>
        public bool UseFullChip = true;
        public eAcquisitionMode AcquisitionMode = eAcquisitionMode.FullvsPartial;

        public bool UseSoftwareBinning = false;
        public RegionDefinition[] ROIs = null;


        public RegionOfInterestMode Mode = RegionOfInterestMode.FullSensor;

        /// <summary>
        /// A bin factor of 1 on both axes leaves pixels unbinned.
        /// </summary>
        public int FullSensorBinX = 1;
        public int FullSensorBinY = 1;

        public int RowsBinnedCenterHeight = 1;

    }


    [Serializable]
    public class SettingsGating
    {
        public int GateModeIndex = 0;
        public int MCPGain = 0;
        public int InsertionDelayIndex = 0;
        public bool MCPGatingEnabled = false;


        /// <summary>
        /// The units in which the delays and widths below are shown; the integers themselves are in picoseconds.
        /// </summary>
        public int DDGDelayUnitIndex = 0;
        public int DDGWidthUnitIndex = 0;

        public bool DDGGaterEnabled = false;
        /// <summary>
        /// Because these are Int32 picosecond values, the largest delay or width they can hold is
        /// 2,147,483,647 ps, about 2.15 ms.
        /// </summary>
        public int DDGGaterDelay = 0;
        public int DDGGaterWidth = 0;
        public bool DDGGaterStepEnabled = false;

        public bool DDGOutputAEnabled = false;
        public int DDGOutputADelay = 0;
        public int DDGOutputAWidth = 0;
        public int DDGOutputAPolarityIndex = 0;
        public bool DDGOutputAStepEnabled = false;

        public bool DDGOutputBEnabled = false;
        public int DDGOutputBDelay = 0;
        public int DDGOutputBWidth = 0;
        public int DDGOutputBPolarityIndex = 0;
        public bool DDGOutputBStepEnabled = false;

        public bool DDGOutputCEnabled = false;
        public int DDGOutputCDelay = 0;
        public int DDGOutputCWidth = 0;
        public int DDGOutputCPolarityIndex = 0;
        public bool DDGOutputCStepEnabled = false;

        public bool OpticalGateWidthEnabled = false;

        public int DDGStepDelayModeIndex = 0;
        /// <summary>
        /// The constant step is a double with its own unit index, unlike the integer picosecond
        /// delays and widths above. Every step mode keeps its own coefficient pair here, so all the
        /// sets persist whichever mode index is selected.
        /// </summary>
        public double DDGStepDelayConstant = 0;
        public int DDGStepDelayConstantUnitIndex = 0;
        public double DDGStepDelayExpCoefficientA = 0;
        public double DDGStepDelayExpCoefficientB = 0;
        public double DDGStepDelayLogCoefficientA = 0;
        public double DDGStepDelayLogCoefficientB = 0;

        public int DDGStepWidthModeIndex = 0;
        public double DDGStepWidthConstant = 0;
        public int DDGStepWidthConstantUnitIndex = 0;
        public double DDGStepWidthExpCoefficientA = 0;
        public double DDGStepWidthExpCoefficientB = 0;
        public double DDGStepWidthLogCoefficientA = 0;
        public double DDGStepWidthLogCoefficientB = 0;

        public bool IntegrateOnChip = false;
    }
}
