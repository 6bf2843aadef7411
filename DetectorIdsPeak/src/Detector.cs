/*
 * Controls one camera through the IDS peak library, reading and writing GenICam features on the
 * remote device node map and pulling frames from the first data stream. Open must run first,
 * because it fills the device, node map and data stream fields that the feature properties read;
 * before that, properties that catch exceptions return their fallback values. SetupAcquisition
 * then writes the stored settings to the camera, allocates stream buffers and starts streaming.
 * AcquireImage, AcquireFrame and AcquireFrames each take one finished buffer through
 * GetActiveImageAsArray, while Abort stops and unlocks the camera and Close disposes the device.
 * Settings and properties are kept in files named after the assembly module and the detector name.
 */
using peak;
using peak.core;
using peak.core.nodes;
using std;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Imaging;
using PeldaRa.Document;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library;
using PeldaRa.Library.Math;
using PeldaRa.Library.Tools;


namespace DetectorIdsPeak
{
    public class Detector : DetectorBase
    {
        /// <summary>
        /// LoadSettings replaces this object with a deserialized one when a settings file exists,
        /// so code should read the field again after Open instead of keeping an earlier reference.
        /// </summary>
        internal DetectorSettings Settings = new DetectorSettings();
        /// <summary>
        /// Stays null until LoadProperties runs inside Open; SerialNumber returns an empty string
        /// while it is null.
        /// </summary>
        internal DetectorProperties Properties = null;

        /// <summary>
        /// Open dereferences this descriptor inside its try block, so a null descriptor makes Open
        /// return false.
        /// </summary>
        internal DeviceDescriptor deviceDescriptor = null;
        internal peak.core.Device device = null;
        internal int camIndex = -1;
        private DataStream dataStream;
        private NodeMap nodeMapRemoteDevice;
        private DataStreamDescriptorCollection dataStreams;

        /// <summary>
        /// Set by SetupAcquisition and read by the background and flat-field loaders to decide
        /// whether the first frame of the loaded document is flipped vertically.
        /// </summary>
        private bool _flipVertical = false;

        /// <summary>
        /// One bin per 8-bit luminance level, kept as a field and zeroed at the start of each use
        /// when automatic exposure is on.
        /// </summary>
        double[] histogram = new double[256];

        public Detector()
        {
            SettingsControl = new SettingsControl();

            // Registers the acquisition parameters with their defaults of 0 ms exposure, an empty
            // region list, RGB color and one frame; SetupAcquisition later replaces the region
            // list with one sized to the sensor.
            AddParameter(eParameters.ExposureTimeMilliseconds, "Exposure Time in Milliseconds", 0d);
            AddParameter(eParameters.ExposureRegionOfInterests, "Region of Interests", new List<PeldaRa.Hardware.Detector.RegionDefinition>());
            AddParameter(eParameters.DataColorMode, "Color Mode", PeldaRa.Document.ColorMode.Color_RGB);
            AddParameter(eParameters.ExposureNoOfFrames, "No Of Frames", 1);
        }

        public override eDetectorType DetectorType
        {
            get => eDetectorType.CCD_Spectroscopy;
        }

        public override SettingsBase SettingsBase
        {
            get => Settings;
        }

        public override string SerialNumber
        {
            get
            {
                // Reports an empty string until Properties are loaded; the setter ignores
                // assignments because the value always comes from Properties.
                if (Properties == null) return "";
                else return Properties.SerialNumber;
            }
            set { }
        }

        #region sensor
        public int SensorWidth
        {
            get
            {
                try
                {
                    // The 64-bit node value is narrowed to int. Any failure yields 0, including a
                    // call before Open, where the null node map throws a NullReferenceException
                    // that the catch absorbs.
                    Int64 value = nodeMapRemoteDevice.FindNode<IntegerNode>("SensorWidth").Value();
                    return (int)value;
                }
                catch (Exception)
                {
                    return 0;
                }
            }
        }

        public int SensorHeight
        {
            get
            {
                try
                {
                    // Follows the same rule as SensorWidth and returns 0 on any failure.
                    Int64 value = nodeMapRemoteDevice.FindNode<IntegerNode>("SensorHeight").Value();
                    return (int)value;
                }
                catch (Exception)
                {
                    return 0;
                }
            }
        }

        #endregion


        #region binning

        public bool IsBinningAvailable
        {
            // Hardware binning counts as present only when the node map has a BinningSelector.
            // This check has no try of its own and throws before Open, but the binning properties
            // only call it inside their try blocks.
            get => (nodeMapRemoteDevice.HasNode("BinningSelector"));
        }

        public int BinningHorizontal
        {
            set
            {
                try
                {
                    if (IsBinningAvailable)
                    {
                        // Region0 is selected before each access because BinningHorizontal and
                        // BinningVertical are selector-dependent features, so the node values
                        // belong to whichever region is current.
                        nodeMapRemoteDevice.FindNode<EnumerationNode>("BinningSelector").SetCurrentEntry("Region0");
                        nodeMapRemoteDevice.FindNode<IntegerNode>("BinningHorizontal").SetValue(value);
                    }
                    else
                    {
                        // Without hardware binning the factor is only stored in Settings.Binning.
                        // BinningVertical's setter writes the same field, so the last of the two
                        // writes wins.
                        Settings.Binning = value;
                    }
                }
                catch (Exception)
                {
                }
            }

            get
            {
                try
                {
                    if (IsBinningAvailable)
                    {
                        nodeMapRemoteDevice.FindNode<EnumerationNode>("BinningSelector").SetCurrentEntry("Region0");
                        Int64 value = nodeMapRemoteDevice.FindNode<IntegerNode>("BinningHorizontal").Value();
                        return (int)value;
                    }
                    // The software fallback reports the stored factor, while -1 marks any
                    // exception.
                    return Settings.Binning;
                }
                catch (Exception)
                {
                    return -1;
                }
            }
        }

        public int BinningHorizontalMinimum
        {
            get
            {
                try
                {
                    if (IsBinningAvailable)
                    {
                        nodeMapRemoteDevice.FindNode<EnumerationNode>("BinningSelector").SetCurrentEntry("Region0");
                        Int64 value = nodeMapRemoteDevice.FindNode<IntegerNode>("BinningHorizontal").Minimum();
                        return (int)value;
                    }
                    // Without a binning selector the reported range falls back to 1 through 8.
                    return 1;
                }
                catch (Exception)
                {
                    return -1;
                }
            }
        }

