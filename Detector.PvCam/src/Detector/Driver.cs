/*
 * A plug-in driver that connects the host application to cameras reached through the PvCam32
 * library, and holds the serializable settings kept for each camera. Open initializes the library
 * once, loads the driver settings and builds the detector list. GetAvailableDetectors rebuilds
 * that list from the library's camera names and copies stored configuration from same-named
 * entries in the application's hardware list. SearchDetectors closes open detectors, finds and
 * runs rsconfig.exe, and waits for it to write an ini file. It then rebuilds the list and reads
 * out and saves the properties of each detector that opens.
 */
using System;
using PeldaRa;
using PeldaRa.Library;
using PeldaRa.Hardware;
using Microsoft.Win32;
using PeldaRa.Hardware.Detector;
using System.ComponentModel;
using System.IO;
using File = System.IO.File;
using PeldaRa.Library.Tools;
using System.Windows;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Controls.Editors;
using System.Threading;
using System.Diagnostics;

namespace Detector
{
    public class Driver : DetectorDriverBase
    {
        UnmanagedMemory memory = new UnmanagedMemory();
        /// <summary>
        /// Set only after a successful Init, so Open runs the library start-up, settings load and
        /// enumeration once, until Close clears it.
        /// </summary>
        private bool isOpen = false;

        public Driver() : base()
        {
            PeldaRa.Library.Global.SendTextToSplashWindow("Init 'PvCam32' Driver");
        }

        public override string DriverName
        {
            get { return "PvCam32 Driver"; }
        }

        public override string Description
        {
            get { return "Driver for Princeton Instruments Cameras"; }
        }

        public override bool Open()
        {
            // A second Open call returns true at once, without re-initializing the library or
            // rebuilding the detector list.
            if (isOpen) return true;
            // If Init fails, isOpen stays false, so a later Open call tries Init again.
            if (PvCam32.Init())
            {
                Global.LoadSettings();
                GetAvailableDetectors();
                isOpen = true;
                return true;
            }
            return false;
        }

        public override bool Close()
        {
            // Cleared before UnInit and whatever UnInit returns, so the next Open always calls
            // Init again.
            isOpen = false;
            return PvCam32.UnInit();
        }

        public override void GetAvailableDetectors()
        {
            int i = 0;
            int j = 0;
            try
            {
                // A failure while closing the old detectors is swallowed, so the list is still
                // cleared and rebuilt.
                foreach (Detector detector in Detectors) detector.Close();
            }
            catch { }
            Detectors.Clear();
            // A count of zero or less takes the demo branch, which adds a single placeholder
            // detector.
            j = PvCam32.CamGetTotal();
            if (j > 0)
            {
                for (i = 0; i < j; i++)
                {
                    string sname = PvCam32.CamGetName(i);
                    // Cameras whose name comes back null are skipped, so the list can hold fewer
                    // entries than the reported count.
                    if (sname != null)
                    {
                        DetectorBase idet = null;
                        // Looks up a stored detector by exact Name, and the first match wins.
                        // Copying its GUID, usage, startup flag and display name lets saved
                        // configuration survive each re-enumeration.
                        foreach (DetectorBase deti in Application.Hardware.Detectors)
                        {
                            if (deti.Name == sname)
                            {
                                idet = deti;
                                break;
                            }
                        }
                        // DisplayName starts as the camera name and is replaced by the stored one
                        // when a match is found.
                        Detector det = new Detector() { Name = sname, DisplayName = sname, Parent = this };
                        if (idet != null)
                        {
                            det.GUID = idet.GUID;
                            det.DriverName = idet.DriverName;
                            det.SerialNumber = idet.SerialNumber;
                            det.DetectorType = idet.DetectorType;
                            det.Size = idet.Size;
                            det.OpenAtStartup = idet.OpenAtStartup;
                            det.Usage = idet.Usage;
                            det.DisplayName = idet.DisplayName;
                        }
                        Detectors.Add(det);
                    }
                }
            }
            else
            {
                // With no cameras reported, one entry named "PvCam Demo" is added, matched to
                // stored configuration the same way as real cameras.
                string sName = "PvCam Demo";
                DetectorBase idet = null;
                foreach (var deti in Application.Hardware.Detectors)
                {
                    if (deti.Name == sName)
                    {
                        idet = deti;
                        break;
                    }
                }
                Detector det = new Detector() { Name = sName, DisplayName = sName, Parent = this };
                if (idet != null)
                {
                    det.GUID = idet.GUID;
                    det.DriverName = idet.DriverName;
                    det.SerialNumber = idet.SerialNumber;
                    det.DetectorType = idet.DetectorType;
                    det.Size = idet.Size;
                    det.OpenAtStartup = idet.OpenAtStartup;
                    det.Usage = idet.Usage;
                    det.DisplayName = idet.DisplayName;
                    det.isDemoCamera = true;
                }
                Detectors.Add(det);
            }
        }

