/*
 * Drives one camera through the native `wrapper` and presents it to the host framework as a
 * detector. Open connects and initialises the camera, takes device facts from a cached XML file or
 * queries the device for them, loads user settings, applies the temperature set point and fills in
 * a default region. SetupAcquisition sends the settings to the camera. It skips capacity mode,
 * readout speed and exposure when they match the last values sent, then copies the settings into
 * framework parameters. AcquireFrame takes either the step-glue path or AcquireSingleFrame, which
 * starts a measurement, polls until the library is idle and unpacks the raw bytes into a Frame.
 * The shared statusMSG field receives the status of the wrapper calls that take it, and the error
 * texts are built from it.
 */
using System;
using PeldaRa;
using PeldaRa.Controls.Acquisition;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using PeldaRa.Hardware.Detector;
using System.Reflection;
using System.IO;
using File = System.IO.File;
using FileInfo = System.IO.FileInfo;
using PeldaRa.Library.Tools;
using PeldaRa.Library;
using PeldaRa.Document;
using PeldaRa.Document.Serializable;

namespace DetectorGarrilia
{
    /// <summary>
    /// Implements the framework's detector contract for one camera. The lastX fields remember what
    /// was last sent, so that repeated setups skip steps whose values did not change.
    /// </summary>
    public class Detector : DetectorBase
    {
        #region Fields

        /// <summary>
        /// Identifies the camera to the native library and is passed to each wrapper call here that
        /// addresses a device.
        /// </summary>
        internal int handle;
        /// <summary>
        /// Filled by reference by wrapper calls; the throw sites read it right after the failing
        /// call, before another call can overwrite it, to get the error text.
        /// </summary>
        internal int statusMSG = 0;
        /// <summary>
        /// Device facts such as chip size, feature flags and limits. SaveProperties writes them to
        /// a .properties XML file and LoadProperties reads them back, so Open can skip querying the
        /// device.
        /// </summary>
        internal DetectorProperties Properties = new DetectorProperties();
        /// <summary>
        /// Replaced as a whole by LoadSettings, so any code still holding the previous instance
        /// sees old values.
        /// </summary>
        internal DetectorSettings Settings = new DetectorSettings();

        /// <summary>
        /// Caches of the values last sent by SetupAcquisition, which sends a value only when it
        /// differs from its cache; the -1 and null starting values make the first setup send them
        /// unless -1 itself is requested.
        /// </summary>
        private int lastReadoutSpeed = -1;
        private int lastExposureTime = -1;
        private bool? lastCapacityMode = null;
        /// <summary>
        /// Taken from the acquisition window in SetupAcquisition; both branches of AcquireFrame and
        /// the progress handler use it, so a setup that found the window must run before acquiring.
        /// </summary>
        private AcquisitionControl acqControl = null;

        #endregion



        #region Constructor + Deconstructor

        /// <summary>
        /// Registers each parameter the framework can query, with its label and default. The
        /// pixel-size and temperature defaults are doubles, which matches the double casts in
        /// GetSerializableInfo.
        /// </summary>
        public Detector() : base()
        {
            // SettingsControl is the settings UI; the ExposureTimeInMilliseconds and Accumulations
            // setters call its Init to refresh it.
            this.SettingsControl = new DetectorGarrilia.Controls.Settings();

            this.AddParameter(eParameters.PropertyXPixelSize, "Pixel-Size in µm", 0.00);
            this.AddParameter(eParameters.PropertyYPixelSize, "Pixel-Size in µm", 0.00);
            this.AddParameter(eParameters.PropertyTemperature, "Detector Temperature in °C", 0.00);

            this.AddParameter(eParameters.PropertyExposureMode, "Exposure Mode", "");
            this.AddParameter(eParameters.PropertyReadoutTime, "Readout Time in ms", 0.00);
            this.AddParameter(eParameters.PropertyFrameRateCalculated, "Calculated frames/second", 0.00);
            this.AddParameter(eParameters.PropertyADCReadoutPort, "Readout Port", "");
            this.AddParameter(eParameters.PropertyADCRateResolution, "Rate Resolution", "");
            this.AddParameter(eParameters.PropertyGain, "Gain", "");

            this.AddParameter(eParameters.AcquisitionRestart, "Restart Acquisition", false);

            this.AddParameter(eParameters.ExposureTimeDisplay, "Exposure Time set in Settings", 0.0);

            this.AddParameter(eParameters.ExposureTimeDisplayUnit, "Exposure Time Unit", "msec");
            this.AddParameter(eParameters.ExposureTimeMilliseconds, "Exposure Time in Milliseconds", 0.0);

            this.AddParameter(eParameters.ExposureNoOfFrames, "No Of Frames", 1);
            this.AddParameter(eParameters.ExposureNoOfFramesDelayTimeDisplay, "Time from one to the other frame", 0.00);
            this.AddParameter(eParameters.ExposureNoOfFramesDelayTimeDisplayUnit, "Time Unit for delay", "msec");
            this.AddParameter(eParameters.ExposureNoOfFramesDelayTimeMilliSeconds, "Time from one to the other frame in Milliseconds", 0.00);

            this.AddParameter(eParameters.ExposureNoOfAccumulations, "No Of Accumulations", 1);
            this.AddParameter(eParameters.ExposureAccumulationInBackground, "Accumulations in Background", false);
            this.AddParameter(eParameters.ExposureAccumulationsCalcAverage, "Calc average if Accumulations are used", false);

            this.AddParameter(eParameters.ExposureRegionOfInterests, "Region of Interests", new List<RegionDefinition>());

            this.AddParameter(eParameters.DataUseSoftwareBinning, "Use Software Binning", false);

            this.AddParameter(eParameters.ExposureFullVerticalBinning, "Use FVB", false);

            this.AddParameter(eParameters.ExposureUseCycleBuffer, "use CycleBuffer for fast acquisition", true);
            this.AddParameter(eParameters.ExposureCycleBufferMode, "CycleBuffer mode for some special acquisitions", CycleBufferMode.AutomaticFromMode);
            this.AddParameter(eParameters.ExposureCycleBufferFrames, "No Of Frames for CycleBuffer", 16);

            this.AddParameter(eParameters.DataAcquisitionMode, "Acquisition Mode", eAcquisitionMode.ContinousMode);

            this.AddParameter(eParameters.DataColorMode, "Color Mode", ColorMode.Grayscale);

            this.AddParameter(eParameters.DataRotate, "Rotate 90°", false);
            this.AddParameter(eParameters.DataFlipHorizontal, "Flip Horizontal", false);
            this.AddParameter(eParameters.DataFlipVertical, "Flip Vertical", false);

            this.AddParameter(eParameters.AcquisitionShutterIsClosed, "Shutter is closed during acquisition", false);

            this.AddParameter(eParameters.AcquisitionUseExternalTrigger, "The camera is triggered by an external signal", false);
        }