        public int BinningHorizontalMaximum
        {
            get
            {
                try
                {
                    if (IsBinningAvailable)
                    {
                        nodeMapRemoteDevice.FindNode<EnumerationNode>("BinningSelector").SetCurrentEntry("Region0");
                        Int64 value = nodeMapRemoteDevice.FindNode<IntegerNode>("BinningHorizontal").Maximum();
                        return (int)value;
                    }
                    return 8;
                }
                catch (Exception)
                {
                    return -1;
                }
            }
        }

        public int BinningVertical
        {
            set
            {
                try
                {
                    if (IsBinningAvailable)
                    {
                        nodeMapRemoteDevice.FindNode<EnumerationNode>("BinningSelector").SetCurrentEntry("Region0");
                        nodeMapRemoteDevice.FindNode<IntegerNode>("BinningVertical").SetValue(value);
                    }
                    else
                    {
                        // Shares Settings.Binning with the horizontal setter, so horizontal and
                        // vertical software binning cannot differ.
                        Settings.Binning = value;
                    }
                }
                catch (Exception)
                {
                }
            }

            get
            {
                try
                {
                    if (IsBinningAvailable)
                    {
                        nodeMapRemoteDevice.FindNode<EnumerationNode>("BinningSelector").SetCurrentEntry("Region0");
                        Int64 value = nodeMapRemoteDevice.FindNode<IntegerNode>("BinningVertical").Value();
                        return (int)value;
                    }
                    return Settings.Binning;
                }
                catch (Exception)
                {
                    return -1;
                }
            }
        }

        public int BinningVerticalMinimum
        {
            get
            {
                try
                {
                    if (IsBinningAvailable)
                    {
                        nodeMapRemoteDevice.FindNode<EnumerationNode>("BinningSelector").SetCurrentEntry("Region0");
                        Int64 value = nodeMapRemoteDevice.FindNode<IntegerNode>("BinningVertical").Minimum();
                        return (int)value;
                    }
                    return 1;
                }
                catch (Exception)
                {
                    return -1;
                }
            }
        }

        public int BinningVerticalMaximum
        {
            get
            {
                try
                {
                    if (IsBinningAvailable)
                    {
                        nodeMapRemoteDevice.FindNode<EnumerationNode>("BinningSelector").SetCurrentEntry("Region0");
                        Int64 value = nodeMapRemoteDevice.FindNode<IntegerNode>("BinningVertical").Maximum();
                        return (int)value;
                    }
                    return 8;
                }
                catch (Exception)
                {
                    return -1;
                }
            }
        }

        /// <summary>
        /// Maps a bit-mask mode to a factor by testing masks in a fixed order (3, 48, 12, 192, 768,
        /// 3072, 12288) and returning the factor of the first mask that matches. Zero and unmatched
        /// modes give 1. Because 48 is tested before 12, mode 60 (which has bits of both) gives 3
        /// rather than 4. Mode 2 gives 2 and mode 16 gives 3.
        /// </summary>
        internal int GetBinningFactor(int mode)
        {
            if (mode == 0)
                return 1;
            if ((mode & 3) != 0)
                return 2;
            if ((mode & 48) != 0)
                return 3;
            if ((mode & 12) != 0)
                return 4;
            if ((mode & 192) != 0)
                return 5;
            if ((mode & 768) != 0)
                return 6;
            if ((mode & 3072) != 0)
                return 8;
            if ((mode & 12288) != 0)
                return 16;

            return 1;
        }

        #endregion

        #region subsampling

        public bool IsSubsamplingAvailable
        {
            // Decimation serves as subsampling here and counts as present when the node map has a
            // DecimationSelector.
            get => (nodeMapRemoteDevice.HasNode("DecimationSelector"));
        }

        public int SubsamplingHorizontal
        {
            set
            {
                try
                {
                    // Unlike the binning setters, these have no software fallback: without
                    // decimation the value is dropped. AcquireFrame separately reduces the image
                    // in software from Settings.Subsampling.
                    if (IsSubsamplingAvailable)
                    {
                        nodeMapRemoteDevice.FindNode<EnumerationNode>("DecimationSelector").SetCurrentEntry("Region0");
                        nodeMapRemoteDevice.FindNode<IntegerNode>("DecimationHorizontal").SetValue(value);
                    }
                }
                catch (Exception)
                {
                }
            }

            get
            {
                try
                {
                    if (IsSubsamplingAvailable)
                    {
                        nodeMapRemoteDevice.FindNode<EnumerationNode>("DecimationSelector").SetCurrentEntry("Region0");
                        Int64 value = nodeMapRemoteDevice.FindNode<IntegerNode>("DecimationHorizontal").Value();
                        return (int)value;
                    }
                    // Without decimation the horizontal getter reports Settings.Subsampling.
                    return Settings.Subsampling;
                }
                catch (Exception)
                {
                    return -1;
                }
            }
        }

        public int SubsamplingHorizontalMinimum
        {
            get
            {
                try
                {
                    if (IsSubsamplingAvailable)
                    {
                        nodeMapRemoteDevice.FindNode<EnumerationNode>("DecimationSelector").SetCurrentEntry("Region0");
                        Int64 value = nodeMapRemoteDevice.FindNode<IntegerNode>("DecimationHorizontal").Minimum();
                        return (int)value;
                    }
                    return 1;
                }
                catch (Exception)
                {
                    return -1;
                }
            }
        }

        public int SubsamplingHorizontalMaximum
        {
            get
            {
                try
                {
                    if (IsSubsamplingAvailable)
                    {
                        nodeMapRemoteDevice.FindNode<EnumerationNode>("DecimationSelector").SetCurrentEntry("Region0");
                        Int64 value = nodeMapRemoteDevice.FindNode<IntegerNode>("DecimationHorizontal").Maximum();
                        return (int)value;
                    }
                    return 8;
                }
                catch (Exception)
                {
                    return -1;
                }
            }
        }

