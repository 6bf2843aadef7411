/*
 * Holds the settings data for four polarization measurements: a scan of one selected device over a
 * From/To/Step range, a combined polarizer and analyzer scan with offsets, crossed/parallel
 * presets, and optical activity. Settings groups one instance of each. All members are public
 * fields with defaults and no logic, so any checking falls to the code that reads them.
 */
using System.Collections.Generic;

namespace PeldaRa.PlugIns.Acquisition.Polarization
{
    public class Settings
    {
        /// <summary>
        /// Each section is created here, so a new Settings never has a null section.
        /// </summary>
        public SettingsScanning Scanning = new SettingsScanning();
        public SettingsScanningPolAna ScanningPolAna = new SettingsScanningPolAna();
        public SettingsXII XII = new SettingsXII();
        public SettingsOpticalActivity OpticalActivity = new SettingsOpticalActivity();
    }

    public class SettingsScanning
    {
        public string Identifier = "Polarization_Scanning";
        public string Filename = "";
        public int SelectedHardwareIndex = 0;
        public bool MoveHomeAfterExperiment = false;
        /// <summary>
        /// Range bounds and step all default to zero and are not checked here.
        /// </summary>
        public double From = 0;
        public double To = 0;
        public double Step = 0;
    }

    public class SettingsScanningPolAna
    {
        public string Identifier = "Polarization_ScanningPolAna";
        public string Filename = "";
        public int SelectedPolarizerIndex = 0;
        public int SelectedAnalyzerIndex = 0;
        public bool MoveHomeAfterExperiment = false;
        public double From = 0;
        public double To = 0;
        public double Step = 0;
        public double PolarizerOffset = 0;
        public double AnalyzerOffset = 0;
        public bool UseHalfPositionForPolarizer = false;
    }

    /// <summary>
    /// Crossed/parallel measurement: one polarizer/analyzer preset per grating combination and laser.
    /// </summary>
    public class SettingsXII
    {
        public string Filename = "";
        /// <summary>
        /// Starts empty, so there are no presets until entries are added.
        /// </summary>
        public List<XIIDefinition> XIIDefinitions = new List<XIIDefinition>();
    }

    public class XIIDefinition
    {
        /// <summary>
        /// Nothing here stops two entries from sharing the same grating and laser pair.
        /// </summary>
        public string GratingCombination = "";
        public string LaserName = "";
        public double PolarizerValue = 0;
        public double AnalyzerValueCrossed = 0;
        public double AnalyzerValueParallel = 0;
    }

    public class SettingsOpticalActivity
    {
        public string Filename = "";
        public int SelectedAnalyzerIndex = 0;
        public int SelectedLinearStageIndex = 0;
        public int CalculationModeIndex = 0;
        public double AnalyzerValueLeft = 0;
        public double AnalyzerValueRight = 0;
        public bool CalcSubtractBaseline = false;
        public bool CalcNormalizeSpectra = false;
        public bool AnalyzerHomeWhenFinsihed = false;
        public bool LinearMoveOutWhenFinsihed = false;
    }
}
