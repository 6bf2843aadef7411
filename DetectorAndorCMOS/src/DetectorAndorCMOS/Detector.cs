/*
 * Drives an Andor sCMOS camera through AndorSDK as a DetectorBase implementation, turning stored
 * DetectorSettings into camera features, region-of-interest geometry and queued acquisition
 * buffers, then reading images back as bias-corrected Frames. Open gets the camera handle, loads
 * settings and properties and caches feature handles. SetupAcquisition must run before any acquire
 * call, because it sizes dataArray and publishes the regions that AcquireFrame reads back through
 * the parameter table. AcquireFromAndor fills that shared array, AcquireFrame reshapes and bins it
 * and repairs listed pixel defects. Abort stops the camera and releases the unmanaged buffers held
 * in acqMemory.
 */
using DetectorAndor.Controls;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using PeldaRa;
using PeldaRa.Document;
using Serializable = PeldaRa.Document.Serializable;
using PeldaRa.Hardware;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library;
using PeldaRa.Library.Tools;
using File = System.IO.File;
using FileInfo = System.IO.FileInfo;
using Parameter = PeldaRa.Hardware.Detector.Parameter;
using Tools = PeldaRa.Library.Tools;
using System.IO;

namespace DetectorAndorCMOS
{
    /// <summary>
    /// Camera state lives in three places: Settings holds what the user edited, usedSettings holds
    /// what the last SetupAcquisition applied, and Properties holds chip data and feature handles.
    /// Most results reach the rest of the program through SetParameterValue rather than through
    /// return values.
    /// </summary>
    public class Detector : DetectorBase
    {
        #region Properties

        internal long CircularBufferSize = 0;
        internal float ReadoutTime = 0F;
        internal bool doLoop = false;
        /// <summary>
        /// Time of the previous AcquireFromAndor call, used to compute FPS; SetupAcquisition resets
        /// it to null so the first frame after a setup does not measure the setup time.
        /// </summary>
        internal DateTime? lastFrameTime = null;
        /// <summary>
        /// Frames per second, derived from the gap between the last two AcquireFromAndor calls; two
        /// calls 0.04 s apart give 1 / 0.04 = 25.
        /// </summary>
        internal double FPS = 0;
        private Object lockObject = "";
        /// <summary>
        /// Owns the unmanaged image buffers passed to AT_QueueBuffer; they are released with
        /// FreeAll only after AcquisitionStop and Flush, both in Abort and at the start of each
        /// buffer setup.
        /// </summary>
        public UnmanagedMemory acqMemory = new UnmanagedMemory();

        /// <summary>
        /// Number of image buffers queued with the SDK before a continuous acquisition starts; each
        /// buffer is ImageSizeBytes long and owned by acqMemory until Abort or the next setup frees
        /// them.
        /// </summary>
        private int NumberOfBuffers = 10;
        /// <summary>
        /// Camera handle returned by AndorSDK.OpenCamera in Open and passed to every SDK call; it
        /// is reset to 0 before each open.
        /// </summary>
        internal int handle;
        /// <summary>
        /// Chip geometry, serial number and cached SDK feature objects, filled by ReadoutProperties
        /// or loaded from the properties file in LoadProperties.
        /// </summary>
        internal DetectorProperties Properties = new DetectorProperties();
        /// <summary>
        /// Settings actually applied by the last SetupAcquisition, either the caller's object
        /// itself or a clone of Settings; GetRegionDefinitionsFromSettings may change its ROI mode
        /// flags.
        /// </summary>
        internal DetectorSettings usedSettings = new DetectorSettings();
        /// <summary>
        /// User-editable settings that are loaded from and saved to XML; SetupAcquisition reads the
        /// timing, ADC and gating indices from here, not from usedSettings.
        /// </summary>
        internal DetectorSettings Settings = new DetectorSettings();

        /// <summary>
        /// Camera index passed to AndorSDK.OpenCamera when several cameras are connected.
        /// </summary>
        internal int index = 0;
        internal bool ROIMode_Changed = false;
        /// <summary>
        /// Zero-based regions computed by the last SetupAcquisition; the first entry decides how
        /// the camera area is set up.
        /// </summary>
        internal List<RegionDefinition> usedROIs = new List<RegionDefinition>();
        /// <summary>
        /// Buffer strategy chosen in SetupAcquisition; it decides whether the camera runs in Fixed
        /// or Continuous cycle mode and how many buffers are queued.
        /// </summary>
        internal CycleBufferMode cycleBufferMode = CycleBufferMode.NONE;
        /// <summary>
        /// Output array reused for every frame, sized by SetupAcquisition to the pixel count the
        /// chosen region yields; AcquireFromAndor returns this same array, so a later call
        /// overwrites what an earlier caller received.
        /// </summary>
        internal UInt16[] dataArray = null;
        /// <summary>
        /// Feature handles for the area layout and position, cycle mode, pixel encoding and frame
        /// rate, looked up once in Open after settings have loaded.
        /// </summary>
        public FeatureEnumerated AOILayout = null;

        public FeatureEnumerated CycleMode = null;

        public FeatureEnumerated PixelEncoding = null;

        public FeatureInt AOIWidth = null;

        public FeatureInt AOIHeight = null;

        public FeatureInt AOITop = null;

        public FeatureInt AOILeft = null;

        public FeatureInt VerticallyCentreAOI = null;

        public FeatureFloat FeatureFrameRate = null;

        #endregion

        #region Capabilities

        public bool IsAcqModeAvailable(UInt32 mode)
        {
            return false;
        }
        public bool IsReadModeAvailable(UInt32 mode)
        {
            return false;
        }
        public bool IsFtReadModeAvailable(UInt32 mode)
        {
            return false;
        }
        public bool IsTriggerModeAvailable(UInt32 mode)
        {
            return false;
        }
        public bool IsMCPGainModeAvailable(UInt32 mode)
        {
            return false;
        }
        #endregion

        /// <summary>
        /// Grabs one image through AndorSDK.AcquireImage and copies it into dataArray. The frame
        /// rate is updated before the open check, so even a call that returns null counts as a
        /// frame for FPS. When the SDK returns fewer values than dataArray holds, nothing is copied
        /// and the previous contents are returned unchanged.
        /// </summary>
        public UInt16[] AcquireFromAndor(List<RegionDefinition> rois)
        {
            #region Time for frame calculation
            if (lastFrameTime != null)
            {
                TimeSpan span = DateTime.Now.Subtract((DateTime)lastFrameTime);
                FPS = 1 / span.TotalSeconds;
            }
            lastFrameTime = DateTime.Now;
            #endregion
            Logfile.AddString("andor_logfile.txt", string.Format("{0}: AcquireFromAndor() - start", handle));
            // A closed camera or an empty region list yields null; callers such as AcquireFrame
            // treat null as no data.
            if (!this.IsOpen || rois == null || rois.Count == 0) return null;
            UInt16[] data = AndorSDK.AcquireImage(this);
            Logfile.AddString("andor_logfile.txt", string.Format("{0}: AcquireFromAndor() - end", handle));
            // Only the first dataArray.Length values are copied, so a longer SDK result, for
            // example one padded beyond the region, is cut to the size SetupAcquisition allocated.
            if (data != null && data.Length >= dataArray.Length)
                for (int i = 0; i < dataArray.Length; i++)
                    dataArray[i] = data[i];
            return dataArray;
        }
        public override List<UInt16[]> AcquireCompleteBuffer()
        {
            try
            {
                UInt32 buffersize = 0;
                List<UInt16[]> result = new List<ushort[]>();
                return result;
            }
            catch (Exception e)
            {
                this.AddErrorMessage("Error in AcquireCompleteBuffer - " + e.Message, "", true);
                return new List<ushort[]>();
            }
        }