        #endregion



        #region Properties

        public override eDetectorType DetectorType
        {
            get
            {
                return eDetectorType.InGaAs;
            }
        }

        public override SettingsBase SettingsBase
        {
            get { return this.Settings; }
        }

        /// <summary>
        /// Reads the size from Properties.ChipInfo, so ChipInfo must be set before this is read;
        /// the setter discards its value.
        /// </summary>
        public override System.Windows.Size Size
        {
            get
            {
                return this.Properties.ChipInfo.Size;
            }
            set { }
        }
        #endregion



        #region Open + Close

        /// <summary>
        /// The order matters: connect, initialise, then properties before settings, because the
        /// default region built at the end reads ChipInfo.Size. An already open detector returns
        /// true without reconnecting.
        /// </summary>
        public override bool Open()
        {
            if (this.IsOpen) return true;

            int serialnum = -1;
            string headModel = "";

            var status = wrapper.ConnectCamera(ref serialnum, ref headModel, ref statusMSG, this.handle);
            if (!status)
            {
                Logfile.AddString("garrilia_logfile.txt", string.Format("Open().ConnectCamera ({0}) - failed",  this.handle));

                this.IsOpen = false;
                return false;
            }

            // If initialisation fails, the connected camera is disconnected before false is
            // returned, and IsOpen stays false.
            status = wrapper.InitCamera(ref statusMSG, this.handle);
            if (status) Logfile.AddString("garrilia_logfile.txt", string.Format("Open().Initialize ({0}) - ok",  this.handle));
            else
            {
                Logfile.AddString("garrilia_logfile.txt", string.Format("Open().Initialize ({0}) - failed",  this.handle));
                wrapper.DisconnectCamera(ref statusMSG, this.handle);
                this.IsOpen = false;
                return false;
            }

            // A cached properties file is preferred; only when none is found is the device
            // queried, and that query also writes the file.
            if (this.LoadProperties() == false)
            {
                this.ReadoutProperties();
            }

            //Set Parameters
            if (this.Properties.ChipInfo != null)
            {
                this.SetParameterValue(eParameters.PropertyXPixelSize, this.Properties.ChipInfo.PixelSize.Width, true);
                this.SetParameterValue(eParameters.PropertyYPixelSize, this.Properties.ChipInfo.PixelSize.Height, true);
            }

            // The set point is applied only when a settings file was loaded; any exception from
            // SetTemperature is swallowed, so Open can still succeed.
            if (this.LoadSettings())
            {
                try
                {
                    this.SetTemperature((float)this.Settings.General.TemperatureSetPoint);
                }
                catch (Exception) { }
            }

            // Set after the settings are loaded, so it overrides whatever value the file held.
            this.Settings.StepGlue.IsAvailable = true;

            //Correct possible empty ROI
            if (this.Settings.ROI.ROIs == null || this.Settings.ROI.ROIs.Length < 1)
            {
                // Builds one region over the whole chip with 1-based bounds and all rows binned
                // together, e.g. a 512 by 256 sensor gives x1=1, x2=512, xbin=1, y1=1, y2=256,
                // ybin=256.
                this.Settings.ROI.ROIs = new RegionDefinition[1];
                this.Settings.ROI.ROIs[0].x1 = 1;
                this.Settings.ROI.ROIs[0].x2 = (ushort)this.Properties.ChipInfo.Size.Width;
                this.Settings.ROI.ROIs[0].xbin = 1;
                this.Settings.ROI.ROIs[0].y1 = 1;
                this.Settings.ROI.ROIs[0].y2 = (ushort)this.Properties.ChipInfo.Size.Height;
                this.Settings.ROI.ROIs[0].ybin = (ushort)this.Properties.ChipInfo.Size.Height;
            }

            Logfile.AddString("garrilia_logfile.txt", string.Format("{0}: Open().IsOpen = true",  this.handle));
            this.IsOpen = true;

            return this.IsOpen;
        }

