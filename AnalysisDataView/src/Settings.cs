/*
 * Defines the settings tree that Global creates, loads from XML and saves back. It has one root
 * with a nested object per analysis. The public fields' initial values serve as defaults whenever
 * no settings file has been loaded.
 */
namespace Analysis.DataView
{
    public class Settings
    {
        public SettingsIntegral Integral = new SettingsIntegral();
        public SettingsPeakshift Peakshift = new SettingsPeakshift();
        public SettingsParabolic Parabolic = new SettingsParabolic();
        public SettingsFormular Formular = new SettingsFormular();
        public SettingsRatio Ratio = new SettingsRatio();
    }

    public class SettingsIntegral
    {
        public int integral = 0;
        public bool UseRelativePixelPosition = false;
        public int RelativePixelPosition = 0;
        public SelectionModes SelectionMode = SelectionModes.freeway;
        public enum SelectionModes { freeway, constrain }
        public int PixelPositionRed = 0;
        public int PixelPositionGreen = 0;
        public int PixelPositionBlue = 0;
        public int PixelPositionGray = 0;
        public bool IsRedEnabled = false;
        public bool IsGreenEnabled = false;
        public bool IsBlueEnabled = false;
        public bool IsGrayEnabled = false;
    }

    public class SettingsPeakshift
    {
        public int modeIndex = 0;
        public bool UseReference = false;
        public double ReferencePosition = 0;
        public bool UseIntegralThreshold = false;
        public int IntegralThreshold = 10;
    }

    public class SettingsParabolic
    {
        /// <summary>
        /// 0 returns the shift against the nominal position; any other index returns the absolute
        /// peak position.
        /// </summary>
        public int modeIndex = 0;
        public bool UseReference = false;
        public double ReferencePosition = 0;
        public bool UseIntegralThreshold = false;
        /// <summary>
        /// Compared directly with the frame value at a point; points at or below it become NaN when
        /// UseIntegralThreshold is set.
        /// </summary>
        public int IntegralThreshold = 10;

        /// <summary>
        /// Half-width, in pixels, of the search window around xPos.
        /// </summary>
        public int CalcRange = 20;
        /// <summary>
        /// Length of the moving average; 0 returns the raw maximum without a parabola fit.
        /// </summary>
        public int CalcIntegral = 3;
        /// <summary>
        /// Minimum ratio of the peak to the lowest value in the window for a peak to count.
        /// </summary>
        public double CalcThreshold = 1.2;
    }

    public class SettingsFormular
    {
        /// <summary>
        /// The default "val" returns each point's value unchanged.
        /// </summary>
        public string formular = "val";
    }

    public class SettingsRatio
    {
        public double Pos1 = 0, Pos2 = 0;
        public bool searchEnabled = false;
        public int searchRange = 1;
    }
}
