/*
 * Holds the base detector: identity fields written and read as one Detector XML element, a
 * parameter list keyed by eParameters, and a background acquisition loop. StartThread takes a
 * snapshot of the setup's online corrections and runs ThreadWorker on a new thread. Each frame
 * pass raises the start, begin and status events, calls AcquireFrames and runs every correction
 * over every returned frame. It then packs the result into AcquireData for OnEndAcquire. The loop
 * ends on a cancel flag, an empty result, an exception or StopThread, and then raises
 * OnExitAcquire. SetParameterValue queues changed parameters under ChangedParametersLock so a
 * running acquisition can pick them up.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Media.Imaging;
using System.Xml;

using PeldaRa.Document;
using PeldaRa.Library.Acquisition;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.Tools;

namespace PeldaRa.Hardware.Detector
{
    /// <summary>
    /// Base of every detector plug-in. The hardware file holds plain DetectorBase entries for the
    /// configured cameras; a plug-in driver replaces them by its own instances. A camera whose
    /// driver is not loaded stays a DetectorBase, which opens nothing and acquires nothing.
    /// The acquisition thread (StartThread) calls AcquireFrames once per frame, applies the online
    /// corrections of the setup and reports through the On... events.
    /// </summary>
    public class DetectorBase
    {
        #region Identity (saved in the hardware file)
        /// <summary>
        /// Empty until set; ReadXml turns a missing or empty GUID attribute into a fresh
        /// Guid.NewGuid().
        /// </summary>
        public Guid GUID = Guid.Empty;
        public string Name = "";
        public string DisplayName = "";
        public string DriverName = "";
        /// <summary>Model reported by the device.</summary>
        public string Type = "";
        /// <summary>
        /// Feeds the PropertyXPixelSize/PropertyYPixelSize parameters in SetDefaultParameters and
        /// the XPixelSize/YPixelSize XML attributes.
        /// </summary>
        public Size PixelSize = new Size(0, 0);
        public bool OpenAtStartup = false;
        public bool CanUseAsDemoCamera = false;
        public eDetectorUsage Usage = eDetectorUsage.Default;

        /// <summary>
        /// Virtual so a derived detector can supply the value itself; the base only stores it.
        /// </summary>
        public virtual string SerialNumber { get; set; } = "";
        /// <summary>
        /// Chip size in pixels; SetDefaultParameters builds the default region of interest from it,
        /// and WriteXml stores it truncated to int.
        /// </summary>
        public virtual Size Size { get; set; } = new Size(0, 0);
        public virtual bool IsDemoCamera { get; set; }
        public virtual eDetectorType DetectorType { get; set; } = eDetectorType.None;
        #endregion

        #region State
        /// <summary>
        /// Preferred by GetDriver over a lookup of the registered drivers by DriverName.
        /// </summary>
        public DetectorDriverBase Parent = null;
        /// <summary>
        /// StartThread copies Setup.UsedOnlineCorrections from here; when it is null, no
        /// corrections are applied.
        /// </summary>
        public PeldaRa.Hardware.Setup.Setup Setup = null;
        public Calibration Calibration = new Calibration();
        public SettingsUIBase SettingsControl = null;
        public string SettingsFilename = "";
        public bool IsOpen { get; set; }
        /// <summary>
        /// True while idle; StartThread clears it before the thread starts and ThreadWorker sets it
        /// again on exit.
        /// </summary>
        public bool IsFinished = true;
        /// <summary>
        /// ThreadWorker resets it to null at start; when AcquireFrames returns nothing, OnError
        /// uses it as the message, or "No data acquired" when it is null.
        /// </summary>
        public string ErrorString = null;
        /// <summary>
        /// A nonzero value is reported through OnError when no frames come back; zero is reported
        /// as -1.
        /// </summary>
        public int ErrorCode = 0;
        public bool UseCosmicRayRemoval = false;
        public bool CosmicRayRemovalAfterAccumulations = false;
        /// <summary>
        /// Returned by the base AcquireImage and attached as Image to every AcquireData the loop
        /// sends.
        /// </summary>
        public BitmapSource LastBitmapSource = null;
        public PeldaRa.Library.PlugInSystem.IApplication Application { get { return PeldaRa.Library.Global.application; } }

        /// <summary>
        /// Searched linearly by Type with the first match winning; AddParameter updates an existing
        /// entry rather than adding a second one.
        /// </summary>
        public List<Parameter> Parameters = new List<Parameter>();
        /// <summary>Parameters set during an acquisition; the detector applies and clears them.</summary>
        public List<Parameter> ChangedParameters = new List<Parameter>();
        /// <summary>
        /// Guards ChangedParameters, which the caller's thread fills while the acquisition thread
        /// may be reading it.
        /// </summary>
        public object ChangedParametersLock = new object();

        /// <summary>True while the acquisition thread runs; cleared by StopThread.</summary>
        protected bool threadLoop = false;
        /// <summary>Number of frames delivered since the acquisition thread started.</summary>
        protected int cntFrames = 0;

        /// <summary>
        /// Returned by the SettingsBase property unless a derived class overrides it.
        /// </summary>
        private SettingsBase baseSettings = new SettingsBase();
        /// <summary>The online corrections of the setup that are applied to each frame of the running acquisition.</summary>
        private List<OnlineCorrectionBase> onlineCorrections = new List<OnlineCorrectionBase>();
        /// <summary>
        /// StartThread refuses to start while this thread is alive; StopThread sets it back to null
        /// once the thread has ended.
        /// </summary>
        private Thread thread = null;
        /// <summary>
        /// Replaced by a new StepGlue on every InitStepGlue call.
        /// </summary>
        private StepGlue stepGlue = null;
        #endregion

        #region Events
        public event AcquireBeforeSetupEventHandler AcquisitionBeforeSetup;
        public event AcquireBeginEventHandler OnStartAcquire;
        public event AcquireBeginEventHandler OnBeginAcquire;
        public event AcquireBeginEventHandler OnAcquisitionStatusUpdate;
        public event AcquireEndEventHandler OnEndAcquire;
        public event DefaultEventHandler OnExitAcquire;
        public event ErrorEventHandler OnError;
        public event RestEventHandler OnStartRestTime;
        public event ProgressEventHandler OnProgressStatusChanged;

        /// <summary>
        /// Lets derived detectors raise AcquisitionBeforeSetup; with no subscriber, nothing
        /// happens.
        /// </summary>
        protected void OnAcquisitionBeforeSetup(AcquireBeginEventArgs e)
        {
            AcquisitionBeforeSetup?.Invoke(e);
        }
        #endregion

        #region Virtual members the detector plug-ins override
        public virtual SettingsBase SettingsBase { get { return baseSettings; } }
        public virtual double? ExposureTimeInMilliseconds
        {
            get { return IsParameterAvailable(eParameters.ExposureTimeMilliseconds) ? Convert.ToDouble(GetParameterValue(eParameters.ExposureTimeMilliseconds)) : (double?)null; }
            set { if (value != null) SetParameterValue(eParameters.ExposureTimeMilliseconds, value.Value); }
        }
        /// <summary>
        /// Same pattern as ExposureTimeInMilliseconds: null without the parameter, 0 for an unset
        /// value, and a non-null set is stored and queued.
        /// </summary>
        public virtual int? Accumulations
        {
            get { return IsParameterAvailable(eParameters.ExposureNoOfAccumulations) ? Convert.ToInt32(GetParameterValue(eParameters.ExposureNoOfAccumulations)) : (int?)null; }
            set { if (value != null) SetParameterValue(eParameters.ExposureNoOfAccumulations, value.Value); }
        }
        public virtual bool IsTriggerModeAvailable { get { return false; } }

        /// <summary>Without a driver there is no device to open.</summary>
        public virtual bool Open()
        {
            return false;
        }

        public virtual bool Close()
        {
            IsOpen = false;
            return true;
        }

        public virtual bool LoadSettings() { return true; }
        public virtual void SaveSettings() { }
        /// <summary>
        /// Succeeds only when IsOpen is true; the base Open never sets it.
        /// </summary>
        public virtual bool SetupAcquisition() { return IsOpen; }
        public virtual bool SetupAcquisitionTriggerMode() { return false; }
        /// <summary>
        /// Clearing threadLoop makes ThreadWorker leave after the current frame; StopThread calls
        /// this before waiting.
        /// </summary>
        public virtual void Abort() { threadLoop = false; }

        /// <summary>One frame per region of interest; without a driver there is none.</summary>
        public virtual List<Frame> AcquireFrames() { return null; }

        /// <summary>
        /// Takes the first region's frame and gives null when AcquireFrames returns null or an
        /// empty list.
        /// </summary>
        public virtual Frame AcquireFrame()
        {
            List<Frame> frames = AcquireFrames();
            if (frames == null || frames.Count == 0) return null;
            return frames[0];
        }

        public virtual Frame AcquireSingleFrame() { return AcquireFrame(); }

        /// <summary>The whole chip without binning; without a driver there is none.</summary>
        public virtual Frame AcquireImageAsFrame() { return null; }

        public virtual List<ushort[]> Acquire() { return null; }
        /// <summary>
        /// Gives an empty list rather than null.
        /// </summary>
        public virtual List<ushort[]> AcquireCompleteBuffer() { return new List<ushort[]>(); }
        public virtual BitmapSource AcquireImage() { return LastBitmapSource; }

        /// <summary>Standard parameter set; the region of interest is the full-vertical-binned chip (Size).</summary>
        public virtual void SetDefaultParameters()
        {
            // Example: for a 1024×256 chip the region is RegionDefinition(0, 1023, 1, 0, 255,
            // 256). Because AddParameter updates existing entries, calling this method again
            // refreshes values and does not duplicate them.
            Size chip = Size;
            AddParameter(eParameters.PropertyXPixelSize, "Pixel-Size in µm", PixelSize.Width);
            AddParameter(eParameters.PropertyYPixelSize, "Pixel-Size in µm", PixelSize.Height);
            AddParameter(eParameters.ExposureTimeMilliseconds, "Exposure Time in Milliseconds", 100.0);
            AddParameter(eParameters.ExposureNoOfFrames, "No Of Frames", 1);
            AddParameter(eParameters.ExposureNoOfFramesDelayTimeMilliSeconds, "Time from one to the other frame in Milliseconds", 0.0);
            AddParameter(eParameters.ExposureNoOfAccumulations, "No Of Accumulations", 1);
            AddParameter(eParameters.ExposureAccumulationsCalcAverage, "Calc average if Accumulations are used", false);
            AddParameter(eParameters.ExposureRegionOfInterests, "Region of Interests", new List<RegionDefinition>
            {
                new RegionDefinition(0, (ushort)(chip.Width - 1), 1, 0, (ushort)(chip.Height - 1), (ushort)chip.Height)
            });
            AddParameter(eParameters.DataColorMode, "Color Mode", ColorMode.Grayscale);
        }

        public virtual void SetParametersFromSettings() { }
        public virtual string GetSettingsString() { return ""; }
        public virtual bool SetSettingsFromString(string settings) { return false; }

        /// <summary>
        /// Info.AddGroupsFromSetup adds this group to a document's info. It holds one item per
        /// parameter, named by its eParameters name, with an empty string for a null value.
        /// </summary>
        public virtual PeldaRa.Document.Serializable.Group GetSerializableInfo()
        {
            PeldaRa.Document.Serializable.Group group = new PeldaRa.Document.Serializable.Group("Detector", true);
            group.AddItem("Name", Name, true);
            group.AddItem("Driver", DriverName, true);
            group.AddItem("Serialnumber", SerialNumber, true);
            foreach (Parameter param in Parameters)
                group.AddItem(param.Type.ToString(), param.Value == null ? "" : param.ValueAsString, true);
            return group;
        }

        /// <summary>Stores the value; detectors override it to pass the value on to the device.</summary>
        public virtual bool SaveParameterValue(eParameters param, object value)
        {
            // A parameter the detector lacks gives false, so SetParameterValue then neither stores
            // nor queues anything.
            Parameter p = GetParameter(param);
            if (p == null) return false;
            p.Value = value;
            return true;
        }

        /// <summary>Stores the value and, unless told otherwise, queues the parameter for the running acquisition.</summary>
        public virtual bool SetParameterValue(eParameters param, object value, bool addToChangedParameters = true)
        {
            if (!SaveParameterValue(param, value)) return false;
            if (addToChangedParameters)
            {
                // Queues the same Parameter instance that was just updated, so a later change
                // shows through the queued entry; repeated sets queue it again.
                lock (ChangedParametersLock)
                    ChangedParameters.Add(GetParameter(param));
            }
            return true;
        }

        public override string ToString()
        {
            // Falls back to Name when no display name is set.
            return string.IsNullOrEmpty(DisplayName) ? Name : DisplayName;
        }
        #endregion

        #region Parameters
        /// <summary>Adds the parameter, or updates it when the detector has it already.</summary>
        public void AddParameter(eParameters param, string description, object value)
        {
            // Only a missing parameter is appended; an existing one keeps its place in the list
            // and gets the new description and value.
            Parameter p = GetParameter(param);
            if (p == null)
            {
                p = new Parameter();
                p.Type = param;
                Parameters.Add(p);
            }
            p.Description = description;
            p.Value = value;
        }

        public Parameter GetParameter(eParameters param)
        {
            foreach (Parameter p in Parameters)
                if (p.Type == param) return p;
            return null;
        }

        public bool IsParameterAvailable(eParameters param)
        {
            return GetParameter(param) != null;
        }

        /// <summary>The value, or defaultValue when the detector lacks the parameter or it is unset.</summary>
        public object GetParameterValue(eParameters param, object defaultValue = null)
        {
            Parameter p = GetParameter(param);
            // A parameter that exists but holds null also yields defaultValue.
            if (p == null || p.Value == null) return defaultValue;
            return p.Value;
        }

        public void AddErrorMessage(string message, string description = "", bool showMessage = true)
        {
            // ErrorString is set even when no message is shown, either because showMessage is
            // false or because there is no user interface.
            ErrorString = message;
            if (showMessage && Application != null && Application.UserInterface != null)
                Application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, message, description, DriverName);
        }
        #endregion

        #region Driver
        /// <summary>The driver that created this detector, else the registered driver of the same name.</summary>
        public DetectorDriverBase GetDriver()
        {
            // When the detector has no parent, the first registered driver whose DriverName
            // matches is returned; null when none matches.
            if (Parent != null) return Parent;
            foreach (DetectorDriverBase driver in PeldaRa.Library.PlugInSystem.PlugIns.PlugInsRegisteredDriversDetector)
                if (driver.DriverName == DriverName) return driver;
            return null;
        }
        #endregion

        #region Step & glue
        public bool InitStepGlue(PeldaRa.Hardware.Setup.Setup setup, SettingsBase settings)
        {
            stepGlue = new StepGlue();
            // Each call creates a new StepGlue and hooks its progress to OnProgressStatusChanged
            // through StepGlue_DataAcquired.
            stepGlue.DataAcquired += StepGlue_DataAcquired;
            // Overlap is cast to int, so any fractional part is dropped before Init.
            return stepGlue.Init(setup, settings.StepGlue.WavelengthFrom, settings.StepGlue.WavelengthTo, (int)settings.StepGlue.Overlap,
                settings.StepGlue.SkipLeftPixels, settings.StepGlue.SkipRightPixels);
        }

        /// <summary>
        /// Moves the spectrometer over the range and glues the spectra into one frame. Step & glue is
        /// switched off meanwhile, so the detector's AcquireFrame takes plain frames.
        /// </summary>
        public Frame AcquireStepGlueFrame(PeldaRa.Hardware.Setup.Setup setup, SettingsBase settings)
        {
            if (!InitStepGlue(setup, settings)) return null;
            // Keeps the caller's flag so the finally block can restore it on every exit path,
            // including an exception or the null returns.
            bool enabled = settings.StepGlue.IsEnabled;
            settings.StepGlue.IsEnabled = false;
            try
            {
                Document.Document doc = stepGlue.DoAcquisition();
                // A failed or empty glue acquisition gives null rather than an empty frame.
                if (doc == null || doc.Frames.Count == 0) return null;
                return doc.Frames[0];
            }
            finally
            {
                settings.StepGlue.IsEnabled = enabled;
            }
        }

        private void StepGlue_DataAcquired(AcquisitionEventArgs e)
        {
            // Example: Index 4 of Count 10 gives (5 × 100 / 10) = 50 percent; a Count of 0 reports
            // 100, and Math.Min caps the result at 100.
            int percent = e.Count > 0 ? (int)((e.Index + 1) * 100.0 / e.Count) : 100;
            OnProgressStatusChanged?.Invoke(new ProgressEventArgs(this, Math.Min(100, percent)));
        }
        #endregion

        #region Acquisition thread
        /// <summary>
        /// Starts the acquisition: the configured number of frames once, or repeatedly until
        /// StopThread (focus mode, onlyOnce false). With waitForFinish the call returns at the end.
        /// </summary>
        public bool StartThread(bool onlyOnce = true, bool waitForFinish = false)
        {
            // Returns false instead of starting a second acquisition while one is running.
            if (thread != null && thread.IsAlive) return false;
            // Copied into a new list, so changes to the setup's list during the acquisition do not
            // affect the running loop.
            onlineCorrections = Setup != null ? new List<OnlineCorrectionBase>(Setup.UsedOnlineCorrections) : new List<OnlineCorrectionBase>();
            // Both flags are set before the thread starts, so a caller polling IsFinished right
            // after the call already sees false.
            IsFinished = false;
            threadLoop = true;
            thread = new Thread(new ParameterizedThreadStart(ThreadWorker));
            // As a background thread, it does not keep the process alive on exit.
            thread.IsBackground = true;
            thread.Start(onlyOnce);
            if (waitForFinish)
                while (thread != null && thread.IsAlive)
                {
                    // DoEvents keeps the calling UI thread responsive while it waits; without an
                    // application, it polls every 10 ms.
                    if (Application != null) Application.DoEvents(); else Thread.Sleep(10);
                }
            return true;
        }

        /// <summary>Ends the loop after the current frame and waits for the thread; called from the thread itself, it does nothing.</summary>
        public void StopThread()
        {
            // A local copy keeps the waiting loop on the same thread object even if the field
            // changes meanwhile.
            Thread t = thread;
            // Waiting for itself would never end, so a call from the worker thread, for example
            // from an event handler, returns without even clearing threadLoop; handlers set Cancel
            // instead.
            if (t != null && t == Thread.CurrentThread) return;
            threadLoop = false;
            if (t == null) return;
            Abort();
            while (t.IsAlive)
            {
                if (Application != null) Application.DoEvents(); else Thread.Sleep(10);
            }
            thread = null;
        }

        private void ThreadWorker(object onlyOnce)
        {
            // The frame counter restarts with every StartThread.
            cntFrames = 0;
            ErrorString = null;
            try
            {
                // Example: a stored 0 or a missing parameter both give 1 frame; accumulations are
                // clamped the same way.
                int frames = Math.Max(1, Convert.ToInt32(GetParameterValue(eParameters.ExposureNoOfFrames, 1)));
                int accumulations = Math.Max(1, Convert.ToInt32(GetParameterValue(eParameters.ExposureNoOfAccumulations, 1)));
                // No lower bound here; a zero or negative delay simply skips the rest time below.
                double delay = Convert.ToDouble(GetParameterValue(eParameters.ExposureNoOfFramesDelayTimeMilliSeconds, 0.0));
                do
                {
                    // threadLoop is tested before each frame, so StopThread or Abort ends the run
                    // between frames.
                    for (int frame = 0; frame < frames && threadLoop; frame++)
                    {
                        AcquireBeginEventArgs begin = new AcquireBeginEventArgs(this) { NoOfFrames = frames, NoOfAccumulations = accumulations, NoOfFrame = frame };
                        OnStartAcquire?.Invoke(begin);
                        OnBeginAcquire?.Invoke(begin);
                        // OnStartAcquire and OnBeginAcquire share this args object, so a Cancel
                        // set by either handler stops the whole acquisition.
                        if (begin.Cancel) { threadLoop = false; break; }
                        OnAcquisitionStatusUpdate?.Invoke(begin);

                        List<Frame> acquired = AcquireFrames();
                        // An empty result after a stop request is taken as the abort taking effect
                        // and ends the loop without an error.
                        if (!threadLoop && (acquired == null || acquired.Count == 0)) break;
                        if (acquired == null || acquired.Count == 0)
                        {
                            OnError?.Invoke(new ErrorEventArgs(this, ErrorCode != 0 ? ErrorCode : -1, ErrorString ?? "No data acquired"));
                            threadLoop = false;
                            break;
                        }

                        // Corrections run in setup order, each over every region's frame; ref lets
                        // a correction replace the frame object.
                        foreach (OnlineCorrectionBase correction in onlineCorrections)
                            for (int i = 0; i < acquired.Count; i++)
                            {
                                Frame corrected = acquired[i];
                                correction.DoCorrection(ref corrected);
                                acquired[i] = corrected;
                            }

                        AcquireData data = new AcquireData();
                        data.Frames = acquired;
                        // A stored value that is not a ColorMode falls back to Grayscale.
                        data.ColorMode = GetParameterValue(eParameters.DataColorMode) is ColorMode mode ? mode : ColorMode.Grayscale;
                        data.TimeStamp = DateTime.Now.ToBinary();
                        // The "as" cast gives null when the stored value is not a
                        // List<RegionDefinition>.
                        data.RegionOfInterests = GetParameterValue(eParameters.ExposureRegionOfInterests, new List<RegionDefinition>()) as List<RegionDefinition>;
                        data.NoOfFrames = frames;
                        data.NoOfAccumulations = accumulations;
                        data.NoOfFrame = frame;
                        data.Image = LastBitmapSource;
                        AcquireEventArgs end = new AcquireEventArgs(this, data);
                        OnEndAcquire?.Invoke(end);
                        cntFrames++;
                        // Cancel from an OnEndAcquire handler stops after this frame; the frame
                        // itself has already been counted.
                        if (end.Cancel) threadLoop = false;

                        // Rest happens only between frames, never after the last one; the cast
                        // truncates, so 12.7 ms sleeps 12 ms.
                        if (delay > 0 && threadLoop && frame < frames - 1)
                        {
                            OnStartRestTime?.Invoke(new RestEventArgs(this, (int)delay));
                            Thread.Sleep((int)delay);
                        }
                    }
                }
                while (!(bool)onlyOnce && threadLoop);
            }
            catch (Exception ex)
            {
                // The message is stored for later callers and also sent through OnError with code
                // -1.
                ErrorString = ex.Message;
                OnError?.Invoke(new ErrorEventArgs(this, -1, ex.Message));
            }
            // Runs after a normal end, a cancel or a caught exception, so IsFinished and
            // OnExitAcquire also follow a failed acquisition.
            threadLoop = false;
            IsFinished = true;
            OnExitAcquire?.Invoke();
        }
        #endregion

        #region XML
        public void WriteXml(XmlTextWriter xmlOut)
        {
            // Writes a single Detector element with attributes only; ReadXml reads the same
            // attribute names back.
            xmlOut.WriteStartElement("Detector");
            xmlOut.WriteAttributeString("GUID", GUID.ToString());
            xmlOut.WriteAttributeString("Name", Name);
            xmlOut.WriteAttributeString("DisplayName", DisplayName);
            xmlOut.WriteAttributeString("Driver", DriverName);
            xmlOut.WriteAttributeString("SerialNumber", SerialNumber);
            xmlOut.WriteAttributeString("Type", Type);
            xmlOut.WriteAttributeString("DetectorType", XML.ConvertToString(DetectorType));
            xmlOut.WriteAttributeString("XPixels", XML.ConvertToString((int)Size.Width));
            xmlOut.WriteAttributeString("YPixels", XML.ConvertToString((int)Size.Height));
            xmlOut.WriteAttributeString("XPixelSize", XML.ConvertToString(PixelSize.Width));
            xmlOut.WriteAttributeString("YPixelSize", XML.ConvertToString(PixelSize.Height));
            xmlOut.WriteAttributeString("OpenAtStartup", XML.ConvertToString(OpenAtStartup));
            xmlOut.WriteAttributeString("IsDemoCamera", XML.ConvertToString(IsDemoCamera));
            xmlOut.WriteAttributeString("CanUseAsDemoCamera", XML.ConvertToString(CanUseAsDemoCamera));
            xmlOut.WriteAttributeString("Usage", XML.ConvertToString(Usage));
            xmlOut.WriteEndElement();
        }

        /// <summary>Reads the attributes of the Detector element the reader stands on; missing ones keep the defaults.</summary>
        public void ReadXml(XmlTextReader xmlIn)
        {
            string guid = XML.GetAttribute(xmlIn, "GUID", "");
            // An empty or missing GUID attribute gives a new identity, so a file entry without an
            // ID still gets a unique one.
            GUID = guid == "" ? Guid.NewGuid() : new Guid(guid);
            Name = XML.GetAttribute(xmlIn, "Name", "");
            // DisplayName defaults to the Name just read when the attribute is missing.
            DisplayName = XML.GetAttribute(xmlIn, "DisplayName", Name);
            DriverName = XML.GetAttribute(xmlIn, "Driver", "");
            SerialNumber = XML.GetAttribute(xmlIn, "SerialNumber", "");
            Type = XML.GetAttribute(xmlIn, "Type", "");
            DetectorType = (eDetectorType)XML.ConvertFromString(typeof(eDetectorType), XML.GetAttribute(xmlIn, "DetectorType", "None"));
            // Pixel counts are read as int and stored in Size, matching the int truncation in
            // WriteXml.
            Size = new Size((int)XML.ConvertFromString(typeof(int), XML.GetAttribute(xmlIn, "XPixels", "0")),
                            (int)XML.ConvertFromString(typeof(int), XML.GetAttribute(xmlIn, "YPixels", "0")));
            PixelSize = new Size(XML.StringToDouble(XML.GetAttribute(xmlIn, "XPixelSize", "0")),
                                 XML.StringToDouble(XML.GetAttribute(xmlIn, "YPixelSize", "0")));
            OpenAtStartup = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, "OpenAtStartup", "False"));
            IsDemoCamera = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, "IsDemoCamera", "False"));
            CanUseAsDemoCamera = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, "CanUseAsDemoCamera", "False"));
            Usage = (eDetectorUsage)XML.ConvertFromString(typeof(eDetectorUsage), XML.GetAttribute(xmlIn, "Usage", "Default"));
        }
        #endregion
    }
}