        /// <summary>
        /// Disconnects and clears IsOpen regardless of the wrapper's result, and returns true in
        /// every case.
        /// </summary>
        public override bool Close()
        {
            wrapper.DisconnectCamera(ref statusMSG, this.handle);
            this.IsOpen = false;

            return true;
        }

        /// <summary>
        /// Queries the device once and persists the result; Open calls it only when LoadProperties
        /// finds no file.
        /// </summary>
        public void ReadoutProperties()
        {
            Logfile.AddString("garrilia_logfile.txt", string.Format("ReadoutProperties() ({0}) - begin",  this.handle));

            this.Properties.Serialnumber = this.GetSerialNumber();
            this.Properties.ChipInfo = GetChipInfo();

            //Important Flags
            this.Properties.Features.GainAvailable = wrapper.SetupGain(1, ref statusMSG, this.handle);
            // Sensor feature indices 0, 1 and 2 are stored as capacity mode, X binning and X crop
            // respectively.
            this.Properties.Features.CapacityModeAvailable = wrapper.SupportedSensorFeature(0, ref statusMSG, this.handle);
            this.Properties.Features.BinningXAvailable = wrapper.SupportedSensorFeature(1, ref statusMSG, this.handle);
            this.Properties.Features.CropXAvailable = wrapper.SupportedSensorFeature(2, ref statusMSG, this.handle);

            // Each mode's Value is its index i, the same index used to fetch its name.
            int modes = wrapper.GetNumberOfSensorOutputModes(this.handle);
            this.Properties.SensorOutputModes = new EnumerationObject[modes];
            for (int i = 0; i < modes; i++)
            {
                string name = wrapper.GetSensorOutputModeString(i, this.handle);
                this.Properties.SensorOutputModes[i] = new EnumerationObject() { Name = name, Value = i };
            }

            int minVal, maxVal;
            minVal = 0; maxVal = 0;
            // Besides initialising temperature control, the call returns the allowed temperature
            // range through the two refs, and the range is stored in Properties.
            wrapper.TemperatureControl_Init(42223, ref minVal, ref maxVal, ref statusMSG, this.handle);
            this.Properties.TemperatureMinValue = minVal;
            this.Properties.TemperatureMaxValue = maxVal;

            this.Properties.BinningXMax = wrapper.GetMaxBinningX(ref statusMSG, this.handle);
            this.Properties.BinningYMax = wrapper.GetMaxBinningY(ref statusMSG, this.handle);

            // Persists the queried facts so that the next Open can load them instead of querying
            // the device.
            this.SaveProperties();
            Logfile.AddString("garrilia_logfile.txt", string.Format("ReadoutProperties().SaveProperties ({0}) - ok",  this.handle));
        }

        internal string GetSerialNumber()
        {
            int serial = 0;
            return serial.ToString();
        }

        /// <summary>
        /// Size and BytesPerPixel are set only when GetImageSize succeeds; otherwise they keep the
        /// Chip defaults. The pixel is treated as square: the reported width is also used as the
        /// height.
        /// </summary>
        internal Chip GetChipInfo()
        {
            Chip chip = new Chip();
            Logfile.AddString("garrilia_logfile.txt", string.Format("{0}: GetChipInfo()",  this.handle));

            string name = "";
            chip.Name = name;

            int width = 0, height = 0, bytesPerPixel = 0;
            if (wrapper.GetImageSize(ref width, ref height, ref bytesPerPixel, this.handle))
            {
                chip.Size = new System.Windows.Size(width, height);
                chip.BytesPerPixel = bytesPerPixel;
                Logfile.AddString("garrilia_logfile.txt", string.Format("GetChipInfo() ({0}) - ok",  this.handle));
            }

            float widthS = wrapper.GetSizeOfPixel(this.handle);
            var heightS = widthS;
            chip.PixelSize = new System.Windows.Size(widthS, heightS);

            return chip;
        }
        #endregion



        #region SettingsFile

        /// <summary>
        /// The name comes from the assembly path with ".dll" replaced by "_" + Name + ".xml", e.g.
        /// DetectorGarrilia.dll with Name "Cam1" gives DetectorGarrilia_Cam1.xml. A
        /// SettingsFilename replaces it. Only the file name part is kept and looked up in
        /// Global.SettingsCamerasPath, after a file at the original location is moved there.
        /// </summary>
        public override bool LoadSettings()
        {
            string fileName = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + this.Name + ".xml");
            if (!string.IsNullOrEmpty(this.SettingsFilename)) fileName = this.SettingsFilename;

