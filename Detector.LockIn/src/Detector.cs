/*
 * Drives a single-point detector over a line-based serial text protocol, or simulates one in demo
 * mode, for the host acquisition framework. Open connects at 19200 baud and checks the
 * identification reply. It then loads XML settings whose file name includes the serial number.
 * SetupAcquisition saves settings, pushes input, timing and display configuration to the
 * instrument, caches phase and frequency, and prepares axis calibration and the progress bar.
 * AcquireFrame then returns either a one-value frame or a wavelength scan, where each point sums
 * NoOfAccumulations readings after a settle wait derived from the time constant and filter index.
 * Settings, the open port and DemoMode are the state these methods share, and a failed reading
 * surfaces as NaN and then as a null frame.
 */
namespace Detector
{
    using System;
    using PeldaRa.Hardware.Detector;
    using PeldaRa.Library;

    /// <summary>
    /// Adapts the instrument to DetectorBase as a 1x1 detector, holding the serial link and the
    /// Settings object that both the configuration path and the acquisition path read.
    /// </summary>
    public class Detector : DetectorBase
    {
        /// <summary>
        /// Numbering of readable quantities. The numeric value is the index used by GetValue,
        /// GetValues and Settings.ChannelIndex, so the order must stay in step with the name arrays
        /// below. GetValue sends a different query for each of the groups 0-3, 4-7, 8 and 9-10.
        /// </summary>
        public enum eChannels
        {
            X = 0,
            Y = 1,
            R = 2,
            Theta = 3,
            AuxIn1 = 4,
            AuxIn2 = 5,
            AuxIn3 = 6,
            AuxIn4 = 7,
            ReferenceFrequency = 8,
            CH1Display = 9,
            CH2Display = 10
        }

        #region fields

        /// <summary>
        /// Port name passed to the serial constructor; the value "Demo" makes Open switch to
        /// DemoMode instead of touching hardware.
        /// </summary>
        internal string ComPort = "";
        internal PeldaRa.Library.IO.SerialPort.Port SerialPort = null;
        /// <summary>
        /// When true, GetValue returns random numbers, frequency and phase return 123, and Close
        /// leaves the port alone.
        /// </summary>
        public bool DemoMode = false;
        /// <summary>
        /// Set only in SetupAcquisition for scanning mode.
        /// </summary>
        double scanningFrom;
        double scanningTo;


        /// <summary>
        /// LoadSettings replaces this object outright when a file is found, so a reference taken
        /// before loading keeps pointing at the old instance.
        /// </summary>
        internal DetectorSettings Settings = new DetectorSettings();

        PeldaRa.Document.Document document = null;

        PeldaRa.Controls.Acquisition.AcquisitionControl acqControl = null;

        string[] channels = new string[11] { "X", "Y", "R", "Theta", "AuxIn1", "AuxIn2", "AuxIn3", "AuxIn4", "ReferenceFrequency", "CH1Display", "CH2Display" };

        /// <summary>
        /// Display names in eChannels order, with hyphens in three entries; GetChannelIndex
        /// searches Channels, not this array, so these spellings do not resolve to an index.
        /// </summary>
        public string[] ChannelEnum = new string[11] { "X", "Y", "R", "Theta", "AuxIn1", "AuxIn2", "AuxIn3", "AuxIn4", "Reference-Frequency", "CH1-Display", "CH2-Display" };

        //scanning
        double scanningStep;
      
        /// <summary>
        /// Read once in SetupAcquisition and reported by GetSerializableInfo; they hold NaN if the
        /// query failed there.
        /// </summary>
        double phase = 0;
        double frequency = 0;

        /// <summary>
        /// Lookup table for GetChannelIndex and GetValue(string); position i equals eChannels value
        /// i, and matching is exact and case-sensitive.
        /// </summary>
        public string[] Channels = new string[11] { "X", "Y", "R", "Theta", "AuxIn1", "AuxIn2", "AuxIn3", "AuxIn4", "ReferenceFrequency", "CH1Display", "CH2Display" };

        /// <summary>
        /// Source of demo-mode readings.
        /// </summary>
        public Random random = new Random();

        #endregion

        /// <summary>
        /// Registers the framework parameters with defaults: 1 µm pixel sizes, one frame, one
        /// accumulation and an empty region list. SetupAcquisition later overwrites the region list
        /// and the exposure time.
        /// </summary>
        public Detector()
        {
            SettingsControl = new SettingsControl();

            AddParameter(eParameters.PropertyXPixelSize, "Pixel-Size in µm", 1.0);
            AddParameter(eParameters.PropertyYPixelSize, "Pixel-Size in µm", 1.0);
            AddParameter(eParameters.ExposureTimeMilliseconds, "Exposure Time in Milliseconds", 0.0);
            AddParameter(eParameters.ExposureNoOfFrames, "No Of Frames", 1);
            AddParameter(eParameters.ExposureNoOfFramesDelayTimeDisplay, "Time from one to the other frame", 0.0);
            AddParameter(eParameters.ExposureNoOfFramesDelayTimeDisplayUnit, "Time Unit for delay", "msec");
            AddParameter(eParameters.ExposureNoOfFramesDelayTimeMilliSeconds, "Time from one to the other frame in Milliseconds", 0.0);
            AddParameter(eParameters.ExposureNoOfAccumulations, "No Of Accumulations", 1);
            AddParameter(eParameters.ExposureAccumulationInBackground, "Accumulations in Background", false);
            AddParameter(eParameters.ExposureRegionOfInterests, "Region of Interests", new System.Collections.Generic.List<RegionDefinition>());
            AddParameter(eParameters.DataColorMode, "Color Mode", PeldaRa.Document.ColorMode.Grayscale);
            AddParameter(eParameters.DataRotate, "Rotate 90°", false);
            AddParameter(eParameters.DataFlipHorizontal, "Flip Horizontal", false);
            AddParameter(eParameters.DataFlipVertical, "Flip Vertical", false);
        }