        public override void SearchDetectors()
        {
            // Open detectors are closed before rsconfig runs.
            foreach (Detector detector in Detectors)
            {
                if (detector.IsOpen)
                    detector.Close();
            }
            string path = Global.Settings.RsConfigPath;
            // A stored path is replaced by the default install location when the file is missing
            // or the path lacks "Princeton".
            if (!File.Exists(path) || !path.Contains("Princeton")) Global.Settings.RsConfigPath = @"C:\Program Files\Princeton Instruments\rsconfig.exe";
            if (!File.Exists(Global.Settings.RsConfigPath))
            {
                // If the default location has no file either, the Windows Installer user-data
                // registry tree is searched for rsconfig.exe.
                Global.Settings.RsConfigPath = base.SearchRegistryKey(Registry.LocalMachine.OpenSubKey(@"software\microsoft\windows\currentversion\installer\userdata", false), "rsconfig.exe");
            }
            // An empty path means no search found the tool, so the error box is shown. A non-empty
            // path whose file does not exist does nothing and shows no message.
            if (Global.Settings.RsConfigPath != "")
            {
                // The resolved path is saved before the tool is launched, so it persists even if
                // the later steps fail.
                Global.SaveSettings();
                if (File.Exists(Global.Settings.RsConfigPath))
                {
                    // The old ini file is deleted first, so the wait loop below only ends once a
                    // new file has been written.
                    if (File.Exists(@"c:\windows\pcvam.ini"))
                    {
                        File.Delete(@"c:\windows\pcvam.ini");
                    }
                    // WaitForInputIdle blocks until the started process's message loop is idle,
                    // before the polling begins.
                    Process p = Process.Start(Global.Settings.RsConfigPath);
                    p.WaitForInputIdle();
                    // Polls every 10 ms for up to one minute. On timeout the code carries on as if
                    // the file had appeared.
                    DateTime dtimeWait = DateTime.Now.AddMinutes(1);
                    while (File.Exists(@"c:\windows\pcvam.ini") == false)
                    {
                        Thread.Sleep(10);
                        if (DateTime.Now >= dtimeWait)
                        {
                            break;
                        }
                    }
                    try
                    {
                        // CloseMainWindow only sends a close request to the tool's window.
                        // Exceptions, for instance from a process that has already exited, are
                        // ignored.
                        p.CloseMainWindow();
                    }
                    catch (Exception)
                    {
                    }
                    // The list is rebuilt after rsconfig has run. Only detectors whose
                    // OpenFromDriver returns true have their properties read out and saved.
                    GetAvailableDetectors();
                    foreach (Detector d in Detectors)
                    {
                        if (d.OpenFromDriver())
                        {
                            d.ReadoutProperties();
                            d.SaveSettings();
                        }
                    }
                }
            }
            else
            {
                MessageBox.Show("The application RsConfig couldn't be found. Please install PvCam correctly!", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }
    }

    #region Detector Settings

    public class Registration : PlugInBaseRegister
    {
        /// <summary>
        /// Hands a new Driver instance to the plug-in system. The Driver constructor reports to the
        /// splash window.
        /// </summary>
        public void main()
        {
            RegisterDriverDetectorPlugIn(new Driver());
        }
    }

    /// <summary>
    /// The root settings object for one detector, made of one object per section, each created with
    /// its defaults.
    /// </summary>
    [Serializable]
    public class DetectorSettings : SettingsBase
    {
        public String Serialnumber;
        public SettingsGeneral General = new SettingsGeneral();
        public SettingsTiming Timing = new SettingsTiming();
        public SettingsADC ADC = new SettingsADC();
        public SettingsShutter Shutter = new SettingsShutter();
        public SettingsImage Image = new SettingsImage();
        public SettingsProperties Properties = new SettingsProperties();
        public SettingsROI ROI = new SettingsROI();
        public SettingsCustomTiming CustomTiming = new SettingsCustomTiming();

        /// <summary>
        /// True only for a non-null array with at least one element; an empty array counts as
        /// invalid.
        /// </summary>
        public bool IsArrayValid(Array a)
        {
            if (a == null || a.Length < 1) return false;
            return true;
        }
    }

    [Serializable]
    public class SettingsGeneral
    {
        public double ExposureTime = 0;
        public TimeUnit ExposureTimeUnit = TimeUnit.millisecond;
        public int NumberOfAccumulations = 1;
        public bool AccumulationsInBackground = false;
        public bool AccumulationsCalcAverage = false;
        public int NumberOfFrames = 1;
        public double NumberOfFramesDelay = 0;
        public TimeUnit NumberOfFramesDelayUnit = TimeUnit.millisecond;
        public double TemperatureSetPoint = 0;
        public double TemperatureLastValue = 0;
        public bool IsCoolingFanEnabled = true;
        public bool UseSafeMode = false;
    }

    [Serializable]
    public class SettingsTiming
    {
        /// <summary>
        /// The index fields start at -1, which is no array position, while count fields such as
        /// ClearCounts start at 1.
        /// </summary>
        public int TriggerSourceIndex = -1;
        public int TriggerResponseIndex = -1;
        public int TriggerDeterminationIndex = -1;
        public int ClearCounts = 1;
        public bool CleanUntilTrigger = true;
        public bool ClearBeforeExposure = false;
    }

    [Serializable]
    public class SettingsADC
    {
        public int AdcIndex = -1;
        public int SpeedIndex = -1;
        public int GainIndex = -1;
        public int EMGain = 0;
        public bool UseBiasStabilization = true;
    }

    [Serializable]
    public class SettingsShutter
    {
        public int ModeIndex = -1;
    }

    [Serializable]
    public class SettingsImage
    {
        public bool Rotate = false;
        public bool FlipHorizontal = false;
        public bool FlipVertical = false;
    }

    [Serializable]
    public class SettingsProperties
    {
        public String Serialnumber;
        public Chip ChipInfo = new Chip();
        /// <summary>
        /// Stays null until filled, so callers must check it before enumerating.
        /// </summary>
        public PvCam32.eParameters[] AvailableParameters = null;
        public General General = new General();
        public Trigger Trigger = new Trigger();
        public Adc ADC = new Adc();
        public Shutter Shutter = new Shutter();
    }

    [Serializable]
    public class SettingsROI
    {
        public bool UseFullChip = true;
        public eAcquisitionMode AcquisitionMode = eAcquisitionMode.Snap;
        public bool UseSoftwareBinning = false;
        /// <summary>
        /// ROIs starts null, and UseFullChip is true by default.
        /// </summary>
        public RegionDefinition[] ROIs = null;
    }

    [Serializable]
    public class SettingsCustomTiming
    {
        public bool CorrectFirstPixel = false;
        public bool IsAvailable = false;
        public bool IsEnabled = false;
        public int ShiftTimeHorizontal = 0;
        public int ShiftTimeHorizontalMin = 0;
        public int ShiftTimeHorizontalMax = 0;
        public int ShiftTimeHorizontalIncrement = 0;
        public int ShiftTimeHorizontalDefault = 0;
        public bool IsVerticalShiftIndexAvailable = false;
        public int VerticalShiftIndex = 0;
        public int VerticalShiftIndexDefault = 1;
        public int VerticalShiftIndexMin = 0;
        public int VerticalShiftIndexMax = 0;
        public int ShiftTimeVertical = 0;
        public int ShiftTimeVerticalMin = 0;
        public int ShiftTimeVerticalMax = 0;
        public int ShiftTimeVerticalIncrement = 0;
        public int ShiftTimeVerticalDefault = 0;
    }

    #endregion

    #region SettingsProperties substructures

    [Serializable]
    public class General
    {
        public Range ExposureTimeRange = new Range();
    }

    [Serializable]
    public class Chip
    {
        /// <summary>
        /// System.Windows.Size stores double width and height, and both sizes start at 0 by 0.
        /// </summary>
        public System.Windows.Size Size = new System.Windows.Size();
        public System.Windows.Size PixelSize = new System.Windows.Size();
        public string Name = "";
    }

    [Serializable]
    public class EnumerationString
    {
        public string Name = "";
        public int Value = 0;

        /// <summary>
        /// Applies the same rule as DetectorSettings.IsArrayValid: null or empty is invalid.
        /// </summary>
        static public bool IsValidArray(EnumerationString[] es)
        {
            if (es == null || es.Length < 1) return false;
            return true;
        }
    }

    [Serializable]
    public class Adc
    {
        public EnumerationString[] Gains;
        /// <summary>
        /// Each Mode carries its own Speeds array, in addition to the Speeds array held directly on
        /// Adc.
        /// </summary>
        public Mode[] Modes = null;
        public int[] BitDepth;
        public Range EMGainRange = new Range();
        public Speed[] Speeds;
    }

    [Serializable]
    public class Mode
    {
        public string Name;
        public int Index;
        public Speed[] Speeds;
    }

    [Serializable]
    public class Speed
    {
        public int PixelTime;
        public int BitDepth;
        public int GainIndex;
        public int GainMax;
        public int EMGain;
        public int EMGainMax;
        public string ReadoutRate;

        public String GetText(double Value)
        {
            return "";
        }
    }

    [Serializable]
    public class Trigger
    {
        public EnumerationString[] Source;
        public EnumerationString[] Response;
        public EnumerationString[] Determination;
    }

    [Serializable]
    public class Shutter
    {
        public EnumerationString[] Modes;

        /// <summary>Shutter open modes (PARAM_SHTR_OPEN_MODE values) the settings control looks for.</summary>
        public enum Mode { Closed = PvCam32.ENUM_SHTR_OPEN_MODE.OPEN_NEVER, Flash = PvCam32.ENUM_SHTR_OPEN_MODE.OPEN_PRE_EXPOSURE }
    }

    /// <summary>Exposure modes (PARAM_EXPOSURE_MODE values) the trigger settings look for.</summary>
    public static class Timing
    {
        /// <summary>
        /// Each member takes its value from the matching PvCam32 exposure-mode constant, so values
        /// can move between the library parameter and this enum.
        /// </summary>
        public enum ExposureMode { Timed = PvCam32.ENUM_EXPOSURE_MODE.TIMED_MODE, TriggerFirst = PvCam32.ENUM_EXPOSURE_MODE.TRIGGER_FIRST_MODE }
    }

    [Serializable]
    public class Range
    {
        /// <summary>
        /// An unfilled Range runs from 0 to 0 with an Increment of 1.
        /// </summary>
        public double Minimum = 0;
        public double Maximum = 0;
        public double Increment = 1;
    }

    #endregion
}
