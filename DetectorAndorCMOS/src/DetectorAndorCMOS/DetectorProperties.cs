/*
 * Describes what a connected camera reports about itself: its serial number, chip geometry,
 * readout modes, feature descriptors for exposure, temperature, triggering, gating and
 * delay-generator outputs, and a list of pixel defects. Every class here is marked Serializable
 * and exposes public fields, so instances carry plain data between the code that reads the camera
 * and the code that stores or shows it. Chip.GetUsedSize derives the usable sensor area from the
 * full size and the skipped columns.
 */
using System;

using System.Windows;
using System.Xml.Serialization;


namespace DetectorAndorCMOS
{
    /// <summary>
    /// Typical camera properties
    /// </summary>
    [Serializable]
    public class DetectorProperties
    {
        public string Serialnumber = "";
        public Chip ChipInfo = new Chip();
        
        /// <summary>
        /// Stays null until readout modes are filled in, so callers must check for null before
        /// enumerating.
        /// </summary>
        public EnumerationObject[] ADC_ReadoutModes = null;



        public FeatureFloat FeatureExposureTime = new FeatureFloat();

        public FeatureFloat FeatureFrameRate = new FeatureFloat();

        public FeatureFloat FeatureSensorTemperature = new FeatureFloat();

        public FeatureEnumerated TriggerModes = new FeatureEnumerated();

        public FeatureEnumerated FeatureSimplePreAmpGainControl = new FeatureEnumerated();

        public FeatureEnumerated FeaturePixelReadoutRate = new FeatureEnumerated();

        public FeatureEnumerated FeatureFanSpeed = new FeatureEnumerated();

        public FeatureEnumerated FeatureShutterMode = new FeatureEnumerated();

        public FeatureEnumerated FeatureGateMode = new FeatureEnumerated();
        
        public FeatureInt FeatureMCPGain = new FeatureInt(); 
        
        public FeatureEnumerated FeatureInsertionDelay = new FeatureEnumerated();
        
        public FeatureBool FeatureIntelligateDelay = new FeatureBool();
        
        public FeatureEnumerated FeatureDDGOutputPolarity = new FeatureEnumerated();
        
        public FeatureEnumerated FeatureDDGOutputSelector = new FeatureEnumerated();
        
        public FeatureInt FeatureDDGOutputWidth = new FeatureInt();
        
        public FeatureInt FeatureDDGStepCount = new FeatureInt();

        /// <summary>
        /// Null means no defect list has been set, which is not the same as an empty array.
        /// </summary>
        public PixelDefect[] PixelDefects = null;
    }

    [Serializable]
    public class Chip
    {
        public Size Size;

        public Skip Skip;
        
        public Size PixelSize;

        /// <summary>
        /// Subtracts the left and right skipped columns from the width and keeps the full height.
        /// For example, a width of 2560 with Skip.Left 8 and Skip.Right 8 gives 2552 minus 8, which
        /// is 2544. The System.Windows.Size constructor throws ArgumentException when the resulting
        /// width is negative.
        /// </summary>
        public Size GetUsedSize()
        {
            return new Size(Size.Width - Skip.Left - Skip.Right, Size.Height);
        }

        public string Name = "";
    }

    [Serializable]
    public class AD_Channel
    {
        public int BitDepth = 0;
        public int GainMax = 0;
        public float HSSpeed = 0;
        public string ReadoutRate;

        public int[] BIASValues = null;
    }

    [Serializable]
    public class PixelDefect
    {
        public PixelDefectType type = PixelDefectType.pixel;
        public Point position = new Point();
    }
}