            FileInfo fileInfo = new FileInfo(fileName);
            if (File.Exists(fileName))
            {
                var newfile = Global.SettingsCamerasPath + fileInfo.Name;
                File.Move(fileName, newfile);
                if (File.Exists(fileName)) File.Delete(fileName);
            }

            // The folder path and file name are joined by plain concatenation, so
            // SettingsCamerasPath must end with a directory separator.
            fileName = Global.SettingsCamerasPath + fileInfo.Name;

            if (File.Exists(fileName))
            {
                // There is no try block here, so a deserialisation error propagates to the caller,
                // unlike in the overload below.
                this.Settings = XmlSerializationHelper.Deserialize<DetectorSettings>(fileName);
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Reads exactly the given path, without relocating it. It returns false for a missing file
        /// or any deserialisation error, and Settings then stays unchanged.
        /// </summary>
        public bool LoadSettings(string filename)
        {
            if (!File.Exists(filename)) return false;
            try
            {
                var newsettings = XmlSerializationHelper.Deserialize<DetectorSettings>(filename);
                this.Settings = newsettings;
                return true;
               
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Uses the same naming rule as LoadSettings, so the file it writes into
        /// SettingsCamerasPath is the one LoadSettings reads; exceptions propagate to the caller.
        /// </summary>
        public override void SaveSettings()
        {
            string fileName = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + this.Name + ".xml");
            if (!string.IsNullOrEmpty(this.SettingsFilename)) fileName = this.SettingsFilename;
            FileInfo fileInfo = new FileInfo(fileName);

            fileName = Global.SettingsCamerasPath + fileInfo.Name;
            XmlSerializationHelper.Serialize<DetectorSettings>(fileName, this.Settings);
        }

        /// <summary>
        /// Writes to exactly the given path and returns false on any exception.
        /// </summary>
        public bool SaveSettings(string filename)
        {
            try
            {

                XmlSerializationHelper.Serialize<DetectorSettings>(filename, this.Settings);
                return true;

            }
            catch (Exception) { return false; }
        }
        #endregion



        #region PropertiesFile

        /// <summary>
        /// Uses the same naming as the settings file but with a ".properties" suffix. Colons are
        /// removed from the assembly-based name, e.g. C:\x\D.dll gives C\x\D_Cam1.properties, whose
        /// file name D_Cam1.properties is then looked up in SettingsCamerasPath. A SettingsFilename
        /// only has its extension changed.
        /// </summary>
        public bool LoadProperties()
        {
            string fileName = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + this.Name + ".properties");
            fileName = fileName.Replace(":", ""); //remove invalid chars

            if (!string.IsNullOrEmpty(this.SettingsFilename)) fileName = Path.ChangeExtension(this.SettingsFilename, ".properties");

            FileInfo fileInfo = new FileInfo(fileName);
            if (File.Exists(fileName))
            {
                var newfile = Global.SettingsCamerasPath + fileInfo.Name;
                if (File.Exists(fileName)) File.Delete(fileName);
            }

            fileName = Global.SettingsCamerasPath + fileInfo.Name;

            if (File.Exists(fileName))
            {
                this.Properties = XmlSerializationHelper.Deserialize<DetectorProperties>(fileName);
                return true;
            }
            else return false;

        }

        /// <summary>
        /// Mirrors the naming in LoadProperties so that the file written here is the one that
        /// method finds.
        /// </summary>
        public void SaveProperties()
        {
            string fileName = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + this.Name + ".properties");
            fileName = fileName.Replace(":", ""); //remove invalid chars

            if (!string.IsNullOrEmpty(this.SettingsFilename)) fileName = Path.ChangeExtension(this.SettingsFilename, ".properties");
            FileInfo fileInfo = new FileInfo(fileName);

            fileName = Global.SettingsCamerasPath + fileInfo.Name;
            XmlSerializationHelper.Serialize<DetectorProperties>(fileName, this.Properties);
        }

        #endregion



        #region Cooling

        /// <summary>
        /// Returns the reading in whole degrees converted to float, or null when the wrapper
        /// reports failure; SetupAcquisition falls back to the set point when it gets null.
        /// </summary>
        public float? GetTemperature()
        {

            int res = 0;
            if (wrapper.TemperatureControl_GetTemperature(0, ref res, ref this.statusMSG, this.handle)) return (float)res;

            return null;
        }

        /// <summary>
        /// CoolerOn first sends the stored set point, then val is sent truncated toward zero, e.g.
        /// -19.7 becomes -19, so the second call decides the target.
        /// </summary>
        public void SetTemperature(float val)
        {
            CoolerOn();
            wrapper.TemperatureControl_SetTemperature((int)val, ref this.statusMSG, this.handle);
        }

        /// <summary>
        /// Re-runs temperature-control initialisation, discarding the returned range, and then
        /// sends Settings.General.TemperatureSetPoint truncated to int.
        /// </summary>
        public void CoolerOn()
        {
            int minVal, maxVal;
            minVal = 0; maxVal = 0;
            wrapper.TemperatureControl_Init(42223, ref minVal, ref maxVal, ref statusMSG, this.handle);
            wrapper.TemperatureControl_SetTemperature((int)Settings.General.TemperatureSetPoint, ref this.statusMSG, this.handle);
        }

