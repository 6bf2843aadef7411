using System;
using System.Collections.Generic;
using System.Net.Sockets;
using System.Xml.Serialization;
using System.Reflection;
using System.IO;
using File = System.IO.File;
using FileInfo = System.IO.FileInfo;
using System.ServiceModel.Channels;
using System.Linq;
using System.Windows;

using PeldaRa.Hardware.Detector;
using PeldaRa.Library.Tools;
using PeldaRa.Document;
using PeldaRa.Hardware;

namespace Detector.Tektronics
{
    /// <summary>
    /// The detector class for the Tektronix oscilloscope
    /// </summary>
    public class Detector: DetectorBase
    {
        /// <summary>
        /// Filled by SetupAcquisition; AcquireFrame reads xRange and both resolution strings from
        /// it.
        /// </summary>
        Tektronix.sDisplayInfo displayInfo;
        Tektronix.TDS3000b oszi = new Tektronix.TDS3000b();

        /// <summary>
        /// Replaced only when LoadSettings finds a file; otherwise the defaults or the last loaded
        /// values stay.
        /// </summary>
        internal DetectorSettings Settings = new DetectorSettings();
        private UnmanagedMemory memory = new UnmanagedMemory();

        /// <summary>
        /// Initializes a new instance of the <see cref="Detector"/> class.
        /// </summary>
        public Detector()
        {
            // define settings window
            this.SettingsControl = new SettingsControl();
            this.AddParameter(eParameters.ExposureNoOfFrames, "No Of Frames", 1);
            this.AddParameter(eParameters.ExposureNoOfFramesDelayTimeDisplay, "Time from one to the other frame", 0.0);
            this.AddParameter(eParameters.ExposureNoOfFramesDelayTimeDisplayUnit, "Time Unit for delay", @"msec");
            this.AddParameter(eParameters.ExposureNoOfFramesDelayTimeMilliSeconds, "Time from one to the other frame in Milliseconds", 0.0);

            this.AddParameter(eParameters.ExposureNoOfAccumulations, "No Of Accumulations", 1);
            this.AddParameter(eParameters.ExposureAccumulationInBackground, "Accumulations in Background", false);
            this.AddParameter(eParameters.ExposureAccumulationsCalcAverage, "Calc average if Accumulations are used", false);
            // Starts empty; SetupAcquisition replaces it with one region that spans the frame
            // width.
            this.AddParameter(eParameters.ExposureRegionOfInterests, "Region of Interests", new List<RegionDefinition>());
              
            this.AddParameter(PeldaRa.Hardware.Detector.eParameters.DataAcquisitionMode, "Acquisition Mode", PeldaRa.Hardware.Detector.eAcquisitionMode.Single);
            this.AddParameter(PeldaRa.Hardware.Detector.eParameters.DataColorMode, "Color Mode", PeldaRa.Document.ColorMode.Grayscale);

        }

        #region IDetector Member    

 

        public override PeldaRa.Hardware.Detector.eDetectorType DetectorType
        {
            get { return PeldaRa.Hardware.Detector.eDetectorType.CCD_Spectroscopy; }
        }

        /// <summary>
        /// Open detector connection and load settings
        /// </summary>
        /// <returns></returns>
        public override bool Open()
        {
            // An already open detector returns at once without reloading settings, so file changes
            // apply only after Close.
            if (IsOpen) return true;

            // Load the Settings, to get the IP
            LoadSettings();

            oszi.IPAddress = Settings.IPAddress;

            if (oszi.IPAddress == "0.0.0.0")
            {
                IsOpen = true;
                return true;
            }

            if (oszi.OpenConnection())
            {
                IsOpen = true;
                return true;
            }
            else
            {
                IsOpen = false;
                return false;
            }
        }


        /// <summary>
        /// Close the detector connection
        /// </summary>
        /// <returns></returns>
        public override bool Close()
        {
            // Returns true whatever CloseConnection does.
            oszi.CloseConnection();
            IsOpen = false;

            return true;
        }


        /// <summary>
        /// Loads the settings
        /// </summary>
        /// <returns></returns>
        public override bool LoadSettings()
        {
            // Every ".dll" in the assembly path becomes "_" + Name + ".xml", e.g.
            // Detector.Tektronics.dll with Name "Tektronix TDS3052B" gives
            // "Detector.Tektronics_Tektronix TDS3052B.xml".
            string filename = Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + Name + ".xml");
            // Only the file name of this override is used later; its directory is replaced by the
            // camera settings folder.
            if (!string.IsNullOrEmpty(SettingsFilename)) filename = SettingsFilename;

            FileInfo fi = new FileInfo(filename);
            // A file still at the old location is moved into the camera settings folder, unless one
            // of that name is already there; only its file name is kept.
            if (File.Exists(filename) && !File.Exists(PeldaRa.Library.Global.SettingsCamerasPath + fi.Name))
            {
                string temp = PeldaRa.Library.Global.SettingsCamerasPath + fi.Name;
                File.Move(filename, temp);
                if (File.Exists(filename)) File.Delete(filename);
            }

            // The file is always read from the camera settings folder, whether or not a move
            // happened.
            filename = PeldaRa.Library.Global.SettingsCamerasPath + fi.Name;