        /// <summary>
        /// Takes a single full-sensor image regardless of the configured region: current settings
        /// are saved, a clone is switched to FullSensor and applied, then one frame is read. The
        /// camera stays set up for the full sensor until SetupAcquisition runs again with other
        /// settings.
        /// </summary>
        public override Frame AcquireImageAsFrame()
        {
            SettingsControl.SaveSettings();
            // The clone keeps the user's Settings unchanged, so the FullSensor mode applies only
            // to this acquisition.
            var fastAcquisitionSettings = Tools.ObjectClone.Clone(Settings);
            fastAcquisitionSettings.ROI.Mode = RegionOfInterestMode.FullSensor;
            SetupAcquisition(fastAcquisitionSettings);
            // Zero-based region covering every pixel without binning, for example x 0..2559 and y
            // 0..2159 on a 2560 × 2160 chip.
            UInt16[] data = AcquireFromAndor(new List<RegionDefinition>() {
                 new RegionDefinition(0, (UInt16)(Properties.ChipInfo.Size.Width - 1),1,0, (UInt16)(Properties.ChipInfo.Size.Height - 1),1)});

            if (data != null)
            {
                Frame frame = null;
                
                // The bias is subtracted only when CorrectBias is set; otherwise zero is used,
                // leaving raw counts.
                int BiasValue = Settings.General.BiasValue;
                if (!Settings.General.CorrectBias) BiasValue = 0;
                frame = new Frame((int)Properties.ChipInfo.Size.Width, (int)Properties.ChipInfo.Size.Height);
                // Each pixel becomes raw minus bias, e.g. 1000 counts with a bias of 100 gives
                // 900.
                for (int i = 0; i < data.Length; i++) frame.Data[i] = data[i] - BiasValue;
                return frame;
            }
            return null;
        }
        internal Frame AcquireImageAsFrameFast()
        {
            return this.AcquireImageAsFrame();
        }
        /// <summary>
        /// Stops a running acquisition. The order matters: the camera is stopped, its buffer queue
        /// flushed, and only then is the unmanaged memory freed, so no queued buffer still points
        /// into released memory. The UI is told acquisition ended even when the camera was not
        /// open.
        /// </summary>
        public override void Abort()
        {
            doLoop = false;
            if (IsOpen)
            {
                int error = AndorSDK.AcquisitionStop(handle);
                error = AndorSDK.Flush(handle);
                acqMemory.FreeAll();
            }
            if (SettingsControl != null) SettingsControl.IsAcquisitionActive = false;
        }

        /// <summary>
        /// Builds a Frame from the most recent image using the regions that SetupAcquisition
        /// published, then repairs known defective pixels and columns. The first region sets the
        /// frame geometry and the defect mapping.
        /// </summary>
        public override Frame AcquireFrame()
        {
            Logfile.AddString("andor_logfile.txt", string.Format("{0}: AcquireFrame() - start", handle));
            Frame frame = null;
            // Regions come from the parameter table rather than usedROIs, so a frame is shaped by
            // what the last SetupAcquisition published; with no regions published the method
            // returns null.
            List<RegionDefinition> allUsedROIs = (List<RegionDefinition>)GetParameterValue(eParameters.ExposureRegionOfInterests);
            if (allUsedROIs == null || allUsedROIs.Count == 0) return null;
            RegionDefinition regionDefinition = allUsedROIs[0];
            frame = new Frame();
            UInt16[] data = AcquireFromAndor(allUsedROIs);
            if (data != null)
            {
                int BiasValue = Settings.General.BiasValue;
                if (!Settings.General.CorrectBias) BiasValue = 0;
                // With software binning the camera delivers unbinned pixels, so the frame is first
                // built at WidthRaw × HeightRaw, matching the dataArray size SetupAcquisition
                // chose, and then binned by xbin and ybin.
                if (Settings.ROI.UseSoftwareBinning)
                {
                    frame = new Frame(regionDefinition.WidthRaw, regionDefinition.HeightRaw);
                    for (int i = 0; i < data.Length; i++) frame.Data[i] = data[i] - BiasValue;
                    if (Settings.ROI.AcquisitionMode == eAcquisitionMode.Imaging)
                        frame.Binning(regionDefinition.xbin, regionDefinition.ybin);
                    else
                        frame.Binning(regionDefinition.xbin, regionDefinition.ybin);
                }
                else
                {
                    // Hardware-binned data with one region already has the binned Width × Height
                    // size.
                    if (allUsedROIs.Count == 1)
                    {
                        frame = new Frame(regionDefinition.Width, regionDefinition.Height);
                        for (int i = 0; i < data.Length; i++) frame.Data[i] = data[i] - BiasValue;
                    }
                    else if (allUsedROIs.Count > 1)
                    {
                        // With several regions each one contributes one row, giving a frame Width
                        // wide and as many rows as there are regions.
                        frame = new Frame(regionDefinition.Width, allUsedROIs.Count);
                        for (int i = 0; i < data.Length; i++) frame.Data[i] = data[i] - BiasValue;
                    }
                }
            }
            #region Do Pixel Defect correction
            // Defects are stored in chip coordinates; only those inside the first region are kept
            // and then mapped into frame coordinates for repair.
            if (Properties.PixelDefects != null && Properties.PixelDefects.Count() > 0)
            {
                List<PixelDefect> pd = new List<PixelDefect>();
                foreach (PixelDefect defect in Properties.PixelDefects)
                {
                    System.Windows.Point p = new System.Windows.Point((defect.position.X - regionDefinition.x1) / regionDefinition.xbin, (defect.position.Y - regionDefinition.y1));
                    switch (defect.type)
                    {
                        case PixelDefectType.pixel:
                            // A single defective pixel counts only when it lies inside the region
                            // on both axes; outside imaging mode it is widened to a column defect
                            // at the same position, so the whole column x is repaired.
                            if (defect.position.X >= regionDefinition.x1 && defect.position.X <= regionDefinition.x2 && defect.position.Y >= regionDefinition.y1 && defect.position.Y <= regionDefinition.y2)
                            {
                                if (Settings.ROI.AcquisitionMode == eAcquisitionMode.Imaging) pd.Add(defect);
                                else pd.Add(new PixelDefect() { position = defect.position, type = PixelDefectType.column });
                            }
                            break;
                        case PixelDefectType.column:
                            // Column defects are checked only on the x axis, since they span every
                            // row.
                            if (defect.position.X >= regionDefinition.x1 && defect.position.X <= regionDefinition.x2) // column
                            {
                                pd.Add(defect);
                            }
                            break;

                    }
                }
                if (pd.Count > 0)
                {
                    foreach (PixelDefect defect in pd)
                    {
                        // Chip position to frame position: with x1 = 100 and xbin = 2 a defect at
                        // X = 105 maps to (105 - 100) / 2 = 2.5, used as column 2 after the int
                        // cast.
                        System.Windows.Point p = new System.Windows.Point((defect.position.X - regionDefinition.x1) / regionDefinition.xbin, (defect.position.Y - regionDefinition.y1) / regionDefinition.ybin);
                        int ty;
                        switch (defect.type)
                        {
                            case PixelDefectType.pixel:
                                ty = (int)p.Y;
                                if ((int)p.X == 0)
                                {
                                    frame.SetValueAt(0, ty, (int)frame.GetValueAt(0, ty));
                                }
                                else if ((int)p.X == frame.xDim - 1)
                                {
                                    frame.SetValueAt(frame.xDim - 1, ty, (int)frame.GetValueAt(frame.xDim - 1, ty));
                                }
                                else
                                {
                                    // An inner pixel is replaced by the mean of its left and right
                                    // neighbours, e.g. 100 and 111 give 105 after truncation to
                                    // int.
                                    double VL = frame.GetValueAt((int)p.X - 1, ty);
                                    double VR = frame.GetValueAt((int)p.X + 1, ty);
                                    frame.SetValueAt((int)p.X, ty, (int)((VL + VR) / 2));
                                }
                                break;
                            case PixelDefectType.column:
                                // A column defect is repaired row by row over the whole frame
                                // height with the same neighbour rule.
                                for (ty = 0; ty < frame.yDim; ty++)
                                {
                                    if ((int)p.X == 0)
                                    {
                                        frame.SetValueAt(0, ty, frame.GetValueAt(0, ty));
                                    }
                                    else if ((int)p.X == frame.xDim - 1)
                                    {
                                        frame.SetValueAt(frame.xDim - 1, ty, frame.GetValueAt(frame.xDim - 1, ty));
                                    }
                                    else
                                    {
                                        double VL = frame.GetValueAt((int)p.X - 1, ty);
                                        double VR = frame.GetValueAt((int)p.X + 1, ty);
                                        // Unlike the single-pixel case, the column mean is passed
                                        // as double without truncation, e.g. 100 and 111 give
                                        // 105.5.
                                        frame.SetValueAt((int)p.X, ty, (VL + VR) / 2);
                                    }
                                }
                                break;
                        }

                    }
                }
            }
            #endregion
            return frame;
        }