        public void CoolerOff()
        {
            wrapper.TemperatureControl_SwitchOff(ref this.statusMSG, this.handle);
        }

        internal void SetLEDStatus( bool status)
        {
            wrapper.SetLEDStatus(status, ref this.statusMSG, this.handle);
        }
        #endregion



        #region Settings Support

        /// <summary>
        /// The setter casts value to double, so assigning null throws InvalidOperationException;
        /// after storing it, the settings UI is refreshed.
        /// </summary>
        public override double? ExposureTimeInMilliseconds
        {
            get
            {
                return Settings.General.ExposureTime;
            }
            set
            {
                Settings.General.ExposureTime = (double)value;
                this.SettingsControl.Init(this);
            }
        }

        /// <summary>
        /// value.Value throws on null, so callers must pass a number.
        /// </summary>
        public override int? Accumulations
        {
            get
            {
                return this.Settings.General.NumberOfAccumulations;
            }
            set
            {
                this.Settings.General.NumberOfAccumulations = value.Value;
                this.SettingsControl.Init(this);
            }
        }
        #endregion



        #region SetupAcquisition

        /// <summary>
        /// Saves the current settings to file first, then passes the result of ObjectClone.Clone to
        /// the overload instead of this.Settings itself.
        /// </summary>
        public override bool SetupAcquisition()
        {

            this.SaveSettings();
            return this.SetupAcquisition(ObjectClone.Clone<DetectorSettings>(this.Settings));
        }

        /// <summary>
        /// Order: capacity mode, readout speed, exposure, binning, shutter, gain, parameter
        /// mirroring, then the acquisition window and step glue. A failing wrapper step throws, and
        /// the catch turns that into a user error message, a log line and false.
        /// </summary>
        public bool SetupAcquisition(DetectorSettings settings)
        {
            base.SetupAcquisition();
            try
            {
                if (!this.IsOpen) return false;

                // Capacity index 1 means on. It is sent only when the device supports it and the
                // value changed, and the method pauses one second after switching.
                bool capacityMode = (settings.ADC.SelectedCapacityIndex == 1);
                if (this.Properties.Features.CapacityModeAvailable && this.lastCapacityMode != capacityMode)
                {
                    this.lastCapacityMode = capacityMode;
                    if (!wrapper.SetupCapacityMode(capacityMode, ref statusMSG, this.handle)) throw new Exception("SetupCapacityMode: " + wrapper.GetErrorMessageString(statusMSG));
                    System.Threading.Thread.Sleep(1000);
                }

                // SelectedSpeedIndex indexes wrapper.ReadoutSpeeds; an index out of range throws,
                // and the catch below reports it.
                int readoutSpeed = wrapper.ReadoutSpeeds[settings.ADC.SelectedSpeedIndex];
                if (readoutSpeed != this.lastReadoutSpeed)
                {
                    // The cache is updated before the wrapper call, so after a failed call the
                    // next setup with the same speed skips sending it.
                    this.lastReadoutSpeed = readoutSpeed;
                    if (!wrapper.SetReadOutSpeed(readoutSpeed, ref statusMSG, this.handle)) throw new Exception("ReadoutSpeeds: " + wrapper.GetErrorMessageString(statusMSG));
                }

                // The cache compares the requested milliseconds, but at least 1 ms is sent, e.g. a
                // request of 0 sends 1 and caches 0.
                int exposureTime = settings.General.ExposureTimeMillis;
                if (exposureTime != this.lastExposureTime)
                {
                    this.lastExposureTime = exposureTime;
                    if (!wrapper.SetExposure(Math.Max(1, exposureTime), ref statusMSG, this.handle)) throw new Exception("SetExposure: " + wrapper.GetErrorMessageString(statusMSG));
                }


                //1. Region of Interest
                this.SetupROI(settings);

                //2. Trigger
                if (!wrapper.SetShutterTimings(settings.Timing.ShutterOpenTime, settings.Timing.ShutterCloseTime, ref statusMSG, this.handle)) throw new Exception("SetShutterTimings: " + wrapper.GetErrorMessageString(statusMSG));
                // Applied after the shutter timings are set, using the selected shutter-control
                // index.
                if (!wrapper.OpenShutter(settings.Timing.SelectedShutterControlIndex, ref statusMSG, this.handle)) throw new Exception("OpenShutter: " + wrapper.GetErrorMessageString(statusMSG));

                // Gain is sent only when the SetupGain probe in ReadoutProperties succeeded.
                if(this.Properties.Features.GainAvailable)
                { 
                  if (!wrapper.SetupGain(settings.ADC.SelectedGainIndex, ref statusMSG, this.handle)) throw new Exception("SetupGain: " + wrapper.GetErrorMessageString(statusMSG));
                }

                //Keep true Exposuretime!!
                this.SetParameterValue(eParameters.ExposureTimeMilliseconds, (double)settings.General.ExposureTimeMillis, true);
                // The following parameters copy the settings actually used, so that framework
                // readers see the values of this setup.
                this.SetParameterValue(eParameters.ExposureNoOfFramesDelayTimeMilliSeconds, settings.General.NumberOfFramesDelay, true);

                this.SetParameterValue(eParameters.ExposureNoOfAccumulations, settings.General.NumberOfAccumulations, true);
                this.SetParameterValue(eParameters.ExposureAccumulationInBackground, settings.General.AccumulationsInBackground, true);
                this.SetParameterValue(eParameters.ExposureAccumulationsCalcAverage, settings.General.AccumulationsCalcAverage, true);

                this.SetParameterValue(eParameters.ExposureNoOfFrames, settings.General.NumberOfFrames, true);

                // Reads the live temperature; when it cannot be read, the set point is reported
                // instead.
                var temp = this.GetTemperature();
                if (temp == null) temp = (float)settings.General.TemperatureSetPoint;
                this.SetParameterValue(eParameters.PropertyTemperature, (double)temp, true);

                this.SetParameterValue(eParameters.DataFlipHorizontal, settings.Image.FlipHorizontal, true);
                this.SetParameterValue(eParameters.DataFlipVertical, settings.Image.FlipVertical, true);
                this.SetParameterValue(eParameters.DataRotate, settings.Image.Rotate, true);

                // Reads this.Settings rather than the settings argument, as SetupROI does.
                this.SetParameterValue(eParameters.AcquisitionUseExternalTrigger, (this.Settings.Timing.SelectedTriggerModeIndex == 1), true);  //1.. external trigger

                // If no AcquisitionWindow comes back, acqControl keeps the value from an earlier
                // setup, which may still be null.
                var acqWnd = this.Application.Acquisition.OpenAcquisitionWindow(true, false) as AcquisitionWindow;
                if (acqWnd != null) this.acqControl = acqWnd.AcquisitionControl;

                if (this.acqControl != null)
                {
                    this.acqControl.ProgressBar.Value = 0;
                    // A step-glue initialisation failure returns false without an error message.
                    if (this.InitStepGlue(this.acqControl.acquireSetup, this.Settings) == false) return false;
                }

                return true;

            }
            catch (Exception e)
            {
                this.Application.UserInterface.AddErrorMessage("Error setup camera", e.Message, "garrilia driver");
                Logfile.AddString("garrilia_logfile.txt", string.Format("SetupAcquisition() ({0}) - failed [{1}]",  this.handle, e.Message));
                return false;
            }
        }
        /// <summary>
        /// This probes a readout speed by actually setting it on the camera. It resets
        /// lastReadoutSpeed so the next setup sends its speed again.
        /// </summary>
        internal bool IsReadoutSpeedAvailable(int speed)
        {
            var res = wrapper.SetReadOutSpeed(speed, ref statusMSG, this.handle);
            this.lastReadoutSpeed = -1;
            return res;
        }

