/*
 * Holds the Syvator detector's options as public fields whose defaults form a usable
 * configuration. The settings panel copies these fields into its controls in Init and back in
 * SaveSettings. Nested types group gamma correction, flat-field and exposure bounds, and Binning
 * describes one selectable binning mode together with its display text.
 */
using System.Collections.Generic;
using PeldaRa.Hardware.Detector;

namespace DetectorSyvator
{
    /// <summary>
    /// Settings of the Syvator detector, saved as XML per camera.
    /// </summary>
    public class DetectorSettings : SettingsBase
    {
        /// <summary>Index into the camera's binning list; -1 until one is chosen.</summary>
        public int BinningIndex = -1;
        /// <summary>
        /// The panel uses MinValue and MaxValue only as slider bounds and writes back only Value,
        /// so it never changes this 0 to 1000 range.
        /// </summary>
        public Param ExposureTime = new Param() { MinValue = 0.0, MaxValue = 1000.0, Value = 20.0 };
        public bool UseAutomaticExposureTime = false;
        /// <summary>
        /// Position in GainList; the panel stores a missing selection as 0.
        /// </summary>
        public int GainIndex = 0;
        public List<float> GainList = new List<float>();
        public bool RotateImageLeft = false;
        public bool RotateImageRight = false;
        public bool FlipHorizontal = false;
        public bool FlipVertical = false;
        public bool Grayscale = false;
        /// <summary>Measures the white balance once on the next frame, then clears itself.</summary>
        public bool UseWhiteBalance = false;
        public SettingsGammaCorrection GammaCorrection = new SettingsGammaCorrection();
        public SettingsFlatfield Flatfield = new SettingsFlatfield();
    }

    public class Binning
    {
        /// <summary>
        /// With Type "Binning" and a 1024 by 768 size, the "#0" format gives "Binning (1024 x
        /// 768)", and fractional sizes are rounded to whole numbers.
        /// </summary>
        public string Text { get { return Type + " (" + Size.Width.ToString("#0") + " x " + Size.Height.ToString("#0") + ")"; } }
        public System.Windows.Size Size = new System.Windows.Size();
        public int Index = 0;
        public string Type = "";
    }

    public class SettingsGammaCorrection
    {
        public bool isEnabled = false;
        public bool useSeperateColors = false;
        public double Value = 1.0;
        public double ValueRed = 1.0;
        public double ValueGreen = 1.0;
        public double ValueBlue = 1.0;
    }

    public class SettingsFlatfield
    {
        public bool isEnabled = false;
        public string Filename = "";
        public int SmoothingRadius = 5;
        public int SmoothingIterations = 5;
    }

    public class Param
    {
        public double MinValue;
        public double MaxValue;
        public double Value;
    }
}