        /// <summary>
        /// Wraps AcquireFrame in a list, returning an empty list when no frame was produced, so
        /// callers of the multi-frame interface always get a list.
        /// </summary>
        public override List<Frame> AcquireFrames()
        {
            Logfile.AddString("andor_logfile.txt", string.Format("{0}: AcquireFrames() - start", handle));
            List<Frame> result = new List<Frame>();
            Frame frame = AcquireFrame();
            if (frame != null) result.Add(frame);
            Logfile.AddString("andor_logfile.txt", string.Format("{0}: AcquireFrames() - end", handle));
            return result;
        }

        /// <summary>
        /// Software-triggered setup: current settings are saved to disk, the external trigger flag
        /// is cleared, and the current Settings are cloned inside SetupAcquisition.
        /// </summary>
        public override bool SetupAcquisition()
        {
            SaveSettings();
            SetParameterValue(eParameters.AcquisitionUseExternalTrigger, false);
            return SetupAcquisition(null);
        }
        /// <summary>
        /// External-trigger setup: a clone of Settings gets the external trigger index, the trigger
        /// and cycle-buffer parameters are set, and the clone is applied.
        /// </summary>
        public override bool SetupAcquisitionTriggerMode()
        {
            SaveSettings();
            DetectorSettings settings = Tools.ObjectClone.Clone(Settings);
            settings.Timing.SelectedTriggerModeIndex = 1;//External
            SetParameterValue(eParameters.AcquisitionUseExternalTrigger, true);
            this.SetParameterValue(eParameters.ExposureCycleBufferMode, CycleBufferMode.NO_OVERWRITE_COMPLETE_READOUT, true);
            return SetupAcquisition(settings);
        }