            if (File.Exists(filename))
            {
                // If no file is found, the method returns false and leaves Settings unchanged.
                Settings = XmlSerializationHelper.Deserialize<DetectorSettings>(filename);
                return true;
            }
            else return false;
        }

        /// <summary>
        /// Save the settings in xml file
        /// </summary>
        /// <returns></returns>
        public override void SaveSettings()
        {
            // Uses the same name rule as LoadSettings, so saving and loading hit the same file; no
            // old file is moved here.
            string filename = Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + Name + ".xml");
            if (!string.IsNullOrEmpty(SettingsFilename)) filename = SettingsFilename;

            FileInfo fi = new FileInfo(filename);
            filename = PeldaRa.Library.Global.SettingsCamerasPath + fi.Name;

            XmlSerializationHelper.Serialize<DetectorSettings>(filename, Settings);
        }



        /// <summary>
        /// Stays 0 until SetupAcquisition, so AcquireFrame rejects any waveform of nonzero length
        /// before setup.
        /// </summary>
        int FrameWidth = 0;

        /// <summary>
        /// Prepares for the acquisition.
        /// </summary>
        public override bool SetupAcquisition()
        {
            try
            {
                bool Result = true;

                // Saving first stores the current settings before they are applied to the scope.
                SaveSettings();

                // Any resolution other than x500 is treated as 10000 points.
                if (Settings.Resolution == Tektronix.eResolution.x500)
                {
                    FrameWidth = 500;
                    oszi.Resolution = Tektronix.eResolution.x500;
                }
                else
                {
                    FrameWidth = 10000;
                    oszi.Resolution = Tektronix.eResolution.x10000;
                }

                // The index is cast directly onto eChannel, so it must match that enum's
                // numbering.
                oszi.Channel = (Tektronix.eChannel)Settings.ChannelIndex;

                displayInfo = oszi.GetDisplayInfo();

                // The region covers columns 0 to FrameWidth - 1 (0 to 9999 at x10000) in a single
                // row, and it fits in ushort.
                SetParameterValue(eParameters.ExposureRegionOfInterests, new List<RegionDefinition>()
                {
                    new RegionDefinition((ushort)0, (ushort)(FrameWidth - 1), (ushort)1, (ushort)0, (ushort)1, (ushort)1)
                }, true);

                return Result;
            }
            catch (Exception ex)
            {
                // The error message is shown on the application's UI thread through its
                // dispatcher; the method then returns false.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageBox.Show(ex.Message);
                });
            }
            return false;
        }

 
        /// <summary>
        /// Aborts this instance.
        /// </summary>
        public override void Abort()
        {
        }

 
        public override Frame AcquireFrame()
        {
            Frame result = null;

            // The delay is truncated, e.g. 2.9 becomes 2.
            oszi.TimingDelay = (int)Settings.TimimgDelay;

            double[] waveform = oszi.GetWaveform();

            // A null waveform, or one whose length differs from FrameWidth (500 points while set
            // up for 10000), gives a null frame.
            if (waveform != null && waveform.Length == FrameWidth)
            {
                result = new Frame(FrameWidth, 1);
                // Raw counts are divided by Int16.MaxValue, then multiplied by xRange and 5. For
                // example, 16384 with xRange 0.5 gives about 1.25.
                for (int i = 0; i < FrameWidth; i++) result.Data[i] = (waveform[i] / Int16.MaxValue) * displayInfo.xRange * 5.0;

                Calibration.UseDetector_xCalibration = true;

                // The y resolution text feeds the x calibration. For example, "5 mV" splits into
                // label "mV" and a range from -25 to 25.
                string[] s1 = displayInfo.yResolutionString.Split(' ');
                int i1;
                if (s1.Length == 2 && Int32.TryParse(s1[0], out i1))
                {
                    Calibration.xCalibrationLabel = s1[1];
                    Calibration.xCalibrationRangeFrom = -i1 * 5;
                    Calibration.xCalibrationRangeTo = i1 * 5;
                }
                else
                {
                    // If the text does not parse as number and unit, only the label changes and
                    // the previous range stays.
                    Calibration.xCalibrationLabel = displayInfo.yResolutionLabel;
                }

                string[] s = displayInfo.xResolutionString.Split(' ');
                int i2;
                // The parsed number is only checked here. The range comes from xRange, e.g. 0.5
                // gives -2.5 to 2.5. On a parse failure the y calibration is left untouched.
                if (s.Length == 2 && Int32.TryParse(s[0], out i2))
                {
                    Calibration.UseDetector_yCalibration = true;
                    Calibration.yCalibrationLabel = s[1];
                    Calibration.yCalibrationRangeFrom = -displayInfo.xRange * 5;
                    Calibration.yCalibrationRangeTo = displayInfo.xRange * 5;
                }

                return result;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// AcquireFrames and give back a list of frames
        /// </summary>
        /// <returns></returns>
        public override List<Frame> AcquireFrames()
        {
            // Holds at most one frame, whatever frame count is set; it is empty when AcquireFrame
            // returns null.
            List<Frame> result = new List<Frame>();

            Frame frame = AcquireFrame();

            if (frame != null) result.Add(frame);

            return result;
        }

        #endregion
    }
}
