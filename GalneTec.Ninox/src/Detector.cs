/*
 * Drives a 640 x 512 Ninox camera through Raptor.Ninox frame-grabber calls and presents it to the
 * host as a detector. Open starts the grabber, loads or creates the per-camera settings and
 * properties files, and puts the camera live. SetupAcquisition pushes the current settings to the
 * camera and resolves the region of interest into the ExposureRegionOfInterests parameter.
 * AcquireFrame waits for the captured field count to rise, then reads that region, bins it, flips
 * it and repairs defect pixels. The frame counter and abort flag are shared by Abort,
 * SetupAcquisition and AcquireFrame, and SetupAcquisition must run before acquiring because it
 * stores the region and clears the abort flag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using PeldaRa.Library;
using PeldaRa.Library.Tools;
using PeldaRa.Document.Serializable;
using PeldaRa.Document;
using PeldaRa.Hardware.Detector;
using static PeldaRa.Hardware.Detector.DetectorBase;


namespace GalneTec.Ninox
{
    public class Detector : DetectorBase
    {
        /// <summary>
        /// Unit number passed to every Raptor.Ninox call; this class only ever addresses unit 1.
        /// </summary>
        internal Int32 deviceID = 1;

        /// <summary>
        /// Replaced in Open by the loaded settings file, or by fresh defaults when loading returns
        /// null.
        /// </summary>
        internal Classes.Settings Settings = new Classes.Settings();
        internal Classes.Properties Properties = new Classes.Properties();
        PeldaRa.Library.Tools.UnmanagedMemory memory = new PeldaRa.Library.Tools.UnmanagedMemory();
        
        /// <summary>
        /// Full paths built in Open from the assembly file name and Name; SetupAcquisition writes
        /// Settings back to settingsFileName on every call.
        /// </summary>
        public string settingsFileName = "";
        public string propertiesFileName = "";

        /// <summary>
        /// Captured field count recorded at the start of AcquireFrame; a later, higher count marks
        /// a new frame.
        /// </summary>
        Int32 frameCnt = 0;
        /// <summary>
        /// Set by Abort and cleared by SetupAcquisition; AcquireFrame's wait loop stops as soon as
        /// it is true.
        /// </summary>
        bool abort = false;

        /// <summary>
        /// Constructor
        /// </summary>
        public Detector()
        {
            SettingsControl = new Controls.Settings();

            // Registers each host parameter with its default; SetupAcquisition later overwrites
            // the exposure values and the region from Settings.
            AddParameter(eParameters.DataAcquisitionMode, "Acquisition Mode", eAcquisitionMode.eEdge);	
            AddParameter(eParameters.PropertyXPixelSize, "Pixel-Size in µm", 15.0);
            AddParameter(eParameters.PropertyYPixelSize, "Pixel-Size in µm", 15.0);
            AddParameter(eParameters.ExposureTimeMilliseconds, "Exposure Time in Milliseconds", 0.0);
            AddParameter(eParameters.ExposureNoOfFrames, "No Of Frames", 1);
            AddParameter(eParameters.ExposureNoOfFramesDelayTimeDisplay, "Time from one to the other frame", 0.0);
            AddParameter(eParameters.ExposureNoOfFramesDelayTimeDisplayUnit, "Time Unit for delay", "msec");
            AddParameter(eParameters.ExposureNoOfFramesDelayTimeMilliSeconds, "Time from one to the other frame in Milliseconds", 0.0);
            AddParameter(eParameters.ExposureNoOfAccumulations, "No Of Accumulations", 1);
            AddParameter(eParameters.ExposureAccumulationInBackground, "Accumulations in Background", false);
            AddParameter(eParameters.ExposureAccumulationsCalcAverage, "Calc average if Accumulations are used", false);
            AddParameter(eParameters.ExposureRegionOfInterests, "Region of Interests", new List<RegionDefinition>());
            AddParameter(eParameters.AcquisitionUseExternalTrigger, "The camera is triggered by an external signal", false);

            // The Size setter discards its value, so this assignment has no effect and Size always
            // reports 640 x 512.
            Size = new Size(640, 512);
            PixelSize = new Size(15.0, 15.0);
        }

        public override eDetectorType DetectorType => eDetectorType.CCD;


        #region overrides
        public override SettingsBase SettingsBase
        {
            get { return Settings; }
        }

        /// <summary>
        /// Fixed at 640 x 512 whatever is assigned; the chip size read in Open only feeds
        /// Properties and the active area.
        /// </summary>
        public override Size Size
        {
            get 
            {
                return new Size(640, 512);
            }
            set { }
        }

        public override double? ExposureTimeInMilliseconds
        {
            get
            {
                return Settings.Common.ExposureTimeMilliseconds;
            }
            set
            {
                // value.Value throws InvalidOperationException when null is assigned; after
                // storing, the settings panel is re-initialised so it shows the new exposure.
                Settings.Common.ExposureTimeMilliseconds = value.Value;
                SettingsControl.Init(this);
            }
        }
        
        public override int? Accumulations
        {
            get
            {
                return Settings.Common.NumberOfAccumulations;
            }
            set
            {
                // Same pattern as the exposure setter: null throws, and the settings panel is
                // re-initialised afterwards.
                Settings.Common.NumberOfAccumulations = value.Value;
                SettingsControl.Init(this);
            }
        }

        public override bool IsDemoCamera => false;

        public override bool Open()
        {
            // A second Open changes nothing and reports success.
            if (IsOpen)
                return true;

            // Called even when nothing is open, so the open below always follows a close.
            Raptor.Ninox.Pxd_PIXCIclose();

            // Opens the grabber with the video format file in the PlugIns folder under the startup
            // path; a negative result makes Open return false with IsOpen unchanged.
            Int32 ret = Raptor.Ninox.Pxd_PIXCIopen("", "default", PeldaRa.Library.Global.StartupPath + @"PlugIns\RaptorNinox640x512.fmt");
            if (ret < 0)
                return false;

            SerialNumber = Raptor.Ninox.SerialGetUnitSerialnumber(deviceID);

            // loading settings
            var fileInfo = new System.IO.FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + Name) + ".settings");
            // Only the file name is kept and placed in the cameras settings folder: for an
            // assembly X.dll and a Name N the file is X_N.settings. An empty Name, as on the probe
            // detector the driver creates, gives X_.settings.
            settingsFileName = (PeldaRa.Library.Global.SettingsCamerasPath + fileInfo.Name);
            fileInfo = new System.IO.FileInfo(System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + Name) + ".properties");
            propertiesFileName = PeldaRa.Library.Global.SettingsCamerasPath + fileInfo.Name;

            // Either load may return null; both cases fall back to defaults below.
            Settings = Classes.Settings.LoadFromFile(settingsFileName);
            Properties = Classes.Properties.LoadFromFile(propertiesFileName);

            if (Settings == null)
            {
                Settings = new Classes.Settings();
            }

            if (Properties == null)
            {
                // Without a properties file, serial number and chip size are read from the
                // hardware and saved, so later opens load them from disk.
                Properties = new Classes.Properties();
                Properties.SerialNumber = Raptor.Ninox.SerialGetUnitSerialnumber(deviceID);
                Properties.ChipSize = new System.Windows.Size((double)Raptor.Ninox.Pxd_imageXdim(), (double)Raptor.Ninox.Pxd_imageYdim());
                Properties.SaveToFile(propertiesFileName);
            }

            // Zero means not yet set; the active area then spans the whole chip, for example 640 x
            // 512 for a chip of that size.
            if (Settings.Sensor.ActiveAreaWidth == 0)
            {
                Settings.Sensor.ActiveAreaWidth = (Int32)Properties.ChipSize.Width;
            }

            if (Settings.Sensor.ActiveAreaHeight == 0)
            {
                Settings.Sensor.ActiveAreaHeight = (Int32)Properties.ChipSize.Height;
            }

            // Writes control register 0 and an initial trigger setup with falling edge, then
            // starts live capture so AcquireFrame can watch the captured field count rise.
            Raptor.Ninox.SerialSetControlReg0(deviceID, true, true);
            Raptor.Ninox.SerialSetTriggerMode(deviceID, false, true, false, false, Raptor.Ninox.eTriggerEdge.Falling);
            Raptor.Ninox.Pxd_goLive(deviceID, 1);

            IsOpen = true;
            return IsOpen;
        }
        public override bool Close()
        {
            // Always reports success, whatever the library call does.
            Raptor.Ninox.Pxd_PIXCIclose();

            IsOpen = false;
            return true;
        }
        public override bool SetupAcquisition()
        {
            return SetupAcquisition(false);
        }

        /// <summary>
        /// Pushes Settings to the host parameters and the camera and stores the resolved region;
        /// useFullFrame forces FullSensor without changing the saved mode. Returns false only for
        /// Custom mode with no regions defined.
        /// </summary>
        public bool SetupAcquisition(bool useFullFrame)
        {
            Boolean retVal = true;

            Int32 left = 0, top = 0, xBin = 0, right = 0, bottom = 0, yBin = 0;
            // The settings panel writes its values into Settings first, so the file, the
            // parameters and the camera all receive what was last entered.
            SettingsControl.SaveSettings();
            Settings.SaveToFile(settingsFileName);

            SetParameterValue(eParameters.ExposureTimeMilliseconds, Settings.Common.ExposureTimeMilliseconds, true);
            SetParameterValue(eParameters.ExposureNoOfFrames, Settings.Common.NumberOfFrames, true);
            SetParameterValue(eParameters.ExposureNoOfFramesDelayTimeMilliSeconds, Settings.Common.NumberOfFramesDelay, true);
            SetParameterValue(eParameters.ExposureNoOfFramesDelayTimeDisplay, Settings.Common.NumberOfFramesDelay, true);
            SetParameterValue(eParameters.ExposureNoOfFramesDelayTimeDisplayUnit, Settings.Common.NumberOfFramesDelayUnit, true);
            SetParameterValue(eParameters.ExposureNoOfAccumulations, Settings.Common.NumberOfAccumulations, true);
            SetParameterValue(eParameters.ExposureAccumulationInBackground, Settings.Common.AccumulationsInBackground, true);
            SetParameterValue(eParameters.ExposureAccumulationsCalcAverage, Settings.Common.AccumulationsCalcAverage, true);

            // Exposure and gain go straight to the camera, followed by a 100 ms pause before the
            // region is resolved.
            Raptor.Ninox.SerialSetExposure(deviceID, Settings.Common.ExposureTimeMilliseconds);
            Raptor.Ninox.SerialSetGainMode(deviceID, Settings.ADC.GainIndex);
            System.Threading.Thread.Sleep(100);
            
            Classes.RegionOfInterestMode regOfIntMode = Settings.RegionOfInterest.Mode;
            if (useFullFrame)
                regOfIntMode = Classes.RegionOfInterestMode.FullSensor;

            var activeArea = new Size((Double)Settings.Sensor.ActiveAreaWidth, (Double)Settings.Sensor.ActiveAreaHeight);

            // Each case yields an inclusive pixel rectangle and bin factors. FullSensor with
            // margins 0 and a 640 x 512 area gives left 0, right 639, top 0, bottom 511 and bins 1
            // x 1.
            switch (regOfIntMode)
            {
                case Classes.RegionOfInterestMode.FullSensor:
                    left = Settings.Sensor.InactiveAreaLeftMargin;
                    right = (Int32)activeArea.Width + left - 1;
                    xBin = 1;
                    top = Settings.Sensor.InactiveAreaTopMargin;
                    bottom = (Int32)activeArea.Height + top - 1;
                    yBin = 1;
                    break;
                case Classes.RegionOfInterestMode.FullSensorBinned:
                    left = Settings.Sensor.InactiveAreaLeftMargin;
                    right = (Int32)activeArea.Width + left - 1;
                    xBin = Settings.RegionOfInterest.FullSensorBinX;
                    top = Settings.Sensor.InactiveAreaTopMargin;
                    bottom = (Int32)activeArea.Height + top - 1;
                    yBin = Settings.RegionOfInterest.FullSensorBinY;
                    break;
                // A band of RowsBinnedCenterHeight rows centred on the area and binned vertically
                // into one row: height 512 and band 10 give centre 256, top 251, bottom 260 and
                // yBin 10.
                case Classes.RegionOfInterestMode.RowsBinned:
                    left = Settings.Sensor.InactiveAreaLeftMargin;
                    right = (Int32)activeArea.Width + left - 1;
                    xBin = 1;
                    Int32 centerH = (Int32)(activeArea.Height / 2.0);
                    Double sizeH2 = Settings.RegionOfInterest.RowsBinnedCenterHeight / 2.0;
                    top = (Int32)(centerH - sizeH2);
                    bottom = top + Settings.RegionOfInterest.RowsBinnedCenterHeight - 1;
                    yBin = Settings.RegionOfInterest.RowsBinnedCenterHeight;
                    break;
                case Classes.RegionOfInterestMode.Custom:
                    // Only the first custom region is used; with none defined, setup fails before
                    // the stored region is changed.
                    if (Settings.RegionOfInterest.CustomRegionOfInterests.Count < 1)
                    {
                        return false;
                    }
                    RegionDefinition roi = Settings.RegionOfInterest.CustomRegionOfInterests.First();
                    left = roi.x1;
                    right = roi.x2;
                    xBin = roi.xbin;
                    top = roi.y1;
                    bottom = roi.y2;
                    yBin = roi.ybin;
                    break;
            }

            // Stored as the single region AcquireFrame reads; values are cast to UInt16, so
            // negatives or values above 65535 wrap.
            SetParameterValue(eParameters.ExposureRegionOfInterests, new List<RegionDefinition>() { new RegionDefinition((UInt16)left, (UInt16)right, (UInt16)xBin, (UInt16)top, (UInt16)bottom, (UInt16)yBin) }, true);
    
            // Clears any earlier Abort so the next AcquireFrame waits normally.
            abort = false;
            System.Threading.Thread.Sleep(200);
            return retVal;
        }

        /// <summary>
        /// Abort the current image acquisition
        /// </summary>
        public override void Abort()
        {
            // The flag ends AcquireFrame's polling loop; the library call then aborts on the
            // device.
            abort = true;
            Raptor.Ninox.Abort(deviceID);
        }

        /// <summary>
        /// Acquire a frame with the given parameters
        /// </summary>
        /// <returns></returns>
        public override Frame AcquireFrame()
        {
            // Returns the next captured frame cropped to the stored region, binned, oriented and
            // defect-corrected, or null on timeout, abort or any error; the trigger mode is
            // written back to 0 on each of these exits.
            Boolean ret = false;

            try
            {
                Frame frame = null;
                var useExternalTrigger = false;
                // Counted before the trigger is set, so any field captured after this point counts
                // as new.
                frameCnt = Raptor.Ninox.Pxd_capturedFieldCount(deviceID);

                // TriggerResponseIndex is cast directly, so its order must match
                // CaptureTriggerModes; an index outside the enum matches no case and leaves the
                // trigger as it was.
                CaptureTriggerModes mode = (CaptureTriggerModes)Settings.Trigger.TriggerResponseIndex;

                switch (mode)
                {
                    case CaptureTriggerModes.Internal:
                        ret = Raptor.Ninox.SerialSetTriggerMode(deviceID, (byte)0);
                        ret = Raptor.Ninox.SerialSetTriggerMode(deviceID, (byte)1);
                        break;
                    case CaptureTriggerModes.ExternalFallingEdge:
                        useExternalTrigger = true;
                        ret = Raptor.Ninox.SerialSetTriggerMode(deviceID, false, false, false, true, Raptor.Ninox.eTriggerEdge.Falling);
                        break;
                    case CaptureTriggerModes.ExternalRisingEdge:
                        useExternalTrigger = true;
                        ret = Raptor.Ninox.SerialSetTriggerMode(deviceID, false, false, false, true, Raptor.Ninox.eTriggerEdge.Rising);
                        break;
                }

                DateTime timeoutTime;
                bool newFrameGrabbed;

                // The deadline is now plus the exposure plus one second, so a 50 ms exposure
                // allows 1.05 s.
                var timeout = DateTime.Now;
                timeout = timeout.AddMilliseconds(Settings.Common.ExposureTimeMilliseconds);
                timeoutTime = timeout.AddSeconds(1);
                newFrameGrabbed = false;

                // Busy-polls the field count without sleeping. With an external trigger there is
                // no deadline, so only a new frame or Abort ends the wait.
                while (!abort && !newFrameGrabbed)
                {
                    var curFrameCnt = Raptor.Ninox.Pxd_capturedFieldCount(deviceID);
                    if (curFrameCnt > frameCnt)
                    {
                        newFrameGrabbed = true;
                    }
                    if (!useExternalTrigger && DateTime.Now > timeoutTime)
                    {
                        break;
                    }
                }

                if (newFrameGrabbed)
                {
                    // Reads the region stored by SetupAcquisition; if it has not run, the default
                    // list is empty, First throws, and the catch below returns null.
                    List<RegionDefinition> rois = (List<RegionDefinition>)GetParameterValue(eParameters.ExposureRegionOfInterests, null);
                    RegionDefinition roi = rois.First();

                    // Raw sizes cover the unbinned region; binning is applied only after the copy.
                    Int32 width = roi.WidthRaw; 
                    Int32 height = roi.HeightRaw;
                    frame = new Frame(width,height);
                    UInt16[] buf = new UInt16[width * height];
                    // Right and bottom are inclusive in the region, hence the +1 for the read. A
                    // short read throws and ends in the catch below.
                    Int32 cnt = Raptor.Ninox.Pxd_readushort(deviceID, 1, roi.x1, roi.y1, roi.x2 + 1, roi.y2 + 1, buf, buf.Length, "Grey");
                    if (cnt != width * height)
                        throw new Exception();

                    for (Int32 p = 0; p < frame.Data.Length; p++)
                    {
                        frame.Data[p] = buf[p];
                    }

                    // Applies the region's bin factors to the unbinned data, so frame coordinates
                    // below are in binned units.
                    frame.Binning((Int32)rois.First().xbin, (Int32)rois.First().ybin);

                    // Resets the trigger mode before post-processing.
                    ret = Raptor.Ninox.SerialSetTriggerMode(deviceID,(byte)0);

                    // -- Flip --
                    if (Settings.Data.FlipHorizontal)
                        frame.FlipHorizontal();
                    if (Settings.Data.FlipVertical)
                        frame.FlipVertical();
                    if (Settings.Data.Rotate)
                        frame.RotateRight();

                    // Defects are in sensor coordinates, and only those inside the read region are
                    // kept. Outside FullSensor mode, a single-pixel defect is repaired as its
                    // whole column.
                    if (Settings.Corrections.PixelDefects != null && Settings.Corrections.PixelDefects.Length > 0)
                    {
                        var corrs = new List<Classes.PixelDefect>();
                        foreach (var c in Settings.Corrections.PixelDefects)
                        {
                            switch (c.type)
                            {
                                case Classes.PixelDefectType.pixel:
                                    if (c.position.X >= roi.x1 && c.position.X <= roi.x2 &&
                                        c.position.Y >= roi.y1 && c.position.Y <= roi.y2)
                                    {
                                        if (Settings.RegionOfInterest.Mode == Classes.RegionOfInterestMode.FullSensor)
                                            corrs.Add(c);
                                        else
                                            corrs.Add(new Classes.PixelDefect() { position = c.position, type = Classes.PixelDefectType.column });
                                    }
                                    break;
                                case Classes.PixelDefectType.column:
                                    if (c.position.X >= roi.x1 && c.position.X <= roi.x2)
                                    {
                                        corrs.Add(c);
                                    }
                                    break;
                            }
                        }
                        if (corrs.Count > 0)
                        {
                            foreach (var c in corrs)
                            {
                                // Maps sensor coordinates to frame coordinates: X 100 in a region
                                // starting at x1 20 with xbin 2 lands in frame column 40.
                                var p1 = new Point((c.position.X - roi.x1) / roi.xbin, (c.position.Y - roi.y1) / roi.ybin);
                                switch (c.type)
                                {
                                    case Classes.PixelDefectType.pixel:

                                        Int32 y = (Int32)p1.Y;
                                        // Edge pixels copy their only neighbour, and interior
                                        // pixels take the mean of left and right, so 100 and 110
                                        // give 105. On a one-column frame the pixel copies itself.
                                        if ((Int32)p1.X == 0)
                                        {
                                            var v0 = frame.GetValueAt(frame.xDim > 1 ? 1 : 0, y, double.NaN);
                                            frame.SetValueAt(0, y, (Int32)v0);
                                        }
                                        else if ((Int32)p1.X == frame.xDim - 1)
                                        {
                                            var v0 = frame.GetValueAt(frame.xDim > 1 ? frame.xDim - 2 : 0, y, double.NaN);
                                            frame.SetValueAt(frame.xDim - 1, y, (Int32)v0);
                                        }
                                        else
                                        {
                                            var v0 = frame.GetValueAt((Int32)p1.X - 1, y, double.NaN);
                                            var v1 = frame.GetValueAt((Int32)p1.X + 1, y, double.NaN);
                                            frame.SetValueAt((Int32)p1.X, y, (Int32)((v0 + v1) / 2.0));
                                        }
                                        break;

                                    case Classes.PixelDefectType.column:
                                        // Repairs every row of the column with the same neighbour
                                        // rule used for a single pixel.
                                        for (Int32 yy = 0; yy < frame.yDim; yy++)
                                        {
                                            if ((Int32)p1.X == 0)
                                            {
                                                var v0 = frame.GetValueAt(frame.xDim > 1 ? 1 : 0, yy, double.NaN);
                                                frame.SetValueAt(0, yy, v0);
                                            }
                                            else if ((Int32)p1.X == frame.xDim - 1)
                                            {
                                                var v0 = frame.GetValueAt(frame.xDim > 1 ? frame.xDim - 2 : 0, yy, double.NaN);
                                                frame.SetValueAt(frame.xDim - 1, yy, v0);
                                            }
                                            else
                                            {
                                                var v0 = frame.GetValueAt((Int32)p1.X - 1, yy, double.NaN);
                                                var v1 = frame.GetValueAt((Int32)p1.X + 1, yy, double.NaN);
                                                frame.SetValueAt((Int32)p1.X, yy, (v0 + v1) / 2.0);
                                            }
                                        }
                                        break;
                                }
                            }
                        }
                    }
                    return frame;
                }
                else
                {
                    ret = Raptor.Ninox.SerialSetTriggerMode(deviceID, (byte)0);
                    return null;
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a short read, resets the trigger, is reported to the
                // host error list and yields null.
                ret = Raptor.Ninox.SerialSetTriggerMode(deviceID, (byte)0);
                var mess = ex.Message;
                PeldaRa.Library.Global.application.UserInterface.AddErrorMessage("AcquireFrame(): Error reading frame", mess, "Raptor-Ninox");
                return null;
            }
        }
        
        /// <summary>
        /// Acquire a frame with the given parameters and (if makeAccumulation = true) accumulate the frames
        /// </summary>
        /// <returns></returns>
        public override List<Frame> AcquireFrames()
        {
            // Wraps a single AcquireFrame result; a failed acquisition gives an empty list.
            Boolean retVal = true;

                if (retVal)
                {
                    var frames = new List<Frame>();
                    var frame = AcquireFrame();
                    if (frame != null)
                        frames.Add(frame);
                    return frames;
                }
                else
                    return null;
            }

        public override Frame AcquireImageAsFrame()
        {
            // Forces the full sensor at bin 1 x 1 and also saves the settings file. The
            // full-sensor region stays in the parameter for later AcquireFrame calls until
            // SetupAcquisition runs again.
            if (SetupAcquisition(true))
            {
                return AcquireFrame();
            }
            else
                return null;
        }
        
        /// <summary>
        /// Gets the serialized image acquisition parameters for the detector
        /// </summary>
        /// <returns></returns>
        public override Group GetSerializableInfo()
        {
            // Pixel size is written as "x;y" from the two pixel-size parameters, 15;15 by default.
            Group detector = new Group("Detector", true);
            detector.AddItem("Name", Name, true);
            detector.AddItem("Serialnumber", SerialNumber, true);

            detector.AddItem("Detector_Size", XML.PointToString(new Point(Size.Width, Size.Height)), true);
            detector.AddItem("Pixel_Size", XML.DoubleToString((Double)GetParameterValue(eParameters.PropertyXPixelSize, 0.0), false) +
                ";" + XML.DoubleToString((Double)GetParameterValue(eParameters.PropertyYPixelSize, 0.0), false), true);
            if (IsParameterAvailable(eParameters.ExposureTimeMilliseconds))
            {
                detector.AddItem("Exposure_Time_(ms)", XML.DoubleToString((Double)GetParameterValue(eParameters.ExposureTimeMilliseconds, 0.0), false), true);
            }
            return detector;
        }

        /// <summary>
        /// Returns NaN instead of an exception when the read fails.
        /// </summary>
        public double GetCCDTemperature()
        {
            try
            {
                return Raptor.Ninox.SerialGetSensorTemperature(deviceID);
            }
            catch(Exception)
            {
                return double.NaN;
            }
        }

        public bool SetTemperature(double setPoint)
        {
            try
            {
                // Both writes must succeed; a false result or an exception reports an error to the
                // host and returns false.
                var result = Raptor.Ninox.SerialSetTecPoint(deviceID,setPoint);
                if (!result)
                    throw new Exception();

                result = Raptor.Ninox.SerialSetControlReg0(deviceID, true, true);
                if (!result)
                    throw new Exception();

                PeldaRa.Library.Global.application.UserInterface.AddMessage("Raptor-Ninox: Set temp '" + setPoint.ToString("#0.0") + "' ok!", "", "Raptor-Ninox detecor");
                return result;
            }
            catch (Exception)
            {
                PeldaRa.Library.Global.application.UserInterface.AddErrorMessage("Raptor-Ninox: Set temp failed!", "", "Raptor-Ninox detecor");
                return false;
            }
        }
        #endregion
    }
}