        /// <summary>
        /// Applies settings to the camera and prepares buffers; returns false when the camera is
        /// closed, when the SDK reports invalid binning or coordinates, or when no region produced
        /// a data array. A custom settings object is used directly, while null means a clone of
        /// Settings. On success the regions and acquisition values are published as parameters that
        /// AcquireFrame and GetSerializableInfo read.
        /// </summary>
        public bool SetupAcquisition(DetectorSettings customSettings = null)
        {
            #region Error handling
            if (!this.IsOpen) return false;
            #endregion
            #region define/load settings
            // The custom object is not cloned, so changes made below, such as the ROI mode, show
            // up in the caller's object.
            if (customSettings != null) usedSettings = customSettings;
            else usedSettings = Tools.ObjectClone.Clone(Settings);
            #endregion
            #region setup camera
            Logfile.AddString("andor_logfile.txt", string.Format("{0}: SetupAcquisition() - begin", handle));

            double value = Properties.FeatureFrameRate.GetValue(handle) ?? double.NaN;
            // Settings keep exposure in milliseconds while the camera feature takes seconds: 20 ms
            // is written as 0.02.
            Properties.FeatureExposureTime.SetValue(handle, usedSettings.General.ExposureTime / 1000.0);
            value = Properties.FeatureFrameRate.GetValue(handle) ?? double.NaN;
            // The frame rate is set to the feature's Maximum as read after the exposure time was
            // written.
            Properties.FeatureFrameRate.SetValue(handle, Properties.FeatureFrameRate.Maximum);
            // Software binning is switched on in Settings before the region branches, so each
            // UseSoftwareBinning check below, and in AcquireFrame, takes its software path.
            Settings.ROI.UseSoftwareBinning = true;
            dataArray = null;
            usedROIs.Clear();
            List<RegionDefinition> regionList = GetRegionDefinitionsFromSettings(usedSettings);
            // Computing the regions also sets UseFullChip and AcquisitionMode on usedSettings to
            // match the ROI mode.
            usedROIs = GetRegionDefinitionsFromSettings(usedSettings);
            Parameter UseFVB = GetParameter(eParameters.ExposureFullVerticalBinning);
            // The full vertical binning parameter overrides the configured mode with RowsBinned,
            // matching the single full-height region GetRegionDefinitionsFromSettings returns in
            // that case.
            if (UseFVB != null && (bool)UseFVB.Value)
            {
                usedSettings.ROI.Mode = RegionOfInterestMode.RowsBinned;
            }
            int ret = 0;
            if (usedROIs.Count > 0)
            {
                // Only the first region configures the camera area; further regions are just
                // published for AcquireFrame.
                RegionDefinition c = usedROIs[0];
                switch (usedSettings.ROI.Mode)
                {
                    case RegionOfInterestMode.FullSensor:
                        {
                            AndorSDK.SetEnumeratedString(handle, "AOILayout", "Image");
                            // SetImage takes bin x, bin y, then one-based x start and end and y
                            // start and end; the full sensor is 1..width by 1..height, and a 2560
                            // × 2160 chip gives a 5,529,600-value array.
                            AndorSDK.SetImage(this, 1, 1, 1, (int)Properties.ChipInfo.Size.Width, 1, (int)Properties.ChipInfo.Size.Height);
                            dataArray = new UInt16[(int)Properties.ChipInfo.Size.Width * (int)Properties.ChipInfo.Size.Height];

                        }
                        break;
                    case RegionOfInterestMode.FullSensorBinned:
                        {
                            AndorSDK.SetEnumeratedString(handle, "AOILayout", "Image");
                            if (Settings.ROI.UseSoftwareBinning)
                            {
                                // Software binning reads the unbinned area, so the array holds
                                // WidthRaw × HeightRaw values and AcquireFrame bins later.
                                ret = AndorSDK.SetImage(this, 1, 1, 1, c.WidthRaw, 1, c.HeightRaw);
                                dataArray = new UInt16[c.WidthRaw * c.HeightRaw];
                            }
                            else
                            {
                                // Hardware binning passes the bin factors to the camera, so the
                                // array is sized for the smaller binned Width × Height.
                                ret = AndorSDK.SetImage(this, c.xbin, c.ybin, 1, c.WidthRaw, 1, c.HeightRaw);
                                dataArray = new UInt16[c.Width * c.Height];
                            }
                        }
                        break;
                    case RegionOfInterestMode.RowsBinned:
                        {
                            if (Settings.ROI.UseSoftwareBinning)
                            {
                                AndorSDK.SetEnumeratedString(handle, "AOILayout", "Image");
                                // Region rows are zero-based, so one is added to reach the
                                // one-based range SetImage expects; rows 1029..1128 are sent as
                                // 1030..1129.
                                ret = AndorSDK.SetImage(this, 1, 1, 1, c.WidthRaw, (int)c.y1 + 1, (int)c.y2 + 1);
                                dataArray = new UInt16[c.WidthRaw * c.HeightRaw];
                            }
                            else
                            {
                                // Without software binning a region spanning the whole sensor
                                // height uses full vertical binning, and a smaller one a single
                                // track centred on the sensor, each giving one row of Width
                                // values.
                                if (c.HeightRaw == Properties.ChipInfo.Size.Height)
                                    ret = AndorSDK.SetFVB(this);
                                else
                                {
                                    ret = AndorSDK.SetSingleTrack(this, (int)Properties.ChipInfo.Size.Height / 2, c.HeightRaw);
                                    // When the first single-track call returns 20067, it is
                                    // retried with a track one row shorter.
                                    if (ret == 20067)
                                        ret = AndorSDK.SetSingleTrack(this, (int)Properties.ChipInfo.Size.Height / 2, c.HeightRaw - 1);
                                }
                                dataArray = new UInt16[c.Width];
                            }
                        }
                        break;
                    case RegionOfInterestMode.Custom:
                        // A custom region taller than one binned row is read as an image; a
                        // single-row region is handled as a track below.
                        if (c.Height > 1)
                        {
                            AndorSDK.SetEnumeratedString(handle, "AOILayout", "Image");
                            if (Settings.ROI.UseSoftwareBinning)
                            {
                                // Custom regions are zero-based after
                                // GetRegionDefinitionsFromSettings, so each coordinate gets one
                                // added back for SetImage.
                                AndorSDK.SetImage(this, 1, 1, c.x1 + 1, c.x2 + 1, c.y1 + 1, c.y2 + 1);
                                dataArray = new UInt16[c.WidthRaw * c.HeightRaw];
                            }
                            else
                            {
                                AndorSDK.SetImage(this, c.xbin, c.ybin, (int)c.x1 + 1, (int)c.x2 + 1, (int)c.y1 + 1, (int)c.y2 + 1);
                                dataArray = new UInt16[c.Width * c.Height];
                            }
                        }
                        else
                        {
                            AndorSDK.SetEnumeratedString(handle, "AOILayout", "Image");
                            if (Settings.ROI.UseSoftwareBinning)
                            {
                                ret = AndorSDK.SetImage(this, 1, 1, c.x1 + 1, c.x2 + 1, c.y1 + 1, c.y2 + 1);
                                dataArray = new UInt16[c.WidthRaw * c.HeightRaw];
                            }
                            else
                            {
                                // The single track is centred on the region: y1 = 99 and HeightRaw
                                // = 20 give a centre row of 109 and a height of 20.
                                ret = AndorSDK.SetSingleTrack(this, c.y1 + c.HeightRaw / 2, c.HeightRaw);
                                dataArray = new UInt16[c.Width];
                            }
                        }
                        break;
                }
                // SDK return codes 1 and 2 are reported as invalid binning and 3 to 6 as invalid
                // coordinates; either stops the setup with false before buffers or features are
                // touched.
                switch (ret)
                {
                    case 1:
                    case 2:
                        AddErrorMessage("Region of Interest - Binning parameters invalid", "", true);
                        return false;
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                        AddErrorMessage("Region of Interest - Subarea coordinate invalid", "", true);
                        return false;
                }
            }

            // Region copies are published as the ExposureRegionOfInterests parameter, so later changes
            // to usedROIs do not alter what AcquireFrame reads.
            List<RegionDefinition> checkedRegions = new List<RegionDefinition>();
            foreach (RegionDefinition checkRegions in usedROIs) checkedRegions.Add(new RegionDefinition(checkRegions.x1, checkRegions.x2, checkRegions.xbin, checkRegions.y1, checkRegions.y2, checkRegions.ybin));
            // A null array means no region matched a branch above, for example when no regions
            // were defined, so there is nothing to acquire into.
            if (dataArray == null) return false;

            // Shutter, trigger, readout rate and pre-amp gain are set by index from Settings,
            // which the settings control edits.
            this.Properties.FeatureShutterMode.SetIndex(this.handle, Settings.Timing.SelectedShutterControlIndex);

            this.Properties.TriggerModes.SetIndex(this.handle, Settings.Timing.SelectedTriggerModeIndex);
            this.Properties.FeaturePixelReadoutRate.SetIndex(this.handle, Settings.ADC.SelectedSpeedIndex);
            this.Properties.FeatureSimplePreAmpGainControl.SetIndex(this.handle, Settings.ADC.SelectedReadoutIndex);


            // Gating is configured only on cameras that report a GateMode feature.
            if (Properties.FeatureGateMode.IsAvailable)
            {
                AndorSDK.GetFeatureEnumerated(this.handle, "GateMode").SetIndex(this.handle, Settings.Gating.GateModeIndex);
                FeatureEnumerated DDGOutputSelector = AndorSDK.GetFeatureEnumerated(this.handle, "DDGOutputSelector");

                // DDGOutputSelector chooses which output the following Enable, Delay, Width,
                // Polarity and Step calls apply to, so each output must be selected before its
                // values are written; the enumeration order gater, A, B, C is relied on by index.
                DDGOutputSelector.SetIndex(handle, DDGOutputSelector.Enumerations[0].Value);//GATER
                AndorSDK.AT_SetBool(this.handle, "DDGOutputEnable", Settings.Gating.DDGGaterEnabled ? 1 : 0);
                if (Settings.Gating.DDGGaterEnabled)
                {
                    AndorSDK.AT_SetInt(this.handle, "DDGOutputDelay", Settings.Gating.DDGGaterDelay);
                    AndorSDK.AT_SetInt(this.handle, "DDGOutputWidth", Settings.Gating.DDGGaterWidth);
                    AndorSDK.AT_SetBool(this.handle, "DDGOutputStepEnable", Settings.Gating.DDGGaterStepEnabled ? 1 : 0);
                }

                DDGOutputSelector.SetIndex(handle, DDGOutputSelector.Enumerations[1].Value);//DDG A
                AndorSDK.AT_SetBool(this.handle, "DDGOutputEnable", Settings.Gating.DDGOutputAEnabled ? 1 : 0);
                if (Settings.Gating.DDGOutputAEnabled)
                {
                    AndorSDK.AT_SetInt(this.handle, "DDGOutputDelay", Settings.Gating.DDGOutputADelay);
                    AndorSDK.AT_SetInt(this.handle, "DDGOutputWidth", Settings.Gating.DDGOutputAWidth);
                    AndorSDK.AT_SetEnumerated(this.handle, "DDGOutputPolarity", Settings.Gating.DDGOutputAPolarityIndex);
                    AndorSDK.AT_SetBool(this.handle, "DDGOutputStepEnable", Settings.Gating.DDGOutputAStepEnabled ? 1 : 0);
                }

                DDGOutputSelector.SetIndex(handle, DDGOutputSelector.Enumerations[2].Value);//DDG B
                AndorSDK.AT_SetBool(this.handle, "DDGOutputEnable", Settings.Gating.DDGOutputBEnabled ? 1 : 0);
                if (Settings.Gating.DDGOutputBEnabled)
                {
                    AndorSDK.AT_SetInt(this.handle, "DDGOutputDelay", Settings.Gating.DDGOutputBDelay);
                    AndorSDK.AT_SetInt(this.handle, "DDGOutputWidth", Settings.Gating.DDGOutputBWidth);
                    AndorSDK.AT_SetEnumerated(this.handle, "DDGOutputPolarity", Settings.Gating.DDGOutputBPolarityIndex);
                    AndorSDK.AT_SetBool(this.handle, "DDGOutputStepEnable", Settings.Gating.DDGOutputBStepEnabled ? 1 : 0);
                }

                DDGOutputSelector.SetIndex(handle, DDGOutputSelector.Enumerations[3].Value);//DDG C
                AndorSDK.AT_SetBool(this.handle, "DDGOutputEnable", Settings.Gating.DDGOutputCEnabled ? 1 : 0);
                if (Settings.Gating.DDGOutputCEnabled)
                {
                    AndorSDK.AT_SetInt(this.handle, "DDGOutputDelay", Settings.Gating.DDGOutputCDelay);
                    AndorSDK.AT_SetInt(this.handle, "DDGOutputWidth", Settings.Gating.DDGOutputCWidth);
                    AndorSDK.AT_SetEnumerated(this.handle, "DDGOutputPolarity", Settings.Gating.DDGOutputCPolarityIndex);
                    AndorSDK.AT_SetBool(this.handle, "DDGOutputStepEnable", Settings.Gating.DDGOutputCStepEnabled ? 1 : 0);
                }


                // The step delay mode is written first, then only the coefficients the chosen mode
                // uses; the Off mode and any unknown index write none.
                AndorSDK.AT_SetEnumerated(this.handle, "DDGStepDelayMode", Settings.Gating.DDGStepDelayModeIndex);
                switch (Settings.Gating.DDGStepDelayModeIndex)
                {
                    default://Off
                        break;
                    case 1://Constant
                        AndorSDK.AT_SetFloat(this.handle, "DDGStepDelayCoefficientA", Settings.Gating.DDGStepDelayConstant);
                        break;
                    case 2://Exponential
                        AndorSDK.AT_SetFloat(this.handle, "DDGStepDelayCoefficientA", Settings.Gating.DDGStepDelayExpCoefficientA);
                        AndorSDK.AT_SetFloat(this.handle, "DDGStepDelayCoefficientB", Settings.Gating.DDGStepDelayExpCoefficientB);
                        break;
                    case 3://Logarithmic
                        AndorSDK.AT_SetFloat(this.handle, "DDGStepDelayCoefficientA", Settings.Gating.DDGStepDelayLogCoefficientA);
                        AndorSDK.AT_SetFloat(this.handle, "DDGStepDelayCoefficientB", Settings.Gating.DDGStepDelayLogCoefficientB);
                        break;
                }


            }
            #region Necessity for cycle mode

            // The cycle buffer mode ends up as UseInternalBuffers, which selects cycle mode index
            // 0, logged as Fixed, and later leads to a single queued buffer.
            cycleBufferMode = CycleBufferMode.OVERWRITE;
            if (cycleBufferMode != CycleBufferMode.NO_OVERWRITE_COMPLETE_READOUT)
            {
                if (usedSettings.General.NumberOfFrames > 1 || usedSettings.General.NumberOfAccumulations > 1) cycleBufferMode = CycleBufferMode.UseInternalBuffers;
            }
            cycleBufferMode = CycleBufferMode.UseInternalBuffers;
            switch (cycleBufferMode)
            {
                case CycleBufferMode.UseInternalBuffers:
                case CycleBufferMode.OVERWRITE:
                case CycleBufferMode.NONE:
                    CycleMode.SetIndex(handle, 0);
                    Logfile.AddString("andor_logfile.txt", string.Format("{0}: SetupAcquisition() - SetAcquisitionMode: {1}", handle, "Fixed"));
                    break;
                case CycleBufferMode.NO_OVERWRITE_COMPLETE_READOUT:
                    CycleMode.SetIndex(handle, 1);
                    Logfile.AddString("andor_logfile.txt", string.Format("{0}: SetupAcquisition() - SetAcquisitionMode: {1}", handle, "Continuous"));
                    break;
            }


            // Exposure is written again after the region and feature changes, and the value is
            // read back from the camera.
            bool exposureTimeSet = this.Properties.FeatureExposureTime.SetValue(handle, usedSettings.General.ExposureTime / 1000.0);
            double? exposureTimeRead = this.Properties.FeatureExposureTime.GetValue(handle);
            // Publishing these values is what ties the setup to later calls: AcquireFrame reads
            // the regions and GetSerializableInfo reports them.
            SetParameterValue(eParameters.ExposureRegionOfInterests, checkedRegions);
            SetParameterValue(eParameters.DataUseSoftwareBinning, usedSettings.ROI.UseSoftwareBinning);
            SetParameterValue(eParameters.DataAcquisitionMode, usedSettings.ROI.AcquisitionMode);
            SetParameterValue(eParameters.ExposureTimeMilliseconds, usedSettings.General.ExposureTime);
            SetParameterValue(eParameters.ExposureNoOfFramesDelayTimeMilliSeconds, usedSettings.General.NumberOfFramesDelay);
            SetParameterValue(eParameters.ExposureCycleBufferMode, cycleBufferMode);
            SetParameterValue(eParameters.ExposureNoOfAccumulations, usedSettings.General.NumberOfAccumulations);
            SetParameterValue(eParameters.ExposureAccumulationInBackground, usedSettings.General.AccumulationsInBackground);
            SetParameterValue(eParameters.ExposureAccumulationsCalcAverage, usedSettings.General.AccumulationsCalcAverage);
            SetParameterValue(eParameters.ExposureNoOfFrames, usedSettings.General.NumberOfFrames);
            // When the sensor temperature cannot be read, the set point is published instead so
            // the parameter always holds a number.
            float? temp = GetTemperature();
            if (temp == null) temp = (float)usedSettings.General.TemperatureSetPoint;
            SetParameterValue(eParameters.PropertyTemperature, (double)((float)temp));
            SetParameterValue(eParameters.DataFlipHorizontal, usedSettings.Image.FlipHorizontal);
            SetParameterValue(eParameters.DataFlipVertical, usedSettings.Image.FlipVertical);
            SetParameterValue(eParameters.DataRotate, usedSettings.Image.Rotate);

            // ImageSizeBytes is read after the area setup, so each buffer matches the image size
            // of the current configuration.
            var imageSize = AndorSDK.GetInt(this.handle, "ImageSizeBytes");
            this.PixelEncoding = AndorSDK.GetFeatureEnumerated(this.handle, "PixelEncoding");

            // Buffers queued by an earlier setup are released first, in the order Abort uses, so
            // repeated setups do not pile up buffers.
            AndorSDK.AcquisitionStop(this.handle);
            AndorSDK.Flush(this.handle);
            acqMemory.FreeAll();

            // The overwrite and continuous modes queue NumberOfBuffers buffers and start
            // acquisition at once; other modes queue one buffer and leave the start to the image
            // read path.
            if ((cycleBufferMode == CycleBufferMode.OVERWRITE) || (cycleBufferMode == CycleBufferMode.NO_OVERWRITE_COMPLETE_READOUT))
            {
                for (int n = 0; n < NumberOfBuffers; n++)
                {
                    unsafe
                    {
                        // Each buffer is allocated in acqMemory so that Abort or the next setup
                        // can release it after the camera stops.
                        var ptr = (byte*)acqMemory.Allocate(imageSize.Value);
                        ErrorCodes retval = (ErrorCodes)AndorSDK.AT_QueueBuffer(this.handle, ptr, imageSize.Value);
                    }
                }
                // Acquisition starts only after all buffers are queued, so the camera has
                // somewhere to write each frame from the first one on.
                AndorSDK.AcquisitionStart(this.handle);
            }
            else
            {
                // Only one buffer is queued here, enough for a single image, and AcquisitionStart
                // is not called in this branch.
                unsafe
                {
                    var ptr = (byte*)acqMemory.Allocate(imageSize.Value);
                    ErrorCodes retval = (ErrorCodes)AndorSDK.AT_QueueBuffer(this.handle, ptr, imageSize.Value);
                }
            }


            #endregion
            // Resetting the timestamp makes the next AcquireFromAndor start a new FPS measurement.
            lastFrameTime = null;
            Logfile.AddString("andor_logfile.txt", string.Format("{0}: SetupAcquisition() - end", handle));
            return true;
        }

