using System;

using PeldaRa.Controls.Editors;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library.Tools;

namespace DetectorZenvaLia.Settings
{
    /// <summary>
    /// Settings of one SPC card: exposure, SPC module and DCC detector controller; the settings
    /// panels edit them, the detector sends them to the hardware. Stored as a JSON file.
    /// </summary>
    public class DetectorSettings : SettingsBase
    {
        public GeneralSettings General = new GeneralSettings();
        public SPC_Settings SPC = new SPC_Settings();
        public DCC_Settings DCC = new DCC_Settings();

        /// <summary>Null when the file is missing or unreadable.</summary>
        public static DetectorSettings LoadFromFile(string filename)
        {
            try
            {
                return System.IO.File.Exists(filename) ? JsonHelpers.CreateFromJsonFile<DetectorSettings>(filename) : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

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

    public class GeneralSettings
    {
        public double ExposureTimeMilliseconds = 1000.0;
        public TimeUnit ExposureTimeUnit = TimeUnit.millisecond;
    }
}