        /// <summary>
        /// All modes send 0-based inclusive bounds over the whole sensor, and only the bin sizes
        /// differ. It returns true or throws when the binning call fails.
        /// </summary>
        private bool SetupROI(DetectorSettings settings)
        {
            int x1, x2, y1, y2;
            x1 = 0; x2 = 0; y1 = 0; y2 = 0;
            int xBin = 0, yBin = 0;

            int w = (int)this.Properties.ChipInfo.Size.Width;
            int h = (int)this.Properties.ChipInfo.Size.Height;

            // The mode and bin sizes are read from this.Settings, not from the settings argument.
            // Only binning is sent to the camera, so every mode covers the whole sensor.
            switch (this.Settings.ROI.Mode)
            {
                case RegionOfInterestMode.FullSensor:
                    x1 = 0;
                    x2 = w - 1;
                    xBin = 1;

                    y1 = 0;
                    y2 = h - 1;
                    yBin = 1;
                    break;

                case RegionOfInterestMode.FullSensorBinned:
                    x1 = 0;
                    x2 = w - 1;
                    xBin = this.Settings.ROI.FullSensorBinX;

                    y1 = 0;
                    y2 = h - 1;
                    yBin = this.Settings.ROI.FullSensorBinY;
                    break;

                case RegionOfInterestMode.RowsBinned:
                    x1 = 0;
                    x2 = w - 1;
                    xBin = 1;

                    y1 = 0;
                    y2 = h - 1;
                    // Binning all rows into one yields a single line, e.g. a 256-row sensor gives
                    // yBin 256.
                    yBin = h;
                    break;

                case RegionOfInterestMode.Custom: //Custom binning from the first region of the settings
                    x1 = 0;
                    x2 = w - 1;
                    xBin = this.Settings.ROI.ROIs[0].xbin;

                    y1 = 0;
                    y2 = h - 1;
                    yBin = this.Settings.ROI.ROIs[0].ybin;
                    break;

                // Only the bin height is sent here; AcquireSingleFrame picks out the row and
                // combines rows itself.
                case RegionOfInterestMode.Special:
                    x1 = 0;
                    x2 = w - 1;
                    xBin = 1;

                    y1 = 0;
                    y2 = h - 1;
                    yBin = this.Settings.ROI.SpecialBinHeight;
                    break;
            }

            if (!wrapper.SetBinningMode(xBin, yBin, ref statusMSG, this.handle)) throw new Exception("SetBinningMode: " + wrapper.GetErrorMessageString(statusMSG));

            // The Special region is reported as one row with y1=y2=0 and ybin 1, matching the
            // single line AcquireSingleFrame returns in that mode.
            if (this.Settings.ROI.Mode == RegionOfInterestMode.Special)
            {
                var list = new List<RegionDefinition>()
                {
                    new RegionDefinition((ushort)x1, (ushort)x2, (ushort)xBin, (ushort)0, (ushort)0, (ushort)1)
                };
                this.SetParameterValue(eParameters.ExposureRegionOfInterests, list, true);
            }
            else
            {
                var list = new List<RegionDefinition>()
                {
                    new RegionDefinition((ushort)x1, (ushort)x2, (ushort)xBin, (ushort)y1, (ushort)y2, (ushort)yBin)
                };
                this.SetParameterValue(eParameters.ExposureRegionOfInterests, list, true);
            }

            return true;
        }
        #endregion