        #region Region of Interests

        /// <summary>
        /// Converts the ROI settings into zero-based RegionDefinitions and, as a side effect, sets
        /// UseFullChip and AcquisitionMode on the given settings. The FVB parameter takes priority
        /// over useFullChipImaging, which takes priority over ROI.Mode.
        /// </summary>
        internal List<RegionDefinition> GetRegionDefinitionsFromSettings(DetectorSettings settings, bool useFullChipImaging = false)
        {
            List <RegionDefinition> ROIs = new List<RegionDefinition>();
            Size chipSize = new Size((int)Properties.ChipInfo.Size.Width, (int)Properties.ChipInfo.Size.Height);
            Parameter UseFVB = GetParameter(eParameters.ExposureFullVerticalBinning);
            // Full vertical binning is one region across the full width whose vertical bin equals
            // the chip height, collapsing all rows into one.
            if (UseFVB != null && (bool)UseFVB.Value)
            {
                ROIs.Add(new RegionDefinition(0, (ushort)(chipSize.Width - 1), 1, 0, (ushort)chipSize.Height, (ushort)chipSize.Height));
                return ROIs;
            }
            // Forces a full-chip, unbinned region and marks the settings as full chip, ignoring
            // the configured mode.
            if (useFullChipImaging)
            {
                settings.ROI.UseFullChip = true;
                ROIs.Add(new RegionDefinition(0, (ushort)(chipSize.Width - 1), 1, 0, (ushort)(chipSize.Height - 1), 1));
                return ROIs;
            }
            switch (settings.ROI.Mode)
            {
                // Full sensor is imaging without binning over x 0..width-1 and y 0..height-1.
                case RegionOfInterestMode.FullSensor:
                    settings.ROI.UseFullChip = true;
                    settings.ROI.AcquisitionMode = eAcquisitionMode.Imaging;
                    ROIs.Add(new RegionDefinition(0, (ushort)(chipSize.Width - 1), 1, 0, (ushort)(chipSize.Height - 1), 1));
                    break;
                // Full sensor binned covers the whole chip with the configured bin factors in x
                // and y.
                case RegionOfInterestMode.FullSensorBinned:
                    settings.ROI.UseFullChip = false;
                    settings.ROI.AcquisitionMode = eAcquisitionMode.Imaging;
                    ROIs.Add(new RegionDefinition(0, (ushort)(chipSize.Width - 1),
                                         (ushort)settings.ROI.FullSensorBinX, 0,
                                         (ushort)(chipSize.Height - 1), (ushort)settings.ROI.FullSensorBinY));
                    break;
                case RegionOfInterestMode.RowsBinned:
                    settings.ROI.UseFullChip = false;
                    settings.ROI.AcquisitionMode = eAcquisitionMode.Spectroscopy;
                    // The binned band is centred on the chip: with height 2160 and 100 rows, y1 =
                    // max(1, 1080 - 50) - 1 = 1029 and y2 = min(2159, 1029 + 99) = 1128, binned
                    // into one row of height 100.
                    int y1 = (int)Math.Max(1, (double)chipSize.Height / 2 - settings.ROI.RowsBinnedCenterHeight / 2) - 1;

                    ROIs.Add(new RegionDefinition(0, (ushort)(chipSize.Width - 1), 1, (ushort)y1,
                                                  (ushort)Math.Min(chipSize.Height - 1, y1 + settings.ROI.RowsBinnedCenterHeight - 1), (ushort)settings.ROI.RowsBinnedCenterHeight));
                    break;
                case RegionOfInterestMode.Custom:
                    // Custom regions in settings are one-based, so one is subtracted from every
                    // coordinate; bin factors are kept.
                    foreach (RegionDefinition roi in settings.ROI.ROIs)
                    {
                        ROIs.Add(new RegionDefinition((ushort)(roi.x1 - 1), (ushort)(roi.x2 - 1), roi.xbin, (ushort)(roi.y1 - 1), (ushort)(roi.y2 - 1), roi.ybin));
                    }
                    // The first custom region decides the mode: more than one binned row means
                    // imaging, otherwise spectroscopy; at least one custom region must exist here.
                    if (settings.ROI.ROIs[0].Height > 1)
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

        #endregion Region of Interests

        #endregion

        #region Construction

        /// <summary>
        /// Creates the settings control and registers every parameter with a default; many of these
        /// defaults are replaced once SetupAcquisition publishes its values.
        /// </summary>
        public Detector()
        {
            #region Settingscontrol
            SettingsControl = new DetectorAndor.Controls.Settings();
            #endregion
            #region Parameters
            //
            //Default Parameters Builtin
            //

            AddParameter(eParameters.PropertyXPixelSize, "Pixel-Size in µm", 0.0);
            AddParameter(eParameters.PropertyYPixelSize, "Pixel-Size in µm", 0.0);
            AddParameter(eParameters.PropertyTemperature, "Detector Temperature in °C", 0.0);
            AddParameter(eParameters.PropertyExposureMode, "Exposure Mode", "");
            AddParameter(eParameters.PropertyReadoutTime, "Readout Time in ms", 0.0);
            AddParameter(eParameters.PropertyFrameRateCalculated, "Calculated frames/second", 0.0);
            AddParameter(eParameters.PropertyADCReadoutPort, "Readout Port", "");
            AddParameter(eParameters.PropertyADCRateResolution, "Rate Resolution", "");
            AddParameter(eParameters.PropertyGain, "Gain", "");

            // Acquisition parameters such as exposure, frame count, accumulations and regions are
            // written by SetupAcquisition; ExposureFullVerticalBinning is read by it and by
            // GetRegionDefinitionsFromSettings.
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
            AddParameter(eParameters.ExposureUseCycleBuffer, "use CycleBuffer for fast acquisition", true);
            AddParameter(eParameters.ExposureCycleBufferMode, "CycleBuffer mode for some special acquisitions", CycleBufferMode.OVERWRITE);
            AddParameter(eParameters.ExposureCycleBufferFrames, "No Of Frames for CycleBuffer", 16);
            AddParameter(eParameters.DataAcquisitionMode, "Acquisition Mode", eAcquisitionMode.Imaging);
            AddParameter(eParameters.DataColorMode, "Color Mode", ColorMode.LUTImage);
            AddParameter(eParameters.DataRotate, "Rotate 90°", false);
            AddParameter(eParameters.DataFlipHorizontal, "Flip Horizontal", false);
            AddParameter(eParameters.DataFlipVertical, "Flip Vertical", false);
            AddParameter(eParameters.AcquisitionShutterIsClosed, "Shutter is closed during acquisition", false);
            AddParameter(eParameters.AcquisitionUseExternalTrigger, "The camera is triggered by an external signal", false);
            #endregion
        }
        /// <summary>
        /// Reports this detector as a CMOS type to the host program.
        /// </summary>
        public override eDetectorType DetectorType
        {
            get
            {
                return eDetectorType.CMOS;
            }
        }
        public override SettingsBase SettingsBase
        {
            get
            {
                return Settings;
            }
        }
        /// <summary>
        /// The size always comes from the chip info in Properties; assigned values are ignored.
        /// </summary>
        public override System.Windows.Size Size
        {
            get
            {
                return Properties.ChipInfo.Size;
            }
            set
            { }
        }
        /// <summary>
        /// Opens the camera at index and prepares it: fast area frame rate is enabled, cooling is
        /// turned on, and when settings load, the feature handles used by SetupAcquisition are
        /// looked up. Properties are then loaded from file and IsOpen is set, which every
        /// acquisition method checks first.
        /// </summary>
        public override bool Open()
        {
            handle = 0;
            handle = AndorSDK.OpenCamera(this.index);
            AndorSDK.SetBool(this.handle, "FastAOIFrameRateEnable", true);
            CoolerOn();
            if (LoadSettings())
            {
                // Any exception from the feature lookups is caught here, so LoadProperties and the
                // open state still follow.
                try
                {
                    int speed = 1;
                    AOILayout = AndorSDK.GetFeatureEnumerated(this.handle, "AOILayout");
                    AOIWidth = AndorSDK.GetFeatureInt(this.handle, "AOIWidth");
                    AOIHeight = AndorSDK.GetFeatureInt(this.handle, "AOIHeight");
                    AOITop = AndorSDK.GetFeatureInt(this.handle, "AOITop");
                    AOILeft = AndorSDK.GetFeatureInt(this.handle, "AOILeft");
                    VerticallyCentreAOI = AndorSDK.GetFeatureInt(this.handle, "VerticallyCentreAOI");
                    CycleMode = AndorSDK.GetFeatureEnumerated(this.handle, "CycleMode");
                    PixelEncoding = AndorSDK.GetFeatureEnumerated(this.handle, "PixelEncoding");
                    FeatureFrameRate = AndorSDK.GetFeatureFloat(this.handle, "FrameRate");

                    // Applies the stored temperature set point, which turns sensor cooling on.
                    SetTemperature((float)Settings.General.TemperatureSetPoint);
                }
                catch (Exception e)
                {
                }
            }
            // Properties come from the saved properties file; ReadoutProperties is the path that
            // queries them from the camera and writes that file.
            LoadProperties();
            Logfile.AddString("andor_logfile.txt", string.Format("{0}: Open().IsOpen = true", handle));

            IsOpen = true;
            return IsOpen;
        }
        /// <summary>
        /// Closes the SDK handle and marks the detector closed; the SDK result is not passed on, so
        /// the method reports true.
        /// </summary>
        public override bool Close()
        {
            bool b = AndorSDK.CloseCamera(this.handle);

            IsOpen = false;
            return true;
        }

        #endregion

        #region load & save Properties & Settings

        /// <summary>
        /// Queries chip data and all feature handles from the open camera into Properties and saves
        /// them to the properties file that LoadProperties reads on the next Open.
        /// </summary>
        public void ReadoutProperties()
        {
            Logfile.AddString("andor_logfile.txt", string.Format("ReadoutProperties() ({0}) - begin", handle));
            Properties.Serialnumber = GetSerialNumber();
            Properties.ChipInfo = GetChipInfo();
            Properties.FeatureExposureTime = AndorSDK.GetFeatureFloat(this.handle, "ExposureTime");
            Properties.FeatureFrameRate = AndorSDK.GetFeatureFloat(this.handle, "FrameRate");
            List<EnumerationObject> readouts = new List<EnumerationObject>();
            // The readout mode list is fixed here, with values 0, 1, 3 and 4, rather than read
            // from the camera.
            readouts.Add(new EnumerationObject() { Name = "Full Vertical Binning", Value = 0 });
            readouts.Add(new EnumerationObject() { Name = "Multi-Track", Value = 1 });
            readouts.Add(new EnumerationObject() { Name = "Single-Track", Value = 3 });
            readouts.Add(new EnumerationObject() { Name = "Image", Value = 4 });
            Properties.ADC_ReadoutModes = readouts.ToArray();
            Properties.TriggerModes = AndorSDK.GetFeatureEnumerated(this.handle, "TriggerMode");
            Properties.FeatureSimplePreAmpGainControl = AndorSDK.GetFeatureEnumerated(this.handle, "SimplePreAmpGainControl");
            Properties.FeaturePixelReadoutRate = AndorSDK.GetFeatureEnumerated(this.handle, "PixelReadoutRate");
            Properties.FeatureSensorTemperature = AndorSDK.GetFeatureFloat(this.handle, "SensorTemperature");
            Properties.FeatureFanSpeed = AndorSDK.GetFeatureEnumerated(this.handle, "FanSpeed");
            Properties.FeatureShutterMode = AndorSDK.GetFeatureEnumerated(this.handle, "ElectronicShutteringMode");
            Properties.FeatureGateMode = AndorSDK.GetFeatureEnumerated(this.handle, "GateMode");
            Properties.FeatureMCPGain = AndorSDK.GetFeatureInt(this.handle, "MCPGain");
            Properties.FeatureInsertionDelay = AndorSDK.GetFeatureEnumerated(this.handle, "InsertionDelay");

            Properties.FeatureIntelligateDelay = AndorSDK.GetFeatureBool(this.handle, "MCPIntelligate");
            Properties.FeatureDDGOutputPolarity = AndorSDK.GetFeatureEnumerated(this.handle, "DDGOutputPolarity");
            SaveProperties();
            Logfile.AddString("andor_logfile.txt", string.Format("ReadoutProperties().SaveProperties ({0}) - ok", handle));
        }
        internal string GetSerialNumber()
        {
            return AndorSDK.GetString(this.handle, "SerialNumber");
        }
        /// <summary>
        /// Reads the camera name, sensor size in pixels and pixel size from the SDK; returns null
        /// when the camera is closed.
        /// </summary>
        internal Chip GetChipInfo()
        {
            if (!this.IsOpen) return null;
            Chip chip = new Chip();
            Logfile.AddString("andor_logfile.txt", string.Format("{0}: GetChipInfo()", handle));
            chip.Name = AndorSDK.GetString(this.handle, "CameraName");
            int? width = AndorSDK.GetInt(this.handle, "SensorWidth");
            int? height = AndorSDK.GetInt(this.handle, "SensorHeight");
            chip.Size = new System.Windows.Size(width.Value, height.Value);

            double? pixelWidth = AndorSDK.GetFloat(this.handle, "PixelWidth");
            double? pixelHeight = AndorSDK.GetFloat(this.handle, "PixelHeight");
            chip.PixelSize = new System.Windows.Size((double)pixelWidth, (double)pixelHeight);

            Logfile.AddString("andor_logfile.txt", string.Format("GetChipInfo() ({0}) - ok", handle));
            return chip;
        }
        /// <summary>
        /// Finds the settings XML, moves a copy lying next to the assembly into the camera settings
        /// folder, and loads from that folder. Returns false when no file exists there, leaving
        /// Settings as they were.
        /// </summary>
        public override bool LoadSettings()
        {
            // The name is derived from the assembly path: Camera.dll with Name Cam1 becomes
            // Camera_Cam1.xml; a set SettingsFilename replaces it.
            string filename = Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + Name + ".xml");
            if (!string.IsNullOrEmpty(SettingsFilename)) filename = SettingsFilename;
            FileInfo info = new FileInfo(filename);
            if (File.Exists(filename))
            {
                string newname = PeldaRa.Library.Global.SettingsCamerasPath + info.Name;
                File.Move(filename, newname);
                if (File.Exists(filename)) File.Delete(filename);
            }
            // Only the file name part is kept, so the file is always read from the camera settings
            // folder.
            filename = PeldaRa.Library.Global.SettingsCamerasPath + info.Name;
            if (File.Exists(filename))
            {
                this.Settings = XmlSerializationHelper.Deserialize<DetectorSettings>(filename);
                // Settings without regions get one default region covering the whole chip in
                // one-based coordinates, with a vertical bin equal to the chip height.
                if (this.Settings.ROI.ROIs == null || this.Settings.ROI.ROIs.Length < 1)
                {
                    this.Settings.ROI.ROIs = new RegionDefinition[1];
                    this.Settings.ROI.ROIs[0].x1 = 1;
                    this.Settings.ROI.ROIs[0].x2 = (ushort)Properties.ChipInfo.Size.Width;
                    this.Settings.ROI.ROIs[0].xbin = 1;
                    this.Settings.ROI.ROIs[0].y1 = 1;
                    this.Settings.ROI.ROIs[0].y2 = (ushort)Properties.ChipInfo.Size.Height;
                    this.Settings.ROI.ROIs[0].ybin = (ushort)Properties.ChipInfo.Size.Height;
                }

                return true;
            }
            return false;
        }
        /// <summary>
        /// Loads settings from an explicit path; a missing file or a deserialization error returns
        /// false and keeps the current Settings.
        /// </summary>
        public bool LoadSettings(string filename)
        {
            if (!File.Exists(filename)) return false;
            try
            {
                DetectorSettings settings = XmlSerializationHelper.Deserialize<DetectorSettings>(filename);
                this.Settings = settings;
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }
        /// <summary>
        /// Writes Settings into the camera settings folder under the same file name LoadSettings
        /// reads, so both round-trip.
        /// </summary>
        public override void SaveSettings()
        {
            string filename = Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + Name + ".xml");
            if (!string.IsNullOrEmpty(SettingsFilename)) filename = SettingsFilename;
            FileInfo info = new FileInfo(filename);
            filename = PeldaRa.Library.Global.SettingsCamerasPath + info.Name;
            XmlSerializationHelper.Serialize(filename, this.Settings);
        }
        /// <summary>
        /// Writes Settings to the exact path given and reports any exception as false.
        /// </summary>
        public bool SaveSettings(string filename)
        {
            try
            {
                XmlSerializationHelper.Serialize(filename, this.Settings);
                return true;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        /// <summary>
        /// The properties file name drops colons, so a drive letter does not end up inside the file
        /// name; a local copy is moved into the folder and only the folder copy is read.
        /// </summary>
        public bool LoadProperties()
        {
            string filename = Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + Name + ".properties");
            filename = filename.Replace(":", "");
            // A set SettingsFilename provides the name instead, with its extension changed to
            // .properties; only its file name is used below.
            if (!string.IsNullOrEmpty(SettingsFilename)) filename = Path.ChangeExtension(SettingsFilename, ".properties");
            FileInfo info = new FileInfo(filename);
            if (File.Exists(filename))
            {
                string newname = PeldaRa.Library.Global.SettingsCamerasPath + info.Name;
                File.Move(filename, newname);
            }
            filename = PeldaRa.Library.Global.SettingsCamerasPath + info.Name;
            if (File.Exists(filename))
            {
                this.Properties = XmlSerializationHelper.Deserialize<DetectorProperties>(filename);

                return true;
            }
            return false;
        }
        /// <summary>
        /// Builds the properties file name the same way LoadProperties does, so a saved file is
        /// found on the next Open.
        /// </summary>
        public void SaveProperties()
        {
            string filename = Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + Name + ".properties");
            filename = filename.Replace(":", "");
            if (!string.IsNullOrEmpty(SettingsFilename)) filename = Path.ChangeExtension(SettingsFilename, ".properties");
            FileInfo info = new FileInfo(filename);
            filename = PeldaRa.Library.Global.SettingsCamerasPath + info.Name;
            XmlSerializationHelper.Serialize(filename, this.Properties);
        }

        #endregion

        #region Control
        /// <summary>
        /// Returns the sensor temperature in °C as float, or null when the feature is missing or
        /// yields no value.
        /// </summary>
        public float? GetTemperature()
        {
            if (Properties.FeatureSensorTemperature != null)
            {
                double? val = Properties.FeatureSensorTemperature.GetValue(this.handle);
                return (val == null ? null : (float?)val);
            }
            return null;
        }
        /// <summary>
        /// Only switches sensor cooling on through CoolerOn.
        /// </summary>
        public void SetTemperature(float val)
        {
            CoolerOn();
        }
        /// <summary>
        /// The fan speed is chosen by enumeration index; a fractional value is truncated, so 1.7
        /// selects index 1.
        /// </summary>
        public void SetCoolingFanMode(float val)
        {
            if (Properties.FeatureFanSpeed != null)
            {
                Properties.FeatureFanSpeed.SetIndex(this.handle, (int)val);
            }
        }

        public void SetCoolerMode(int mode)
        {

        }
        /// <summary>
        /// Cooling is controlled only through the SensorCooling boolean feature.
        /// </summary>
        public void CoolerOn()
        {
            AndorSDK.SetBool(this.handle, "SensorCooling", true);
        }
        public void CoolerOff()
        {
            AndorSDK.SetBool(this.handle, "SensorCooling", false);
        }
        #endregion

        #region override
        /// <summary>
        /// Reads and writes the millisecond exposure in Settings; a new value takes effect on the
        /// camera only at the next SetupAcquisition, and the settings control is re-initialised so
        /// the UI shows it. A null value throws at the double cast.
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
        /// Same pattern as exposure: the accumulation count is stored in Settings and the settings
        /// control refreshed; a null value throws at the int cast.
        /// </summary>
        public override int? Accumulations
        {
            get
            {
                return Settings.General.NumberOfAccumulations;
            }
            set
            {
                Settings.General.NumberOfAccumulations = (int)value;
                this.SettingsControl.Init(this);
            }
        }
        /// <summary>
        /// Builds the metadata group saved with images: chip name, serial number, sizes,
        /// temperature, exposure and frame settings, gain and the published regions.
        /// </summary>
        public override Serializable.Group GetSerializableInfo()
        {
            Serializable.Group group = new Serializable.Group("Detector", true);
            group.AddItem("Name", Properties.ChipInfo.Name, true);
            group.AddItem("Serialnumber", Properties.Serialnumber, true);
            group.AddItem("Detector_Size", XML.PointToString(new System.Windows.Point(this.Size.Width, this.Size.Height)), true);
            group.AddItem("Pixel_Size", XML.DoubleToString((double)GetParameterValue(eParameters.PropertyXPixelSize, 0.0), false) + ";" + XML.DoubleToString((double)GetParameterValue(eParameters.PropertyYPixelSize, 0.0), false));
            if (IsParameterAvailable(eParameters.PropertyTemperature))
                group.AddItem("Detector_Temperature", XML.DoubleToString((double)GetParameterValue(eParameters.PropertyTemperature, "0.00"), false));
            group.AddItem("Exposure_Time_(ms)", XML.DoubleToString(Settings.General.ExposureTime, false));
            group.AddItem("No_of_Accumulations", Settings.General.NumberOfAccumulations.ToString());
            group.AddItem("Calc_Average", Settings.General.AccumulationsCalcAverage.ToString());
            group.AddItem("No_of_Frames", Settings.General.NumberOfFrames.ToString());
            // The gain index is stored zero-based and reported one-based, so index 0 appears as 1.
            group.AddItem("ADC__Gain", (Settings.ADC.SelectedGainIndex + 1).ToString());
            if (IsParameterAvailable(eParameters.ExposureRegionOfInterests))
            {
                List<RegionDefinition> currentROIs = (List<RegionDefinition>)GetParameterValue(eParameters.ExposureRegionOfInterests);
                if (currentROIs != null && currentROIs.Count > 0)
                {
                    // Regions are written as the count followed by each region's file string,
                    // joined by vertical bars, e.g. two regions give 2|first|second.
                    string roiString = currentROIs.Count.ToString();
                    foreach (RegionDefinition roi in currentROIs)
                    {
                        roiString += "|" + roi.ToFileInfoString();
                    }
                    group.AddItem("Region_of_Interests", roiString);
                }
            }
            return group;
        }
        #endregion
    }

}
