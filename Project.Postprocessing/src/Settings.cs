/*
 * Holds one nested settings object per post-processing dialog as public fields with initial
 * values. Global.LoadSettings fills a Settings from the XML file beside the plug-in and keeps a
 * fresh instance with these initial values when that file is missing or unreadable.
 * Global.SaveSettings writes the whole object back to the same file.
 */
namespace Project
{
    /// <summary>
    /// The last values of the post-processing dialogs; the defaults are the processings' own parameter defaults.
    /// </summary>
    public class Settings
    {
        public SettingsArithmetic Arithmetic = new SettingsArithmetic();
        public SettingsArithmeticFile ArithmeticFile = new SettingsArithmeticFile();
        public SettingsBackgroundSubtraction BackgroundSubtraction = new SettingsBackgroundSubtraction();
        public SettingsConvolution Convolution = new SettingsConvolution();
        /// <summary>
        /// This field has the same name as its type, unlike its four siblings.
        /// </summary>
        public SettingsNormalizeByFile SettingsNormalizeByFile = new SettingsNormalizeByFile();
    }

    public class SettingsArithmetic
    {
        public bool UseFormular = false;
        public string Function = "+";
        public double Value = 1.0;
        public string Formular = "";
    }

    public class SettingsArithmeticFile
    {
        public bool UseFormular = false;
        public string Filename = "";
        public bool FitSize = false;
        public string Function = "+";
        public string Formular = "";
    }

    public class SettingsBackgroundSubtraction
    {
        public int Radius = 5;
        public bool UseSmoothing = true;
        public int SmoothingRadius = 5;
        public int SmoothingIterations = 1;
        public bool CalcBackgroundOnly = false;
    }

    public class SettingsConvolution
    {
        /// <summary>The 3x3 kernel row by row; null until one is saved.</summary>
        public double[] MatrixArray = null;
        public double Factor = 1.0;
        public int SelectedIndex = 0;
    }

    public class SettingsNormalizeByFile
    {
        /// <summary>
        /// Both names match the filename parameters of NormalizeByFile.Processing, which also
        /// default to an empty string.
        /// </summary>
        public string FilenameReference = "";
        public string FilenameCalibration = "";
    }
}