        public override eDetectorType DetectorType
        {
            get
            {
                return eDetectorType.SinglePointDetector;
            }
        }

        /// <summary>
        /// Returns true at once if already open, if a port is already open, or in demo mode.
        /// Otherwise it opens the port, queries identification and accepts the device only if the
        /// model text passes the check. Acceptance sets IsOpen, stores the serial number and loads
        /// settings, while rejection closes again. Any exception closes the port and yields false.
        /// </summary>
        public override bool Open()
        {
            if (IsOpen)
                return true;

            if (SettingsControl == null)
                SettingsControl = new SettingsControl();

            try
            {
                if (ComPort == "Demo")
                    DemoMode = true;

                // In demo mode this returns without creating a port or setting IsOpen.
                if ((SerialPort != null && SerialPort.IsOpen) || DemoMode)
                    return true;

                SerialPort = new PeldaRa.Library.IO.SerialPort.Port(ComPort, 19200, PeldaRa.Library.IO.SerialPort.Parity.None, 8, PeldaRa.Library.IO.SerialPort.StopBits.One);

                // ReadLine calls fail after one second without a reply, which the callers' catch
                // blocks turn into false, NaN, 0 or "not available".
                SerialPort.ReadTimeout = 1000;
                SerialPort.Handshake = PeldaRa.Library.IO.SerialPort.Handshake.None;
                // Each WriteLine ends with a carriage return and ReadLine stops at one; several
                // parsers still strip a trailing "\r" from the reply.
                SerialPort.NewLine = "\r";
                SerialPort.Open();

                if (SerialPort.IsOpen)
                {
                    SerialPort.WriteLine("");
                    SerialPort.WriteLine("*IDN?");
                    string str = SerialPort.ReadLine();
                    // GetModel sends its own identification query and returns the second
                    // comma-separated field; lower-casing here makes the check case-insensitive.
                    string str1 = GetModel().ToLower();
                    if (str1.Contains("sr8"))
                    {
                        IsOpen = true;
                        // The serial number must be set before LoadSettings because the settings
                        // file name is built from it.
                        Settings.Serialnumber = GetSerialnumber();
                        LoadSettings();
                        return true;
                    }
                    else
                    {
                        // Close also runs SaveSettings, writing the current Settings to the file
                        // for this serial number.
                        Close();
                        return false;
                    }
                }
                else
                    return false;
            }
            catch (Exception ex)
            {
                string s = ex.Message;
                if (SerialPort != null && SerialPort.IsOpen)
                    SerialPort.Close();
                return false;
            }
        }



        /// <summary>
        /// Saves settings first, then clears IsOpen; in demo mode the port is not touched. An
        /// exception from saving or from a null port returns false.
        /// </summary>
        public override bool Close()
        {
            try
            {
                SaveSettings();
                IsOpen = false;

                if (DemoMode)
                    return true;

                SerialPort.Close();
                SerialPort.Dispose();
                return true;
            }
            catch
            {
                return false;
            }
        }



        /// <summary>
        /// Builds a default name by replacing ".dll" in the executing assembly path with
        /// "_&lt;serial&gt;.xml", unless SettingsFilename overrides it. For example, a serial of
        /// 123 turns Detector.dll into Detector_123.xml. Returns false and keeps the current
        /// Settings when no file exists in the settings folder.
        /// </summary>
        public override bool LoadSettings()
        {
            string filename = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + Settings.Serialnumber + ".xml");
            if (!string.IsNullOrEmpty(SettingsFilename))
                filename = SettingsFilename;

            System.IO.FileInfo fileInfo = new System.IO.FileInfo(filename);
            // A file found at the default location or at SettingsFilename is moved into
            // Global.SettingsCamerasPath; after this step only the copy in that folder is read.
            if (System.IO.File.Exists(filename))
            {
                // The folder path is concatenated directly with the file name, so it must already
                // end with a separator.
                string newName = Global.SettingsCamerasPath + fileInfo.Name;
                System.IO.File.Move(filename, newName);
                if (System.IO.File.Exists(filename))
                    System.IO.File.Delete(filename);
            }

