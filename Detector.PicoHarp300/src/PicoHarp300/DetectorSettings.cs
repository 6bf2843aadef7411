/*
 * Holds one detector's acquisition and input settings as public fields with their defaults, plus a
 * nested T2ModeSettings object created inline, so a new DetectorSettings starts with it non-null.
 */
using PeldaRa.Controls.Editors;
using PeldaRa.Hardware.Detector;

namespace Detector.PicoHarp300
{
    public class DetectorSettings : SettingsBase
    {
        public string Info = "0.0.0.0";

        public int ModeIndex = 0;

        public double ExposureTimeMilliseconds = 0;

        public TimeUnit ExposureTimeUnit = TimeUnit.millisecond;

        public int NumberOfAccumulations = 1;

        public bool AccumulationsInBackground = false;

        public bool AccumulationsCalcAverage = false;

        public int NumberOfFrames = 1;

        public bool FramesInBackground = false;

        public double NumberOfFramesDelay = 0;

        public TimeUnit NumberOfFramesDelayUnit = TimeUnit.millisecond;

        public int DetecorModeIndex = 0;

        public bool UseLowRes = false;

        public int CH0ZeroCross = 0;

        public int CH0Discriminator = 0;

        public int CH0DividerIndex = 0;

        public int CH0Offset = 0;

        public int CH1ZeroCross = 0;

        public int CH1Discriminator = 0;

        public int AcqResolutionIndex = 0;

        /// <summary>
        /// Starts at 4 picoseconds beside AcqResolutionIndex 0; nothing here links the two, so
        /// changing one does not update the other.
        /// </summary>
        public int AcqResolutionInPS = 4;

        public int AcqOffset = 0;

        public int AcqStopAt = 65535;

        public bool AcqStopOnOverflow = false;

        public T2ModeSettings T2ModeSettings = new T2ModeSettings();
    }

    public class T2ModeSettings
    {
        public int ActiveChannelIndex = 0;

        /// <summary>
        /// Defaults to true, unlike every boolean field of DetectorSettings, which all start false.
        /// </summary>
        public bool ReduceDataTo1Period = true;
    }

}