        #region Acquisition
        /// <summary>
        /// Step glue runs only when it is both available and enabled. Dispatcher.Invoke runs the
        /// progress-bar changes on the UI thread and blocks until they are done.
        /// </summary>
        public override PeldaRa.Document.Frame AcquireFrame()
        {
            if (this.Settings.StepGlue.IsAvailable && this.Settings.StepGlue.IsEnabled == true)
            {
				System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => { acqControl.ProgressBar.Visibility = System.Windows.Visibility.Visible; }));

                // Removing the handler before adding it keeps it attached at most once, and it is
                // removed again once the frame is returned.
                this.OnProgressStatusChanged -= Detector_OnProgressStatusChanged;
                this.OnProgressStatusChanged += Detector_OnProgressStatusChanged;

                var frame = this.AcquireStepGlueFrame(this.acqControl.acquireSetup, this.Settings);

                this.OnProgressStatusChanged -= Detector_OnProgressStatusChanged;

				System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => { acqControl.ProgressBar.Visibility = System.Windows.Visibility.Hidden; }));
				return frame;
            }
            else
            {
				System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => { acqControl.ProgressBar.Visibility = System.Windows.Visibility.Hidden; }));
				return this.AcquireSingleFrame();
            }
        }

        /// <summary>
        /// Acquires one frame synchronously and returns null on any failure after reporting it.
        /// </summary>
        public override PeldaRa.Document.Frame AcquireSingleFrame()
        {

            UnmanagedMemory unmanagedMemory = new UnmanagedMemory();

            try
            {
                int w, h, bytesPerPixel, res;
                w = 0; h = 0; bytesPerPixel = 0;
                if (!wrapper.GetImageSize(ref w, ref h, ref bytesPerPixel, this.handle)) throw new Exception("GetImageSize: " + wrapper.GetErrorMessageString(statusMSG));

                // Buffer size comes from the camera's current image size, e.g. 512 by 1 pixels at
                // 2 bytes per pixel needs 1024 bytes.
                int mSize = w * h * bytesPerPixel;

                IntPtr data = unmanagedMemory.Allocate(mSize);
                if (data == IntPtr.Zero) throw new Exception("AcquireFrame: Memory allocation error");
                System.Threading.Thread.Sleep(50);    //!!! important for trigger

                // The trigger is external when SelectedTriggerModeIndex is 1; CorrectBias comes
                // from the general settings.
                if (!wrapper.StartMeasurement_DynBitDepth(this.Settings.General.CorrectBias, true, true, this.Settings.Timing.SelectedTriggerModeIndex == 1, ref statusMSG, this.handle)) throw new Exception("StartMeasurement_DynBitDepth: " + wrapper.GetErrorMessageString(statusMSG));

                // The deadline is the exposure plus 5000 ms, e.g. 200 ms gives 5.2 s. With an
                // external trigger, waiting for the trigger counts against it too. The loop calls
                // Application.DoEvents between polls instead of sleeping.
                DateTime endTime = DateTime.Now.AddMilliseconds(this.Settings.General.ExposureTimeMillis + 5000);
                while (wrapper.DllIsBusy(this.handle))
                {
                    if (DateTime.Now > endTime) throw new Exception("AcquireFrame: Timeout");

					this.Application.DoEvents(false);
                }

                if (!wrapper.GetMeasurementData_DynBitDepth(data, ref statusMSG, this.handle)) throw new Exception("GetMeasurementData_DynBitDepth: " + wrapper.GetErrorMessageString(statusMSG));

				// Copies the result into a managed array so the unpacking below reads a byte[].
				byte[] dataBytes = new byte[mSize];
				Marshal.Copy(data, dataBytes, 0, mSize);

                Frame frame = new Frame(w, h);

                // Pixels are assembled little-endian, e.g. bytes 0x34, 0x12 at 2 bytes per pixel
                // give 0x1234 = 4660. At 4 bytes per pixel, a top byte of 0x80 or more gives a
                // negative int.
                for (int i = 0; i < frame.Data.Length; i++)
                {
                    int pos = i * bytesPerPixel;
                    res = 0;
                    for (int k = 0; k < bytesPerPixel; k++)
                    {
                        res += dataBytes[pos++] << (8 * k);
                    }
                    frame.Data[i] = res;
                }

                // The native buffer is freed here because its contents were already copied.
                unmanagedMemory.FreeAll();

                // SpecialPosY is 1-based, so row SpecialPosY-1 is taken. With SpecialPosBinY 2 and
                // a following row present, that row is added, and the sum is halved when
                // averaging, e.g. 10 and 14 give 24, or 12 averaged.
                if (this.Settings.ROI.Mode == RegionOfInterestMode.Special)
                {
                    var data1 = frame.GetLine(this.Settings.ROI.SpecialPosY - 1);

                    if (this.Settings.ROI.SpecialPosBinY == 2 && this.Settings.ROI.SpecialPosY < frame.yDim)
                    {

                        var data2 = frame.GetLine(this.Settings.ROI.SpecialPosY);
                        for (int i = 0; i < data1.Length; i++)
                        {
                            data1[i] += data2[i];
                            if (this.Settings.ROI.SpecialPosBinYAverage) data1[i] /= 2;
                        }
                    }
                    frame.Data = data1;
                    frame.yDim = 1;
                }

                return frame;
            }
            catch (Exception e)
            {
                // Frees the buffer on any failure, then reports the error and returns null, which
                // AcquireFrames drops.
                unmanagedMemory.FreeAll();

                this.Application.UserInterface.AddErrorMessage("Error acquire frame", e.Message, "garrilia driver");
                Logfile.AddString("garrilia_logfile.txt", string.Format("SetupAcquisition() ({0}) - failed [{1}]",  this.handle, e.Message));
                return null;
            }
        }

        /// <summary>
        /// Forwards the step-glue progress percentage to the progress bar on the UI thread.
        /// </summary>
        private void Detector_OnProgressStatusChanged(ProgressEventArgs e)
        {
			System.Windows.Application.Current.Dispatcher.Invoke(new Action(() => { acqControl.ProgressBar.Value = (double)e.ProgressPercentValue; }));
        }

        /// <summary>
        /// Returns one frame, or an empty list when the acquisition returned null.
        /// </summary>
        public override List<Frame> AcquireFrames()
        {
            var res = new List<Frame>();

            var frame = this.AcquireFrame();
            if (frame != null) res.Add(frame);

            return res;
        }

        public override Frame AcquireImageAsFrame()
        {
            //Not used
            return null;
        }

        internal Frame AcquireImageAsFrameFast()
        {
            return this.AcquireImageAsFrame();
        }

        /// <summary>
        /// Stops the native measurement and clears IsAcquisitionActive in the settings UI when it
        /// exists.
        /// </summary>
        public override void Abort()
        {
            wrapper.StopMeasurement(this.handle);
            if (this.SettingsControl != null) this.SettingsControl.IsAcquisitionActive = false;
        }
        #endregion

        /// <summary>
        /// Collects detector metadata as named text items. Pixel size is written as "x;y", and the
        /// ROI list is written as its count followed by one "|"-separated entry per region, e.g.
        /// "1|" plus one region string.
        /// </summary>
        public override PeldaRa.Document.Serializable.Group GetSerializableInfo()
        {
            var res = new PeldaRa.Document.Serializable.Group("Detector", true);

            res.AddItem("Name", this.Properties.ChipInfo.Name, true);
            res.AddItem("Serialnumber", this.Properties.Serialnumber, true);
            res.AddItem("Detector_Size", XML.PointToString(new System.Windows.Point(this.Size.Width, this.Size.Height)), true);
            res.AddItem("Pixel_Size", XML.DoubleToString((double)GetParameterValue(eParameters.PropertyXPixelSize, 0.0), false) + ";" + XML.DoubleToString((double)GetParameterValue(eParameters.PropertyYPixelSize, 0.0), false), true);
            if (this.IsParameterAvailable(eParameters.PropertyTemperature)) res.AddItem("Detector_Temperature", XML.DoubleToString((double)GetParameterValue(eParameters.PropertyTemperature, "0.00"), false), true);

            res.AddItem("Exposure_Time_(ms)", XML.DoubleToString(this.Settings.General.ExposureTime, false), true);
            res.AddItem("No_of_Accumulations", this.Settings.General.NumberOfAccumulations.ToString(), true);
            res.AddItem("Calc_Average", this.Settings.General.AccumulationsCalcAverage.ToString(), true);
            res.AddItem("No_of_Frames", this.Settings.General.NumberOfFrames.ToString(), true);
            // The stored gain index is 0-based and is written 1-based, e.g. index 0 is recorded as
            // "1".
            res.AddItem("ADC__Gain", (this.Settings.ADC.SelectedGainIndex + 1).ToString(), true);

            if (this.IsParameterAvailable(eParameters.ExposureRegionOfInterests))
            {
                var listROIs = (List<RegionDefinition>)this.GetParameterValue(eParameters.ExposureRegionOfInterests, null);
                if (listROIs != null && listROIs.Count > 0)
                {
                    string info = listROIs.Count.ToString();
                    foreach (RegionDefinition roi in listROIs)
                    {
                        info += "|" + roi.ToFileInfoString();
                    }
                    res.AddItem("Region_of_Interests", info, true);
                }
            }
            return res;
        }
    }
}
