/*
 * Exposes one camera device to the host application as a detector, holding its device handle, its
 * persisted settings and properties, and a parameter table mirrored from those settings. Open must
 * come first: it opens the device, loads or creates the settings and properties files named after
 * the executing assembly, and publishes the pixel sizes. SetupAcquisition stores the settings
 * control's values, then programs exposure, gain, region of interest and trigger modes into the
 * device and records the region it used. AcquireFrame and AcquireImageAsFrame copy device data
 * into host frames; for SWIR cameras they overwrite the first row with values derived from the
 * third.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows;
using GalneTec.Raptor.Classes;
using PeldaRa.Document;
using PeldaRa.Document.Serializable;
using PeldaRa.Hardware;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library;
using PeldaRa.Library.Tools;

namespace GalneTec.Raptor
{
    public class Detector : DetectorBase
    {
        /// <summary>
        /// Assigned by Driver.GetAvailableDetectors when the detector is created; Open, Close,
        /// SetupAcquisition and the acquire methods dereference it without a null check.
        /// </summary>
        internal MeldaRia.Device device = null;
        internal GalneTec.Raptor.Classes.Settings Settings = new GalneTec.Raptor.Classes.Settings();
        internal GalneTec.Raptor.Classes.Properties Properties = new GalneTec.Raptor.Classes.Properties();
        UnmanagedMemory memory = new UnmanagedMemory();

        public string settingsFileName = "";
        public string propertiesFileName = "";

        /// <summary>
        /// Registers each parameter with a default so it exists before Open; Open and
        /// SetupAcquisition overwrite the values later.
        /// </summary>
        public Detector()
        {
            settingsFileName =
                PeldaRa.Library.Tools.File.GetFilenameWithoutExtension(Assembly.GetExecutingAssembly().Location,
                    false) + ".settings";
            propertiesFileName =
                PeldaRa.Library.Tools.File.GetFilenameWithoutExtension(Assembly.GetExecutingAssembly().Location,
                    false) + ".properties";

            SettingsControl = new GalneTec.Controls.Settings();

            AddParameter(eParameters.DataAcquisitionMode, "Acquisition Mode", eAcquisitionMode.StandardCCDMode);
            AddParameter(eParameters.PropertyXPixelSize, "Pixel-Size in µm", 0d);
            AddParameter(eParameters.PropertyYPixelSize, "Pixel-Size in µm", 0d);
            AddParameter(eParameters.ExposureTimeMilliseconds, "Exposure Time in Milliseconds", 0d);
            AddParameter(eParameters.ExposureNoOfFrames, "No Of Frames", 1);
            AddParameter(eParameters.ExposureNoOfFramesDelayTimeDisplay, "Time from one to the other frame", 0d);
            AddParameter(eParameters.ExposureNoOfFramesDelayTimeDisplayUnit, "Time Unit for delay", "msec");
            AddParameter(eParameters.ExposureNoOfFramesDelayTimeMilliSeconds, "Time from one to the other frame in Milliseconds", 0d);
            AddParameter(eParameters.ExposureNoOfAccumulations, "No Of Accumulations", 1);
            AddParameter(eParameters.ExposureAccumulationInBackground, "Accumulations in Background", false);
            AddParameter(eParameters.ExposureAccumulationsCalcAverage, "Calc average if Accumulations are used", false);
            AddParameter(eParameters.ExposureRegionOfInterests, "Region of Interests", new List<RegionDefinition>());
            AddParameter(eParameters.AcquisitionUseExternalTrigger, "The camera is triggered by an external signal", false);
        }

        public override eDetectorType DetectorType
        {
            get { return eDetectorType.CCD_Spectroscopy; }
        }

        /// <summary>
        /// Returns the chip size from Properties, and the fixed fallback only if that read throws.
        /// The setter ignores assignments, so Driver copying a previous detector's Size changes
        /// nothing.
        /// </summary>
        public override Size Size
        {
            get
            {
                try
                {
                    return Properties.ChipSize;
                }
                catch (Exception)
                {
                    return new Size(1024, 256);
                }
            }
            set { }
        }

        public override double? ExposureTimeInMilliseconds
        {
            get { return Settings.Common.ExposureTimeMilliseconds; }
            // value.Value throws InvalidOperationException for null; re-initialising the settings
            // control lets it show the new value.
            set
            {
                Settings.Common.ExposureTimeMilliseconds = value.Value;
                SettingsControl.Init(this);
            }
        }

        public override int? Accumulations
        {
            set
            {
                Settings.Common.NumberOfAccumulations = value.Value;
                SettingsControl.Init(this);
            }
            get { return Settings.Common.NumberOfAccumulations; }
        }

        public override bool IsDemoCamera
        {
            get { return false; }
        }

        /// <summary>
        /// A second call returns true without touching the device. Fresh properties get the device
        /// serial and are saved at once, but their chip and pixel sizes stay zero until
        /// SearchDetectors fills them.
        /// </summary>
        public override bool Open()
        {
            // Init
            if (IsOpen)
                return true;

            if (device.Open() == false) return false;

            settingsFileName =
                PeldaRa.Library.Tools.File.GetFilenameWithoutExtension(Assembly.GetExecutingAssembly().Location,
                    false) + ".settings";
            propertiesFileName =
                PeldaRa.Library.Tools.File.GetFilenameWithoutExtension(Assembly.GetExecutingAssembly().Location,
                    false) + ".properties";

            Settings = GalneTec.Raptor.Classes.Settings.LoadFromFile(settingsFileName);
            Properties = GalneTec.Raptor.Classes.Properties.LoadFromFile(propertiesFileName);

            if (Settings == null)
            {
                Settings = new GalneTec.Raptor.Classes.Settings();
            }

            if (Properties == null)
            {
                Properties = new GalneTec.Raptor.Classes.Properties();
                Properties.SerialNumber = device.CameraInfo.Serialnumber.ToString();
                Properties.SaveToFile(propertiesFileName);
            }

            SetParameterValue(eParameters.PropertyXPixelSize, Properties.PixelSize.Width, false);
            SetParameterValue(eParameters.PropertyYPixelSize, Properties.PixelSize.Height, false);
            // The persisted camera type overrides whatever type the device info held.
            device.CameraInfo.CamType = Properties.CameraType;
            IsOpen = true;
            return IsOpen;
        }

        public override bool Close()
        {
            IsOpen = false;
            device.Close();
            return true;
        }

        public override bool SetupAcquisition()
        {
            return SetupAcquisition(false);
        }

        /// <summary>
        /// useFullFrame forces FullSensor regardless of the stored mode. The control's values are
        /// saved into Settings and its file before anything else, so every later step reads current
        /// values.
        /// </summary>
        public bool SetupAcquisition(bool useFullFrame)
        {
            bool result = true;
            int x1 = 0;
            int y1 = 0;
            int x2 = 0;
            int y2 = 0;
            int xbin = 0;
            int ybin = 0;

            SettingsControl.SaveSettings();
            Settings.SaveToFile(settingsFileName);

            SetParameterValue(eParameters.ExposureTimeMilliseconds, Settings.Common.ExposureTimeMilliseconds, true);
            SetParameterValue(eParameters.ExposureNoOfFrames, Settings.Common.NumberOfFrames, true);
            SetParameterValue(eParameters.ExposureNoOfFramesDelayTimeMilliSeconds, Settings.Common.NumberOfFramesDelay, true);
            // Both the milliseconds and the display parameter receive the same raw
            // NumberOfFramesDelay; the unit is published separately on the next line.
            SetParameterValue(eParameters.ExposureNoOfFramesDelayTimeDisplay, Settings.Common.NumberOfFramesDelay, true);
            SetParameterValue(eParameters.ExposureNoOfFramesDelayTimeDisplayUnit, Settings.Common.NumberOfFramesDelayUnit, true);
            SetParameterValue(eParameters.ExposureNoOfAccumulations, Settings.Common.NumberOfAccumulations, true);
            SetParameterValue(eParameters.ExposureAccumulationInBackground, Settings.Common.AccumulationsInBackground, true);
            SetParameterValue(eParameters.ExposureAccumulationsCalcAverage, Settings.Common.AccumulationsCalcAverage, true);

            // Setup
            device.ClearDeviceBuffer();
            // The cast to long truncates fractional milliseconds.
            device.SetExposureMilliseconds((long)Settings.Common.ExposureTimeMilliseconds);
            // GainIndex is cast straight to the gain enum, so index order must match the enum's
            // order.
            device.SetHighPreAmpGainMode((MeldaRia.GainMode)Settings.ADC.GainIndex);

            RegionOfInterestMode roiMode = Settings.RegionOfInterest.Mode;
            if (useFullFrame) roiMode = RegionOfInterestMode.FullSensor;
                
            switch (roiMode)
            {
                // Inclusive bounds: a 640x512 chip gives x 0..639 and y 0..511, both unbinned.
                case RegionOfInterestMode.FullSensor:
                    x1 = 0;
                    x2 = (int)Properties.ChipSize.Width - 1;
                    xbin = 1;
                    y1 = 0;
                    y2 = (int)Properties.ChipSize.Height - 1;
                    ybin = 1;
                    break;
                case RegionOfInterestMode.FullSensorBinned:
                    x1 = 0;
                    x2 = (int)Properties.ChipSize.Width - 1;
                    xbin = Settings.RegionOfInterest.FullSensorBinX;
                    y1 = 0;
                    y2 = (int)Properties.ChipSize.Height - 1;
                    ybin = Settings.RegionOfInterest.FullSensorBinY;
                    break;
                // A band of RowsBinnedCenterHeight rows centred on the chip, binned into one row.
                // For height 512 and band 100: yc = 256, y1 = 206, y2 = 305, ybin = 100. For band
                // 5: y1 = (int)253.5 = 253, y2 = 257.
                case RegionOfInterestMode.RowsBinned:
                    x1 = 0;
                    x2 = (int)Properties.ChipSize.Width - 1;
                    xbin = 1;
                    int yc = (int)(Properties.ChipSize.Height / 2);
                    double height = Settings.RegionOfInterest.RowsBinnedCenterHeight / 2d;
                    y1 = (int)(yc - height);
                    y2 = (y1 + Settings.RegionOfInterest.RowsBinnedCenterHeight) - 1;
                    ybin = Settings.RegionOfInterest.RowsBinnedCenterHeight;
                    break;
                case RegionOfInterestMode.Custom:
                    // With no custom region the method returns false after exposure and gain are
                    // already sent but before any region is programmed.
                    if (Settings.RegionOfInterest.CustomRegionOfInterests.Count < 1)
                    {
                        return false;
                    }

                    RegionDefinition roi = Settings.RegionOfInterest.CustomRegionOfInterests.First();
                    x1 = roi.x1;
                    x2 = roi.x2;
                    xbin = roi.xbin;
                    y1 = roi.y1;
                    y2 = roi.y2;
                    ybin = roi.ybin;
                    break;
            }

            // The second argument is an inclusive width: x1 = 0 and x2 = 639 give 640.
            device.SetROIX(x1, x2 - x1 + 1, xbin);
            // When vertical binning equals the full chip height, 128 is sent instead; for a chip
            // height of 256 and a band of 256, ybin becomes 128.
            if (ybin == (int)Properties.ChipSize.Height) ybin = 128;

            device.SetROIY(y1, y2 - y1 + 1, ybin);
            // Exactly one frame is captured and read out per acquisition; NumberOfFrames is only
            // published as a parameter, not sent to the device.
            device.SetNumberOfFramesToCapture(1);
            device.SetNumberOfFramesToReadout(1);
            // TriggerResponseIndex is cast directly to the capture-trigger enum, so its order must
            // match.
            device.SetCaptureTriggerMode((MeldaRia.CaptureTriggerModes)Settings.Trigger.TriggerResponseIndex);
            device.SetReadoutTriggerMode(MeldaRia.ReadoutTriggerMode.TriggerEMX4);

            // Publishes the region actually programmed, including the 128 substitution. Each value
            // is cast to ushort, so it must lie within 0..65535 to be kept unchanged.
            SetParameterValue(eParameters.ExposureRegionOfInterests,
                new List<RegionDefinition>()
                    { new RegionDefinition((ushort)x1, (ushort)x2, (ushort)xbin, (ushort)y1, (ushort)y2, (ushort)ybin) },
                true);

            return result;
        }

        /// <summary>
        /// Clears the control's active flag, then blocks the calling thread for 500 ms after the
        /// device abort.
        /// </summary>
        public override void Abort()
        {
            device.Abort();
            if (SettingsControl != null)
                SettingsControl.IsAcquisitionActive = false;
            Thread.Sleep(500);
        }

        /// <summary>
        /// Returns null when the device yields no frame. Any exception is reported to the user
        /// interface and also turned into null.
        /// </summary>
        public override Frame AcquireFrame()
        {
            try
            {
                Frame frame = null;

                MeldaRia.Frame raptorFrame = device.AcquireFrame();
                if (raptorFrame != null)
                {
                    frame = new Frame(raptorFrame.xDim, raptorFrame.yDim);
                    for (int i = 0; i < raptorFrame.Data.Length; i++)
                        frame.Data[i] = raptorFrame.Data[i];

                    // For SWIR frames with at least three rows, row 0 is replaced using row 2,
                    // which starts at offset 2*xDim. Each value becomes the row's mean plus
                    // uniform noise in [-amp/2, amp/2), where amp is the largest difference
                    // between neighbouring pixels. For a row 2 of 100, 104, 98 the mean is 100.67
                    // and amp is 6, so row 0 gets about 97.7..103.7, truncated to int.
                    if (Properties.CameraType == MeldaRia.CamType.Swir && raptorFrame.yDim > 2)
                    {
                        Random random = new Random();
                        int xdim = raptorFrame.xDim;
                        int offset = (xdim * 2);
                        double baseline = 0;
                        double amp = 0;

                        for (int i = 0; i < raptorFrame.xDim; i++)
                        {
                            double value = raptorFrame.Data[i + offset];
                            baseline += value;
                        }

                        baseline /= xdim;

                        for (int i = 0; i < raptorFrame.xDim - 1; i++)
                        {
                            double value1 = raptorFrame.Data[i + offset];
                            double value2 = raptorFrame.Data[i + 1 + offset];
                            double diff = Math.Abs(value1 - value2);
                            amp = Math.Max(amp, diff);
                        }

                        for (int i = 0; i < raptorFrame.xDim; i++)
                            frame.Data[i] = (int)(baseline + (random.NextDouble() - 0.5) * amp);
                    }

                    return frame;
                }

                return frame;
            }
            catch (Exception e)
            {
                PeldaRa.Library.Global.application.UserInterface.AddErrorMessage("Error acquire frame", e.Message,
                    "Raptor camera driver (AcquireFrame)");
                return null;
            }
        }

        /// <summary>
        /// result is always true here, so the list holds zero or one frame and is never null.
        /// </summary>
        public override List<Frame> AcquireFrames()
        {
            bool result = true;
            if (result)
            {
                List<Frame> frames = new List<Frame>();
                Frame frame = AcquireFrame();
                if (frame != null)
                    frames.Add(frame);
                return frames;
            }
            else
                return null;
        }

        /// <summary>
        /// Reprograms the device for the full sensor, which also saves settings, and leaves it in
        /// that region until the next SetupAcquisition. Copying and SWIR row handling match
        /// AcquireFrame, but there is no try/catch, so device exceptions reach the caller. Returns
        /// null when setup fails or no frame arrives.
        /// </summary>
        public override Frame AcquireImageAsFrame()
        {
            if (SetupAcquisition(true))
            {
                MeldaRia.Frame raptorFrame = device.AcquireFrame();
                if (raptorFrame != null)
                {
                    Frame frame = new Frame(raptorFrame.xDim, raptorFrame.yDim);
                    for (int i = 0; i < raptorFrame.Data.Length; i++)
                        frame.Data[i] = raptorFrame.Data[i];

                    if (Properties.CameraType == MeldaRia.CamType.Swir && raptorFrame.yDim > 2)
                    {
                        Random random = new Random();
                        int xdim = raptorFrame.xDim;
                        int offset = (xdim * 2);
                        double baseline = 0;
                        double amp = 0;

                        for (int i = 0; i < raptorFrame.xDim; i++)
                        {
                            double value = raptorFrame.Data[i + offset];
                            baseline += value;
                        }

                        baseline /= xdim;

                        for (int i = 0; i < raptorFrame.xDim - 1; i++)
                        {
                            double value1 = raptorFrame.Data[i + offset];
                            double value2 = raptorFrame.Data[i + 1 + offset];
                            double diff = Math.Abs(value1 - value2);
                            amp = Math.Max(amp, diff);
                        }

                        for (int i = 0; i < raptorFrame.xDim; i++)
                            frame.Data[i] = (int)(baseline + (random.NextDouble() - 0.5) * amp);
                    }

                    return frame;
                }
            }

            return null;
        }

        public override Group GetSerializableInfo()
        {
            // Initialize a new Group with some general properties
            Group group = new Group("Detector", true);
            group.AddItem("Name", Name, true);
            group.AddItem("Serialnumber", SerialNumber, true);
            group.AddItem("Detector_Size", XML.PointToString(new Point(Size.Width, Size.Height)), true);
            // Pixel size is written as "x;y" from the parameter table, which Open fills from
            // Properties.
            group.AddItem("Pixel_Size",
                XML.DoubleToString((double)GetParameterValue(eParameters.PropertyXPixelSize, 0d), false) + ";" +
                XML.DoubleToString((double)GetParameterValue(eParameters.PropertyYPixelSize, 0d), false),
                true);

            // Add the exposure time if it is available
            if (IsParameterAvailable(eParameters.ExposureTimeMilliseconds))
            {
                group.AddItem("Exposure_Time_(ms)",
                    XML.DoubleToString((double)GetParameterValue(eParameters.ExposureTimeMilliseconds, 0d), false),
                    true);
            }

            return group;
        }
    }
}
