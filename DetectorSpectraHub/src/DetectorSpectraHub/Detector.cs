/*
 * Drives a single-channel detector through a serial text protocol and connects it to the host
 * application's detector framework by overriding DetectorBase. Open checks the model reply, reads
 * the serial number and loads per-device XML settings. SetupAcquisition then sends those settings
 * to the device (shutter, input signal, polarity, range, integration time, high voltage) and
 * prepares the acquisition window. AcquireFrame returns either one accumulated value or a
 * wavelength scan with one point per step. Each device exchange writes a line and expects a reply
 * containing "ok", and the read timeout is raised and lowered around slow commands. In demo mode
 * no port is touched and readings are random. The paramIsChanged flag, set by SaveParameterValue,
 * makes the next ReadValue send a new integration time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.Remoting.Lifetime;
using System.Runtime.Remoting.Messaging;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using System.Xml.Serialization;
using PeldaRa.Controls;
using PeldaRa.Controls.Acquisition;
using PeldaRa.Document;
using PeldaRa.Document.Serializable;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library;
using PeldaRa.Library.Tools;
using System.IO;
using System.Globalization;
using PeldaRa.Controls.General.Charts;
using DetectorSpectraHub;
using System.Threading;
using PeldaRa.Library.IO.ArduinoPort;
using File = System.IO.File;
using FileInfo = System.IO.FileInfo;

namespace DetectorSpectraHub
{
    /// <summary>
    /// Holds one serial-port detector, its persisted DetectorSettings and the scan state shared
    /// between SetupAcquisition and AcquireScanningMode.
    /// </summary>
    public class Detector : DetectorBase
    {
        /// <summary>
        /// Scan bounds and step are copied from Settings in SetupAcquisition; AcquireScanningMode
        /// uses scanningStep for both the x axis and the grating moves, so SetupAcquisition must
        /// run before a scan.
        /// </summary>
        private double scanningFrom;
        private double scanningTo;
        private double scanningStep;
        /// <summary>
        /// Set by SaveParameterValue when the exposure time changes and cleared by ReadValue once
        /// the new integration time has been handled.
        /// </summary>
        internal bool paramIsChanged = false;

        /// <summary>
        /// Serial port name used to build the detector Name, to find demo settings files and to
        /// create the Port.
        /// </summary>
        internal string ComPort = "";
        /// <summary>
        /// Created in Open and closed and disposed in Close; it stays null in demo mode, so every
        /// device method returns early for demo cameras before touching it.
        /// </summary>
        internal Port SerialPort = null;

        /// <summary>
        /// Device settings persisted as XML by LoadSettings and SaveSettings and exchanged as text
        /// by GetSettingsString and SetSettingsFromString.
        /// </summary>
        internal DetectorSettings Settings = new DetectorSettings();

        private Document document = null;
        private AcquisitionControl acqControl = null;
        private string[] channels = new string[] { "Channel 1" };
        public Random random = new Random();
        /// <summary>
        /// When true, each scan step redraws the scanning chart on the UI thread.
        /// </summary>
        internal bool updateChart = false;

        #region c'tor

        /// <summary>
        /// Initializes a new instance of the Detector class
        /// </summary>
        public Detector()
        {
            // The parameters must be registered before any Get or SetParameterValue call works on
            // them.
            SetDefaultParameters();
            DetectorType = eDetectorType.PrincetonInstruments;

        }

        #endregion

        #region DetectorBase

        /// <summary>
        /// Builds the settings file name from the assembly path, so X.dll becomes
        /// X_&lt;Name&gt;_&lt;SerialNumber&gt;.xml, unless SettingsFilename overrides it. A file
        /// found at that location is moved into Global.SettingsCamerasPath, and only that folder is
        /// read. The method returns true when settings were loaded; otherwise it returns false and
        /// Settings keeps its current values.
        /// </summary>
        public override bool LoadSettings()
        {
            string filename = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + Name + "_" + SerialNumber + ".xml");
            if (!String.IsNullOrEmpty(SettingsFilename)) filename = SettingsFilename;

            FileInfo fileInfo = new FileInfo(filename);
            // A settings file found beside the assembly is moved into the cameras settings folder,
            // so later loads and saves use only that folder.
            if (File.Exists(filename))
            {
                string tempFilename = Global.SettingsCamerasPath + fileInfo.Name;
                File.Move(filename, tempFilename);
                if (File.Exists(filename)) File.Delete(filename);
            }

            // Only the file name part is kept, so an overriding SettingsFilename in another folder
            // still resolves inside Global.SettingsCamerasPath.
            filename = Global.SettingsCamerasPath + fileInfo.Name;

            if (File.Exists(filename))
            {
                // This replaces the whole Settings object, so values set before the call are lost.
                Settings = XmlSerializationHelper.Deserialize<DetectorSettings>(filename);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes Settings to the same cameras-folder file name that LoadSettings reads.
        /// </summary>
        public override void SaveSettings()
        {
            // Nothing is written for a real detector that is not open, which is why Close calls
            // this before clearing IsOpen.
            if (!IsOpen && !IsDemoCamera) return;

            string filename = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + Name + "_" + SerialNumber + ".xml");
            if (!String.IsNullOrEmpty(SettingsFilename)) filename = SettingsFilename;

            FileInfo fileInfo = new FileInfo(filename);
            filename = Global.SettingsCamerasPath + fileInfo.Name;

            XmlSerializationHelper.Serialize<DetectorSettings>(filename, Settings);
        }

        /// <summary>
        /// Fills the framework identity properties from ComPort and Settings, then writes ComPort,
        /// serial number and type back into Settings so that the saved XML identifies the device.
        /// </summary>
        internal void ReadoutProperties()
        {
            GUID = new Guid();
            DriverName = DriverName;

            Name = "Spectra-Hub_" + ComPort;
            DetectorType = eDetectorType.PrincetonInstruments;
            Size = new System.Windows.Size(1.0, 1.0);
            OpenAtStartup = false;

            // The serial number is taken from Settings, so Settings.Serialnumber must already be
            // filled, as Open does.
            SerialNumber = Settings.Serialnumber;
            Size = new System.Windows.Size(1.0, 1.0);

            Settings.ComPort = ComPort;
            Settings.Serialnumber = SerialNumber;
            Settings.Type = DetectorType.ToString();
        }

        /// <summary>
        /// Sends MODEL and returns "Spectra-Hub" if the reply contains that text. Any other reply,
        /// a timeout or any other exception gives "not available".
        /// </summary>
        internal string GetModel()
        {
            try
            {
                SerialPort.WriteLine("MODEL");
                string answer = SerialPort.ReadLine();
                if (answer.Contains("Spectra-Hub")) return "Spectra-Hub";
                else throw new Exception();
            }
            catch (Exception e)
            {
                string message = e.Message;
                return "not available";
            }
        }

        /// <summary>
        /// Sends SERIAL and expects a reply that contains SERIAL and has at least three
        /// space-separated fields; for a reply "SERIAL 1234 ok" it returns "1234". Any other
        /// outcome returns "not available".
        /// </summary>
        internal string GetSerialnumber()
        {
            try
            {
                SerialPort.WriteLine("SERIAL");
                string answer = SerialPort.ReadLine();
                if (!answer.Contains("SERIAL")) throw new Exception();
                string[] strspl = answer.Split(' ');
                if (strspl.Length < 3) throw new Exception();
                return strspl[1];
            }
            catch (Exception e)
            {
                string message = e.Message;
                return "not available";
            }
        }

        /// <summary>
        /// Queries the current polarity and switches only when the reply lacks the wanted mode,
        /// with PolarityIndex 0 for uni-polar and 1 for bi-polar; other indexes send nothing.
        /// Device errors are thrown to the caller, unlike the high-voltage helpers, which catch
        /// them.
        /// </summary>
        internal bool SetPolarity()
        {
            if (IsDemoCamera) return true;

            string answer = "";
            SerialPort.WriteLine("?polarity");
            answer = SerialPort.ReadToOk(false); //"polarity bi-polar"
            if (!answer.Contains("ok")) throw new Exception(answer);

            switch (Settings.PolarityIndex)
            {
                case 0: //uni
                    if (!answer.Contains("uni-polar"))
                    {
                        SerialPort.WriteLine("uni-polar");
                        answer = SerialPort.ReadToOk(false);
                        if (!answer.Contains("ok")) throw new Exception("error command: uni-polar (" + answer +")");
                    }
                    break;
                case 1: //bi
                    if (!answer.Contains("bi-polar"))
                    {
                        SerialPort.WriteLine("bi-polar");
                        answer = SerialPort.ReadToOk(false);
                        if (!answer.Contains("ok")) throw new Exception("error command: bi-polar (" + answer +")");
                    }
                    break;
            }
            return true;
        }
        /// <summary>
        /// Sends "&lt;RangeIndex&gt; range" only when the lower-cased query reply does not contain
        /// "?range " followed by the index. Errors are thrown to the caller.
        /// </summary>
        internal bool SetRange()
        {
            if (IsDemoCamera) return true;
            string answer = "";

            SerialPort.WriteLine("?range");
            answer = SerialPort.ReadToOk(false); //"range Full Scale"
            if (!answer.Contains("ok")) throw new Exception(answer);

            // For RangeIndex 2 the reply must contain "?range 2" for the command to be skipped.
            if (!answer.ToLower().Contains("?range " + Settings.RangeIndex.ToString())) //"range Low"
            {
                SerialPort.WriteLine(Settings.RangeIndex.ToString() + " range");
                answer = SerialPort.ReadToOk(false).ToLower();
                if (!answer.Contains("ok")) throw new Exception(answer);
            }
            return true;
        }
        /// <summary>
        /// Same query-then-set pattern as SetRange, for the integration time in Settings.
        /// </summary>
        internal bool SetITime()
        {
            if (IsDemoCamera) return true;
            string answer = "";

            SerialPort.WriteLine("?itime");
            answer = SerialPort.ReadToOk(false); //"itime 50 ms"
            if (!answer.Contains("ok")) throw new Exception(answer);

            // The trailing space makes a stored 50 not match a reply showing 500.
            if (!answer.ToLower().Contains("?itime " + Settings.IntegrationTime.ToString() + " "))
            {
                SerialPort.WriteLine(Settings.IntegrationTime.ToString() + " itime");
                // This uses the longer-wait overload because the device answers only after the
                // running integration finishes.
                answer = SerialPort.ReadToOk(30000, false);
                if (!answer.Contains("ok")) throw new Exception(answer);
            }

            return true;
        }


        #region General/All Cameras Properties
        //------------------------------------------------------------------------------------------
        /// <summary>
        /// Gets the detector types
        /// </summary>
        public override eDetectorType DetectorType { get => eDetectorType.PrincetonInstruments; set { } }
        #endregion
        #region BasicProperties / BasicFunctions

        /// <summary>
        /// Returns true at once if already open. In demo mode it marks the detector open and takes
        /// the serial number from an existing settings file. Otherwise it opens the port, accepts
        /// the device only when GetModel reports spectra-hub, reads the serial number and loads
        /// settings. A wrong model closes the port and returns false.
        /// </summary>
        public override bool Open()
        {
            if (IsOpen) return true;
            if (SettingsControl == null) SettingsControl = new SettingsControl();
            try
            {
                // The application's demo mode makes every detector a demo camera for the rest of
                // its life.
                if (Global.application.IsDemoMode) IsDemoCamera = true;
                if (IsDemoCamera)
                {
                    IsOpen = true;
                    // Settings files containing the port name are searched, and the text after the
                    // last underscore of the first match is taken as the serial number; for
                    // example "Spectra-Hub_COM3_1234.xml" gives "1234".
                    string[] files = Directory.GetFiles(Global.SettingsCamerasPath, "*" + ComPort + "*.xml");
                    if (files != null && files.Length > 0)
                    {
                        string[] parts = files.First().Replace(".xml", "").Split('_');
                        SerialNumber = parts.Last();                        
                        Settings.Serialnumber = SerialNumber;
                    }
                    Name = "Spectra-Hub_" + ComPort;
                    // Name and SerialNumber are set before LoadSettings because it builds the file
                    // name from them.
                    LoadSettings();
                    return true;
                }

                // An already open port is reused without checking the model again.
                if (SerialPort != null && SerialPort.IsOpen)
                {
                    return true;
                }

                SerialPort = new Port(ComPort);
                // The 1 s timeout bounds the identification exchanges; SetupAcquisition raises it
                // later for measurements.
                SerialPort.ReadTimeout = 1000;
                SerialPort.NewLine = Environment.NewLine;
                SerialPort.Open();

                if (SerialPort.IsOpen)
                {
                    string model = GetModel().ToLower();

                    model = GetModel().ToLower();
                    if (model.Contains("spectra-hub"))
                    {

                        IsOpen = true;
                        // Only Settings.Serialnumber is filled here, so LoadSettings builds its
                        // file name from the SerialNumber property as it stands.
                        Settings.Serialnumber = GetSerialnumber();
                        Name = "Spectra-Hub_" + ComPort;
                        LoadSettings();
                        return true;
                    }
                    else //close port
                    {
                        Close();
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                string str = e.Message;
                // Messages containing "access", in any letter case, are dropped without being
                // reported; all others are reported and the call returns false.
                if (!str.ToLower().Contains("access")) AddErrorMessage(str, "", true);

                return false;
            }
        }

        /// <summary>
        /// Saves settings first, while IsOpen is still true, because SaveSettings writes nothing
        /// for a closed real detector. The port is then closed and disposed, and false is returned
        /// if that throws.
        /// </summary>
        public override bool Close()
        {
            SaveSettings();
            IsOpen = false;

            if (IsDemoCamera) return true;

            try
            {
                SerialPort.Close();
                SerialPort.Dispose();
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region Acquisition

        /// <summary>
        /// Saves settings and, for a real device, sends the whole configuration in order: shutter,
        /// input signal (with polarity and range for voltage and current), integration time, then
        /// high voltage. It then resets the region of interest to one full region and sets up the
        /// acquisition window and progress bar. Any failure reports the message, resets the read
        /// timeout to 500 ms and returns false.
        /// </summary>
        public override bool SetupAcquisition()
        {
            string answer = "";
            try
            {
                SaveSettings();

                if (!IsDemoCamera)
                {
                    //always enable shutter
                    SerialPort.WriteLine("enable-shutter");
                    answer = SerialPort.ReadToOk(false);
                    if (!answer.Contains("ok")) throw new Exception("error command: enable-shutter (" + answer +")");
                    // The timeout is raised before the following commands because their replies
                    // can arrive only after the shutter time.
                    SerialPort.ReadTimeout = 5000; //read goes over shutter time

                    //Input signal
                    switch (Settings.InputSignalIndex)
                    {
                        // Index 0 selects voltage, 1 current and 2 photon counting. Each case
                        // sends its mode command unless the text held in answer already names the
                        // mode. Polarity and range are applied only for voltage and current.
                        case 0: //voltage
                            if (!answer.ToLower().Contains("voltage"))
                            {
                                SerialPort.WriteLine("voltage");
                                answer = SerialPort.ReadToOk(false);
                                if (!answer.Contains("ok")) throw new Exception(answer);
                                SetPolarity();
                                SetRange();
                            }
                            break;
                        case 1:
                            if (!answer.ToLower().Contains("current"))
                            {
                                SerialPort.WriteLine("current");
                                answer = SerialPort.ReadToOk(false);
                                if (!answer.Contains("ok")) throw new Exception(answer);
                                SetPolarity();
                                SetRange();
                            }
                            break;
                        case 2:
                            if (!answer.ToLower().Contains("photon"))
                            {
                                SerialPort.WriteLine("photon");
                                answer = SerialPort.ReadToOk(false);
                                if (!answer.Contains("ok")) throw new Exception(answer);
                            }
                            break;

                    }
                    SetITime();

                    

                    //HV
                    if (Settings.UseHighVoltage)
                    {
                        // With high voltage in use, the voltage is set first, then hv-on is sent,
                        // and the code waits VoltageInitTime seconds for the supply to settle
                        // before it reads the hv-on reply.
                        SerialPort.WriteLine(Settings.Voltage.ToString() + " volts");
                        answer = SerialPort.ReadToOk(false);
                        if (!answer.Contains("ok")) throw new Exception(answer);
                        SerialPort.WriteLine("hv-on");
                        Thread.Sleep(Settings.VoltageInitTime * 1000);
                    }
                    else
                    {
                        SerialPort.WriteLine("hv-off");
                    }
                    // This reads the reply to whichever of hv-on or hv-off was sent.
                    answer = SerialPort.ReadToOk(false);
                    if (!answer.Contains("ok")) throw new Exception(answer);

                    // The timeout becomes twice the integration time, but at least 1 s; 300 ms
                    // gives 1000 ms and 2000 ms gives 4000 ms.
                    SerialPort.ReadTimeout = Math.Max(1000, Settings.IntegrationTime * 2); //wait for integration end
                }

                //Destroy previous acquisition
                ChangedParameters.Clear();
                // A single region covering the whole one-pixel frame replaces any earlier regions,
                // and pending changed parameters are discarded first.
                List<RegionDefinition> roiList = new List<RegionDefinition>();
                roiList.Add(new RegionDefinition(0, 0, 1, 0, 0, 1));
                SetParameterValue(eParameters.ExposureRegionOfInterests, roiList, true);


                //If the Acquisition window is not open, we need to open them in order to run the acquisition
                AcquisitionWindow acqWindow = Application.Acquisition.OpenAcquisitionWindow(true, false) as AcquisitionWindow;
                if (acqWindow != null && acqWindow.AcquisitionControl != null && acqWindow.AcquisitionControl != null)
                {
                    acqControl = acqWindow.AcquisitionControl;

                    // In single mode the progress bar is hidden. In scanning mode the x
                    // calibration is set to the wavelength range in nm, and the progress bar gets
                    // one tick per step.
                    if ((eScanningMode)Settings.AcquisitionMode == eScanningMode.Single)
                    {
                        acqControl.ProgressBar.Visibility = Visibility.Hidden;
                    }
                    else if ((eScanningMode)Settings.AcquisitionMode == eScanningMode.Scanning)
                    {

                        // Set the calibration range and the Detector Calibration flag
                        Calibration.xCalibrationRangeFrom = Settings.AcquistionScanningFrom;
                        Calibration.xCalibrationRangeTo = Settings.AcquistionScanningTo;

                        Calibration.xCalibrationLabel = "Wavelength (nm)";
                        Calibration.UseDetector_xCalibration = true;

                        // Show the progress bar
                        acqControl.ProgressBar.Visibility = Visibility.Visible;

                        // Initialize the progress bar 
                        scanningFrom = Settings.AcquistionScanningFrom;
                        scanningTo = Settings.AcquistionScanningTo;
                        scanningStep = Settings.AcquistionScanningStep;
                        // The step is made negative for a descending scan; from 500 to 400 with
                        // step 10, scanningStep becomes -10.
                        if (scanningTo < scanningFrom) scanningStep *= -1;

                        // From 400 to 500 with step 10 this gives 10, so the bar runs 0 to 10.
                        // AcquireScanningMode adds one and takes 11 points.
                        int steps = Math.Abs((int)((Settings.AcquistionScanningTo - Settings.AcquistionScanningFrom) / Settings.AcquistionScanningStep));

                        acqControl.ProgressBar.Minimum = 0;
                        acqControl.ProgressBar.Maximum = steps;
                        acqControl.ProgressBar.Value = 0;



                    }
                }

                return true;
            }
            catch (Exception e)
            {
                if (SerialPort != null) SerialPort.ReadTimeout = 500; //reset
                string str = e.Message;
                AddErrorMessage(str, "", true);

                return false;
            }
        }

        /// <summary>
        /// Chooses the acquisition path from Settings.AcquisitionMode; any mode other than Single
        /// runs a scan.
        /// </summary>
        public override Frame AcquireFrame()
        {
            if ((eScanningMode)Settings.AcquisitionMode == eScanningMode.Single)
            {
                return AcquireSingleShot();
            }
            else 
            {
                return AcquireScanningMode();
            }
        }

        /// <summary>
        /// Sums NoOfAccumulations readings into one 1x1 frame. If any reading fails, it returns
        /// null and discards the partial sum. With zero accumulations it returns a frame holding 0.
        /// </summary>
        private Frame AcquireSingleShot()
        {
            Frame frame = null;

            double? value = 0.0;

            for(int i=0; i< Settings.NoOfAccumulations; i++)
            {
                double? res = ReadValue();
                if (res != null) value += res;
                else return null;
            }

            if (value != null) 
            {
                frame = new Frame(1,1);
                // The frame has one element, so this loop stores the summed value once.
                for (int i = 0; i < 1; i++) frame.Data[i] = (double)value;
                return frame;
            }
            else return null;
        }

        /// <summary>
        /// Walks the wavelength range in steps. At each step it moves the grating, adds up the
        /// accumulated readings into that step's point and optionally redraws the chart. Any failed
        /// reading or other exception makes the whole scan return null.
        /// </summary>
        private Frame AcquireScanningMode()
        {
            try
            {
                // One more than the step count, so both ends are measured: 400 to 500 step 10
                // gives 11 points, and so does 500 to 400.
                int steps = Math.Abs((int)((Settings.AcquistionScanningTo - Settings.AcquistionScanningFrom) / Settings.AcquistionScanningStep))+1;
                Frame frame = new Frame(steps, 1);

                //add chart
                double[] xValues = new double[steps];
                // The x values start at the From setting and advance by the signed scanningStep,
                // matching the wavelengths visited below.
                double temp = Settings.AcquistionScanningFrom;
                for (int i = 0; i < steps; i++)
                {
                    xValues[i] = temp;
                    temp += scanningStep;
                }


                double wavelength = Settings.AcquistionScanningFrom;
                for (int i = 0; i < steps; i++)
                {

                    // Dispatcher.Invoke blocks until the UI thread has run the lambda, so the
                    // captured i and wavelength are the current loop values, and the grating has
                    // been told to move before the readings start.
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Update the progress bar on the UI
                        acqControl.ProgressBar.Value = i;

                        //move to wavelength
                        acqControl.SettingsControl.SelectedSetup.SetWavelength(wavelength, true, false);
                    });
                        // Readings run on the calling thread, not the UI thread, and add into the
                        // point for this step.
                        for (int a = 0; a < Settings.NoOfAccumulations; a++)
                        {
                            double? value = ReadValue();
                            if (value == null) throw new Exception("Readout SpectraHub failed");
                            frame.Data[i] += (double)value;
                        }

                    
                    // The whole chart is cleared and redrawn with all points, including those not
                    // yet measured, which are still 0.
                    if (updateChart)
                    {
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            ClearChart();
                            AddChartData(xValues, frame.Data, null);
                            UpdateChart(frame.Data[i]);
                        });
                    }

                    // The next wavelength is computed by repeated addition of the signed step.
                    wavelength += scanningStep;
                }
                return frame;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Wraps AcquireFrame in a list that is empty when acquisition failed.
        /// </summary>
        public override List<PeldaRa.Document.Frame> AcquireFrames()
        {
            List<PeldaRa.Document.Frame> val = new List<PeldaRa.Document.Frame>();
            var frame = AcquireFrame();
            if (frame != null) val.Add(frame);
            return val;
        }

        /// <summary>
        /// Sends hv-on or hv-off and requires an ok reply. Errors are reported through the user
        /// interface and give false, not an exception.
        /// </summary>
        private bool EnableHighVoltage(bool enable)
        {
            try
            {
                if (IsDemoCamera) return true;

                if (enable == true)
                {
                    SerialPort.WriteLine("hv-on");
                }
                else
                {
                    SerialPort.WriteLine("hv-off");
                }
                string answer = SerialPort.ReadToOk(false);
                if (!answer.Contains("ok")) throw new Exception(answer);

                return true;
            }
            catch (Exception e)
            {
                string str = e.Message;
                Global.application.UserInterface.AddErrorMessage(str, "", "SpectraHub - EnableHighVoltage");
                return false;
            }

        }
        /// <summary>
        /// Sends "&lt;value&gt; volts" and requires an ok reply; errors are reported and give
        /// false.
        /// </summary>
        private bool SetHighVoltage(int value)
        {
            try
            {
                if (IsDemoCamera) return true;

                SerialPort.WriteLine(value.ToString() + " volts");
                string answer = SerialPort.ReadToOk(false);
                if (!answer.Contains("ok")) throw new Exception(answer);

                return true;
            }
            catch (Exception e)
            {
                string str = e.Message;
                Global.application.UserInterface.AddErrorMessage(str, "", "SpectraHub - SetHighVoltage");
                return false;
            }
        }


        /// <summary>
        /// Returns one measured value, or null after reporting an error. Before measuring it sends
        /// a pending integration-time change to the device, then issues a plain read or a triggered
        /// read and parses the number from the reply.
        /// </summary>
        private double? ReadValue()
        {
            string answer = "";
            if (IsDemoCamera)
            {
                // Demo readings wait one integration time and return a random value from 0 up to
                // the integration time.
                Thread.Sleep(Settings.IntegrationTime);
                return random.NextDouble() * Settings.IntegrationTime;
            }

            try
            {
                double value;


                // Reads the exposure time that was set last, falling back to the integration time
                // from the settings. It goes to the device only while paramIsChanged is set, which
                // SaveParameterValue does for ExposureTimeMilliseconds.
                double iTimeNew = (double)GetParameterValue(eParameters.ExposureTimeMilliseconds, (double)Settings.IntegrationTime);

                // Pending changed parameters are cleared under the shared lock; the exposure-time
                // case is handled below through paramIsChanged, not in this loop.
                lock (ChangedParametersLock)
                {
                    //only iTime is currently supported!!
                    foreach (var param in ChangedParameters)
                    {
                        switch (param.Type)
                        {

                            case eParameters.ExposureTimeMilliseconds:
                            break;
                        }
                    }
                    ChangedParameters.Clear();
                }

                if (paramIsChanged)
                {
                    int itime = (int)iTimeNew;
                    // An exposure time of 0 or less, as in the default parameters, sends nothing
                    // but still clears paramIsChanged.
                    if (itime > 0)
                    {
                        SerialPort.WriteLine("?itime");
                        answer = SerialPort.ReadToOk(false); //"itime 50 ms"

                        if (!answer.Contains("ok")) throw new Exception();

                        //set itime
                        if (!answer.ToLower().Contains("?itime " + itime.ToString() + " "))
                        {
                            // The timeout is raised because the device answers only after the
                            // current integration ends. It is set back afterwards to twice the new
                            // integration time, but at least 1 s, as in SetupAcquisition.
                            SerialPort.ReadTimeout = 5000; //wait for integration end
                            SerialPort.WriteLine(itime.ToString() + " itime");
                            answer = SerialPort.ReadToOk(false);
                            if (!answer.Contains("ok")) throw new Exception();
                            SerialPort.ReadTimeout = Math.Max(1000, itime * 2);
                        }
                    }
                    paramIsChanged = false;
                }


                // Without trigger mode, .read measures at once. If the first reply lacks "read",
                // one more reply is read, so an earlier unread line can be skipped.
                if (!Settings.TriggerMode)
                {
                    SerialPort.WriteLine(".read");
                    answer = SerialPort.ReadToOk(false);
                    if (!answer.ToLower().Contains("read")) answer = SerialPort.ReadToOk(false);

                    if (answer == "") throw new Exception();

                    // The expected answer is three space separated fields: a word, the value, then
                    // ok. The value is parsed with the invariant culture, so a dot is the decimal
                    // separator.
                    string[] strspl = answer.Split(' ');
                    // For a reply "read 0.25 ok" the fields are read, 0.25 and ok, and 0.25 is
                    // returned.
                    if (strspl.Length < 3) throw new Exception();
                    if (!strspl[2].Contains("ok")) throw new Exception();
                    string str = strspl[2];
                    value = double.Parse(strspl[1], CultureInfo.InvariantCulture);
                }
                else //trigger
                {
                    SerialPort.WriteLine(".trig-read");
                    // The triggered read waits with Settings.TriggerModeTimeout, because the reply
                    // comes only after an external trigger; parsing is the same as for the plain
                    // read.
                    answer = SerialPort.ReadToOk(Settings.TriggerModeTimeout, false);
                    if (!answer.ToLower().Contains("read")) answer = SerialPort.ReadToOk(Settings.TriggerModeTimeout, false);

                    if (answer == "") throw new Exception();

                    string[] strspl = answer.Split(' ');
                    if (strspl.Length < 3) throw new Exception();
                    if (!strspl[2].Contains("ok")) throw new Exception();
                    string str = strspl[2];
                    value = double.Parse(strspl[1], CultureInfo.InvariantCulture);
                }

                return value;
            }
            catch (Exception e)
            {
                string str = e.Message;
                AddErrorMessage(str, "", true);
                return null;
            }
        }

        /// <summary>
        /// Only scanning mode needs cleanup: the progress bar is reset and hidden on the UI thread.
        /// Single mode does nothing.
        /// </summary>
        public override void Abort()
        {
            if ((eScanningMode)Settings.AcquisitionMode == eScanningMode.Scanning)
            {

                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    acqControl.ProgressBar.Value = 0; //set progressbar to start position
                    acqControl.ProgressBar.Visibility = Visibility.Hidden;
                    // Move the spectrometer grating to the Start position
                    acqControl.SettingsControl.MoveToSelectedPosition();
                });
            }
        }
        #endregion
        #region chart
        /// <summary>
        /// Failures are swallowed because the chart control is not ready on the first call.
        /// </summary>
        internal void ClearChart()
        {
            try
            {
                ((SettingsControl)SettingsControl).ctrlScanningChart.Clear();
            }
            catch (Exception ex)
            {
                //one time skip because the first time, control is not ready
            }
        }

        /// <summary>
        /// Pairs x and y values by index into points, so yValues must be at least as long as
        /// xValues. The color defaults to dark orange when none is given.
        /// </summary>
        internal void AddChartData(double[] xValues, double[] yValues, Color? color)
        {
            if(color ==null) color = Colors.DarkOrange;

            Point[] dataCol = new Point[xValues.Length];
            for (int i = 0; i < xValues.Length; i++)
            {
                dataCol[i] = new Point(xValues[i], yValues[i]);
            }
            ((SettingsControl)SettingsControl).ctrlScanningChart.AddData(dataCol, (Color)color);
        }

        /// <summary>
        /// Refreshes the chart and shows the largest Y of the first series and the latest value in
        /// the two text fields; with no series it only refreshes.
        /// </summary>
        internal void UpdateChart(double currentValue)
        {
            try
            {
                ((SettingsControl)SettingsControl).ctrlScanningChart.Update();
                if (((SettingsControl)SettingsControl).ctrlScanningChart.Series.Count == 0) return;

                LineChartSerie serie = ((SettingsControl)SettingsControl).ctrlScanningChart.Series.First();

                // Starting from double.MinValue makes any data point replace it.
                double max = double.MinValue;
                foreach (var item in serie.Data)
                {
                    max = Math.Max(max, item.Y);
                }

                ((SettingsControl)SettingsControl).ctrlScanningChartMax.Text = max.ToString();
                ((SettingsControl)SettingsControl).ctrlScanningChartCurrent.Text = currentValue.ToString();
            }
            catch (Exception ex)
            {
                //one time skip because the first time, control is not ready
            }
        }
        #endregion



        #endregion



        /// <summary>
        /// Registers the parameters the framework may query, with their labels and default values.
        /// The exposure time defaults to 0, which ReadValue treats as "do not send".
        /// </summary>
        public override void SetDefaultParameters()
        {

            AddParameter(eParameters.PropertyXPixelSize, "Pixel-Size in µm", (double)1);
            AddParameter(eParameters.PropertyYPixelSize, "Pixel-Size in µm", (double)1);
            AddParameter(eParameters.ExposureTimeMilliseconds, "Exposure Time in Milliseconds", (double)0);

            AddParameter(eParameters.ExposureNoOfFrames, "No Of Frames", 1);
            AddParameter(eParameters.ExposureNoOfFramesDelayTimeDisplay, "Time from one to the other frame", (double)0);
            AddParameter(eParameters.ExposureNoOfFramesDelayTimeDisplayUnit, "Time Unit for delay", "msec");
            AddParameter(eParameters.ExposureNoOfFramesDelayTimeMilliSeconds, "Time from one to the other frame in Milliseconds", (double)1);

            AddParameter(eParameters.ExposureNoOfAccumulations, "No Of Accumulations", 1);
            AddParameter(eParameters.ExposureAccumulationInBackground, "Accumulations in Background", false);
            AddParameter(eParameters.ExposureRegionOfInterests, "Region of Interests", new List<RegionDefinition>());

            //not stored in Settings atm
            AddParameter(eParameters.SpectraHubHighVoltage, "High Voltage", 400);
            AddParameter(eParameters.SpectraHubUseHighVoltage, "Use High Voltage", false);

        }

        /// <summary>
        /// Stores the value through the base class, and marks an exposure-time change so that the
        /// next ReadValue sends the new integration time to the device.
        /// </summary>
        public override bool SaveParameterValue(eParameters param, object value)
        {
            var okSaving = base.SaveParameterValue(param, value);

            switch (param)
            {
                case eParameters.ExposureTimeMilliseconds:
                    paramIsChanged = true;
                    break;
            }

            return okSaving;
        }

        #region Get or set settings from string
        /// <summary>
        /// Serializes Settings to an XML string and returns an empty string if serialization fails.
        /// </summary>
        public override string GetSettingsString()
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(DetectorSettings));
                TextWriter textWriter = new StringWriter();
                serializer.Serialize(textWriter, Settings);
                textWriter.Close();
                return textWriter.ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// An empty string is accepted as nothing to apply. Parsed settings replace the current
        /// ones only when their serial number matches. A mismatch still returns true, and only a
        /// parse failure returns false.
        /// </summary>
        public override bool SetSettingsFromString(string settings)
        {
            if (String.IsNullOrEmpty(settings)) return true;

            try 
            {
                XmlSerializer zeroDeserializer = new XmlSerializer(typeof(DetectorSettings));
                TextReader zeroReader = new StringReader(settings);
                DetectorSettings zeroObject = (DetectorSettings)zeroDeserializer.Deserialize(zeroReader);
                zeroReader.Close();

                if (Settings.Serialnumber == zeroObject.Serialnumber)
                {
                    Settings = zeroObject;
                }
                return true;
            }
            catch 
            { 
                return false;
            }
        }
        #endregion


        /// <summary>
        /// Stores the value through the base class first, then mirrors scan settings into the
        /// settings control and sends high-voltage changes to the device at once. It returns false
        /// when there is no settings control, although the value was already stored, and when a
        /// cast or call throws.
        /// </summary>
        public override bool SetParameterValue(eParameters param, object value, bool addToChangedParameters = true)
        {
            try
            {
                base.SetParameterValue(param, value, addToChangedParameters);

                if (SettingsControl == null) return false;

                switch (param)
                {
                    case eParameters.ScanningMode:
                           ((SettingsControl)SettingsControl).ctrlAcquisitionMode.SelectedIndex = (eScanningMode)value == eScanningMode.Single ? 0 : 1;
                        break;
                    case eParameters.ScanningModeFrom:
                        ((SettingsControl)SettingsControl).ctrlExperimentWavelengthFrom.Value = (double)value;
                        break;
                    case eParameters.ScanningModeTo:
                        ((SettingsControl)SettingsControl).ctrlExperimentWavelengthTo.Value = (double)value;
                        break;
                    case eParameters.ScanningModeStep:
                        ((SettingsControl)SettingsControl).ctrlWavelengthStep.Value = (double)value;
                        break;
                    case eParameters.SpectraHubHighVoltage:
                        // The value must be a boxed int and the use-high-voltage value a bool, or
                        // the cast throws and the method returns false.
                        SetHighVoltage((int)value);
                        break;
                    case eParameters.SpectraHubUseHighVoltage:
                        EnableHighVoltage((bool)value);
                        break;
                    default:
                        break;
                }
            }
            catch
            {
                return false;
            }

            return true;
        }


        /// <summary>
        /// Describes the detector and its main settings as a named group for the document. Trigger
        /// mode and high voltage appear only when enabled.
        /// </summary>
        public override Group GetSerializableInfo()
        {
            Group detectorGroup = new Group("Detector", true);

            detectorGroup.AddItem("Name", Name, true);
            detectorGroup.AddItem("Serialnumber", SerialNumber, true);

            detectorGroup.AddItem("Input_Signal", Settings.InputSignalString, true);
            detectorGroup.AddItem("Polarity", Settings.PolarityString, true);
            detectorGroup.AddItem("Range", Settings.RangeString, true);
            detectorGroup.AddItem("Integration_Time", Settings.IntegrationTime.ToString(), true);
            if (Settings.TriggerMode)
            {
                detectorGroup.AddItem("Trigger_Mode", "Yes", true);
            }

            if (Settings.UseHighVoltage)
            {
                // A High_Voltage subgroup is created, and the Use_High_Voltage and Voltage entries
                // are added through detectorGroup.
                Group top = detectorGroup.AddGroup("High_Voltage", true);
                detectorGroup.AddItem("Use_High_Voltage", "Yes", true);
                detectorGroup.AddItem("Voltage", Settings.Voltage.ToString(), true);
            }

            return detectorGroup;
        }

    }
}
