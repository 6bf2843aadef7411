/*
 * Groups the CCD acquisition settings as public fields with defaults, one class each for scanning,
 * timed series and normalisation. Each group carries its own fixed Identifier value alongside its
 * file names and numeric options.
 */
using PeldaRa.Controls.Editors;

namespace PeldaRa.PlugIns.Acquisition.CCD
{
    public class Settings
    {
        /// <summary>
        /// All three groups are created together with the Settings object, so none starts out null.
        /// </summary>
        public SettingsScanning Scanning = new SettingsScanning();
        public SettingsIVT IVT = new SettingsIVT();
        public SettingsNormalize Normalize = new SettingsNormalize();
    }

    public class SettingsScanning
    {
        public string Identifier = "CCD_Scanning";
        public string Filename = "";
        public ScanningMode Mode = ScanningMode.StepByStep;
        public double From = 0;
        public double To = 0;
        public double Step = 0.1;
        public double Speed = 0;
        public int Integral = 0;
        public string FromString = "";
        public new string ToString = "";
    }

    public class SettingsIVT
    {
        public string Identifier = "CCD_IVT";
        public string Filename = "";
        /// <summary>
        /// The exposure starts at 1000 with a millisecond unit, which is one second, and the delay
        /// starts at zero with a millisecond unit.
        /// </summary>
        public double ExposureTimeInMilliSeconds = 1000;
        public TimeUnit ExposureTimeUnit = TimeUnit.millisecond;
        public double DelayInMilliSeconds = 0;
        public TimeUnit DelayTimeUnit = TimeUnit.millisecond;
        public double TotalTimeInMilliSeconds = 0;
        /// <summary>
        /// A new series defaults to a single frame, with autofocus off.
        /// </summary>
        public int NoOfFrames = 1;
        public bool IsAutofocusEnabled = false;
        public string ExposureTimeString = "";
        public string DelayTimeString = "";
        public string TotalTimeString = "";
    }

    public class SettingsNormalize
    {
        public string Identifier = "CCD_Normalize";
        public string Filename = "";
        public string CalibrationLampFilename = "";
        public string CalibrationLampReferenceFilename = "";
        public string RamanFilename = "";
    }
}
