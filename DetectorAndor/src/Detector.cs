/*
 * Drives one camera through the SDK for the host acquisition framework and turns its readouts into
 * Frame objects. Open selects the camera by handle and loads cached hardware properties and XML
 * settings; on first use it reads the capabilities from the camera and stores them as JSON.
 * SetupAcquisition snapshots the settings into usedSettings, converts the ROI settings into
 * zero-based RegionDefinitions, programs the SDK and allocates the shared dataArray to the
 * expected readout size. The acquire methods then fill that same buffer through AcquireFromAndor,
 * so a setup call must come before any acquisition. After the read they subtract the bias, apply
 * software binning and repair defective pixels.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Media.TextFormatting;
using ATMCD64CS;
using DetectorAndor.Controls;
using PeldaRa;
using PeldaRa.Controls;
using PeldaRa.Controls.Acquisition;
using PeldaRa.Controls.Document;
using PeldaRa.Controls.General;
using PeldaRa.Document;
using PeldaRa.Document.Serializable;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.Tools;
using File = System.IO.File;
using FileInfo = System.IO.FileInfo;
using Parameter = PeldaRa.Hardware.Detector.Parameter;

namespace DetectorAndor
{
    /// <summary>
    /// A camera driver for the host framework. Hardware facts live in Properties, the user's
    /// choices live in Settings, and the per-run snapshot lives in usedSettings.
    /// </summary>
    public class Detector : DetectorBase
    {
        
        /// <summary>
        /// Camera index passed to SetCurrentCamera in Open; it also tags the log lines written
        /// while properties are read.
        /// </summary>
        internal int handle;

        

        /// <summary>
        /// A bitmask test against the stored capability word: true when any bit of mode is also set
        /// in ulAcqModes, so a mode of 0 always gives false.
        /// </summary>
        public bool IsAcqModeAvailable(uint mode)
        {
            if ((Properties.Capabilities.ulAcqModes & mode) == 0) return false;
            return true;
        }

        /// <summary>
        /// Same bitmask test against ulReadModes; ReadoutProperties uses it to decide which read
        /// modes are offered.
        /// </summary>
        public bool IsReadModeAvailable(uint mode)
        {
            if ((Properties.Capabilities.ulReadModes & mode) == 0) return false;
            return true;
        }


        /// <summary>
        /// Same bitmask test against the frame-transfer read-mode word ulFTReadModes.
        /// </summary>
        public bool IsFtReadModeAvailable(uint mode)
        {
            if ((Properties.Capabilities.ulFTReadModes & mode) == 0) return false;
            return true;
        }

        /// <summary>
        /// Same bitmask test against ulTriggerModes; ReadoutProperties builds Timing_Modes from it,
        /// so the result fixes which trigger indices exist.
        /// </summary>
        public bool IsTriggerModeAvailable(uint mode)
        {
            if ((Properties.Capabilities.ulTriggerModes & mode) == 0) return false;
            return true;
        }

        /// <summary>
        /// EM gain counts as available whenever the capability word is non-zero. This gates
        /// SetEMGainMode in Open and ReadoutProperties, and SetEMCCDGain in SetupAcquisition.
        /// </summary>
        public bool IsEMModeAvailable
        {
            get {
                if (this.Properties.Capabilities.ulEMGainCapability == 0) return false;
                return true;
            }
        }

        /// <summary>
        /// Numeric values are matched against ulCameraType by a plain cast, so each member must
        /// keep its explicit number.
        /// </summary>
        public enum eCameraType : int
        {
            AC_CAMERATYPE_PDA = 0,
            AC_CAMERATYPE_IXON = 1,
            AC_CAMERATYPE_ICCD = 2,
            AC_CAMERATYPE_EMCCD = 3,
            AC_CAMERATYPE_CCD = 4,
            AC_CAMERATYPE_ISTAR = 5,
            AC_CAMERATYPE_VIDEO = 6,
            AC_CAMERATYPE_IDUS = 7,

            AC_CAMERATYPE_NEWTON = 8,
            AC_CAMERATYPE_SURCAM = 9,
            AC_CAMERATYPE_USBICCD = 10,

            AC_CAMERATYPE_LUCA = 11,
            AC_CAMERATYPE_RESERVED = 12,

            AC_CAMERATYPE_IKON = 13,
            AC_CAMERATYPE_INGAAS = 14,
            AC_CAMERATYPE_IVAC = 15,
            AC_CAMERATYPE_UNPROGRAMMED = 16,
            AC_CAMERATYPE_CLARA = 17,
            AC_CAMERATYPE_USBISTAR = 18,
            AC_CAMERATYPE_SIMCAM = 19,
            AC_CAMERATYPE_NEO = 20,
            AC_CAMERATYPE_IXONULTRA = 21,
            AC_CAMERATYPE_VOLMOS = 22,
        }

        /// <summary>
        /// A plain cast with no range check; a type code outside the enum comes back as an unnamed
        /// enum value.
        /// </summary>
        public Detector.eCameraType GetCameraType()
        {
            return (Detector.eCameraType)Properties.Capabilities.ulCameraType;
        }

        /// <summary>
        /// Returns the short cameratype...
        /// </summary>
        /// <returns></returns>
        public string GetCameraTypeString()
        {
            // Strips the common prefix from the enum name, so a type code of 21 yields
            // "IXONULTRA". A code with no enum member prints as its number.
            return ((Detector.eCameraType)Properties.Capabilities.ulCameraType).ToString().Replace("AC_CAMERATYPE_", "");
        }

        

        /// <summary>
        /// Frame capacity of the camera's circular buffer, set during SetupAcquisition; -1 means
        /// the query failed.
        /// </summary>
        internal long CircularBufferSize = 0;
        /// <summary>
        /// Readout time in milliseconds, converted from the SDK's seconds in SetupAcquisition and
        /// published as PropertyReadoutTime.
        /// </summary>
        internal float ReadoutTime = 0;
        /// <summary>
        /// Set true at the end of a successful SetupAcquisition and cleared first thing in Abort.
        /// </summary>
        internal bool doLoop = false;
        /// <summary>
        /// Acquisition control captured from the acquisition window in SetupAcquisition;
        /// AcquireFrame and the progress handler cast it to DocumentControl to drive its progress
        /// bar.
        /// </summary>
        AcquisitionControl acqControl = null;
        private object lockObject = "";
        /// <summary>
        /// Hardware description (chip, capabilities, ADC channels, temperature and EM ranges),
        /// loaded from file in Open or read from the camera by ReadoutProperties.
        /// </summary>
        internal DetectorProperties Properties = new DetectorProperties();
        /// <summary>
        /// Snapshot of Settings taken at setup time, so that edits made while a run is going on do
        /// not change the run.
        /// </summary>
        internal DetectorSettings usedSettings = new DetectorSettings();
        internal DetectorSettings Settings = new DetectorSettings();
        internal bool ROIMode_Changed = false;
        /// <summary>
        /// Zero-based regions built by GetRegionDefinitionsFromSettings for the current setup;
        /// entry 0 decides the SDK image area and the buffer size.
        /// </summary>
        internal List<RegionDefinition> usedROIs = new List<RegionDefinition>();
        /// <summary>
        /// Buffer strategy chosen at setup; it decides both the SDK acquisition mode and how
        /// AcquireFromAndor waits for an image.
        /// </summary>
        internal CycleBufferMode cycleBufferMode = CycleBufferMode.CycleModeDefault;
        /// <summary>
        /// Readout buffer, allocated in SetupAcquisition at exactly the size the programmed read
        /// mode returns and reused by every read. Callers that keep data must copy it.
        /// </summary>
        internal UInt16[] dataArray = null;

        /// <summary>
        /// Reads one image into dataArray and returns that shared array itself. The method returns
        /// null when the camera is closed, no ROI is given, or the status query fails or reports
        /// neither idle nor acquiring. The rois argument is only used to decide whether the
        /// sawtooth correction applies; the image geometry comes from the last setup.
        /// </summary>
        public ushort[] AcquireFromAndor(List<RegionDefinition> rois)
        {
            if (!IsOpen || rois == null || rois.Count == 0) return null;

            uint result;
            int status=0;
            result = andor.GetStatus(ref status);
            if ((result != AndorSDK.DRV_SUCCESS) || (status != AndorSDK.DRV_IDLE && status != AndorSDK.DRV_ACQUIRING)) return null;

            // Exposure time is the only parameter change applied while acquiring. The running
            // acquisition is aborted, the new time is set and the acquisition is restarted. The
            // value is stored in milliseconds but the SDK takes seconds, so 250 ms becomes 0.25.
            if (ChangedParameters.Count > 0)
            {
                lock (ChangedParametersLock)
                {
                    foreach (Parameter param in ChangedParameters)
                    {
                        switch (param.Type)
                        {
                            case eParameters.ExposureTimeMilliseconds:
                                result = andor.AbortAcquisition();
                                result = andor.SetExposureTime((float)((double)param.Value / 1000.0));
                                result = andor.StartAcquisition();
                                break;
                        }
                    }
                }

                // Every queued change is dropped here, including any type the switch above does
                // not handle.
                ChangedParameters.Clear();
            }

            // Falls back to OVERWRITE when the parameter holds no value; SetupAcquisition stores
            // the mode it actually chose here.
            cycleBufferMode=(CycleBufferMode)GetParameterValue(eParameters.ExposureCycleBufferMode, CycleBufferMode.OVERWRITE);

            switch (cycleBufferMode)
            {
                // Single-shot path: start an acquisition, block until the SDK signals completion,
                // then copy the newest image. An acquisition that is already running counts as a
                // valid start.
                case CycleBufferMode.CycleModeDefault:
                case CycleBufferMode.NONE:
                    result = andor.StartAcquisition();
                    if (result != AndorSDK.DRV_SUCCESS && result != AndorSDK.DRV_ACQUIRING) return null;
                    result = andor.WaitForAcquisition();

                    if(result== AndorSDK.DRV_SUCCESS)
                        result = andor.GetMostRecentImage16(dataArray, (uint)dataArray.Length);
                    break;
                // Continuous path: the kinetic series was already started by SetupAcquisition, so
                // this only waits for the next image. The completed-image counter is sampled once
                // into last and then polled into status2. The loop ends when the counter moves,
                // when the camera leaves the acquiring state, or when threadLoop is cleared.
                // Events are pumped between polls.
                case CycleBufferMode.OVERWRITE:
                    int first = 0;
                    int last = 0;
                    int status2 = 0;

                    result = andor.GetAcquisitionProgress(ref first, ref last);
                    do
                    {
                        if (threadLoop)
                            result = andor.GetStatus(ref status);

                        if (threadLoop)
                            result = andor.GetAcquisitionProgress(ref first, ref status2);

                        if (threadLoop)
                            Application.DoEvents();

                    } while (threadLoop && (last == status2) && (status == AndorSDK.DRV_ACQUIRING));

                    // If threadLoop was cleared the buffer is not refreshed and the previous image
                    // is returned.
                    if (threadLoop)
                        result = andor.GetMostRecentImage16(dataArray, (uint)dataArray.Length);

                    break;
            }
            // Evens out the level offset between even and odd pixels of a single-row readout. d
            // and d1 hold three-pixel sums of the even and odd neighbourhoods; near the end a
            // two-pixel sum times 1.5 takes their place. c2 = (d - d1) / 6 is half the gap between
            // the two means. For even neighbours of 110 and odd neighbours of 90, d = 330, d1 =
            // 270 and c2 = 10, so both become 100.
            if (rois[0].HeightRaw == 1 && this.Settings.General.CorrectInGaAsSawToothPattern)
            {
                // Indices 0 to 2 are never changed, and the seeds read index 4, so the row needs
                // at least five pixels. The correction written at index i uses the c2 computed in
                // the step before it.
                int n = dataArray.Length;
                UInt16[] dataArray_cor = (UInt16[])dataArray.Clone();
                double d = (dataArray_cor[2] + dataArray_cor[4])*1.5;
                double d1 = (dataArray_cor[1] + dataArray_cor[3]) * 1.5;
                double c2 = 0;
                for (int i = 3; i < n; i++)
                {
                    if ((i & 1) == 0)
                    {
                        if (i + 2 < n-1)
                            d = dataArray_cor[i - 2] + dataArray_cor[i] + dataArray_cor[i + 2];
                        else
                            d = (dataArray_cor[i - 2] + dataArray_cor[i]) * 1.5;
                        dataArray[i] = (UInt16)(dataArray_cor[i] - c2);
                    }
                    else
                    {
                        if (i + 2 < n - 1)
                            d1 = dataArray_cor[i - 2] + dataArray_cor[i] + dataArray_cor[i + 2];
                        else
                            d1 = (dataArray_cor[i - 2] + dataArray_cor[i]) * 1.5;
                        dataArray[i] = (UInt16)(dataArray_cor[i] + c2);
                    }
                   c2 = (d - d1) / 6;
                }
            }

            return dataArray;
        }

        /// <summary>
        /// Empties the camera buffer oldest-first until the SDK stops returning success, cloning
        /// each image because dataArray is overwritten on the next read. Any exception is reported
        /// and turned into an empty list.
        /// </summary>
        public override List<UInt16[]> AcquireCompleteBuffer()
        {
            try
            {
                UInt32 result = 0;
                int first = 0, last = 0;
                result = andor.GetNumberNewImages(ref first, ref last);
                List<UInt16[]> ret = new List<UInt16[]>();
                do
                {
                    result = andor.GetOldestImage16(dataArray, (UInt32)dataArray.Length);
                    if (result == AndorSDK.DRV_SUCCESS)
                        ret.Add((UInt16[])dataArray.Clone());
                } while (result == AndorSDK.DRV_SUCCESS);
                return ret;
            }
            catch (Exception err)
            {
                AddErrorMessage("Error in AcquireCompleteBuffer - " + err.Message, "", true);
                return new List<UInt16[]>();
            }
        }

        /// <summary>
        /// The full-chip ROI only steers the sawtooth check; the data layout comes from the last
        /// setup, so dataArray must not be longer than the width times height of the chip. Each
        /// value becomes raw minus BiasValue when CorrectBias is on, and raw when it is off.
        /// </summary>
        public override PeldaRa.Document.Frame AcquireImageAsFrame()
        {
            var tmp = AcquireFromAndor(new List<RegionDefinition>() { new RegionDefinition(0, (UInt16)(this.Properties.ChipInfo.Size.Width - 1), 1, 0, (UInt16)(this.Properties.ChipInfo.Size.Height - 1), 1) });
            if (tmp != null)
            {
                Frame frame = null;

                int b = this.Settings.General.BiasValue;
                if (!this.Settings.General.CorrectBias) b = 0;
                frame = new Frame((int)this.Properties.ChipInfo.Size.Width, (int)this.Properties.ChipInfo.Size.Height);
                for (int i =0;i<tmp.Length;i++)
                    frame.Data[i] = tmp[i]-b;
                return frame;
            }
            return null;
        }

        /// <summary>
        /// Takes a quick full-sensor image at the fastest readout speed. Any run is aborted and
        /// Settings are saved first. A cloned copy of Settings is forced to FullSensor, so the
        /// user's Settings object is left as it was. threadLoop stays true only for the length of
        /// this call.
        /// </summary>
        internal PeldaRa.Document.Frame AcquireImageAsFrameFast()
        {
            Abort();
            
            Frame frame = null;

            SaveSettings();
            
            DetectorSettings newSettings = ObjectClone.Clone<DetectorSettings>(this.Settings);
            newSettings.ROI.Mode = RegionOfInterestMode.FullSensor;

           
            float max = 0;
            int channel = 0;
            int channel_ok = 0;
            threadLoop = true;
            // Picks the first entry with the highest HSSpeed; for speeds 0.05, 1 and 3 the index
            // is 2. Entries are the flattened channel, amplifier and speed combinations built by
            // ReadoutProperties.
            foreach (var c in this.Properties.ADC_AD_Channels)
            {
                if (c.HSSpeed > max)
                {
                    max = c.HSSpeed;
                    channel_ok = channel;
                }
                channel++;
            }

            newSettings.ADC.SelectedSpeedIndex = channel_ok;

            // With useFullChipImaging set, the regions are always the whole chip at 1×1 binning,
            // which matches the FullSensor mode programmed by the setup call.
            var rois = GetRegionDefinitionsFromSettings(newSettings, true);
            if (!SetupAcquisition(newSettings))
            {
                Application.UserInterface.AddMessage(
                    System.Drawing.SystemIcons.Error
                    , "Camera-Setup failed", "AcquireImageAsFrame()", "Andor Driver");
                return null;
            }

            // The frame is filled only when the buffer length equals the ROI area; otherwise it
            // stays at its initial contents.
            var tmp = AcquireFromAndor(rois);
            if (tmp != null)
            {
                frame = new Frame(rois[0].Width, rois[0].Height);
                if (frame.Data.Length == tmp.Length)
                {
                    for (int i = 0; i < tmp.Length; i++)
                    {
                        frame.Data[i] = tmp[i];
                    }
                }
            }
            else Application.UserInterface.AddMessage(
                    System.Drawing.SystemIcons.Error
                    , "No result", "AcquireImageAsFrame()", "Andor Driver");
            threadLoop = false;
            return frame;

        }

        /// <summary>
        /// Stops a running camera acquisition and marks the settings control idle. The SDK abort is
        /// sent only when the status reads acquiring, so calling this while idle or closed is
        /// harmless.
        /// </summary>
        public override void Abort()
        {
            doLoop = false;// if not false the application hangs
            if (IsOpen)
            {
                uint result;
                int status = 0;
                result = andor.GetStatus(ref status);
                if (status == AndorSDK.DRV_ACQUIRING)
                {
                    result = andor.AbortAcquisition();
                }
            }
            if (SettingsControl != null) SettingsControl.IsAcquisitionActive = false;
        }

        /// <summary>
        /// Picks step-and-glue when the camera supports it and the user enabled it, otherwise a
        /// plain single frame. Progress-bar changes go through the UI dispatcher because this runs
        /// on the acquisition thread, and Invoke blocks until the UI thread has applied them.
        /// acqControl must have been set by SetupAcquisition.
        /// </summary>
        public override Frame AcquireFrame()
        {
            if (Settings.StepGlue.IsAvailable && Settings.StepGlue.IsEnabled)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    (acqControl as DocumentControl).ProgressBar.Visibility = Visibility.Visible;
                }));
                // Removing before adding keeps exactly one subscription even if an earlier run
                // left the handler attached.
                this.OnProgressStatusChanged -= Detector_OnProgressStatusChanged;
                this.OnProgressStatusChanged += Detector_OnProgressStatusChanged;

                var result = this.AcquireStepGlueFrame(acqControl.acquireSetup, this.Settings);

                this.OnProgressStatusChanged -= Detector_OnProgressStatusChanged;
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    (acqControl as DocumentControl).ProgressBar.Visibility = Visibility.Hidden;
                }));
                return result;
            }
            else
            {
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    (acqControl as DocumentControl).ProgressBar.Visibility = Visibility.Hidden;
                }));

                return this.AcquireSingleFrame();
            }
        }

        /// <summary>
        /// do the acquisition -> copy data from cameras into a frame
        /// </summary>
        /// <returns></returns>
        public override PeldaRa.Document.Frame AcquireSingleFrame()
        {
            // Builds a frame from one readout. Geometry comes from the ExposureRegionOfInterests
            // parameter that SetupAcquisition published, so it matches the programmed readout. The
            // bias is subtracted, and defects are then repaired in frame coordinates.
            Frame frame = null;

            var rois=(List<RegionDefinition>)GetParameterValue(eParameters.ExposureRegionOfInterests);

            if (rois == null || rois.Count == 0) return null;
            RegionDefinition roi = rois[0];

            // When the read fails the caller gets this empty frame rather than null.
            frame = new Frame();
            
            UInt16[] tmp = AcquireFromAndor(rois);

            if (tmp != null)
            {


                int b = this.Settings.General.BiasValue;
                if (!this.Settings.General.CorrectBias) b = 0;
                // Get data
                if (this.Settings.ROI.UseSoftwareBinning)
                {
                    frame = new Frame(roi.WidthRaw, roi.HeightRaw);
                    for (int i = 0; i < tmp.Length; i++)
                        frame.Data[i] = tmp[i]-b;

                    if (this.Settings.ROI.AcquisitionMode == eAcquisitionMode.Imaging)
                        frame.Binning((int)roi.xbin, (int)roi.ybin);
                    else
                        frame.Binning((int)roi.xbin, (int)roi.ybin);
                }
                else
                {
                    // Hardware-binned data already has the binned size. With several ROIs the
                    // frame gets one row per ROI, each as wide as the first ROI.
                    if (rois.Count == 1)
                    {
                        frame = new Frame(roi.Width, roi.Height);
                        for (int i = 0; i < tmp.Length; i++)
                            frame.Data[i] = tmp[i] - b;
                    }
                    else if (rois.Count > 1)
                    {
                        frame = new Frame(roi.Width, rois.Count);
                        for (int i = 0; i < tmp.Length; i++)
                            frame.Data[i] = tmp[i] - b;
                    }
                }
            }
            // fix pixel-defects
            if (this.Properties.PixelDefects != null && this.Properties.PixelDefects.Length != 0)
            {
                List<PixelDefect> pClist = new List<PixelDefect>();
                foreach (var p in this.Properties.PixelDefects)
                {
                    Point position = new Point((p.position.X - roi.x1) / roi.xbin, p.position.Y - roi.y1);
                    switch (p.type)
                    {
                        case PixelDefectType.pixel:
                            if (p.position.X >= roi.x1 && p.position.X <= roi.x2
                                && p.position.Y >= roi.y1 && p.position.Y <= roi.y2)
                            {
                                // In spectroscopy the rows are binned together, so a single bad
                                // pixel spoils the whole column and is promoted to a column
                                // defect.
                                if (this.Settings.ROI.AcquisitionMode == eAcquisitionMode.Imaging)
                                    pClist.Add(p);
                                else
                                    pClist.Add(new PixelDefect() { position = p.position, type = PixelDefectType.column });
                            }
                            break;
                        case PixelDefectType.column:
                            if (p.position.X >= roi.x1 && p.position.X <= roi.x2)
                            {
                                pClist.Add(p);
                            }
                            break;
                    }
                }
                if (pClist.Count > 0)
                    foreach (var p in pClist)
                    {
                        // Maps chip coordinates to frame coordinates. With x1 = 100 and xbin = 2,
                        // a defect at X = 105 lands at column 2 after the integer cast of 2.5. The
                        // y offset is divided by ybin in the same way.
                        Point position = new Point((p.position.X - roi.x1) / roi.xbin, (p.position.Y - roi.y1) / roi.ybin);
                        int y;
                        switch (p.type)
                        {
                            case PixelDefectType.pixel:
                                y = (int)position.Y;
                                if ((int)position.X == 0)   //most left
                                {
                                    frame.SetValueAt(0, y, (int)frame.GetValueAt(0, y));
                                }
                                else if ((int)position.X == frame.xDim - 1)     //most right
                                {
                                    frame.SetValueAt(frame.xDim - 1, y, (int)frame.GetValueAt(frame.xDim - 1, y));
                                }
                                else
                                {
                                    // Interior pixels get the mean of their left and right
                                    // neighbours in the same row; neighbours of 100 and 120 give
                                    // 110. The pixel case truncates the mean to int, the column
                                    // case stores the double.
                                    double start = frame.GetValueAt((int)position.X - 1, y);
                                    double end = frame.GetValueAt((int)position.X + 1, y);
                                    frame.SetValueAt((int)position.X, y, (int)((start + end) / 2.0));
                                }
                                break;

                            case PixelDefectType.column:
                                // A column defect gets the same neighbour averaging on every row
                                // of the frame.
                                for (y = 0; y < frame.yDim; y++)
                                {
                                    if ((int)position.X == 0)   //most left
                                    {
                                        frame.SetValueAt(0, y, frame.GetValueAt(0, y));
                                    }
                                    else if ((int)position.X == frame.xDim - 1)     //most right
                                    {
                                        frame.SetValueAt(frame.xDim - 1, y, frame.GetValueAt(frame.xDim - 1, y));
                                    }
                                    else
                                    {
                                        double start = frame.GetValueAt((int)position.X - 1, y);
                                        double end = frame.GetValueAt((int)position.X + 1, y);
                                        frame.SetValueAt((int)position.X, y, ((start + end) / 2.0));
                                    }
                                }
                                break;
                        }
                    }

            }
            return frame;
        }

        private Frame AcquireFrameStepGlue()
        {
            var calibration = acqControl.SettingsControl.CalibrationControl.SelectedCalibration;
            if (calibration == null)
            {
                return null;
            }
            return null;
        }

        /// <summary>
        /// Copies the step-and-glue progress percentage to the progress bar on the UI thread.
        /// </summary>
        private void Detector_OnProgressStatusChanged(ProgressEventArgs e)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                (acqControl as DocumentControl).ProgressBar.Value = e.ProgressPercentValue;
            }));
        }
        /// <summary>
        /// get a list of frames the are acquired. If you use just acquisitioncycle = normal you will get one frame. If you acquire ion "fast kinetics mode" you will get multiple frames.
        ///  if you use multi-frame-acquisitions and your driver does not support the automatic frame-acquisition you have to call <see cref="AcquireFrame()"/> multiple times.
        /// </summary>
        /// <returns></returns>
        public override List<Frame> AcquireFrames()
        {
            // Always one frame, or none when AcquireFrame returns null; multi-frame series are not
            // assembled here.
            List<Frame> frames = new List<Frame>();

            Frame frame = this.AcquireFrame();
            if (frame != null)
                frames.Add(frame);
            return frames;
        }

        /// <summary>
        /// Setup the Acquisition. This function would be called before a acquisition run will start (async). You can set a flag somewhere to signal that the
        /// driver is prepared. The Start of the acquisition run is a cyclic loop calling the <see cref="AcquireFrame"/> function.
        /// You should not open the shutter while acquiring. For that job the function with the fast-trigger will be called (if no fast trigger is availlable <see cref="OpenShutterDuringAcquisition"/>
        /// </summary>
        /// <returns></returns>
        public override bool SetupAcquisition()
        {
            // Copies the values edited in the settings control into Settings and writes them to
            // disk before the snapshot is taken. It then marks the run as internally triggered.
            SettingsControl.SaveSettings();

            SaveSettings();
            SetParameterValue(eParameters.AcquisitionUseExternalTrigger, false, false);
            return SetupAcquisition(null);
        }

        /// <summary>
        /// if the camera is triggered by the external input this call will be the setup-call
        /// </summary>
        /// <returns></returns>
        public override bool SetupAcquisitionTriggerMode()
        {
            // Setup for an externally triggered run. Timing index 1 is the second entry of
            // Timing_Modes, which is External when the camera offers both Internal and External.
            // The NO_OVERWRITE_COMPLETE_READOUT mode makes the setup choose a kinetic series
            // without starting it, so images pile up in the camera buffer for
            // AcquireCompleteBuffer.
            SaveSettings();

            DetectorSettings triggerSettings = ObjectClone.Clone<DetectorSettings>(this.Settings);
            triggerSettings.Timing.SelectedModeIndex = 1;
            SetParameterValue(eParameters.AcquisitionUseExternalTrigger, true, true);

            SetParameterValue(eParameters.ExposureCycleBufferMode, CycleBufferMode.NO_OVERWRITE_COMPLETE_READOUT, false);
            return SetupAcquisition(triggerSettings);
        }

        /// <summary>
        /// the usedSettings variable is used during the (fast and async) acquisition function since the settingsControl can not 
        /// be directly modified during a running acquisition-thread. So you get/can get different settings during an acquisition.
        /// </summary>
        /// <param name="customSettings">if you want to use special settings for an acquisition you can provide them with this object</param>
        /// <returns></returns>
        public bool SetupAcquisition(DetectorSettings customSettings=null)
        {
            // Programs the camera for the next run and publishes the run parameters. It returns
            // false when the camera is closed, the ROI is rejected, no buffer could be sized, the
            // trigger mode is unsupported, or step-and-glue initialisation fails. The steps go in
            // order: pending changes, read mode and area, shutter, trigger, speeds and gains,
            // buffer mode, exposure, published parameters, and an optional start.
            UInt32 result = 0;

            var container=Application.Acquisition.OpenAcquisitionWindow(true,false) as PeldaRa.Controls.Acquisition.AcquisitionWindow;
            if (container != null && container.AcquisitionControl != null &&container.AcquisitionControl != null)
            {
                acqControl = container.AcquisitionControl;
            }
            if (!IsOpen) return false;

            // All later geometry and timing come from this snapshot, not from the live Settings
            // object.
            if (customSettings != null)
                usedSettings = customSettings;
            else
                usedSettings = ObjectClone.Clone<DetectorSettings>(this.Settings);

            //change parameters
            if (ChangedParameters.Count > 0)
            {
                lock (ChangedParametersLock)
                {
                    foreach (Parameter param in ChangedParameters)
                    {
                        switch (param.Type)
                        {
                            case eParameters.ExposureFullVerticalBinning:
                                if (param.Value != null && param.Value is bool)
                                {
                                    if ((bool)param.Value)
                                    {
                                        this.usedSettings.ROI.Mode = RegionOfInterestMode.RowsBinned;
                                        this.usedSettings.ROI.RowsBinnedCenterHeight = (int)this.Properties.ChipInfo.Size.Height;
                                    }
                                }
                                break;
                            case eParameters.ExposureRowsBinnedValue:
                                if (param.Value != null && param.Value is int)
                                {
                                    this.usedSettings.ROI.Mode = RegionOfInterestMode.RowsBinned;
                                    this.usedSettings.ROI.RowsBinnedCenterHeight = (int)param.Value;
                                }
                                break;
                        }
                    }
                }

                ChangedParameters.Clear();
            }

            result = andor.SetHighCapacity(0);

            // Reset so that a mode which allocates no buffer is caught by the null check below.
            dataArray = null;
            usedROIs.Clear();
            var ROIs=GetRegionDefinitionsFromSettings(usedSettings);
            // This call also writes UseFullChip and AcquisitionMode into usedSettings according to
            // the chosen mode.
            usedROIs = GetRegionDefinitionsFromSettings(usedSettings);

            // Cropped mode is switched off before each setup; only the cropped single-row Custom
            // path turns it on again.
            result = andor.SetIsolatedCropMode(0, 0, 0, 0, 0);
            if (usedROIs.Count > 0)
            {
                switch (usedSettings.ROI.Mode)
                {
                    // SetImage takes horizontal bin, vertical bin, then start and end columns and
                    // rows, all one-based and inclusive, so the full sensor is 1 to width by 1 to
                    // height.
                    case RegionOfInterestMode.FullSensor:
                        andor.SetReadMode((int)ReadModeList.AC_READMODE_IMAGE);
                        andor.SetImage(1, 1, 1, (int)this.Properties.ChipInfo.Size.Width, 1, (int)this.Properties.ChipInfo.Size.Height);
                        dataArray = new UInt16[(int)this.Properties.ChipInfo.Size.Width * (int)this.Properties.ChipInfo.Size.Height];
                        break;
                    // With software binning the whole chip is read at 1×1 and binned later, so the
                    // buffer holds the raw area. Otherwise the camera bins and the buffer holds
                    // the binned Width × Height.
                    case RegionOfInterestMode.FullSensorBinned:
                        andor.SetReadMode((int)ReadModeList.AC_READMODE_IMAGE);
                        if (Settings.ROI.UseSoftwareBinning)
                        {
                            result=andor.SetImage(1, 1, 1, usedROIs[0].WidthRaw, 1, usedROIs[0].HeightRaw);
                            dataArray = new UInt16[usedROIs[0].WidthRaw * usedROIs[0].HeightRaw];
                        }
                        else
                        {
                            result=andor.SetImage((int)usedROIs[0].xbin, (int)usedROIs[0].ybin, 1, usedROIs[0].WidthRaw, 1, usedROIs[0].HeightRaw);
                            dataArray = new UInt16[usedROIs[0].Width * usedROIs[0].Height];
                        }
                        break;
                    case RegionOfInterestMode.RowsBinned:
                        if (Settings.ROI.UseSoftwareBinning)
                        {
                            andor.SetReadMode((int)ReadModeList.AC_READMODE_IMAGE);
                            // Zero-based ROI rows become one-based SDK rows, so y1 = 77 and y2 =
                            // 176 are read as rows 78 to 177.
                            result=andor.SetImage(1, 1, 1, usedROIs[0].WidthRaw, usedROIs[0].y1 + 1, usedROIs[0].y2 + 1);
                            
                            dataArray = new UInt16[usedROIs[0].WidthRaw * usedROIs[0].HeightRaw];
                        }
                        else
                        {
                            // A band as tall as the chip is read as full vertical binning; a
                            // shorter band becomes a single track centred on the middle of the
                            // chip. If the SDK rejects the track height, one row less is tried; on
                            // a 256-row chip a rejected 100-row track becomes 99 rows around row
                            // 128.
                            if (usedROIs[0].HeightRaw == this.Properties.ChipInfo.Size.Height)
                            {
                                result = andor.SetReadMode((int)ReadModeList.AC_READMODE_FULLIMAGE);// Full vertical binning 
                            }
                            else
                            {
                                andor.SetReadMode((int)ReadModeList.AC_READMODE_SINGLETRACK);// Single-Track
                                result = andor.SetSingleTrack((int)this.Properties.ChipInfo.Size.Height / 2, usedROIs[0].HeightRaw);
                                if (result == AndorSDK.DRV_P2INVALID)
                                    result = andor.SetSingleTrack((int)this.Properties.ChipInfo.Size.Height / 2, usedROIs[0].HeightRaw-1);
                            }
                            // Both hardware paths return a single row of Width values.
                            dataArray = new UInt16[usedROIs[0].Width];// 1 row
                        }


                        break;
                    case RegionOfInterestMode.Custom:
                        // A multi-row Custom ROI is read as an image with its own area, either
                        // unbinned for software binning or hardware-binned.
                        if (usedROIs[0].Height > 1)
                        {
                            andor.SetReadMode((int)ReadModeList.AC_READMODE_IMAGE);
                            if (Settings.ROI.UseSoftwareBinning)
                            {
                                andor.SetImage(1, 1, usedROIs[0].x1 + 1, usedROIs[0].x2 + 1, usedROIs[0].y1 + 1, usedROIs[0].y2 + 1);
                                dataArray = new UInt16[usedROIs[0].WidthRaw * usedROIs[0].HeightRaw];
                            }
                            else
                            {
                                andor.SetImage((int)usedROIs[0].xbin, (int)usedROIs[0].ybin, usedROIs[0].x1 + 1, usedROIs[0].x2 + 1, usedROIs[0].y1 + 1, usedROIs[0].y2 + 1);
                                dataArray = new UInt16[usedROIs[0].Width * usedROIs[0].Height];
                            }

                        }
                        else
                        {
                            if (Settings.ROI.UseSoftwareBinning)
                            {
                                andor.SetReadMode((int)ReadModeList.AC_READMODE_IMAGE);
                                result=andor.SetImage(1, 1, usedROIs[0].x1 + 1, usedROIs[0].x2 + 1, usedROIs[0].y1 + 1, usedROIs[0].y2 + 1);
                                dataArray = new UInt16[usedROIs[0].WidthRaw * usedROIs[0].HeightRaw];
                            }
                            else
                            {
                                // A single-row Custom ROI becomes either a single track centred at
                                // y1 + HeightRaw / 2 (y1 = 40 and 20 rows give row 50) or the
                                // isolated cropped mode sized to the raw ROI with its bin factors.
                                if(!this.Settings.General.SensorUseCroppedMode)
                                {
                                    andor.SetReadMode((int)ReadModeList.AC_READMODE_SINGLETRACK);
                                    result = andor.SetSingleTrack(usedROIs[0].y1 + usedROIs[0].HeightRaw / 2, usedROIs[0].HeightRaw);
                                }
                                else
                                {
                                    andor.SetReadMode((int)ReadModeList.AC_READMODE_FULLIMAGE);
                                    result = andor.SetIsolatedCropMode(1, usedROIs[0].HeightRaw, usedROIs[0].WidthRaw, (int)usedROIs[0].ybin, (int)usedROIs[0].xbin);           
                                }
                                dataArray = new UInt16[usedROIs[0].Width];// 1 row
                            }
                        }
                        break;
                }
            }
            // Only the code of the last area or track call of the chosen branch is checked here.
            // Codes for parameters 1 and 2 point at the binning; codes for parameters 3 to 6 point
            // at the coordinates.
            switch (result)
            {
                case AndorSDK.DRV_P1INVALID:
                case AndorSDK.DRV_P2INVALID:
                    AddErrorMessage("Region of Interest - Binning parameters invalid", "", true);
                    return false;
                case AndorSDK.DRV_P3INVALID:
                case AndorSDK.DRV_P4INVALID:
                case AndorSDK.DRV_P5INVALID:
                case AndorSDK.DRV_P6INVALID:
                    AddErrorMessage("Region of Interest - Subarea coordinate invalid", "", true);
                    return false;
            }
            // Copy of the zero-based regions, published later as ExposureRegionOfInterests and
            // read back by AcquireSingleFrame.
            var ROIs_used = new List<RegionDefinition>();
            foreach(var r in usedROIs)
                ROIs_used.Add(new RegionDefinition(r.x1, r.x2, r.xbin, r.y1, r.y2, r.ybin));


            if (dataArray == null) return false;

            // Selector 0 lets the camera open and close the shutter automatically, 1 keeps it open
            // and 2 keeps it closed, each with the same fixed timing arguments. Any other index
            // leaves the shutter setting as it was.
            switch (usedSettings.Timing.SelectedShutterControlIndex)
            {
                case 0:
                    andor.SetShutter((int)ShutterType.TTL_HIGH_TO_OPEN, (int)ShutterMode.FULLY_AUTO, 20, 20);
                    break;
                case 1:
                    andor.SetShutter((int)ShutterType.TTL_HIGH_TO_OPEN, (int)ShutterMode.KEEP_OPEN, 20, 20);
                    break;
                case 2:
                    andor.SetShutter((int)ShutterType.TTL_HIGH_TO_OPEN, (int)ShutterMode.KEEP_CLOSED, 20, 20);
                    break;
            }

            // Maps the chosen timing index to an SDK trigger code through Timing_Modes; an index
            // outside that array throws. Fast external triggering is switched on only for the
            // External code.
            int triggerindex = this.Properties.Timing_Modes[usedSettings.Timing.SelectedModeIndex].Value;
            if (andor.IsTriggerModeAvailable(triggerindex) == AndorSDK.DRV_SUCCESS)
            {
                result = andor.SetTriggerMode(triggerindex);
                if(triggerindex==((int)TriggerType.EXTERNAL))
                { 
                    result = andor.SetFastExtTrigger(1);
                }
                else
                    andor.SetFastExtTrigger(0);
            }
            else
            {
                AddErrorMessage("Trigger mode not available", "", true);
                return false;
            }

            // Horizontal speed and pre-amp gain come from the snapshot. The vertical shift rate
            // and EM gain come from the live Settings; any exception from the vertical-speed call
            // is swallowed, and a negative index skips that call.
            result = andor.SetHSSpeed(0, usedSettings.ADC.SelectedSpeedIndex);
            result=andor.SetPreAmpGain(usedSettings.ADC.SelectedGainIndex);
            try
            {
                if(this.Settings.General.SelectedVerticalShiftRateIndex>-1)
                    result = andor.SetVSSpeed(this.Settings.General.SelectedVerticalShiftRateIndex);
            }
            catch(Exception err)
            {

            }

            if (IsEMModeAvailable)
            {
                if (this.Settings.General.EMGainIsEnabled)
                {
                    result = andor.SetEMCCDGain(this.Settings.General.EMGainValue);
                }
                else
                {
                    result = andor.SetEMCCDGain(0);
                }
            }

            cycleBufferMode = (CycleBufferMode)GetParameterValue(eParameters.ExposureCycleBufferMode, CycleBufferMode.OVERWRITE);

            // A series of frames or accumulations forces NONE, so each image becomes its own
            // single acquisition; NumberOfFrames = 5 with OVERWRITE gives NONE. The raw value 255
            // is exempt from this override.
            if((int) cycleBufferMode!=255){
                if (usedSettings.General.NumberOfFrames > 1 || usedSettings.General.NumberOfAccumulations > 1)
                    cycleBufferMode = CycleBufferMode.NONE;
            }

            // NONE and the default mode program single scans. OVERWRITE programs a kinetic series
            // that is started further down and enables threadLoop for the polling wait.
            // NO_OVERWRITE_COMPLETE_READOUT programs a kinetic series without starting it.
            switch (cycleBufferMode)
            {
                case CycleBufferMode.CycleModeDefault:
                case CycleBufferMode.NONE:
                    result = andor.SetAcquisitionMode((int)AcquisitionMode.AC_ACQMODE_SINGLE);
                    break;

                case CycleBufferMode.OVERWRITE:
                    andor.SetAcquisitionMode((int)AcquisitionMode.AC_ACQMODE_KINETIC);
                    threadLoop = true;
                    break;
                case CycleBufferMode.NO_OVERWRITE_COMPLETE_READOUT:
                    result = andor.SetAcquisitionMode((int)AcquisitionMode.AC_ACQMODE_KINETIC);
                    break;
            }

            // Milliseconds to seconds: 100 ms becomes 0.1 s.
            andor.SetExposureTime((float)usedSettings.General.ExposureTime / 1000.0f);

            // Publishes the snapshot's values as parameters, so the acquisition methods and the
            // document metadata see what was actually programmed.
            SetParameterValue(eParameters.ExposureRegionOfInterests, ROIs_used, false);
            SetParameterValue(eParameters.DataUseSoftwareBinning, this.usedSettings.ROI.UseSoftwareBinning, false);
            SetParameterValue(eParameters.DataAcquisitionMode, this.usedSettings.ROI.AcquisitionMode, false);

            SetParameterValue(eParameters.ExposureTimeMilliseconds, usedSettings.General.ExposureTime, false);
            SetParameterValue(eParameters.ExposureNoOfFramesDelayTimeMilliSeconds, usedSettings.General.NumberOfFramesDelay, false);

            SetParameterValue(eParameters.ExposureCycleBufferMode, cycleBufferMode, false);
            SetParameterValue(eParameters.ExposureNoOfAccumulations, usedSettings.General.NumberOfAccumulations, false);
            SetParameterValue(eParameters.ExposureAccumulationInBackground, usedSettings.General.AccumulationsInBackground, false);
            SetParameterValue(eParameters.ExposureAccumulationsCalcAverage, usedSettings.General.AccumulationsCalcAverage, false);
            SetParameterValue(eParameters.ExposureNoOfFrames, usedSettings.General.NumberOfFrames, false);

            // Falls back to the set point when the SDK reports that it is not initialised.
            float? temperature = GetTemperature();
            if (!temperature.HasValue)
                temperature = (float)usedSettings.General.TemperatureSetPoint;
            SetParameterValue(eParameters.PropertyTemperature, (double)temperature.Value, false);
            
            SetParameterValue(eParameters.DataFlipHorizontal, usedSettings.Image.FlipHorizontal, false);
            SetParameterValue(eParameters.DataFlipVertical, usedSettings.Image.FlipVertical, false);
            SetParameterValue(eParameters.DataRotate, usedSettings.Image.Rotate, false);

            // The SDK reports the readout time in seconds; 0.012 s is stored as 12 ms.
            int max = 1;
            result = andor.GetSizeOfCircularBuffer(ref max);
            if (result == AndorSDK.DRV_SUCCESS)
                CircularBufferSize = max;
            else CircularBufferSize = -1;

            float rotime = 0f;
            result = andor.GetReadOutTime(ref rotime);
            if (result == AndorSDK.DRV_SUCCESS)
                ReadoutTime = rotime * 1000.0f;
            else ReadoutTime = 1f; // may be an error?

            SetParameterValue(eParameters.PropertyReadoutTime, (double)ReadoutTime, false);

            doLoop = true;

            // For continuous modes the kinetic cycle time is set to 0 and the acquisition starts
            // right away, so AcquireFromAndor only has to wait for new images.
            if (cycleBufferMode==CycleBufferMode.OVERWRITE ||(int) cycleBufferMode == 255)
            {
                result = andor.SetKineticCycleTime(0);
                result = andor.StartAcquisition();
            }
            // Resets the progress bar and prepares step-and-glue with the live Settings; if that
            // preparation fails the whole setup reports failure.
            if(acqControl!=null)
                {
                    (acqControl as DocumentControl).ProgressBar.Value = 0;
                    if (!InitStepGlue(acqControl.acquireSetup, this.Settings))
                        return false;
                }

            return true;
        }

        /// <summary>
        /// Converts the ROI settings into zero-based, inclusive RegionDefinitions (x1, x2, xbin,
        /// y1, y2, ybin). It also writes UseFullChip and AcquisitionMode back into the settings it
        /// is given. An active full-vertical-binning parameter wins first, then the full-chip flag,
        /// then the ROI mode.
        /// </summary>
        internal List<RegionDefinition> GetRegionDefinitionsFromSettings(DetectorSettings settings,bool useFullChipImaging=false)
        {
            List<RegionDefinition> ROIs = new List<RegionDefinition>();

            Size chipSize = new Size((int)this.Properties.ChipInfo.Size.Width, (int)this.Properties.ChipInfo.Size.Height);

            Parameter p = GetParameter(eParameters.ExposureFullVerticalBinning);

            if (p != null && (bool)p.Value)
            {
                // Full vertical binning sets ybin to the chip height, which collapses the whole
                // chip into one row.
                ROIs.Add(new RegionDefinition(0, (UInt16)(chipSize.Width - 1), 1, 0, (UInt16)(chipSize.Height - 1), (UInt16)chipSize.Height));

                return ROIs;
            }
            if (useFullChipImaging)
            {
                settings.ROI.UseFullChip = true;
                ROIs.Add(new RegionDefinition(0, (UInt16)(chipSize.Width - 1), 1, 0, (UInt16)(chipSize.Height - 1), 1));
                return ROIs;
            }

            switch (settings.ROI.Mode)
            {
                case RegionOfInterestMode.FullSensor:
                    settings.ROI.UseFullChip = true;
                    settings.ROI.AcquisitionMode = eAcquisitionMode.Imaging;
                    ROIs.Add(new RegionDefinition(0, (UInt16)(chipSize.Width - 1), 1, 0, (UInt16)(chipSize.Height - 1), 1));
                    break;
                case RegionOfInterestMode.FullSensorBinned:
                    settings.ROI.UseFullChip = false;
                    settings.ROI.AcquisitionMode = eAcquisitionMode.Imaging;
                    ROIs.Add(new RegionDefinition(0, (UInt16)(chipSize.Width - 1), (UInt16)settings.ROI.FullSensorBinX,
                        0, (UInt16)(chipSize.Height - 1), (UInt16)settings.ROI.FullSensorBinY));
                    break;
                case RegionOfInterestMode.RowsBinned:
                    settings.ROI.UseFullChip = false;
                    settings.ROI.AcquisitionMode = eAcquisitionMode.Spectroscopy;
                    // Centres the band on the chip. On a 256-row chip with 100 rows, y1 = max(1,
                    // 128 - 50) - 1 = 77 and y2 = 176. A 300-row request gives y1 = 0 and y2 is
                    // clamped to 255, while ybin stays 300.
                    int y1 = (int)Math.Max(1, chipSize.Height / 2 - settings.ROI.RowsBinnedCenterHeight / 2) - 1;
                    ROIs.Add(new RegionDefinition(0, (UInt16)(chipSize.Width - 1), 1,
                        (UInt16)y1, (UInt16)Math.Min(chipSize.Height - 1, y1 + settings.ROI.RowsBinnedCenterHeight - 1),
                         (UInt16)settings.ROI.RowsBinnedCenterHeight));
                    break;

                // Custom ROIs are stored one-based in the settings, so each coordinate drops by 1.
                // ROIs[0] is read, so this mode needs at least one entry. A first ROI taller than
                // one row means imaging; otherwise it is spectroscopy.
                case RegionOfInterestMode.Custom:
                    foreach (var r in settings.ROI.ROIs)
                    {
                        ROIs.Add(new RegionDefinition((ushort)(r.x1 - 1), (ushort)(r.x2 - 1), r.xbin,
                            (ushort)(r.y1 - 1), (ushort)(r.y2 - 1), r.ybin));
                    }
                    if(settings.ROI.ROIs[0].Height > 1)
                    {
                        settings.ROI.UseFullChip = false;
                        settings.ROI.AcquisitionMode = eAcquisitionMode.Imaging;
                    }
                    else
                    {
                        settings.ROI.UseFullChip = false;
                        settings.ROI.AcquisitionMode = eAcquisitionMode.Spectroscopy;
                    }
                    break;
            }

            return ROIs;
        }

        /// <summary>
        /// Every SDK call goes through the Driver's instance; Open points it at this detector's
        /// camera with handle.
        /// </summary>
        internal ATMCD64CS.AndorSDK andor
        {
            get { return Driver.andor; }
        }
        public override eDetectorType DetectorType
        {
            get { return eDetectorType.CCD; }
        }

        public override SettingsBase SettingsBase
        {
            get { return this.Settings; }
        }

        /// <summary>
        /// Registers every parameter with its default. ExposureCycleBufferMode starts as OVERWRITE
        /// and ExposureRowsBinnedValue as 10 rows.
        /// </summary>
        public Detector()
        {
            this.SettingsControl = new Controls.Settings();

            AddParameter(eParameters.PropertyXPixelSize, "Pixel-Size in µm", 0.0);
            AddParameter(eParameters.PropertyYPixelSize, "Pixel-Size in µm", 0.0);
            AddParameter(eParameters.PropertyTemperature, "Detector Temperature in °C", 0.0);
            AddParameter(eParameters.PropertyExposureMode, "Exposure Mode", "");
            AddParameter(eParameters.PropertyReadoutTime, "Readout Time in ms", 0.0);
            AddParameter(eParameters.PropertyFrameRateCalculated, "Calculated frames/second", 0.0);

            AddParameter(eParameters.PropertyADCReadoutPort, "Readout Port", "");
            AddParameter(eParameters.PropertyADCRateResolution, "Rate Resolution", "");
            AddParameter(eParameters.PropertyGain, "Gain", "");
            AddParameter(eParameters.AcquisitionRestart, "Restart Acquisition", false);

            AddParameter(eParameters.ExposureTimeDisplay, "Exposure Time set in Settings", 0.0);
            AddParameter(eParameters.ExposureTimeDisplayUnit, "Exposure Time Unit", "msec");
            AddParameter(eParameters.ExposureTimeMilliseconds, "Exposure Time in Milliseconds", 0.0);

            AddParameter(eParameters.ExposureNoOfFrames, "No Of Frames", 1);
            AddParameter(eParameters.ExposureNoOfFramesDelayTimeDisplay, "Time from one to the other frame", 0.0);
            AddParameter(eParameters.ExposureNoOfFramesDelayTimeDisplayUnit, "Time Unit for delay", "msec");
            AddParameter(eParameters.ExposureNoOfFramesDelayTimeMilliSeconds, "Time from one to the other frame in Milliseconds", 0.0);

            AddParameter(eParameters.ExposureNoOfAccumulations, "No Of Accumulations", 1);
            AddParameter(eParameters.ExposureAccumulationInBackground, "Accumulations in Background", false);
            AddParameter(eParameters.ExposureAccumulationsCalcAverage, "Calc average if Accumulations are used", false);

            AddParameter(eParameters.ExposureRegionOfInterests, "Region of Interests", new List<RegionDefinition>());
            AddParameter(eParameters.DataUseSoftwareBinning, "Use Software Binning", false);
            AddParameter(eParameters.ExposureFullVerticalBinning, "Use FVB", false);
            AddParameter(eParameters.ExposureRowsBinned, "Use Rows Binned", false);
            AddParameter(eParameters.ExposureRowsBinnedValue, "Number of rows for binning", 10);

            AddParameter(eParameters.ExposureUseCycleBuffer, "use CycleBuffer for fast acquisition", true);
            AddParameter(eParameters.ExposureCycleBufferMode, "CycleBuffer mode for some special acquisitions", CycleBufferMode.OVERWRITE);
            AddParameter(eParameters.ExposureCycleBufferFrames, "No Of Frames for CycleBuffer", 16);

            AddParameter(eParameters.DataAcquisitionMode, "Acquisition Mode", eAcquisitionMode.Imaging);
            AddParameter(eParameters.DataColorMode, "Color Mode", ColorMode.Grayscale);
            AddParameter(eParameters.DataRotate, "Rotate 90°", false);
            AddParameter(eParameters.DataFlipHorizontal, "Flip Horizontal", false);
            AddParameter(eParameters.DataFlipVertical, "Flip Vertical", false);

            AddParameter(eParameters.AcquisitionShutterIsClosed, "Shutter is closed during acquisition", false);
            AddParameter(eParameters.AcquisitionUseExternalTrigger, "The camera is triggered by an external signal", false);
        }

        /// <summary>
        /// the size of the chip
        /// </summary>
        public override System.Windows.Size Size
        {
            // Reports the chip size from ChipInfo; the setter ignores assigned values.
            get
            {
                return this.Properties.ChipInfo.Size;
            }
            set
            {
            }
        }

        /// <summary>
        /// Connects to the camera and loads its description and settings. Properties are loaded
        /// before settings because LoadSettings reads ChipInfo when it rebuilds an empty ROI list.
        /// A successful settings load also starts cooling to the stored set point, and failures
        /// there are ignored.
        /// </summary>
        public override bool Open()
        {
            uint result = 0;
            result = andor.SetCurrentCamera(handle);
            IsOpen = true;
            LoadProperties();

            if (LoadSettings())
            {
                try
                {
                    SetTemperature((float)this.Settings.General.TemperatureSetPoint);
                }
                catch (Exception err)
                {}
            }
            this.Settings.StepGlue.IsAvailable = true;
            string camType=GetCameraTypeString();

            if (this.Properties.ChipInfo != null)
            {
                SetParameterValue(eParameters.PropertyXPixelSize, this.Properties.ChipInfo.PixelSize.Width, true);
                SetParameterValue(eParameters.PropertyYPixelSize, this.Properties.ChipInfo.PixelSize.Height, true);
            }


            // A temperature range of 0..0 is taken to mean that no stored properties were found.
            // The capabilities are then read from the camera and the fastest recommended vertical
            // shift speed is selected.
            if (this.Properties.TemperatureMinValue == 0 && this.Properties.TemperatureMaxValue == 0)
            {
                ReadoutProperties();
                int index = 0;
                float speed = 0;
                result = andor.GetFastestRecommendedVSSpeed(ref index, ref speed);
                if (result == AndorSDK.DRV_SUCCESS)
                {
                    this.Settings.General.SelectedVerticalShiftRateIndex = index;
                }
            }
            
            if (this.Properties.ChipInfo == null)
            {
                this.Properties.ChipInfo = GetChipInfo();
            }

            // A masked area starting at row 1 with zero height is widened to the full chip height.
            if (this.Properties.ChipInfo != null && this.Settings.General.SensorCustomMaskedTop == 1
                && this.Settings.General.SensorCustomMaskedHeight == 0)
                this.Settings.General.SensorCustomMaskedHeight = (int)this.Properties.ChipInfo.Size.Height;
            

            if (IsEMModeAvailable)
            {
                result = andor.SetEMGainMode(0);
            }

            IsOpen = true;
            return IsOpen;
        }

        /// <summary>
        /// Only clears the open flag; no SDK call is made and no running acquisition is stopped.
        /// </summary>
        public override bool Close()
        {
            IsOpen = false;
            return true;
        }

        /// <summary>
        /// Read the capabilities and properties from the camera and store them.
        /// </summary>
        public void ReadoutProperties()
        {
            // Reads the hardware description from the camera and saves it as JSON for the next
            // Open. The capability block is copied field by field from the wrapper's struct into
            // the SDK struct that the mode checks read.
            Logfile.AddString("andor_logfile.txt", string.Format("ReadoutProperties() ({0}) - begin",handle));
            this.Properties.Serialnumber = GetSerialNumber();
            this.Properties.ChipInfo = GetChipInfo();

            UInt32 result;

            wrapper.AndorCapabilities caps = wrapper.GetCapabilities();
            ATMCD64CS.AndorSDK.AndorCapabilities caps1 = new AndorSDK.AndorCapabilities()
            {
                ulAcqModes =caps.ulAcqModes,
                ulCameraType =caps.ulCameraType,
                ulEMGainCapability =caps.ulEMGainCapability,
                ulFeatures =caps.ulFeatures,
                ulFTReadModes =caps.ulFTReadModes,
                ulGetFunctions =caps.ulGetFunctions,
                ulPCICard =caps.ulPCICard,
                ulPixelMode =caps.ulPixelMode,
                ulReadModes =caps.ulReadModes,
                ulSetFunctions =caps.ulSetFunctions,
                ulSize =caps.ulSize,
                ulTriggerModes =caps.ulTriggerModes,
            };
                
            this.Properties.Capabilities = caps1;
            
            List<EnumerationObject> lst = new List<EnumerationObject>();

            // Each capability bit adds a named entry whose Value is the code SetImage and
            // SetReadMode expect. The FVB bit maps to the code that SetupAcquisition uses for full
            // vertical binning.
            if (IsReadModeAvailable((uint)AndorSDK.AC_READMODE_FVB))
                lst.Add(new EnumerationObject() { Name = "Full Vertical Binning", Value = (int)ReadModeList.AC_READMODE_FULLIMAGE });
            if (IsReadModeAvailable((uint)AndorSDK.AC_READMODE_MULTITRACK))
                lst.Add(new EnumerationObject() { Name = "Multi-Track", Value = (int)ReadModeList.AC_READMODE_MULTITRACK });
            if (IsReadModeAvailable((uint)AndorSDK.AC_READMODE_RANDOMTRACK))
                lst.Add(new EnumerationObject() { Name = "Random-Track", Value = (int)ReadModeList.AC_READMODE_RANDOMTRACK });
            if (IsReadModeAvailable((uint)AndorSDK.AC_READMODE_SINGLETRACK))
                lst.Add(new EnumerationObject() { Name = "Single-Track", Value = (int)ReadModeList.AC_READMODE_SINGLETRACK });
            if (IsReadModeAvailable((uint)AndorSDK.AC_READMODE_FULLIMAGE))
                lst.Add(new EnumerationObject() { Name = "Image", Value = (int)ReadModeList.AC_READMODE_IMAGE});
            this.Properties.ADC_ReadoutModes = lst.ToArray();

            List<EnumerationObject> lst2 = new List<EnumerationObject>();
            // List order sets the timing indices: a camera with Internal and External gets 0 =
            // Internal and 1 = External, which is what SetupAcquisitionTriggerMode relies on.
            if (IsTriggerModeAvailable((uint)AndorSDK.AC_TRIGGERMODE_INTERNAL))
                lst2.Add(new EnumerationObject() { Name = "Internal", Value = (int)TriggerType.INTERNAL });
            if (IsTriggerModeAvailable((uint)AndorSDK.AC_TRIGGERMODE_EXTERNAL))
                lst2.Add(new EnumerationObject() { Name = "External", Value = (int)TriggerType.EXTERNAL });
            if (IsTriggerModeAvailable((uint)AndorSDK.AC_TRIGGERMODE_EXTERNALEXPOSURE))
                lst2.Add(new EnumerationObject() { Name = "External Exposure", Value = (int)TriggerType.EXTERNAL_EXPOSURE });
            this.Properties.Timing_Modes = lst2.ToArray();


            // Builds one AD_Channel per combination of AD converter, amplifier and horizontal
            // speed, so 2 converters, 1 amplifier and 3 speeds give 6 entries. SelectedSpeedIndex
            // indexes this flattened list.
            int numberADChannels = 0;
            int amp = 0;
            int gainMax = 0;
            int bitDepth = 0;
            int numberOfSpeedsAvailable = 0;
            int bool_gainAvailable = 0;
            float hSSpeed = 0;
            float preAmpGain = 0;
            result = andor.GetNumberADChannels(ref numberADChannels);
            result = andor.GetNumberAmp(ref amp);
            result = andor.GetNumberPreAmpGains(ref gainMax);
            List<AD_Channel> lst3 = new List<AD_Channel>();
            for (int i = 0; i < numberADChannels; i++)
            {
                andor.GetBitDepth(i, ref bitDepth);
                for (int iamp = 0; iamp < amp; iamp++)
                {
                    andor.GetNumberHSSpeeds(i, iamp, ref numberOfSpeedsAvailable);
                    for (int j = 0; j < numberOfSpeedsAvailable; j++)
                    {
                        andor.GetHSSpeed(i, iamp, j, ref hSSpeed);

                        AD_Channel channel = new AD_Channel()
                        {
                            BitDepth = bitDepth,
                            HSSpeed = hSSpeed,
                            GainMax=gainMax,
                            BIASValues=new int[gainMax]
                        };
                        // The speed is in MHz; values under 1 are shown in kHz, so 0.05 becomes
                        // "50 KHz" and 3 stays "3 MHz".
                        if (hSSpeed < 1f)
                            channel.ReadoutRate = (hSSpeed * 1000f).ToString() + " KHz";
                        else
                            channel.ReadoutRate = hSSpeed.ToString() + " MHz";
                        lst3.Add(channel);
                        for (int k = 0; k < gainMax; k++)
                        {
                            andor.GetPreAmpGain(k, ref preAmpGain);
                          
                            andor.IsPreAmpGainAvailable(i, j, j, k, ref bool_gainAvailable); 
                        }
                    }
                }
            }
            this.Properties.ADC_AD_Channels = lst3.ToArray();

            int temperatureMin = 0;
            int temperatureMax = 0;
            // The range is stored only on success, and Open's first-use check depends on it.
            result = andor.GetTemperatureRange(ref temperatureMin, ref temperatureMax);
            if (result == AndorSDK.DRV_SUCCESS)
            {
                this.Properties.TemperatureMinValue = temperatureMin;
                this.Properties.TemperatureMaxValue = temperatureMax;
            }

            int numberVSSpeeds = 0;
            result = andor.GetNumberVSSpeeds(ref numberVSSpeeds);
            if (result == AndorSDK.DRV_SUCCESS)
                Logfile.AddString("andor_logfile.txt", string.Format("ReadoutProperties().GetNumberVSSpeeds ({0}) {1} - ok", handle,numberVSSpeeds));
            else Logfile.AddString("andor_logfile.txt", string.Format("ReadoutProperties().GetNumberVSSpeeds ({0}) {1} - fault", handle,numberVSSpeeds));

            // Vertical shift rates are stored only when more than one speed exists; otherwise the
            // previous array is kept.
            if(result== AndorSDK.DRV_SUCCESS && numberVSSpeeds>1 )
            {
                this.Properties.VerticalShiftRates = new float[numberVSSpeeds];
                for (int i=0; i<numberVSSpeeds;i++)
                {
                    float speed = 0;
                    result = andor.GetVSSpeed(i,ref speed);
                    if (result == AndorSDK.DRV_SUCCESS)
                        this.Properties.VerticalShiftRates[i] = speed;
                }
            }

            // The EM gain range is queried right after the gain mode is set to 0, so the stored
            // range belongs to that mode.
            if(IsEMModeAvailable)
            {
                result=andor.SetEMGainMode(0);
                if (result == AndorSDK.DRV_SUCCESS)
                {
                    int min = 0;
                    int max = 0;
                    result = andor.GetEMGainRange(ref min, ref max);
                    if (result == AndorSDK.DRV_SUCCESS)
                    {
                        this.Properties.EMGainMin = min;
                        this.Properties.EMGainMax=max;
                    }
                }

            }

            SaveProperties();
            Logfile.AddString("andor_logfile.txt", string.Format("ReadoutProperties().SaveProperties ({0}) - ok", handle, numberVSSpeeds));
        }

        /// <summary>
        /// Serial number as a decimal string, or an empty string when the query fails.
        /// </summary>
        internal string GetSerialNumber()
        {
            int number = 0;
            UInt32 result=andor.GetCameraSerialNumber(ref number);
            if (result == AndorSDK.DRV_SUCCESS)
            {
                return number.ToString();
            }
            return "";
        }

        /// <summary>
        /// Fills the chip name, pixel counts and pixel pitch from the SDK; LoadSettings and the
        /// region code take the chip size from here.
        /// </summary>
        internal Chip GetChipInfo()
        {
            Chip chip = new Chip();
            Logfile.AddString("andor_logfile.txt", string.Format("{0}: GetChipInfo()", handle));
            string podname="";
            andor.GetHeadModel(ref podname);
            chip.Name = podname;
            int pixelH = 0;
            int pixelV = 0;
            andor.GetDetector(ref pixelH, ref pixelV);
            chip.Size = new Size(pixelH, pixelV);
            float xSize = 0f;
            float ySize = 0f;
            andor.GetPixelSize(ref xSize, ref ySize);
            chip.PixelSize = new Size(xSize, ySize);
            Logfile.AddString("andor_logfile.txt", string.Format("GetChipInfo() ({0}) - ok", handle));
            return chip;
        }

        /// <summary>
        /// Load the settings using the xml-files in the settings directory.
        /// </summary>
        public override bool LoadSettings()
        {
            // The settings file name is derived from the assembly path, so "X.dll" becomes
            // "X_<Name>.xml" unless SettingsFilename overrides it. A file found at that path is
            // moved into the cameras settings folder, and the folder copy is what gets loaded. An
            // empty ROI list is replaced by one full-width ROI whose ybin is the chip height.
            string file = Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + this.Name + ".xml");
            if (!String.IsNullOrEmpty(this.SettingsFilename))
                file = this.SettingsFilename;
            FileInfo fi = new FileInfo(file);
            if (File.Exists(file))
            {
                var tmpfile = PeldaRa.Library.Global.SettingsCamerasPath + fi.Name;
                File.Move(file, tmpfile);
                if (File.Exists(file)) File.Delete(file);
            }
            file = PeldaRa.Library.Global.SettingsCamerasPath + fi.Name;
            
            if (File.Exists(file))
            {
                this.Settings = XmlSerializationHelper.Deserialize<DetectorSettings>(file);
                if(this.Settings.ROI.ROIs==null || this.Settings.ROI.ROIs.Length<1)
                {
                    this.Settings.ROI.ROIs = new RegionDefinition[1];
                    this.Settings.ROI.ROIs[0].x1 = 1;
                    this.Settings.ROI.ROIs[0].x2 = (UInt16)this.Properties.ChipInfo.Size.Width;
                    this.Settings.ROI.ROIs[0].xbin = 1;
                    this.Settings.ROI.ROIs[0].y1 = 1;
                    this.Settings.ROI.ROIs[0].y2 = (UInt16)this.Properties.ChipInfo.Size.Height;
                    this.Settings.ROI.ROIs[0].ybin = (UInt16)this.Properties.ChipInfo.Size.Height;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Loads settings from an explicit path. Settings stay unchanged when the file is missing
        /// or cannot be deserialised.
        /// </summary>
        public bool LoadSettings(string filename)
        {
            if (!File.Exists(filename)) return false;
            try { 
            
            var settings=XmlSerializationHelper.Deserialize<DetectorSettings>(filename);
                this.Settings = settings;
                return true;
            }
            catch(Exception err)
            {
                return false;
            }
        }

        /// <summary>
        /// Save the settings using xml-files in the settings-directory.
        /// </summary>
        public override void SaveSettings()
        {
            // Only the file name of the derived or overridden path is kept; the file is always
            // written into the cameras settings folder, where LoadSettings reads it.
            string file = Assembly.GetExecutingAssembly().Location.Replace(".dll", "_"+this.Name+".xml");
            if (!String.IsNullOrEmpty(this.SettingsFilename))
                file = this.SettingsFilename;
            FileInfo fi = new FileInfo(file);
            file = PeldaRa.Library.Global.SettingsCamerasPath + fi.Name;
            Logfile.AddString("andor_logfile.txt", string.Format("SaveSettings - begin"));

            XmlSerializationHelper.Serialize(file, this.Settings);
            Logfile.AddString("andor_logfile.txt", string.Format("SaveSettings - ok"));
        }

        /// <summary>
        /// Writes the settings to an explicit path and reports any exception as false.
        /// </summary>
        public bool SaveSettings(string filename)
        {
            try
            {
                XmlSerializationHelper.Serialize(filename, this.Settings);
                return true;
            }
            catch(Exception err)
            {
                return false;
            }
        }


        /// <summary>
        /// Resolves the properties path like LoadSettings, with colons removed and the extension
        /// ".properties". It prefers the JSON file and falls back to the XML file. Properties are
        /// reset first, so a missing file leaves the defaults that Open treats as the first-use
        /// case. Each channel's BIASValues array is resized to its gain count.
        /// </summary>
        public bool LoadProperties()
        {
            try
            {
                string file = Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + this.Name + ".properties");

                file = file.Replace(":", "");
                if (!String.IsNullOrEmpty(this.SettingsFilename))
                    file = this.SettingsFilename;
                FileInfo fi = new FileInfo(file);
                if (File.Exists(file))
                {
                    var tmpfile = PeldaRa.Library.Global.SettingsCamerasPath + fi.Name;
                    File.Move(file, tmpfile);
                }
                file = PeldaRa.Library.Global.SettingsCamerasPath + fi.Name;
                this.Properties = new DetectorProperties();
                if (File.Exists(file+".json"))
                {
                    this.Properties = JsonHelpers.CreateFromJsonFile<DetectorProperties>(file + ".json");
                    foreach (var ch in this.Properties.ADC_AD_Channels)
                        if (ch.BIASValues == null || (ch.BIASValues.Length != ch.GainMax))
                            ch.BIASValues = new int[ch.GainMax];
                    return true;
                }
                if (File.Exists(file))
                {
                    this.Properties = XmlSerializationHelper.Deserialize<DetectorProperties>(file);
                    foreach (var ch in this.Properties.ADC_AD_Channels)
                        if (ch.BIASValues == null || (ch.BIASValues.Length != ch.GainMax))
                            ch.BIASValues = new int[ch.GainMax];
                    return true;
                }
                return false;
            }
            catch(Exception err)
            {
                Logfile.AddString("andor_logfile.txt", string.Format("error LoadProperties - {0}",err.Message));
                return false;
            }
        }

        /// <summary>
        /// Writes only the JSON form, the one LoadProperties checks first.
        /// </summary>
        public void SaveProperties()
        {
            string file = Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + this.Name + ".properties");
            file = file.Replace(":", "");
            if (!String.IsNullOrEmpty(this.SettingsFilename))
                file = this.SettingsFilename;
            FileInfo fi = new FileInfo(file);
            file = PeldaRa.Library.Global.SettingsCamerasPath + fi.Name;
            Logfile.AddString("andor_logfile.txt", string.Format("ReadoutProperties().SaveProperties ({0}, '{1}') - begin", handle,file));

            JsonHelpers.WriteTextObject(file + ".json", this.Properties);

            Logfile.AddString("andor_logfile.txt", string.Format("ReadoutProperties().SaveProperties ({0}) - ok", handle));
        }

        #region functions to handle the temperature
        /// <summary>
        /// Returns null only when the SDK reports that it is not initialised; any other status code
        /// still returns the reading.
        /// </summary>
        public float? GetTemperature()
        {
            float val = 0;
            if (andor.GetTemperatureF(ref val) != AndorSDK.DRV_NOT_INITIALIZED)
                return val;
            return null;
        }

        /// <summary>
        /// Switches the cooler on first, then sets the target; the value is truncated toward zero,
        /// so -59.7 becomes -59. Only an invalid value or a missing cooling feature is reported to
        /// the user.
        /// </summary>
        public void SetTemperature(float val)
        {
            CoolerOn();
            uint result = andor.SetTemperature((int)val);
            switch (result)
            {
                case AndorSDK.DRV_P1INVALID:
                    Application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error
                    , "Andor Driver: Temperature invalid");
                    break;
                case AndorSDK.DRV_NOT_SUPPORTED:
                    Application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error
                    , "Andor Driver: The camera does not support setting the temperature");
                    break;
            }
        }

        /// <summary>
        /// The fan mode is passed as the truncated integer of val.
        /// </summary>
        public void SetCoolingFanMode(float val)
        {
            uint result = andor.SetFanMode((int)val);
            switch (result)
            {
                case AndorSDK.DRV_P1INVALID:
                    Application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error
                    , "Andor Driver: Fan-Mode value invalid");
                    break;
            }
        }

        public void SetCoolerMode(int mode)
        {
            uint result = andor.SetCoolerMode(mode);
            switch (result)
            {
                case AndorSDK.DRV_P1INVALID:
                    Application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error
                    , "Andor Driver: State parameter was not zero or one.");
                    break;
                case AndorSDK.DRV_NOT_SUPPORTED:
                    Application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error
                    , "Andor Driver: Camera does not support");
                    break;
            }
        }

        /// <summary>
        /// Turns the cooler on and then sets the cooler mode to 1.
        /// </summary>
        public void CoolerOn()
        {
            andor.CoolerON();
            SetCoolerMode(1);
        }

        public void CoolerOff()
        {
            andor.CoolerOFF();
        }
        #endregion

        /// <summary>
        /// Both properties write into Settings and rebuild the settings control; assigning null
        /// throws, because Value is read from an empty Nullable.
        /// </summary>
        public override Nullable<double> ExposureTimeInMilliseconds
        {
            get
            {
                return Settings.General.ExposureTime;
            }
            set
            {
                Settings.General.ExposureTime = value.Value;
                SettingsControl.Init(this);
            }
        }
        public override Nullable<int> Accumulations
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


        /// <summary>
        /// Builds the detector metadata stored with a document. The ADC rate is looked up by the
        /// selected speed index, and the gain is shown one-based.
        /// </summary>
        public override Group GetSerializableInfo()
        {
            Group grp = new Group("Detector", true);
            grp.AddItem("Name", this.Properties.ChipInfo.Name);
            grp.AddItem("Serialnumber", this.Properties.Serialnumber);
            grp.AddItem("Detector_Size", XML.PointToString(new Point(this.Size.Width, this.Size.Height)));
            grp.AddItem("Pixel_Size", XML.DoubleToString((double)GetParameterValue(eParameters.PropertyXPixelSize, 0.0)) + ";"
                + XML.DoubleToString((double)GetParameterValue(eParameters.PropertyYPixelSize, 0.0)));
            if (IsParameterAvailable(eParameters.PropertyTemperature))
                grp.AddItem("Detector_Temperature", XML.DoubleToString((double)GetParameterValue(eParameters.PropertyTemperature, "0.00")));
            grp.AddItem("Exposure_Time_(ms)", XML.DoubleToString(Settings.General.ExposureTime));
            grp.AddItem("No_of_Accumulations", Settings.General.NumberOfAccumulations.ToString());
            grp.AddItem("Calc_Average", Settings.General.AccumulationsCalcAverage.ToString());
            grp.AddItem("No_of_Frames", Settings.General.NumberOfFrames.ToString());
            grp.AddItem("ADC__Rate_Resolution", this.Properties.ADC_AD_Channels[this.Settings.ADC.SelectedSpeedIndex].ReadoutRate);
            grp.AddItem("ADC__Gain", (this.Settings.ADC.SelectedGainIndex + 1).ToString());

            if (IsParameterAvailable(eParameters.ExposureRegionOfInterests))
            {
                List<RegionDefinition> lst = (List<RegionDefinition>)GetParameterValue(eParameters.ExposureRegionOfInterests);
                if (lst != null && lst.Count > 0)
                {
                    // The ROI entry is the count followed by each region's file string, separated
                    // by "|", so two regions give "2|a|b".
                    string val = lst.Count.ToString();
                        foreach (var r in lst)
                    {
                        val += "|" + r.ToFileInfoString();
                    }
                    grp.AddItem("Region_of_Interests", val);
                }
            }
            return grp;
        }

    }
}