            filename = Global.SettingsCamerasPath + fileInfo.Name;
            if (System.IO.File.Exists(filename))
            {
                Settings = PeldaRa.Library.Tools.XmlSerializationHelper.Deserialize<DetectorSettings>(filename);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Uses the same naming rule as LoadSettings but always writes into
        /// Global.SettingsCamerasPath, so load and save meet at one file as long as Serialnumber
        /// does not change between them.
        /// </summary>
        public override void SaveSettings()
        {
            string filename = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + Settings.Serialnumber + ".xml");
            if (!string.IsNullOrEmpty(SettingsFilename))
                filename = SettingsFilename;

            System.IO.FileInfo fileInfo = new System.IO.FileInfo(filename);
            filename = Global.SettingsCamerasPath + fileInfo.Name;
            PeldaRa.Library.Tools.XmlSerializationHelper.Serialize<DetectorSettings>(filename, Settings);
        }

        /// <summary>
        /// Saves settings and sets the y-axis label from the selected channel's unit, which may
        /// query the device. Initialize applies the hardware configuration, then the region list
        /// and exposure time are fixed and phase and frequency are cached. In scanning mode it also
        /// sets the x-axis to the wavelength range and sizes the progress bar. The return value is
        /// that of Initialize alone.
        /// </summary>
        public override bool SetupAcquisition()
        {
            SaveSettings();
            var unit = GetUnit();
            Calibration.UseDetector_yCalibration = true;
            Calibration.yCalibrationRangeFrom = null;
            Calibration.yCalibrationRangeTo = null;
            Calibration.yCalibrationLabel = unit;

            Calibration.UseDetector_xCalibration = false;
            // Initialize sets Settings.IntegrationTime, which the next lines and every wait rely
            // on, so it must run before them.
            var result = Initialize();
            // The region list is reset to a single region.
            SetParameterValue(eParameters.ExposureRegionOfInterests, new System.Collections.Generic.List<RegionDefinition>() { new RegionDefinition(0, 0, 1, 0, 1, 1) }, true);
            SetParameterValue(eParameters.ExposureTimeMilliseconds, Settings.IntegrationTime, true);
            phase = GetPhase();
            frequency = GetReferenceFrequency();
            // If the opened window is not an AcquisitionWindow, acqControl keeps its previous
            // value, which Abort and AcquireScanningMode then use.
            var acquisitionWindow = Application.Acquisition.OpenAcquisitionWindow(true, false) as PeldaRa.Controls.Acquisition.AcquisitionWindow;
            if (acquisitionWindow != null && acquisitionWindow.AcquisitionControl != null && acquisitionWindow.AcquisitionControl != null)
            {
                acqControl = acquisitionWindow.AcquisitionControl;
                // Mode 0 is single-shot and hides the progress bar; AcquireFrame treats every
                // non-zero mode as scanning, but only mode 1 is configured here.
                if (Settings.AcquisitionMode == 0)
                {
                    acqControl.ProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                }
                else if (Settings.AcquisitionMode == 1)
                {
                    Calibration.xCalibrationRangeFrom = Settings.AcquistionScanningFrom;
                    Calibration.xCalibrationRangeTo = Settings.AcquistionScanningTo;
                    Calibration.xCalibrationLabel = "Wavelength (nm)";
                    Calibration.UseDetector_xCalibration = true;
                    acqControl.ProgressBar.Visibility = System.Windows.Visibility.Visible;
                    scanningFrom = Settings.AcquistionScanningFrom;
                    scanningTo = Settings.AcquistionScanningTo;
                    scanningStep = Settings.AcquistionScanningStep;
                       
                    // The stored step is positive; negating it makes AcquireScanningMode walk
                    // downward on a descending range, so from 600 to 500 with step 10 the
                    // wavelengths go 600, 590 and on.
                    if (scanningTo< scanningFrom)
                        scanningStep = scanningStep*(-1);
                    // Number of intervals, truncated toward zero: 400 to 500 in steps of 3 gives
                    // 33, so the bar tops out at 33 while AcquireScanningMode visits 34 points
                    // with indices 0 to 33.
                    var step = Math.Abs((int)((Settings.AcquistionScanningTo - Settings.AcquistionScanningFrom) / Settings.AcquistionScanningStep));
                    acqControl.ProgressBar.Minimum = 0;
                    acqControl.ProgressBar.Maximum = step;
                    acqControl.ProgressBar.Value = 0;
                }
            }
            return result;
        }