        public int SubsamplingVertical
        {
            set
            {
                try
                {
                    if (IsSubsamplingAvailable)
                    {
                        nodeMapRemoteDevice.FindNode<EnumerationNode>("DecimationSelector").SetCurrentEntry("Region0");
                        nodeMapRemoteDevice.FindNode<IntegerNode>("DecimationVertical").SetValue(value);
                    }
                }
                catch (Exception)
                {
                }
            }

            get
            {
                try
                {
                    if (IsSubsamplingAvailable)
                    {
                        nodeMapRemoteDevice.FindNode<EnumerationNode>("DecimationSelector").SetCurrentEntry("Region0");
                        Int64 value = nodeMapRemoteDevice.FindNode<IntegerNode>("DecimationVertical").Value();
                        return (int)value;
                    }
                    // Without decimation the vertical getter reports 1, whatever
                    // Settings.Subsampling holds.
                    return 1;
                }
                catch (Exception)
                {
                    return -1;
                }
            }
        }

        public int SubsamplingVerticalMinimum
        {
            get
            {
                try
                {
                    if (IsSubsamplingAvailable)
                    {
                        nodeMapRemoteDevice.FindNode<EnumerationNode>("DecimationSelector").SetCurrentEntry("Region0");
                        Int64 value = nodeMapRemoteDevice.FindNode<IntegerNode>("DecimationVertical").Minimum();
                        return (int)value;
                    }
                    return 1;
                }
                catch (Exception)
                {
                    return -1;
                }
            }
        }

        public int SubsamplingVerticalMaximum
        {
            get
            {
                try
                {
                    if (IsSubsamplingAvailable)
                    {
                        nodeMapRemoteDevice.FindNode<EnumerationNode>("DecimationSelector").SetCurrentEntry("Region0");
                        Int64 value = nodeMapRemoteDevice.FindNode<IntegerNode>("DecimationVertical").Maximum();
                        return (int)value;
                    }
                    // Without a decimation selector the reported range falls back to 1 through 8.
                    return 8;
                }
                catch (Exception)
                {
                    return -1;
                }
            }
        }

        #endregion

        #region exposure

        public double ExposureTime
        {
            get
            {
                try
                {
                    // The node holds microseconds, as the GenICam standard feature does, and this
                    // property works in milliseconds. A node value of 20000 reads as 20, and
                    // setting 15 writes 15000. A failed read gives NaN, and a failed write is
                    // ignored without notice.
                    double value = nodeMapRemoteDevice.FindNode<FloatNode>("ExposureTime").Value();
                    return value / 1000.0;
                }
                catch (Exception)
                {
                    return double.NaN;
                }
            }

            set
            {
                try
                {
                    nodeMapRemoteDevice.FindNode<FloatNode>("ExposureTime").SetValue(value * 1000.0);
                }
                catch (Exception)
                {
                }
            }
        }

        public double ExposureTimeMinimum
        {
            get
            {
                try
                {
                    double value = nodeMapRemoteDevice.FindNode<FloatNode>("ExposureTime").Minimum();
                    return value / 1000.0;
                }
                catch (Exception)
                {
                    return double.NaN;
                }
            }
        }

        public double ExposureTimeMaximum
        {
            get
            {
                try
                {
                    double value = nodeMapRemoteDevice.FindNode<FloatNode>("ExposureTime").Maximum();
                    return value / 1000.0;
                }
                catch (Exception)
                {
                    return double.NaN;
                }
            }
        }

        public double ExposureTimeIncrement
        {
            get
            {
                try
                {
                    // The step is scaled to milliseconds in the same way. When the node has no
                    // constant increment, 1.0 ms is reported as the step.
                    if (nodeMapRemoteDevice.FindNode<FloatNode>("ExposureTime").HasConstantIncrement())
                    {
                        double value = nodeMapRemoteDevice.FindNode<FloatNode>("ExposureTime").Increment();
                        return value/1000.0;
                    }
                    return 1.0;
                }
                catch (Exception)
                {
                    return double.NaN;
                }
            }
        }

        #endregion

        #region gain

        /// <summary>
        /// Collects the symbolic names of GainSelector entries, skipping any whose access status is
        /// NotAvailable or NotImplemented, so only entries the camera offers are returned. There is
        /// no try block, so a missing GainSelector node raises to the caller; SelectGainChannel
        /// catches that and returns false.
        /// </summary>
        public string[] GetGainSelectors()
        {
            EnumerationEntryNodeCollection entries = nodeMapRemoteDevice.FindNode<EnumerationNode>("GainSelector").Entries();

            List<string> _entries = new List<string>();
            for (int ii=0;ii<entries.Count();ii++)
            {
                if (entries[ii].AccessStatus() != NodeAccessStatus.NotAvailable && entries[ii].AccessStatus() != NodeAccessStatus.NotImplemented)
                {
                    _entries.Add(entries[ii].SymbolicValue());
                }
            }
            return _entries.ToArray();
        }

