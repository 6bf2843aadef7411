/*
 * Drives one SYSALIO camera through the sysalio SDK wrapper, using a handle that Driver has
 * already opened. Open must run before anything else: it builds the camera wrapper, reads the
 * sensor size and the current configuration, and loads the per-camera XML settings. Until then cam
 * and camConfiguration stay null. SetupAcquisition saves settings, pushes them to the camera
 * through SetConfiguration, mirrors them into the host's parameters and starts recording.
 * AcquireFrame then takes the newest full-sensor image and crops, bins and flips it in software.
 * Settings is the shared state that the settings control, the Set* steps and the ROI helpers all
 * read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PeldaRa.Hardware.Detector;

namespace DetectorSYSALIO
{
    public class Detector : DetectorBase
    {
        /// <summary>
        /// The driver sets this after SYSALIO_OpenCamera. Close passes it to SYSALIO_CloseCamera.
        /// </summary>
        internal IntPtr handle;
        /// <summary>
        /// Null until Open creates them from handle, so every method that reaches the camera needs
        /// Open to have run first.
        /// </summary>
        internal sysalio.Camera? cam = null;
        internal sysalio.Description? camDescription = null;
        internal sysalio.Configuration? camConfiguration = null;
        /// <summary>
        /// Passed to cam.image on every AcquireFrame call, so one buffer is reused for all frames.
        /// </summary>
        internal sysalio.Image camImage = new sysalio.Image();
        /// <summary>
        /// Sensor size in pixels, set in Open from the description's maximum width and height. The
        /// Size setter ignores assignments, so only Open changes it.
        /// </summary>
        internal System.Windows.Size size = new System.Windows.Size();
        /// <summary>
        /// Replaced as a whole when LoadSettings finds a file, so a reference to one of its old
        /// sub-objects held across a load keeps the old values.
        /// </summary>
        internal DetectorSettings Settings = new DetectorSettings();
        PeldaRa.Library.Tools.UnmanagedMemory memory = new PeldaRa.Library.Tools.UnmanagedMemory();
        /// <summary>
        /// Taken from the acquisition window in SetupAcquisition. It stays null when the window
        /// returned is not an AcquisitionWindow.
        /// </summary>
        PeldaRa.Controls.Acquisition.AcquisitionControl? acqControl = null;

        /// <summary>
        /// When true, AcquireFrame ignores the ROI settings and reads the whole sensor unbinned.
        /// AcquireImageAsFrame sets it only around its own capture.
        /// </summary>
        bool useFullChip = false;
        /// <summary>
        /// Registers the parameters the host can read, with their defaults, and SetupAcquisition
        /// later overwrites most of them from Settings. Both pixel sizes start at 6.5 µm, and Open
        /// may change them by camera model.
        /// </summary>
        public Detector()
        {
            SettingsControl = new SettingsControl();
            AddParameter(eParameters.DataAcquisitionMode, "Acquisition Mode", eAcquisitionMode.Video);
            AddParameter(eParameters.PropertyXPixelSize, "Pixel-Size in µm", 6.5);
            AddParameter(eParameters.PropertyYPixelSize, "Pixel-Size in µm", 6.5);
            AddParameter(eParameters.ExposureTimeMilliseconds, "Exposure Time in Milliseconds", (double)0);
            AddParameter(eParameters.ExposureNoOfFrames, "No Of Frames", 1);
            AddParameter(eParameters.ExposureNoOfFramesDelayTimeDisplay, "Time from one to the other frame" , (double)0);
            AddParameter(eParameters.ExposureNoOfFramesDelayTimeDisplayUnit, "Time Unit for delay", "msec");
            AddParameter(eParameters.ExposureNoOfFramesDelayTimeMilliSeconds, "Time from one to the other frame in Milliseconds", (double)0);
            AddParameter(eParameters.ExposureNoOfAccumulations, "No Of Accumulations", 1);
            AddParameter(eParameters.ExposureAccumulationInBackground, "Accumulations in Background", false);
            AddParameter(eParameters.ExposureAccumulationsCalcAverage, "Calc average if Accumulations are used", false);
            AddParameter(eParameters.ExposureRegionOfInterests, "Region of Interests", new List<RegionDefinition>());
            AddParameter(eParameters.AcquisitionUseExternalTrigger, "The camera is triggered by an external signal", false);

        }

        public override eDetectorType DetectorType { get { return eDetectorType.CMOS; } }


        public override System.Windows.Size Size { get { return size; }
            // Assignments are discarded, so size changes only in Open.
            set { } 
        }

        public override double? ExposureTimeInMilliseconds
        {
            get
            {
                return Settings.General.ExposureTimeMilliseconds;
            }
            // The value must not be null, because .Value on an empty double? throws
            // InvalidOperationException. The settings control is reinitialised with this detector
            // after each change.
            set
            {
                Settings.General.ExposureTimeMilliseconds = value.Value;
                SettingsControl.Init(this);
            }
        }

        public override int? Accumulations
        {
            get
            {
                return Settings.General.NumberOfAccumulations;
            }
            set
            {
                Settings.General.NumberOfAccumulations = value.Value;
                SettingsControl.Init(this);
            }
        }

        public override bool IsDemoCamera
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Must run after Open. The control's SaveSettings comes first, then each Set* step writes
        /// into camConfiguration, and SetSensor and SetIntensifier also call the SDK directly. Only
        /// the final setConfiguration sends the collected configuration to the camera. Any
        /// exception, including a null cam before Open, is reported through AddErrorMessage and not
        /// thrown.
        /// </summary>
        internal void SetConfiguration()
        {
            try
            {

                SettingsControl.SaveSettings();
                SetTiming();
                SetROI();
                SetSensor();
                SetIntensifier();
                SetRecording();
                SetHardwareIO();
                cam.setConfiguration(camConfiguration);
            }
            catch (Exception ex)
            {
                AddErrorMessage("Error set configuration", ex.Message, true);
            }
        }



        internal void SetTiming()
        {
            // Settings hold milliseconds and the camera takes seconds, so 50 ms becomes 0.05 s.
            // TriggerModeIndex is passed straight through as the SDK trigger mode.
            camConfiguration.exposure_time_s = Settings.General.ExposureTimeMilliseconds / 1000;
            camConfiguration.delay_time_s = Settings.Timing.DelayMilliseconds / 1000;
            camConfiguration.trigger_mode = (ushort)Settings.Timing.TriggerModeIndex;
        }

        /// <summary>
        /// The camera always reads the whole sensor without binning. The ROI and binning in
        /// Settings are applied later, in software, by AcquireFrame.
        /// </summary>
        internal void SetROI()
        {
            try
            {
                camConfiguration.binning.horz = 1;
                camConfiguration.binning.vert = 1;
                // The SDK ROI is 1-based and inclusive, so a 2048-pixel-wide sensor gives x0 = 1
                // and x1 = 2048.
                camConfiguration.roi.x0 = 1;
                camConfiguration.roi.x1 = (ushort)Size.Width;
                camConfiguration.roi.y0 = 1;
                camConfiguration.roi.y1 = (ushort)Size.Height;
            }
            catch (Exception ex)
            {
                AddErrorMessage("Error set configuration", ex.Message, true);
            }

        }

        internal void SetSensor()
        {
            try
            {
                camConfiguration.noise_filter_mode = Settings.SensorControl.UseBWNoiseFilter ? (ushort)1 : (ushort)0;
                // Double-image mode goes to the SDK immediately, not through camConfiguration, so
                // it is sent ahead of the setConfiguration call.
                sysalio.sdk.SYSALIO_SDK.SYSALIO_SetCDIMode(handle, Settings.SensorControl.UseDoubleImage ? (ushort)1 : (ushort)0);
            }
            catch (Exception ex)
            {
                AddErrorMessage("Error set sensor", ex.Message, true);
            }
        }

        /// <summary>
        /// Tests for cooling control by reading the set point. A non-zero SDK error or any
        /// exception gives false.
        /// </summary>
        internal bool IsSetTemperatureAvailable()
        {
            try
            {
                Int16 temp = 0;
                uint error = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetCoolingSetpointTemperature(handle, ref temp);
                return error == 0;
            }
            catch (Exception)
            {
                return false;
            }
        }

        internal bool SetTemperature(double temperature)
        {
            try
            {
                // The cast truncates toward zero, so 12.7 becomes 12 and -3.9 becomes -3.
                Int16 temp = (Int16)temperature;
                uint error = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetCoolingSetpointTemperature(handle, temp);
                return error == 0;
            }
            catch (Exception)
            {
                return false;
            }

        }


        /// <summary>
        /// Reads the gating mode only to test for support, and the values read are discarded.
        /// </summary>
        internal bool IsIntensifierAvailable()
        {
            try
            {
                ushort gating = 0;
                ushort phosphor_decay = (ushort)0;
                uint error = sysalio.sdk.SYSALIO_SDK.SYSALIO_GetIntensifiedGatingMode(handle, ref gating, ref phosphor_decay);
                return error == 0;
            }
            catch (Exception)
            {
                return false;
            }
        }
        internal void SetIntensifier()
        {
            try
            {
                // Cameras without an intensifier skip both SDK calls and report nothing.
                if(!IsIntensifierAvailable()) return;

                // The phosphor-decay argument of the gating call is always sent as 0. The decay
                // from Settings goes with the MCP call below.
                uint error = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetIntensifiedGatingMode(handle, (ushort)(Settings.IntensifierControl.GatingMode ? 1 : 0), (ushort)0);
                // A failed gating call throws before the MCP call, so the voltage is not sent. The
                // catch turns the error text into an error message.
                if(error != 0) throw new Exception(sysalio.Camera_Exception.ErrorCodeToText(error));


                // A voltage of 900 is sent as ushort 900 and a decay of 10 µs as uint 10, and the
                // casts drop any fractions.
                error = sysalio.sdk.SYSALIO_SDK.SYSALIO_SetIntensifiedMCP(handle, (ushort)Settings.IntensifierControl.IntensifierVoltage, (ushort)0, (ushort)0, (uint)Settings.IntensifierControl.PhosphorDecayMicroseconds, 0, 0);
                if (error != 0) throw new Exception(sysalio.Camera_Exception.ErrorCodeToText(error));
            }
            catch (Exception ex)
            {
                AddErrorMessage("Error set intensifier", ex.Message, true);
            }
        }

        internal void SetRecording()
        {
            try
            {

            }
            catch (Exception ex)
            {
                AddErrorMessage("Error set recording", ex.Message, true);
            }
        }

        internal void SetHardwareIO()
        {
            try
            {

                // iIndex counts every array slot, null ones included, so the generic call receives
                // the signal's position in IOSignals.
                int iIndex = 0;
                foreach (DetectorSettingIOSignal signal in Settings.IOControl.IOSignals)
                {
                    if (signal != null)
                    {
                        // A filter value selects the generic call, which takes powers of two:
                        // SignalType 2 becomes 2^2 = 4. A SignalType or Polarity of -1 gives 2^-1
                        // = 0.5, which the int cast turns into 0.
                        if (signal.Filter > -1)
                        {
                            cam.configureHWIO_Signal(iIndex, signal.IsEnabled, (int)Math.Pow(2, signal.SignalType), (int)Math.Pow(2, signal.Polarity), (int)Math.Pow(2, signal.Filter));
                        }
                        else
                        {
                            // Without a filter, the signal's own Index picks one of four dedicated
                            // calls, and its *Value fields are cast to the SDK enums. Any other
                            // Index configures nothing.
                            switch (signal.Index)
                            {
                                case 0:cam.configureHWIO_1_exposureTrigger(signal.IsEnabled, (sysalio.HWIO_EdgePolarity)(ushort)signal.PolarityValue);break;
                                case 1: cam.configureHWIO_2_acquireEnable(signal.IsEnabled, (sysalio.HWIO_Polarity)(ushort)signal.PolarityValue);break;
                                case 2: cam.configureHWIO_3_statusBusy(signal.IsEnabled, (sysalio.HWIO_Polarity)(ushort)signal.PolarityValue, (sysalio.HWIO_3_SignalType)(uint)signal.SignalTypeValue); break;
                                case 3: cam.configureHWIO_4_statusExpos(signal.IsEnabled, (sysalio.HWIO_Polarity)(ushort)signal.PolarityValue, (sysalio.HWIO_4_SignalType)(uint)signal.SignalTypeValue, sysalio.HWIO_StatusExpos_Timing.undefined); break;
                            }
                        }
                    }
                    iIndex++;
                }
            }
            catch (Exception ex)
            {
                AddErrorMessage("Error set hardware I/O", ex.Message, true);
            }
        }

        /// <summary>
        /// Converts a millisecond value into a shorter unit: 2 ms is 2000 µs or 2,000,000 ns. Any
        /// other unit returns NaN.
        /// </summary>
        internal double CalcMillisecondToUnitValue(double value, PeldaRa.Controls.Editors.TimeUnitShortTime destUnit)
        {
            switch (destUnit)
            {
                case PeldaRa.Controls.Editors.TimeUnitShortTime.millisecond:
                    return value;
                case PeldaRa.Controls.Editors.TimeUnitShortTime.microsecond:
                    return value * 1000;
                case PeldaRa.Controls.Editors.TimeUnitShortTime.nanosecond:
                    return value * 1000000;
            }
            return double.NaN;
        }

        public override bool Open()
        {
            // Repeated calls return true without touching the camera again.
            if (IsOpen) return true;

            cam = new sysalio.Camera(handle);
            camDescription = cam.getDescription();
            camConfiguration = cam.getConfiguration();
            // Size comes from the sensor maximum, so frame and ROI arithmetic always uses the full
            // sensor dimensions.
            size = new System.Windows.Size(camDescription.max_width, camDescription.max_height);

            // Name matching ignores case. The edge check also ignores spaces, so "sysalio.edge 4.2"
            // matches.
            if (Name.ToLower().Contains("dicam c1"))
            {
                SetParameterValue(eParameters.PropertyXPixelSize, 6.5, false);
                SetParameterValue(eParameters.PropertyYPixelSize, 6.5, false);
                Settings.SensorControl.MinTemp = 10;
                Settings.SensorControl.MaxTemp = 40;
            }
            else if (Name.ToLower().Replace(" ", "").Contains("sysalio.edge4.2"))
            {
                SetParameterValue(eParameters.PropertyXPixelSize, 4.5, false);
                SetParameterValue(eParameters.PropertyYPixelSize, 4.5, false);
                Settings.SensorControl.MinTemp = -25;
                Settings.SensorControl.MaxTemp = 20;
            }


            sysalio.sdk.SYSALIO_SDK_STRUCTURES.SYSALIO_Timing time = cam.getTiming();

            // Runs after the model-specific temperature range is set. A saved settings file
            // therefore replaces the whole Settings object, MinTemp and MaxTemp included, with its
            // stored values.
            LoadSettings();

            IsOpen = true;
            return IsOpen;
        }

        /// <summary>
        /// Marks the detector closed first, then closes the SDK handle that the driver opened.
        /// </summary>
        public override bool Close()
        {
            IsOpen = false;
            sysalio.sdk.SYSALIO_SDK.SYSALIO_CloseCamera(handle);

            return true;
        }

        /// <summary>
        /// The default file is "&lt;assembly path without .dll&gt;_&lt;Name&gt;.xml", and
        /// SettingsFilename overrides it. Only the file name is kept, and a file found at that
        /// location outside the cameras settings folder is moved into it, or deleted if a file
        /// with that name already exists there. With no file, it returns false and keeps the
        /// current Settings.
        /// </summary>
        public override bool LoadSettings()
        {
            string filename = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + Name + ".xml");
            if(!string.IsNullOrEmpty(SettingsFilename)) filename = SettingsFilename;

            System.IO.FileInfo file = new System.IO.FileInfo(filename);
            // The full-path comparison keeps a file already inside the settings folder from being
            // moved onto itself and then deleted.
            if (System.IO.File.Exists(filename) && !String.Equals(System.IO.Path.GetFullPath(filename), System.IO.Path.GetFullPath(PeldaRa.Library.Global.SettingsCamerasPath + file.Name), StringComparison.OrdinalIgnoreCase))
            {
                string destFile = PeldaRa.Library.Global.SettingsCamerasPath + file.Name;
                if (!System.IO.File.Exists(destFile)) System.IO.File.Move(filename, destFile);
                // After a move the source is gone. If the destination already existed, the outside
                // copy is deleted and the copy in the folder wins.
                if (System.IO.File.Exists(filename)) System.IO.File.Delete(filename);
            }

            filename = PeldaRa.Library.Global.SettingsCamerasPath + file.Name;
            if (System.IO.File.Exists(filename))
            {
                Settings = PeldaRa.Library.Tools.XmlSerializationHelper.Deserialize<DetectorSettings>(filename);
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Uses the same file-name rule as LoadSettings but always writes into the cameras settings
        /// folder, creating or overwriting the file. For DetectorSYSALIO.dll and Name "X", the file
        /// is DetectorSYSALIO_X.xml.
        /// </summary>
        public override void SaveSettings()
        {                    
            string filename = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + Name + ".xml");
            if (!string.IsNullOrEmpty(SettingsFilename)) filename = SettingsFilename;
            System.IO.FileInfo file = new System.IO.FileInfo(filename);
            filename = PeldaRa.Library.Global.SettingsCamerasPath + file.Name;
            PeldaRa.Library.Tools.XmlSerializationHelper.Serialize(filename, Settings);
        }

        /// <summary>
        /// Returns true on every path. Configuration errors surface only through AddErrorMessage
        /// inside SetConfiguration.
        /// </summary>
        public override bool SetupAcquisition()
        {

            acqControl = null;
            bool result = true;

            SaveSettings();
            SetConfiguration();

            double exptime = Settings.General.ExposureTimeMilliseconds;


            // The parameters mirror Settings, so the host reads the values that were just sent to
            // the camera. The frame delay fills both the millisecond parameter and the display
            // parameter, with its unit alongside.
            SetParameterValue(eParameters.ExposureTimeMilliseconds, exptime, true);
            SetParameterValue(eParameters.ExposureNoOfFrames, Settings.General.NumberOfFrames, true);
            SetParameterValue(eParameters.ExposureNoOfFramesDelayTimeMilliSeconds, Settings.General.NumberOfFramesDelay, true);
            SetParameterValue(eParameters.ExposureNoOfFramesDelayTimeDisplay, Settings.General.NumberOfFramesDelay, true);
            SetParameterValue(eParameters.ExposureNoOfFramesDelayTimeDisplayUnit, Settings.General.NumberOfFramesDelayUnit, true);

            SetParameterValue(eParameters.ExposureNoOfAccumulations, Settings.General.NumberOfAccumulations, true);

            SetParameterValue(eParameters.ExposureAccumulationInBackground, Settings.General.AccumulationsInBackground, true);
            SetParameterValue(eParameters.ExposureAccumulationsCalcAverage, Settings.General.AccumulationsCalcAverage, true);


            // The ExposureRegionOfInterests parameter holds the region in binned image coordinates
            // (GetRegionDefinition), not the raw region that AcquireFrame crops.
            RegionDefinition rd = Settings.ROI.GetRegionDefinition(this);


            SetParameterValue(eParameters.ExposureRegionOfInterests, new List<RegionDefinition>() { rd }, true);

            PeldaRa.Controls.Acquisition.AcquisitionWindow? window = Application.Acquisition.OpenAcquisitionWindow(true, false) as PeldaRa.Controls.Acquisition.AcquisitionWindow;
            if(window != null) acqControl = window.AcquisitionControl;

            // Recording starts here in ring-buffer mode. After this, AcquireFrame only waits for
            // and reads images, and Abort stops the recording.
            cam.record(5, sysalio.RecordMode.ring_buffer);
            return result;
        }



        public override void Abort()
        {
            cam.stop();
        }

        /// <summary>
        /// ret only supplies the full-sensor pixel count for the size check below. The frame
        /// returned is fullImage.
        /// </summary>
        public override PeldaRa.Document.Frame AcquireFrame()
        {

            PeldaRa.Document.Frame ret = new PeldaRa.Document.Frame((int)Size.Width, (int)Size.Height);

            // Gives raw sensor coordinates and bin factors, not the binned region stored in the
            // ROI parameter.
            PeldaRa.Hardware.Detector.RegionDefinition roi = Settings.ROI.GetRegionToMeasure(this);
            if(useFullChip)
            {
                roi.x1 = 0;
                roi.x2 = (ushort)(Size.Width - 1);
                roi.y1 = 0;
                roi.y2 = (ushort)(Size.Height - 1);
                roi.xbin = 1;
                roi.ybin = 1;
            }

            // Sized to the raw ROI before binning.
            PeldaRa.Document.Frame fullImage = new PeldaRa.Document.Frame(roi.WidthRaw, roi.HeightRaw);


            // If no new image is reported, or the image is not full-sensor size, fullImage is
            // returned as constructed, without camera data.
            if (cam.waitForNewImage(true, 0))
            {
                cam.image(camImage, uint.MaxValue, null, sysalio.DataFormat.Mono16);
                if (ret.Data.Length == camImage.raw_vector_16bit().Length)
                {
                    UInt16[] dat16 = camImage.raw_vector_16bit();
                    // The raw ROI data is cropped first, then binned, then flipped.
                    double[] dat = CropData(dat16, roi);

                    fullImage.Data = dat;
                    fullImage.Binning((int)roi.xbin, (int)roi.ybin);
                    if (Settings.Image.FlipHorizontal) fullImage.FlipHorizontal();
                    if (Settings.Image.FlipVertical) fullImage.FlipVertical();
                }
            }

            return fullImage;

        }

        /// <summary>
        /// Copies the ROI out of a row-major full-sensor buffer whose rows are Size.Width long.
        /// When the ROI holds as many pixels as the buffer, the data is copied unchanged.
        /// </summary>
        double[] CropData(UInt16[] data, RegionDefinition roi)
        {
            int left = roi.x1;
            int right = roi.x2;
            int     top = roi.y1;
            int bottom = roi.y2;
            int width = (int)Size.Width;
            int height = (int)Size.Height;

            int w = right - left + 1;
            int h = bottom - top + 1;
            double[] result = new double[w * h];

            // An equal pixel count is taken as the whole-sensor case, so a straight copy is
            // enough.
            if (result.Length == data.Length)
            {
                for (int i = 0; i < data.Length; i++)
                {
                    result[i] = data[i];
                }
                return result;
            }

            for (int ih = 0; ih < h; ih++)
            {
                for (int iw = 0; iw < w; iw++)
                {
                    // With Size.Width 2048 and an ROI of x 100..199, y 10..19, w = 100 and h = 10.
                    // The first result pixel then comes from index 10 * 2048 + 100 = 20580.
                    int x = (top + ih) * width + left + iw;
                    int resIndex = ih * w + iw;
                    double val = data[x];
                    result[resIndex] = val;
                }
            }
            return result;
        }

        double[] BinData(UInt16[] data, RegionDefinition roi)
        {
            int w = roi.WidthRaw;
            int h = roi.HeightRaw;

            int left = roi.x1;
            int right = roi.x2;
            int top = roi.y1;
            int bottom = roi.y2;
            return null;
        }

        /// <summary>
        /// Switches to full-sensor, unbinned capture for one frame: it configures the camera,
        /// starts recording, takes a frame, stops, and clears the flag.
        /// </summary>
        public override PeldaRa.Document.Frame AcquireImageAsFrame()
        {
            useFullChip = true;
            SetConfiguration();
            cam.record(5, sysalio.RecordMode.ring_buffer);
            PeldaRa.Document.Frame res = AcquireFrame();
            Abort();

            useFullChip = false;
            return res;
        }

        /// <summary>
        /// Wraps a single AcquireFrame result in a list, and NumberOfFrames is not consulted here.
        /// </summary>
        public override List<PeldaRa.Document.Frame> AcquireFrames()
        {
            List<PeldaRa.Document.Frame> retTmp = new List<PeldaRa.Document.Frame>();




            PeldaRa.Document.Frame? frame = AcquireFrame();

            if (frame != null) retTmp.Add(frame);
            return retTmp;
        }

        /// <summary>
        /// Pixel size is written as X and Y joined by ';', with 0 passed as the default for each.
        /// Exposure time is added only when that parameter exists.
        /// </summary>
        public override PeldaRa.Document.Serializable.Group GetSerializableInfo()
        {
            PeldaRa.Document.Serializable.Group ret = new PeldaRa.Document.Serializable.Group("Detector", true);
            ret.AddItem("Name", Name);
            ret.AddItem("Serialnumber", SerialNumber);
            ret.AddItem("Detector_Size", PeldaRa.Library.Tools.XML.PointToString(new System.Windows.Point(Size.Width, Size.Height)));
            ret.AddItem("Pixel_Size", PeldaRa.Library.Tools.XML.DoubleToString((double)GetParameterValue(eParameters.PropertyXPixelSize, (double)0), false) + ";" + PeldaRa.Library.Tools.XML.DoubleToString((double)GetParameterValue(eParameters.PropertyYPixelSize, (double)0), false));
            if(IsParameterAvailable(eParameters.ExposureTimeMilliseconds))
            {
                ret.AddItem("Exposure_Time_(ms)", PeldaRa.Library.Tools.XML.DoubleToString((double)GetParameterValue(eParameters.ExposureTimeMilliseconds, (double)0), false));
            }
            return ret;
        }
    }
}