        /// <summary>
        /// In scanning mode, resets and hides the progress bar on the UI thread and calls
        /// MoveToSelectedPosition on the settings control.
        /// </summary>
        public override void Abort()
        {
            if (Settings.AcquisitionMode == 1)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    acqControl.ProgressBar.Value = 0;
                    acqControl.ProgressBar.Visibility = System.Windows.Visibility.Collapsed;
                    acqControl.SettingsControl.MoveToSelectedPosition();
                });
            }
        }

        public override PeldaRa.Document.Frame AcquireFrame()
        {
            if (Settings.AcquisitionMode == 0)
            {
                return AcquireSingleShot();
            }
            else
            {
                return AcquireScanningMode();
                 
            }
        }

        /// <summary>
        /// Sums NoOfAccumulations readings of the selected channel into the single pixel. Any NaN
        /// reading returns null and discards the partial sum, and zero accumulations return the
        /// frame with nothing added. GetValue is told to skip its own wait because the waits happen
        /// here.
        /// </summary>
        private PeldaRa.Document.Frame AcquireSingleShot()
        {
            var frame = new PeldaRa.Document.Frame(1, 1);
            for (int i = 0; i < Settings.NoOfAccumulations; i++)
            {
                // The first reading waits the longer filter settle time and later ones wait one
                // integration time; with a time constant of 10 and filter index 1 that is 70 ms,
                // then 10 ms each.
                if (i == 0)
                    WaitITime(Settings.TimingLowPassFilter);
                else
                    WaitITime(-1);
                var value = GetValue(Settings.ChannelIndex, true);
                if (!double.IsNaN(value))
                {
                    frame.Data[0] += value;
                }
                else
                {
                    return null;
                }
            }
            return frame;
        }

        /// <summary>
        /// Builds one pixel per wavelength point, starting at AcquistionScanningFrom and moving by
        /// scanningStep. That field is set and sign-adjusted only by SetupAcquisition in scanning
        /// mode, so that call must come first. Each point accumulates readings as AcquireSingleShot
        /// does. A NaN reading or any exception returns null.
        /// </summary>
        private PeldaRa.Document.Frame AcquireScanningMode()
        {
            try
            {
                var step = Math.Abs((int)((Settings.AcquistionScanningTo - Settings.AcquistionScanningFrom) / Settings.AcquistionScanningStep)) + 1;
                var frame = new PeldaRa.Document.Frame(step, 1);
                var wavelength = Settings.AcquistionScanningFrom;
                for (int i = 0; i < step; i++)
                {
                    // Invoke runs synchronously, so the lambda sees the current i and wavelength,
                    // and the wavelength is set before the readings for that point start.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        acqControl.ProgressBar.Value = i;
                        acqControl.SettingsControl.SelectedSetup.SetWavelength(wavelength, true, false);
                    });
                    for (int j = 0; j < Settings.NoOfAccumulations; j++)
                    {
                        if (j == 0)
                            WaitITime(Settings.TimingLowPassFilter);
                        else
                            WaitITime(-1);
                        var value = GetValue(Settings.ChannelIndex, true);
                        if (double.IsNaN(value))
                            return null;

                        frame.Data[i] += value;
                    }
                    // Repeated floating-point addition, so after many steps the value can drift
                    // slightly from From + i * step.
                    wavelength += scanningStep;
                }
                return frame;
            }
            catch (System.Exception ex)
            {
                return null;
            }
        }

        /// <summary>
        /// Returns a list of zero or one frame: a null frame from AcquireFrame yields an empty
        /// list.
        /// </summary>
        public override System.Collections.Generic.List<PeldaRa.Document.Frame> AcquireFrames()
        {
            var frames = new System.Collections.Generic.List<PeldaRa.Document.Frame>();
            var frame = AcquireFrame();
            if (frame != null)
                frames.Add(frame);

            return frames;
        }

        /// <summary>
        /// Builds the metadata group stored with acquired data: identity, input channel, signal
        /// input, timing and both display channels. Frequency and phase are the values cached by
        /// the last SetupAcquisition, not a fresh read.
        /// </summary>
        public override PeldaRa.Document.Serializable.Group GetSerializableInfo()
        {
            var group = new PeldaRa.Document.Serializable.Group("Detector", true);
            group.AddItem("Name", Name, true);
            group.AddItem("Serialnumber", SerialNumber, true);
            group.AddItem("Input-Channel", Settings.ChannelIndexString, true);

            var subGroup = group.AddGroup("Signal Input", true);
            subGroup.AddItem("Input", Settings.SignalInputSourceString, true);
            subGroup.AddItem("Couple", Settings.SignalInputCoupleString, true);
            subGroup.AddItem("Ground", Settings.SignalInputGroundString, true);
            subGroup.AddItem("Ref.Frequency", PeldaRa.Library.Tools.XML.DoubleToString(frequency, false), true);
            subGroup.AddItem("Phase", PeldaRa.Library.Tools.XML.DoubleToString(phase, false), true);

            var subGroup1 = group.AddGroup("Timing", true);
            subGroup1.AddItem("Time_Constant", Settings.TimingTimeConstantString, true);
            subGroup1.AddItem("Low_Pass_Filter", Settings.TimingLowPassFilterString, true);
            subGroup1.AddItem("Sync_Filter", Settings.TimingSyncFilterString, true);

            var subGroup2 = group.AddGroup("Channel_1", true);
            subGroup2.AddItem("Display_Signal", Settings.Channel1DisplayString, true);
            subGroup2.AddItem("Ratio", Settings.Channel1RatioString, true);

            var subGroup3 = group.AddGroup("Channel_2", true);
            subGroup3.AddItem("Display_Signal", Settings.Channel2DisplayString, true);
            subGroup3.AddItem("Ratio", Settings.Channel2RatioString, true);
            return group;
        }

        /// <summary>
        /// Fills the base-class identity properties and copies the serial number into Settings so
        /// later settings file names use it. In demo mode a fixed name and the serial "123" are
        /// used without serial traffic. Otherwise GetModel and GetSerialnumber each send their own
        /// identification query.
        /// </summary>
        internal void ReadoutProperties()
        {
            GUID = new Guid();
            DriverName = DriverName;
            Name = DemoMode ? "SR8xx Demo" : GetModel();
            DisplayName = Name;
            DetectorType = eDetectorType.SinglePointDetector;
            Size = new System.Windows.Size(1, 1);
            OpenAtStartup = false;
            SerialNumber = DemoMode ? "123" : GetSerialnumber();
            Settings.Serialnumber = SerialNumber;
            Size = new System.Windows.Size(1, 1);

        }

        /// <summary>
        /// Sends the standard *IDN? query and returns field index 1 of the comma-separated reply. A
        /// reply without the expected model text or with fewer than four fields gives "not
        /// available", as do a timeout and a closed port.
        /// </summary>
        internal string GetModel()
        {
            try
            {
                SerialPort.WriteLine("*IDN?");
                string s = SerialPort.ReadLine();
                if (!s.Contains("SR8"))
                    throw new Exception();

                string[] ids = s.Split(',');
                if (ids.Length < 4)
                    throw new Exception();

                return ids[1];
            }
            catch (Exception ex)
            {
                string s = ex.Message;
                return "not available";
            }
        }

        /// <summary>
        /// Returns field index 2 with each "s/n" replaced by a space, so "s/n12345" becomes "
        /// 12345", leading space included; that string ends up in the settings file name.
        /// </summary>
        internal string GetSerialnumber()
        {
            try
            {
                SerialPort.WriteLine("*IDN?");
                string s = SerialPort.ReadLine();
                if (!s.Contains("SR8"))
                    throw new Exception();

                string[] ids = s.Split(',');
                if (ids.Length < 4)
                    throw new Exception();

                return ids[2].Replace("s/n", " ");
            }
            catch (Exception ex)
            {
                string s = ex.Message;
                return "not available";
            }
        }

        /// <summary>
        /// Returns the fourth and last field, where a trailing carriage return can appear, with
        /// "ver" replaced by a space and any "\r" removed.
        /// </summary>
        internal string GetVersion()
        {
            try
            {
                SerialPort.WriteLine("*IDN?");
                string s = SerialPort.ReadLine();
                if (!s.Contains("SR8"))
                    throw new Exception();

                string[] ids = s.Split(',');
                if (ids.Length < 4)
                    throw new Exception();

                return ids[3].Replace("ver", " ").Replace("\r", "");
            }
            catch (Exception ex)
            {
                string s = ex.Message;
                return "not available";
            }
        }

        /// <summary>
        /// Reopens the port if it is closed, queries the current time-constant index and converts
        /// it; a failed open, a parse error or any other exception gives 0.
        /// </summary>
        public double GetTimeConstantInMilliSeconds()
        {
            try
            {
                if (!SerialPort.IsOpen)
                    if (!Open())
                        throw new Exception();

                SerialPort.WriteLine("OFLT ?");
                string s = SerialPort.ReadLine().Replace("\r", "");

                return GetTimeConstantInMilliSeconds(int.Parse(s));

            }
            catch (Exception ex)
            {
                string s = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// Table in a 1-3-10 progression: even indexes are powers of ten starting at 0.01 and odd
        /// ones three times the preceding even one, so index 6 gives 10 and index 7 gives 30.
        /// Indexes outside 0 to 19 give 0. The waits cast this value to int, so indexes 0 to 3
        /// produce no delay.
        /// </summary>
        public double GetTimeConstantInMilliSeconds(int timeConstantIndex)
        {
            switch (timeConstantIndex)
            {
                case 0: return 0.01;
                case 1: return 0.03;
                case 2: return 0.1;
                case 3: return 0.3;
                case 4: return 1;
                case 5: return 3;
                case 6: return 10;
                case 7: return 30;
                case 8: return 100;
                case 9: return 300;
                case 10: return 1000;
                case 11: return 3000;
                case 12: return 10000;
                case 13: return 30000;
                case 14: return 100000;
                case 15: return 300000;
                case 16: return 1000000;
                case 17: return 3000000;
                case 18: return 10000000;
                case 19: return 30000000;
                default: return 0;
            }
        }

        /// <summary>
        /// Chooses the y-axis unit from Settings.ChannelIndex: aux inputs are volts, theta degrees,
        /// and X, Y and R follow the sensitivity range. The reference frequency and unknown indexes
        /// give an empty string, as does an exception.
        /// </summary>
        public string GetUnit()
        {
            try
            {
                eChannels ch = (eChannels)Settings.ChannelIndex;
                switch (ch)
                {
                    case eChannels.AuxIn1: return "V";
                    case eChannels.AuxIn2: return "V";
                    case eChannels.AuxIn3: return "V";
                    case eChannels.AuxIn4: return "V";
                    case eChannels.X: return GetUnitBySensitivity();
                    case eChannels.Y: return GetUnitBySensitivity();
                    case eChannels.R: return GetUnitBySensitivity();
                    case eChannels.Theta: return "DEG";
                    case eChannels.CH1Display:
                        // Display index below 3 is treated as sensitivity-based; every other value
                        // is volts.
                        if (Settings.Channel1Display < 3) return GetUnitBySensitivity();
                        return "V";
                    case eChannels.CH2Display:
                        // Display 0 or 2 is sensitivity-based and 1 is degrees; every other value
                        // is volts.
                        if (Settings.Channel2Display == 0 || Settings.Channel2Display == 2) return GetUnitBySensitivity();
                        if (Settings.Channel2Display == 1) return "DEG";
                        return "V";
                    default: return "";
                }
            }
            catch (Exception ex)
            {
                string s = ex.Message;
                return "";
            }
        }

        /// <summary>
        /// Demo mode returns "V". Otherwise it queries the sensitivity index and picks the unit by
        /// range and by Settings.SignalInputSource: sources 0 and 1 get voltage units, 2 and 3
        /// current units, and other sources or failures an empty string. For source 0, index 20
        /// gives "mV" and 26 gives "V". Index 16 matches the second test first, and negative
        /// indexes fall through to the last unit.
        /// </summary>
        public string GetUnitBySensitivity()
        {
            try
            {
                if (DemoMode)
                    return "V";

                if (!SerialPort.IsOpen)
                    if (!Open())
                        throw new Exception();

                SerialPort.WriteLine("SENS ?");
                string s = SerialPort.ReadLine().Replace("\r", "");
                int nSen = int.Parse(s);

                switch (Settings.SignalInputSource)
                {
                    case 0:
                    case 1:
                        if (nSen >= 0 && nSen <= 7) return "nV";
                        if (nSen >= 8 && nSen <= 16) return "µV";
                        if (nSen >= 16 && nSen <= 25) return "mV";
                        return "V";
                    case 2:
                    case 3:
                        if (nSen >= 0 && nSen <= 7) return "fA";
                        if (nSen >= 8 && nSen <= 16) return "pA";
                        if (nSen >= 16 && nSen <= 25) return "nA";
                        return "µA";
                    default: return "";
                }
            }
            catch (Exception ex)
            {
                string s = ex.Message;
                return "";
            }
        }


        /// <summary>
        /// Exact, case-sensitive match against Channels; no match returns -1, which callers pass on
        /// unchanged.
        /// </summary>
        public int GetChannelIndex(string channel)
        {
            for (int i = 0; i < Channels.Length; i++)
            {
                if (channel == Channels[i])
                    return i;
            }
            return -1; ;
        }



        /// <summary>
        /// Sleeps for the settle time: IntegrationTime truncated to int, times 5, 7, 8 or 10 for
        /// filter index 0 to 3; other indexes sleep not at all. For example, 300 with index 3 waits
        /// 3000 ms.
        /// </summary>
        private void WaitITime()
        {
            switch (Settings.TimingLowPassFilter)
            {
                case 0:
                    System.Threading.Thread.Sleep((int)Settings.IntegrationTime * 5);
                    break;
                case 1:
                    System.Threading.Thread.Sleep((int)Settings.IntegrationTime * 7);
                    break;
                case 2:
                    System.Threading.Thread.Sleep((int)Settings.IntegrationTime * 8);
                    break;
                case 3:
                    System.Threading.Thread.Sleep((int)Settings.IntegrationTime * 10);
                    break;
            }
        }

        /// <summary>
        /// -1 sleeps one integration time; any other argument behaves like WaitITime(), since the
        /// multiplier is taken from Settings, not from the argument.
        /// </summary>
        private void WaitITime(int filterindex)
        {
            if (filterindex == -1)
                System.Threading.Thread.Sleep((int)Settings.IntegrationTime);
            else
            {
                switch (Settings.TimingLowPassFilter)
                {
                    case 0:
                        System.Threading.Thread.Sleep((int)Settings.IntegrationTime * 5);
                        break;
                    case 1:
                        System.Threading.Thread.Sleep((int)Settings.IntegrationTime * 7);
                        break;
                    case 2:
                        System.Threading.Thread.Sleep((int)Settings.IntegrationTime * 8);
                        break;
                    case 3:
                        System.Threading.Thread.Sleep((int)Settings.IntegrationTime * 10);
                        break;
                }
            }

        }

        /// <summary>
        /// Sets IntegrationTime from the stored time-constant index, even in demo mode. It then
        /// sends signal input, timing and display settings in that order and takes one reading.
        /// That reading's result does not affect the return value, so a NaN there still returns
        /// true. Any failed step returns false.
        /// </summary>
        public bool Initialize()
        {
            try
            {
                Settings.IntegrationTime = GetTimeConstantInMilliSeconds(Settings.TimingTimeConstant);

                if (DemoMode)
                    return true;

                if (!InitializeSignalInput())
                    throw new Exception();

                if (!InitializeTiming())
                    throw new Exception();

                if (!InitializeChannels())
                    throw new Exception();

                var test = GetValue(Settings.ChannelIndex, true);

                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Opens the port if needed and writes the three input settings as integers. No reply is
        /// read, so true means only that the writes did not throw.
        /// </summary>
        public bool InitializeSignalInput()
        {
            try
            {
                if (!SerialPort.IsOpen)
                    if (!Open())
                        throw new Exception();

                SerialPort.WriteLine("ISRC " + Settings.SignalInputSource.ToString());
                SerialPort.WriteLine("ICPL " + Settings.SignalInputCouple.ToString());
                SerialPort.WriteLine("IGND " + Settings.SignalInputGround.ToString());
                return true;
            }
            catch (Exception ex)
            {
                string s = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Writes time constant, sensitivity and filter index as integers, and the sync filter as 1
        /// or 0; as with the input settings, no reply is read.
        /// </summary>
        public bool InitializeTiming()
        {
            try
            {
                if (!SerialPort.IsOpen)
                    if (!Open())
                        throw new Exception();

                SerialPort.WriteLine("OFLT " + Settings.TimingTimeConstant.ToString());
                SerialPort.WriteLine("SENS " + Settings.TimingSensitivity.ToString());
                SerialPort.WriteLine("OFSL " + Settings.TimingLowPassFilter.ToString());
                if (Settings.TimingSyncFilter)
                    SerialPort.WriteLine("SYNC 1");
                else
                    SerialPort.WriteLine("SYNC 0");

                return true;
            }
            catch (Exception ex)
            {
                string s = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Each display definition is sent as the channel number, display index and ratio index, so
        /// Channel1Display 2 with Channel1Ratio 0 sends "DDEF 1,2,0".
        /// </summary>
        public bool InitializeChannels()
        {
            try
            {
                
                if (!SerialPort.IsOpen)
                    if (!Open())
                        throw new Exception();



                SerialPort.WriteLine("DDEF 1," + Settings.Channel1Display.ToString() + "," + Settings.Channel1Ratio.ToString());
                SerialPort.WriteLine("DDEF 2," + Settings.Channel2Display.ToString() + "," + Settings.Channel2Ratio.ToString());
                return true;

            }
            catch (Exception ex)
            {
                string s = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Reads back the settings that InitializeSignalInput and InitializeTiming write, but not
        /// the display channels. A failed query stores 0 in that field, so Settings can be partly
        /// overwritten with zeros without any error.
        /// </summary>
        public void ReadoutFromHardware()
        {
            Settings.SignalInputSource = ReadValueFromHardware("ISRC");
            Settings.SignalInputCouple = ReadValueFromHardware("ICPL");
            Settings.SignalInputGround = ReadValueFromHardware("IGND");
            Settings.TimingTimeConstant = ReadValueFromHardware("OFLT");
            Settings.TimingSensitivity = ReadValueFromHardware("SENS");
            Settings.TimingLowPassFilter = ReadValueFromHardware("OFSL");
            if (ReadValueFromHardware("SYNC") == 0)
                Settings.TimingSyncFilter = false;
            else
                Settings.TimingSyncFilter = true;
        }

        /// <summary>
        /// Appends " ?" to the command, so "OFLT" sends "OFLT ?", and parses an integer reply; any
        /// failure returns 0, which cannot be told apart from a real 0.
        /// </summary>
        public int ReadValueFromHardware(string command)
        {
            try
            {
                if (!SerialPort.IsOpen)
                    if (!Open())
                        throw new Exception();

                SerialPort.WriteLine(command + " ?");
                string s = SerialPort.ReadLine().Replace("\r", "");
                int val = int.Parse(s);
                return val;
            }
            catch
            {
                return 0;
            }
        }

        /// <summary>
        /// Looks up the name in Channels and reads it with the default wait; an unknown name
        /// returns 0, not NaN.
        /// </summary>
        public double GetValue(string channelName)
        {
            try
            {
                for (int i = 0; i < Channels.Length; i++)
                {
                    if (channelName == Channels[i])
                        return GetValue(i);
                }
                return 0;

            }
            catch (Exception ex)
            {
                string s = ex.Message;
                return 0;
            }
        }

        /// <summary>
        /// Returns one reading, or NaN on failure. Demo mode sleeps five integration times and
        /// returns a random value from 0 up to IntegrationTime. Otherwise it waits unless told to
        /// skip, discards buffered input so the next line is this reply, and sends the query for
        /// the index group. Indexes outside 0 to 10 send nothing and leave the reply empty, which
        /// gives NaN.
        /// </summary>
        public double GetValue(int channelIndex, bool skipWaitTime = false)
        {
            if (DemoMode)
            {
                System.Threading.Thread.Sleep((int)Settings.IntegrationTime * 5);
                return random.NextDouble() * Settings.IntegrationTime;
            }
            else
            {
                string s = "";
                try
                {
                    if (!skipWaitTime)
                        WaitITime();

                    SerialPort.DiscardInBuffer();
                    switch (channelIndex)
                    {
                        case 0://X
                        case 1://Y
                        case 2://R
                        case 3://Theta
                            // The device numbers these from 1, so index 2 sends "OUTP? 3".
                            SerialPort.WriteLine("OUTP? " + (channelIndex + 1).ToString());
                            s = SerialPort.ReadLine();
                            break;
                        case 4://AuxIn1
                        case 5://AuxIn2
                        case 6://AuxIn3
                        case 7://AuxIn4
                            // Aux indexes 4 to 7 become 1 to 4, so index 6 sends "OAUX? 3".
                            SerialPort.WriteLine("OAUX? " + ((channelIndex + 1) - 4).ToString());
                            s = SerialPort.ReadLine();
                            break;
                        case 8://ReferenceFrequency
                            // Index 8 sends "FREQ? 1".
                            SerialPort.WriteLine("FREQ? " + ((channelIndex + 1) - 8).ToString());
                            s = SerialPort.ReadLine();
                            break;
                        case 9://CH1Display
                        case 10://CH2Display
                            // Indexes 9 and 10 become 1 and 2.
                            SerialPort.WriteLine("OUTR? " + ((channelIndex + 1) - 9).ToString());
                            s = SerialPort.ReadLine();
                            break;
                    }

                    if (s == "")
                        throw new Exception();

                    // 0.1.ToString() puts the current culture's decimal separator at position 1,
                    // for example "0,1" under a comma culture. Replacing '.' with it lets
                    // double.Parse read the device's point-formatted number in that culture.
                    var sep = 0.1.ToString();
                    return double.Parse(s.Replace('.', sep.ToCharArray()[1]));

                }
                catch (Exception ex)
                {
                    string s1 = ex.Message;
                    return double.NaN;
                }
            }
        }

        /// <summary>
        /// Requests all eleven indexes, which takes the two-query path in GetValues(int[]).
        /// </summary>
        public double[] GetValues()
        {
            return GetValues(new int[11] { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10 });
        }

        /// <summary>
        /// Converts names to indexes and passes them on; unknown names become -1, and a null array
        /// returns null through the catch.
        /// </summary>
        public double[] GetValues(string[] channelNames)
        {
            try
            {
                int[] indexes = new int[channelNames.Length];

                for (int i = 0; i < channelNames.Length; i++)
                {
                    indexes[i] = GetChannelIndex(channelNames[i]);
                }
                return GetValues(indexes);

            }
            catch (Exception ex)
            {
                string s = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Waits the settle time once. A single index is read through GetValue, which waits again
        /// because skipWaitTime is false. Longer lists go out as one or two multi-value queries
        /// with 1-based indexes, and the comma-separated reply is split into R by position. Any
        /// failure returns null.
        /// </summary>
        public double[] GetValues(int[] channelIndexes)
        {
            try
            {
                WaitITime();

                string s = "SNAP? ";
                string vals = "";
                double[] R = new double[channelIndexes.Length];

                if (channelIndexes.Length == 1)
                {
                    R[0] = GetValue(channelIndexes[0]);
                }
                else
                {
                    if (channelIndexes.Length < 7)
                    {
                        foreach (var i in channelIndexes)
                        {
                            // Indexes {0, 1, 8} build "SNAP? 1,2,9".
                            s += (i + 1).ToString() + ",";
                        }
                        s = s.TrimEnd(',');

                        SerialPort.WriteLine(s);
                        vals = SerialPort.ReadLine();
                    }
                    else
                    {
                        s = "SNAP? ";
                        // Lists of seven or more are split into the first five and the rest;
                        // indexes 0 to 10 send "SNAP? 1,2,3,4,5", then "SNAP? 6,7,8,9,10,11".
                        for (int i = 0; i < 5; i++)
                        {
                            s += (channelIndexes[i] + 1).ToString() + ",";
                        }
                        s = s.TrimEnd(',');

                        SerialPort.WriteLine(s);
                        vals = SerialPort.ReadLine();

                        // The carriage return is stripped before joining so it does not end up
                        // inside a parsed field.
                        vals = vals.Replace("\r", "");

                        s = "SNAP? ";
                        for (int i = 5; i < channelIndexes.Length; i++)
                        {
                            s += (channelIndexes[i] + 1).ToString() + ",";
                        }
                        s = s.TrimEnd(',');

                        SerialPort.WriteLine(s);

                        vals = vals + "," + SerialPort.ReadLine();

                        vals = vals.Replace("\r", "");

                    }


                    // A reply with more fields than requested indexes overruns R and returns null
                    // through the catch.
                    string[] res = vals.Split(',');

                    var sep = 0.1.ToString();
                    for (int i = 0; i < res.Length; i++)
                    {
                        R[i] = double.Parse(res[i].Replace('.', sep.ToCharArray()[1]));
                    }
                }
                return R;

            }
            catch (Exception ex)
            {
                string exc = ex.Message;
                return null;
            }
        }

        /// <summary>
        /// Demo mode returns 123. Otherwise it clears the input buffer, queries the frequency and
        /// parses it with the culture separator; an empty or unparsable reply gives NaN.
        /// </summary>
        public double GetReferenceFrequency()
        {
            try
            {
                if (DemoMode)
                    return 123;

                SerialPort.DiscardInBuffer();
                SerialPort.WriteLine("FREQ?");
                string s = SerialPort.ReadLine();
                if (s == "")
                    throw new Exception();

                var sep = 0.1.ToString();
                return double.Parse(s.Replace('.', sep.ToCharArray()[1]));
            }
            catch (Exception ex)
            {
                string s1 = ex.Message;
                return double.NaN;
            }
        }

        /// <summary>
        /// Same pattern as GetReferenceFrequency for the phase: 123 in demo mode, NaN on an empty
        /// or unparsable reply.
        /// </summary>
        public double GetPhase()
        {
            try
            {
                if (DemoMode)
                    return 123;

                SerialPort.DiscardInBuffer();
                SerialPort.WriteLine("PHAS?");
                string s = SerialPort.ReadLine();
                if (s == "")
                    throw new Exception();

                var sep = 0.1.ToString();
                return double.Parse(s.Replace('.', sep.ToCharArray()[1]));
            }
            catch (Exception ex)
            {
                string s1 = ex.Message;
                return double.NaN;
            }
        }


    }
}