        /// <summary>
        /// Selects the entry for a channel. It prefers the prefixed name and falls back to the bare
        /// one: for Red it selects "DigitalRed" if listed, else "Red", else it returns false
        /// without touching the selector. Gain reads and writes that follow act on whatever entry
        /// is selected at that moment.
        /// </summary>
        bool SelectGainChannel(GainChannel channel)
        {
            try
            {
                string[] entries = GetGainSelectors();
                switch (channel)
                {
                    case GainChannel.All:
                        if (entries.Contains("AnalogAll"))
                            nodeMapRemoteDevice.FindNode<EnumerationNode>("GainSelector").SetCurrentEntry("AnalogAll");
                        else if (entries.Contains("All"))
                            nodeMapRemoteDevice.FindNode<EnumerationNode>("GainSelector").SetCurrentEntry("All");
                        else
                            return false;
                        break;
                    case GainChannel.Red:
                        if (entries.Contains("DigitalRed"))
                            nodeMapRemoteDevice.FindNode<EnumerationNode>("GainSelector").SetCurrentEntry("DigitalRed");
                        else if (entries.Contains("Red"))
                            nodeMapRemoteDevice.FindNode<EnumerationNode>("GainSelector").SetCurrentEntry("Red");
                        else
                            return false;
                        break;
                    case GainChannel.Green:
                        if (entries.Contains("DigitalGreen"))
                            nodeMapRemoteDevice.FindNode<EnumerationNode>("GainSelector").SetCurrentEntry("DigitalGreen");
                        else if (entries.Contains("Green"))
                            nodeMapRemoteDevice.FindNode<EnumerationNode>("GainSelector").SetCurrentEntry("Green");
                        else
                            return false;
                        break;
                    case GainChannel.Blue:
                        if (entries.Contains("DigitalBlue"))
                            nodeMapRemoteDevice.FindNode<EnumerationNode>("GainSelector").SetCurrentEntry("DigitalBlue");
                        else if (entries.Contains("Blue"))
                            nodeMapRemoteDevice.FindNode<EnumerationNode>("GainSelector").SetCurrentEntry("Blue");
                        else
                            return false;
                        break;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        public double Gain
        {
            set
            {
                try
                {
                    // The result of the selection is not checked, so when no matching entry exists
                    // the Gain node is written for the selector that was already current.
                    SelectGainChannel(GainChannel.All);
                    nodeMapRemoteDevice.FindNode<FloatNode>("Gain").SetValue(value);
                }
                catch (Exception)
                {
                }
            }

            get
            {
                try
                {
                    SelectGainChannel(GainChannel.All);
                    double value = nodeMapRemoteDevice.FindNode<FloatNode>("Gain").Value();
                    return value;
                }
                catch (Exception)
                {
                    return double.NaN;
                }
            }
        }

        public double GainMinimum
        {
            get
            {
                try
                {
                    SelectGainChannel(GainChannel.All);
                    double value = nodeMapRemoteDevice.FindNode<FloatNode>("Gain").Minimum();
                    return value;
                }
                catch (Exception)
                {
                    return double.NaN;
                }
            }
        }

        public double GainMaximum
        {
            get
            {
                try
                {
                    SelectGainChannel(GainChannel.All);
                    double value = nodeMapRemoteDevice.FindNode<FloatNode>("Gain").Maximum();
                    return value;
                }
                catch (Exception)
                {
                    return double.NaN;
                }
            }
        }

        public double GainIncrement
        {
            get
            {
                try
                {
                    SelectGainChannel(GainChannel.All);
                    // When the gain node has no constant increment, 0.01 is reported as the step.
                    if (nodeMapRemoteDevice.FindNode<FloatNode>("Gain").HasConstantIncrement())
                    {
                        double value = nodeMapRemoteDevice.FindNode<FloatNode>("Gain").Increment();
                        return value;
                    }
                    return 0.01;
                }
                catch (Exception)
                {
                    return double.NaN;
                }
            }
        }


        /// <summary>
        /// Reads each color channel in turn by selecting it and then reading Gain; the
        /// select-then-read order matters because the single Gain node reports the channel selected
        /// last. Any exception sets all three outputs to NaN, including values already read.
        /// </summary>
        public void GetDigitalGainValues(out double red, out double green, out double blue)
        {
            try
            {
                SelectGainChannel(GainChannel.Red);
                red = nodeMapRemoteDevice.FindNode<FloatNode>("Gain").Value();
                SelectGainChannel(GainChannel.Green);
                green = nodeMapRemoteDevice.FindNode<FloatNode>("Gain").Value();
                SelectGainChannel(GainChannel.Blue);
                blue = nodeMapRemoteDevice.FindNode<FloatNode>("Gain").Value();
            }
            catch (Exception)
            {
                red = green = blue = double.NaN;
            }
        }

        /// <summary>
        /// Writes in the same red, green, blue order. An exception stops at the failing channel,
        /// leaving earlier channels written and later ones unchanged.
        /// </summary>
        public void SetDigitalGainValues(double red, double green, double blue)
        {
            try
            {
                SelectGainChannel(GainChannel.Red);
                nodeMapRemoteDevice.FindNode<FloatNode>("Gain").SetValue(red);
                SelectGainChannel(GainChannel.Green);
                nodeMapRemoteDevice.FindNode<FloatNode>("Gain").SetValue(green);
                SelectGainChannel(GainChannel.Blue);
                nodeMapRemoteDevice.FindNode<FloatNode>("Gain").SetValue(blue);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The red channel's limits are reported as the limits for all digital gain channels.
        /// </summary>
        public double DigitalGainMinimumValue
        {
            get
            {
                try
                {
                    SelectGainChannel(GainChannel.Red);
                    return nodeMapRemoteDevice.FindNode<FloatNode>("Gain").Minimum();
                }
                catch (Exception)
                {
                    return double.NaN;
                }
            }
        }

        public double DigitalGainMaximumValue
        {
            get
            {
                try
                {
                    SelectGainChannel(GainChannel.Red);
                    return nodeMapRemoteDevice.FindNode<FloatNode>("Gain").Maximum();
                }
                catch (Exception)
                {
                    return double.NaN;
                }
            }
        }

        public double DigitalGainIncrementValue
        {
            get
            {
                try
                {
                    SelectGainChannel(GainChannel.Red);
                    if (nodeMapRemoteDevice.FindNode<FloatNode>("Gain").HasConstantIncrement())
                    {
                        double value = nodeMapRemoteDevice.FindNode<FloatNode>("Gain").Increment();
                        return value;
                    }
                    return 0.01;
                }
                catch (Exception)
                {
                    return double.NaN;
                }
            }
        }

        private WhiteBalanceMode _WhiteBalanceMode = WhiteBalanceMode.Off;
        public WhiteBalanceMode WhiteBalanceMode
        {
            get => _WhiteBalanceMode;
            set
            {
                try
                {
                    // The field is set before the device write, so it keeps the requested mode
                    // even if the write throws. The enum member name is used as the
                    // BalanceWhiteAuto entry name, so the names must match entries the camera
                    // offers.
                    _WhiteBalanceMode = value;
                    nodeMapRemoteDevice.FindNode<EnumerationNode>("BalanceWhiteAuto").SetCurrentEntry(value.ToString());
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Ends by setting red and blue gain to 2.0 and green to 1.0, selecting each channel before
        /// writing it. There is no try block, so a missing node or entry raises to the caller.
        /// </summary>
        public void WhiteBalanceReset()
        {
            SelectGainChannel(GainChannel.Red);
            double red = nodeMapRemoteDevice.FindNode<FloatNode>("Gain").Value();
            SelectGainChannel(GainChannel.Green);
            double green = nodeMapRemoteDevice.FindNode<FloatNode>("Gain").Value();
            SelectGainChannel(GainChannel.Blue);
            double blue = nodeMapRemoteDevice.FindNode<FloatNode>("Gain").Value();

            SelectGainChannel(GainChannel.Red);
            nodeMapRemoteDevice.FindNode<FloatNode>("Gain").SetValue(2.0);
            SelectGainChannel(GainChannel.Green);
            nodeMapRemoteDevice.FindNode<FloatNode>("Gain").SetValue(1.0);
            SelectGainChannel(GainChannel.Blue);
            nodeMapRemoteDevice.FindNode<FloatNode>("Gain").SetValue(2.0);
        }

        #endregion


        #region horizontal and vertical flip

        public bool HorizontalFlip
        {
            set
            {
                try
                {
                    // Writes the camera's ReverseX feature; failed writes are ignored, and a
                    // failed read reports false.
                    nodeMapRemoteDevice.FindNode<BooleanNode>("ReverseX").SetValue(value);
                }
                catch (Exception)
                {
                }
            }

            get
            {
                try
                {
                    bool value = nodeMapRemoteDevice.FindNode<BooleanNode>("ReverseX").Value();
                    return value;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        public bool VerticalFlip
        {
            set
            {
                try
                {
                    // Writes the camera's ReverseY feature, with the same failure handling as
                    // HorizontalFlip.
                    nodeMapRemoteDevice.FindNode<BooleanNode>("ReverseY").SetValue(value);
                }
                catch (Exception)
                {
                }
            }

            get
            {
                try
                {
                    bool value = nodeMapRemoteDevice.FindNode<BooleanNode>("ReverseY").Value();
                    return value;
                }
                catch (Exception)
                {
                    return false;
                }
            }
        }

        #endregion

        public override bool Open()
        {
            try
            {
                if (IsOpen) return true;

                // Opens with control access, then takes the first remote node map and the first
                // data stream. The explicit throws for an empty stream list or a null stream route
                // into the catch, which clears device and reports false.
                device = deviceDescriptor.OpenDevice(DeviceAccessType.Control);

                nodeMapRemoteDevice = device.RemoteDevice().NodeMaps()[0];

                dataStreams = device.DataStreams();

                if (!dataStreams.Any())
                    throw new Exception();

                dataStream = dataStreams[0].OpenDataStream();
                if (dataStream == null)
                    throw new Exception();

                // Properties load before settings. LoadSettings may replace the Settings object,
                // so the flat-field check below runs on the settings actually in use.
                LoadProperties();
                LoadSettings();

                // If either smoothing value is zero or negative, both are reset to 5; for example,
                // radius 3 with 0 iterations becomes radius 5 with 5 iterations.
                if (Settings.Flatfield.SmoothingRadius<=0 || Settings.Flatfield.SmoothingIterations <=0)
                {
                    Settings.Flatfield.SmoothingRadius = 5;
                    Settings.Flatfield.SmoothingIterations = 5;
                }

                IsOpen = true;
                return true;
            }
            catch (Exception)
            {
                device = null;
                IsOpen = false;
                return false;
            }
        }

        /// <summary>
        /// Disposes the device when one exists and marks the detector closed, returning true in
        /// every case. The data stream and node map fields keep their references.
        /// </summary>
        public override bool Close()
        {
            device?.Dispose();

            IsOpen = false;

            return true;
        }


        /// <summary>
        /// A properties file in the camera settings folder takes precedence over a readout. For
        /// example, module "DetectorIdsPeak.dll" and Name "Cam1" give
        /// "DetectorIdsPeak_Cam1.properties". Without that file the properties are read from the
        /// camera and saved, and the method returns false only when that readout yields null.
        /// </summary>
        internal bool LoadProperties()
        {
            Properties = DetectorProperties.ReadoutFromDetector(this);

            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            string filePath = Global.SettingsCamerasPath + assembly.ManifestModule.Name.Replace(".dll", "_" + Name + ".properties");
            if (System.IO.File.Exists(filePath))
            {
                Properties = DetectorProperties.LoadFromFile(filePath);
                return true;
            }
            else
            {
                Properties = DetectorProperties.ReadoutFromDetector(this);
                if (Properties != null)
                {
                    SaveProperties();
                    return true;
                }
                else
                    return false;
            }
        }

        internal void SaveProperties()
        {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            string filePath = Global.SettingsCamerasPath + assembly.ManifestModule.Name.Replace(".dll", "_" + Name + ".properties");
            Properties.SaveToFile(filePath);
        }

        /// <summary>
        /// Deserializes the XML file with the ".settings" suffix into a new Settings object. When
        /// no file exists it returns false and keeps the current object.
        /// </summary>
        public override bool LoadSettings()
        {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            string filePath = Global.SettingsCamerasPath + assembly.ManifestModule.Name.Replace(".dll", "_" + Name + ".settings");
            if (System.IO.File.Exists(filePath))
            {
                Settings = PeldaRa.Library.Tools.XmlSerializationHelper.Deserialize<DetectorSettings>(filePath);
                return true;
            }
            else
                return false;
        }

        public override void SaveSettings()
        {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            string filePath = Global.SettingsCamerasPath + assembly.ManifestModule.Name.Replace(".dll", "_" + Name + ".settings");
            // Writes to the same path that LoadSettings reads, so a save followed by a load
            // round-trips the current Settings.
            PeldaRa.Library.Tools.XmlSerializationHelper.Serialize(filePath, Settings);
        }


        #region flatfield
        /// <summary>
        /// Byte extremes of the loaded reference images, taken over the blue, green and red bytes
        /// together.
        /// </summary>
        double minValueFlatfield;
        double maxValueFlatfield;

        double minValueBackground;
        double maxValueBackground;

        /// <summary>
        /// Bgr24 pixel bytes of the resized reference images; null until loaded and after a failed
        /// load.
        /// </summary>
        private byte[] rgbValuesBackground = null;
        private byte[] rgbValuesFlatfield = null;

        internal int widthFlatfield = 0;
        internal int heightFlatfield = 0;

        internal int widthBackground = 0;
        internal int heightBackground = 0;


        /// <summary>
        /// Loads the first frame of the document named by Settings.Flatfield.Filename, flips it
        /// when _flipVertical is set, renders it over 0 to the frame's maximum value, resizes it
        /// and converts it to Bgr24. For 640 by 480 the stride is 1920 bytes and the buffer 921600
        /// bytes. The width and height fields are set before loading, so they keep the requested
        /// size even when the load fails and the buffer becomes null.
        /// </summary>
        private bool GetBackgroundData(double width, double height)
        {
            try
            {
                widthBackground = (int)width;
                heightBackground = (int)height;

                //we only use the first frame of the document
                Document document = PeldaRa.Document.Document.FromBinaryFile(Settings.Flatfield.Filename);

                if (_flipVertical)
                {
                    // The flip is applied to the frame before rendering, so the resized bytes
                    // already carry the same orientation that SetupAcquisition was asked for.
                    document.FirstFrame.FlipVertical();
                }

                var src = document.FirstFrame.ToBitmapSource(document.ColorMode, 0, document.FirstFrame.MaxValue);

                var temp = Bitmaps.Resize(src, width, height, false);

                temp = Bitmaps.ConvertPixelFormat(temp, System.Windows.Media.PixelFormats.Bgr24);

                int stride = temp.PixelWidth * 3;
                rgbValuesBackground = new byte[stride * temp.PixelHeight];
                temp.CopyPixels(rgbValuesBackground, stride, 0);

                // Min and Max run over every byte, so the extremes mix the three color channels.
                minValueBackground = rgbValuesBackground.Min();
                maxValueBackground = rgbValuesBackground.Max();

                return true;
            }
            catch (Exception)
            {
                rgbValuesBackground = null;
                return false;
            }
        }

        /// <summary>
        /// Follows the same steps as GetBackgroundData, filling the flat-field buffer, size and
        /// extremes instead.
        /// </summary>
        private bool GetFlatFieldData(double width, double height)
        {
            try
            {
                widthFlatfield = (int)width;
                heightFlatfield = (int)height;

                //we only use the first frame of the document
                Document document = Document.FromBinaryFile(Settings.Flatfield.Filename);

                if (_flipVertical)
                {
                    document.FirstFrame.FlipVertical();
                }

                var src = document.FirstFrame.ToBitmapSource(document.ColorMode, 0, document.FirstFrame.MaxValue);
                
                var temp = Bitmaps.Resize(src, width, height, false);

                temp = Bitmaps.ConvertPixelFormat(temp, System.Windows.Media.PixelFormats.Bgr24);

                int stride = temp.PixelWidth * 3;
                rgbValuesFlatfield = new byte[stride * temp.PixelHeight];
                temp.CopyPixels(rgbValuesFlatfield, stride, 0);

                minValueFlatfield = rgbValuesFlatfield.Min();
                maxValueFlatfield = rgbValuesFlatfield.Max();
                
                return true;
            }
            catch (Exception)
            {
                rgbValuesFlatfield = null;
                return false;
            }
        }

        #endregion

        public override bool SetupAcquisition()
        {
            // The parameterless override saves the settings first and does not flip.
            return SetupAcquisition(true);
        }

        public bool SetupAcquisition(bool saveSettingsFirst, bool flipVertical = false)
        {
            try
            {
                _flipVertical = flipVertical;

                bool bResult = true;
                if (saveSettingsFirst)
                    SaveSettings();

                // Starts from a region covering the whole sensor, e.g. 0 to 1935 by 0 to 1215 for
                // a 1936 by 1216 sensor, so later steps only shrink it.
                SetParameterValue(eParameters.ExposureRegionOfInterests, new List<PeldaRa.Hardware.Detector.RegionDefinition>() { new PeldaRa.Hardware.Detector.RegionDefinition(0, (ushort)(SensorWidth - 1), 1, 0, (ushort)(SensorHeight - 1), 1) }, true);


                // TLParamsLocked is set to 0 so binning, decimation and related features can be
                // written, and set back to 1 just before streaming starts.
                nodeMapRemoteDevice.FindNode<IntegerNode>("TLParamsLocked").SetValue(0);
                // Resetting binning to 1 overwrites Settings.Binning when the camera lacks
                // hardware binning, so the stored factor is saved before the reset and restored
                // after it.
                int storedBinning = Settings.Binning;
                BinningHorizontal = 1;
                BinningVertical = 1;
                Settings.Binning = storedBinning;
                SubsamplingHorizontal = 1;
                SubsamplingVertical = 1;

                // Exposure in milliseconds and gain come from the stored settings; the Gain setter
                // selects the all-channel entry before writing.
                ExposureTime = Settings.ExposureTime.Value;
                Gain = Settings.GainValue;

                // With binning 2 on a 1936 by 1216 sensor, the region becomes 0 to 967 by 0 to
                // 607. When both binning and subsampling exceed 1, the subsampling region is set
                // last and replaces this one.
                if (Settings.Binning > 1)
                {
                    BinningHorizontal = Settings.Binning;
                    BinningVertical = Settings.Binning;

                    SetParameterValue(eParameters.ExposureRegionOfInterests, new List<PeldaRa.Hardware.Detector.RegionDefinition>() { new PeldaRa.Hardware.Detector.RegionDefinition(0, (ushort)(SensorWidth/Settings.Binning - 1), 1, 0, (ushort)(SensorHeight / Settings.Binning - 1), 1) }, true);
                }
                if (Settings.Subsampling > 1)
                {
                    SubsamplingHorizontal = Settings.Subsampling;
                    SubsamplingVertical = Settings.Subsampling;

                    SetParameterValue(eParameters.ExposureRegionOfInterests, new List<PeldaRa.Hardware.Detector.RegionDefinition>() { new PeldaRa.Hardware.Detector.RegionDefinition(0, (ushort)(SensorWidth / Settings.Subsampling - 1), 1, 0, (ushort)(SensorHeight / Settings.Subsampling - 1), 1) }, true);
                }

                // The stored flip settings are applied as camera features here, separately from
                // the vertical flip of reference documents.
                HorizontalFlip = Settings.FlipHorizontal;
                VerticalFlip = Settings.FlipVertical;

                // Buffers left from an earlier run are flushed and revoked, so every announced
                // buffer is sized to the PayloadSize read after the new settings took effect.
                dataStream.Flush(DataStreamFlushMode.DiscardAll);

                // Clear all old buffers
                foreach (var buffer in dataStream.AnnouncedBuffers())
                {
                    dataStream.RevokeBuffer(buffer);
                }

                // Get payload size for correct buffer allocation
                var payloadSize = nodeMapRemoteDevice.FindNode<IntegerNode>("PayloadSize").Value();

                // Get minimum number of required buffers
                uint bufferAlignment = (uint)dataStream.NumBuffersAnnouncedMinRequired();

                // Alloc buffers
                for (var count = 0; count < (long)bufferAlignment; count++)
                {
                    // bufferAlignment holds the minimum buffer count the stream requires. Each
                    // buffer is allocated at payload size and queued at once so the stream can
                    // fill it.
                    var newBuffer = dataStream.AllocAndAnnounceBuffer((uint)payloadSize);
                    dataStream.QueueBuffer(newBuffer);
                }

                //  TLParamsLocked to 1: GenICam SFNC 2.0
                //      This feature is used to lock critical features
                //      that must not be modified during image acquisition.
                nodeMapRemoteDevice.FindNode<IntegerNode>("TLParamsLocked").SetValue(1);
                                    
                // The host stream starts before the camera's AcquisitionStart command, so queued
                // buffers are ready for the first frames. WaitUntilDone blocks until the command
                // completes.
                dataStream.StartAcquisition();

                nodeMapRemoteDevice.FindNode<CommandNode>("AcquisitionStart").Execute();
                nodeMapRemoteDevice.FindNode<CommandNode>("AcquisitionStart").WaitUntilDone();

                return bResult;
            }
            catch (Exception e)
            {
                // Any exception is reported through AddErrorMessage and returns false. Steps
                // already done, such as unlocking TLParamsLocked, are not reversed.
                AddErrorMessage(e.Message, "", true);
                return false;
            }
        }

        public override void Abort()
        {
            // Reverses SetupAcquisition: stops the camera, stops and flushes the stream, revokes
            // all buffers and unlocks TLParamsLocked so features can change again. It does nothing
            // before Open creates a stream, and it swallows every exception, so a partial stop
            // goes unreported.
            if (dataStream != null)
            {
                try
                {
                    nodeMapRemoteDevice.FindNode<CommandNode>("AcquisitionStop").Execute();
                    nodeMapRemoteDevice.FindNode<CommandNode>("AcquisitionStop").WaitUntilDone();
                    dataStream.StopAcquisition(AcquisitionStopMode.Default);
                    dataStream.Flush(DataStreamFlushMode.DiscardAll);

                    // Clear all old buffers
                    foreach (var buffer in dataStream.AnnouncedBuffers())
                    {
                        dataStream.RevokeBuffer(buffer);
                    }

                    nodeMapRemoteDevice.FindNode<IntegerNode>("TLParamsLocked").SetValue(0);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Held as fields between calls; each GetActiveImageAsArray call overwrites both.
        /// </summary>
        peak.core.Buffer buffer;
        peak.ipl.Image iplImg;

        /// <summary>
        /// Waits up to 5000 ms for a finished buffer, converts it to BGRa8 and copies it into a
        /// managed array, then, when automatic exposure is on, steps the exposure from the image
        /// histogram. The width and height returned are those of the converted image.
        /// </summary>
        public byte[] GetActiveImageAsArray(out int width, out int height)
        {
            if (SettingsControl!=null)
            {
                //this updates the white balance in byte image
                ((DetectorIdsPeak.SettingsControl)SettingsControl).UpdateWhiteBalance();
            }

            const ulong timeoutmillisec = 5000;

            // Get buffer from device's DataStream. Wait 5000 ms. The buffer is automatically locked until it is queued again.
            buffer = dataStream.WaitForFinishedBuffer(timeoutmillisec);

            var width1 = buffer.Width();
            var height1 = buffer.Height();

            // Create IDS peak IPL image for debayering and convert it to BGRa8 format
            iplImg = new peak.ipl.Image((peak.ipl.PixelFormatName)buffer.PixelFormat(), buffer.BasePtr(), buffer.Size(), width1, height1);
            // The first Image is built from the buffer's base pointer, so the buffer goes back to
            // the stream only after ConvertTo has produced the BGRa8 image.
            iplImg = iplImg.ConvertTo(peak.ipl.PixelFormatName.BGRa8);

            // Queue buffer so that it can be used again 
            dataStream.QueueBuffer(buffer);

            width = Convert.ToInt32(iplImg.Width());
            height = Convert.ToInt32(iplImg.Height());

            // The stride is the storage size of one row of BGRa8 pixels at four bytes each, e.g.
            // 5120 bytes for a 1280-pixel row, and the array holds height times that.
            var stride = Convert.ToInt32(iplImg.PixelFormat().CalculateStorageSizeOfPixels(iplImg.Width()));

            IntPtr imgDataPtr = iplImg.Data();

            byte[] ret = new byte[height * stride];
            Marshal.Copy(imgDataPtr, ret, 0, ret.Length);

            // After Marshal.Copy the managed array holds its own bytes, so the native image can be
            // disposed.
            iplImg.Dispose();

            if (Settings.UseAutomaticExposureTime)
            {
                for (int ii = 0; ii < histogram.Length; ii++) histogram[ii] = 0;

                // Each pass reads B, G and R through the body's three increments, and the loop's
                // own increment skips alpha, so jj advances four bytes per pixel.
                for (int jj = 0; jj < ret.Length; jj++)
                {
                    //bgra
                    int B = ret[jj++];
                    int G = ret[jj++];
                    int R = ret[jj++];

                    // Gray pixels keep their value, while others use weights 0.2989, 0.5870 and
                    // 0.1140. For example, R 200, G 100 and B 50 give 59.78 + 58.70 + 5.70 =
                    // 124.18, truncated to bin 124. For byte inputs the result stays within 0 to
                    // 255.
                    int color = (int)(B == G && B == R ? B : R * 0.2989 + G * 0.5870 + B * 0.1140);

                    if (color < 0)
                        color = 0;
                    if (color >= ret.Length)
                        color = ret.Length - 1;

                    histogram[color] += 1;
                }

                // The histogram is smoothed before the maximum is located, and Array.IndexOf
                // returns the first bin holding that maximum.
                double[] dd = VistaControl.Library.Arrays.SmoothingArray(histogram, 3, 10);
                int? peak = Array.IndexOf(dd, dd.Max());
                if (peak != null)
                {
                    // The smoothed peak moves exposure by 1 ms per frame: above 200 it drops,
                    // below 100 it rises, and from 100 to 200 it stays. A peak at 230 with 20 ms
                    // gives 19 ms for the next frames. The new value is clamped to the setting's
                    // limits and written to the camera.
                    if (peak.Value>200)
                    {
                        Settings.ExposureTime.Value -= 1.0;
                        if (Settings.ExposureTime.Value < Settings.ExposureTime.MinValue)
                            Settings.ExposureTime.Value = Settings.ExposureTime.MinValue;

                        this.ExposureTime = Settings.ExposureTime.Value;

                        // The control update is posted to the application dispatcher at SystemIdle
                        // priority instead of being set directly, since WPF controls may only be
                        // changed on the dispatcher's thread.
                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(delegate
                        {
                            ((DetectorIdsPeak.SettingsControl)SettingsControl).ctrlExposureTime.Value = Settings.ExposureTime.Value;
                        }), System.Windows.Threading.DispatcherPriority.SystemIdle);
                    }
                    else if (peak.Value < 100)
                    {
                        Settings.ExposureTime.Value += 1;
                        if (Settings.ExposureTime.Value > Settings.ExposureTime.MaxValue)
                            Settings.ExposureTime.Value = Settings.ExposureTime.MaxValue;

                        this.ExposureTime = Settings.ExposureTime.Value;

                        System.Windows.Application.Current.Dispatcher.BeginInvoke(new Action(delegate
                        {
                            ((DetectorIdsPeak.SettingsControl)SettingsControl).ctrlExposureTime.Value = Settings.ExposureTime.Value;
                        }), System.Windows.Threading.DispatcherPriority.SystemIdle);
                    }
                }
            }

            return ret;
        }

        public override BitmapSource AcquireImage()
        {
            int width = 0;
            int height = 0;
            
            var rbg = GetActiveImageAsArray(out width, out height);
            if (rbg == null)
                return null;

            // The BGRa8 bytes are wrapped as a 96 dpi Bgra32 bitmap with a stride of width times
            // 4. Freezing makes it read-only so other threads can use it.
            BitmapSource src = System.Windows.Media.Imaging.BitmapSource.Create(width, height, 96, 96, System.Windows.Media.PixelFormats.Bgra32, null, rbg, width * 4);
            src.Freeze();

            return src;
        }

        public override Frame AcquireImageAsFrame()
        {
            // This detector returns null here and provides frames through AcquireFrame.
            return null;
        }

        /// <summary>
        /// Grabs one image, reduces it in software when Settings.Subsampling exceeds 1 and binning
        /// does not, then packs each pixel into a Frame value and marks the data as RGB.
        /// </summary>
        public override Frame AcquireFrame()
        {
            Frame frame = null;
            int width, height;
            int xx = 0, yy = 0;

            var rbg = GetActiveImageAsArray(out width, out height);
            if (rbg == null)
                return null;

            int stride = width * 4;

            //binning
            if (Settings.Binning>1)
            {
                //nothing todo
            }
            else if (Settings.Subsampling>1)
            {
                //subsampling makes not much sense with lincdetectors, hence simple skipping...
                int w = width / Settings.Subsampling;
                int h = height / Settings.Subsampling;

                // A 1280 by 1024 image with subsampling 2 becomes 640 by 512 with a 2560-byte
                // stride; integer division drops any leftover columns and rows.
                int strideSubsampling = w * 4;
                byte[] dst = new byte[strideSubsampling *h];
                for (yy = 0; yy < h; yy++)
                {
                    for (xx = 0; xx < w; xx++)
                    {
                        // The source index skips Subsampling pixels horizontally and Subsampling
                        // rows vertically. Each output row is therefore taken from source row yy
                        // times the factor.
                        int indx = yy * Settings.Subsampling * stride + xx * Settings.Subsampling * 4;
                        // Output pixel (3,1) with factor 2 and a 5120-byte source stride reads
                        // from source index 1*2*5120 + 3*2*4 = 10264, copying all four bytes,
                        // alpha included.
                        int indxDst = yy * strideSubsampling + xx * 4;
                        dst[indxDst++] = rbg[indx++];
                        dst[indxDst++] = rbg[indx++];
                        dst[indxDst++] = rbg[indx++];
                        dst[indxDst] = rbg[indx];
                    }
                }
                width = w;
                height = h;

                rbg = dst;
            }

            frame = new Frame(width, height);

            int indx1 = 0;
            xx = 0;
            yy = 0;
            // Walks the buffer four bytes per pixel in row order, wrapping xx back to 0 at
            // frame.xDim and moving to the next row.
            while (indx1 < rbg.Length)
            {
                UInt32 B = rbg[indx1++];
                UInt32 G = rbg[indx1++];
                UInt32 R = rbg[indx1++];
                indx1 += 1;
                // Packs the pixel as 0x00RRGGBB and drops alpha; R 200, G 100 and B 50 give
                // 0x00C86432.
                UInt32 color =  B | (G << 8) | (R << 16);
                frame.SetValueAt(xx, yy, color);
                xx++;
                if (xx >= frame.xDim)
                {
                    xx = 0;
                    yy += 1;
                }
            }


            // Marks the acquired data as RGB color to match the packing above.
            SetParameterValue(eParameters.DataColorMode, PeldaRa.Document.ColorMode.Color_RGB, true);
            return frame;
        }

        public override List<Frame> AcquireFrames()
        {
            // Returns a list holding the single frame from AcquireFrame, or an empty list when
            // that returns null; ExposureNoOfFrames is not read here.
            List<Frame> frames = new List<Frame>();

            var frame =  AcquireFrame();

            if (frame!=null)
                frames.Add(frame);

            return frames;
        }

        public override List<ushort[]> Acquire()
        {
            // This detector returns null for raw ushort acquisition.
            return null;
        }
    }
}
