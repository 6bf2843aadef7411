/*
 * Drives SPC photon-counting cards through the SPCM library and, when it loads, the DCC controller
 * library. Driver.Open initialises SPCM and tries DCC. GetAvailableDetectors then opens a Detector
 * for each initialised module and restores that card's identity from the host's saved hardware
 * list. Each Detector loads its settings file on Open and writes the settings to the card in
 * SetupAcquisition. AcquireFrames runs one measurement and returns the histogram as a single-row
 * frame.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;

using PeldaRa.Document;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library.PlugInSystem;

using DetectorZenvaLia.Controls;
using DetectorZenvaLia.Settings;

namespace DetectorZenvaLia
{
    /// <summary>
    /// One SPC card (with the DCC detector controller of the same module number, when present):
    /// measures one decay histogram per frame, exposure = collection time.
    /// </summary>
    public class Detector : DetectorBase
    {
        /// <summary>ADC resolution in bit for each entry of the resolution combo.</summary>
        public static readonly short[] AdcResolutions = { 12, 10, 8, 6 };

        /// <summary>
        /// LoadSettings replaces this object rather than filling it, so anything holding the old
        /// instance must read the field again, as the settings panel does by rerunning Init after
        /// an import.
        /// </summary>
        public DetectorSettings Settings = new DetectorSettings();
        /// <summary>
        /// Module number of the card, used for both the SPCM and the DCC calls; the driver sets it
        /// before Open.
        /// </summary>
        internal short deviceIndex = 0;
        /// <summary>
        /// True only while AcquireFrames runs; the settings panel skips its once-a-second rate read
        /// while it is set.
        /// </summary>
        internal bool acquisitionIsActive = false;
        private bool dccIsOpen = false;

        public Detector()
        {
            DriverName = Driver.Name;
            DetectorType = eDetectorType.TimeCorrelatedSinglePhotonCounting;
            SettingsControl = new SettingsControl();
        }

        public override SettingsBase SettingsBase { get { return Settings; } }

        /// <summary>Number of time channels of the histogram, from the ADC resolution.</summary>
        public int HistogramLength
        {
            // The index is clamped to 0 through 3, so any setting gives a length. For example,
            // index 1 is 10 bit, and 1 << 10 gives 1024 channels, while index 7 falls back to 6
            // bit, giving 64 channels.
            get { return 1 << AdcResolutions[Math.Max(0, Math.Min(Settings.SPC.ADC_ResolutionIndex, AdcResolutions.Length - 1))]; }
        }

        private string SettingsFile
        {
            // Each card gets its own file, named after the card: the module type, " #", the module
            // number and ".zenvalia". With no settings path the name is relative.
            get { return Path.Combine(PeldaRa.Library.Global.SettingsCamerasPath ?? "", Name + ".zenvalia"); }
        }

        public override bool Open()
        {
            if (SPCM.get_init_status(deviceIndex) != SPCM.INIT_SPC_OK)
                return false;

            SPCM.SPC_EEP_Data eep = new SPCM.SPC_EEP_Data();
            // Type and serial number are only read when the EEPROM call returns 0; otherwise the
            // name is built from whatever Type already held.
            if (SPCM.get_eeprom_data(deviceIndex, ref eep) == 0)
            {
                Type = (eep.module_type ?? "").Trim();
                SerialNumber = (eep.serial_no ?? "").Trim();
            }
            Name = Type + " #" + deviceIndex;
            // Loading must follow the naming, because the file name depends on Name; when
            // LoadFromFile returns null, the current settings are kept.
            LoadSettings();

            try
            {
                short status = 0;
                // Both the call result and the reported status must be OK before the DCC is used
                // later.
                dccIsOpen = DCC.get_init_status(deviceIndex, ref status) == DCC.OK && status == DCC.INIT_DCC_OK;
            }
            catch (Exception)
            {
                dccIsOpen = false;   // no DCC library
            }

            // Computed after loading, so the row length reflects the stored ADC resolution.
            Size = new Size(HistogramLength, 1);
            if (Parameters.Count == 0)
                SetDefaultParameters();
            IsOpen = true;
            return true;
        }

        public override bool Close()
        {
            SaveSettings();
            IsOpen = false;
            return true;
        }

        public override bool LoadSettings()
        {
            return LoadSettings(SettingsFile);
        }

        public override void SaveSettings()
        {
            SaveSettings(SettingsFile);
        }

        public bool LoadSettings(string filename)
        {
            DetectorSettings settings = DetectorSettings.LoadFromFile(filename);
            if (settings == null)
                return false;
            Settings = settings;
            return true;
        }

        public bool SaveSettings(string filename)
        {
            return Settings.SaveToFile(filename);
        }

        /// <summary>Sends the settings to the SPC module and the DCC; the frame is one histogram row.</summary>
        public override bool SetupAcquisition()
        {
            if (!IsOpen)
                return false;

            int length = HistogramLength;
            Size = new Size(length, 1);
            SetParameterValue(eParameters.ExposureTimeMilliseconds, Settings.General.ExposureTimeMilliseconds);
            // One region covering channels 0 to length-1 of the single row.
            SetParameterValue(eParameters.ExposureRegionOfInterests, new List<RegionDefinition> { new RegionDefinition(0, (ushort)(length - 1), 1, 0, 0, 1) });

            // time axis: the TAC range divided by the TAC gain, in ns
            Calibration.UseDetector_xCalibration = true;
            Calibration.xCalibrationRangeFrom = 0;
            // For example, a TAC range of 50 with gain 5 gives a 10 ns axis; Max keeps a gain of 0
            // from dividing by zero.
            Calibration.xCalibrationRangeTo = Settings.SPC.TAC_Range / Math.Max(1, Settings.SPC.TAC_Gain);
            Calibration.xCalibrationLabel = "ns";

            // DCC results are not checked; only the SPC result decides the return value.
            WriteDccParameters();
            return HandleError(WriteSpcParameters(), "Setup");
        }

        /// <summary>Clears the histogram memory, measures for the collection time and reads the histogram.</summary>
        public override List<Frame> AcquireFrames()
        {
            if (!IsOpen)
                return null;

            // Marks the card busy for the settings panel; the finally block clears the flag on
            // every exit path, including the early returns.
            acquisitionIsActive = true;
            try
            {
                int length = HistogramLength;
                // Short-circuit order: memory is cleared and page 0 is chosen before the start,
                // and any failing step stops the chain and returns null.
                if (!HandleError(SPCM.fill_memory(deviceIndex, 0, 0, 0), "Clear memory")
                    || !HandleError(SPCM.set_page(deviceIndex, 0), "Set page")
                    || !HandleError(SPCM.start_measurement(deviceIndex), "Start"))
                    return null;

                // The measurement ends after the collection time or when Abort stops it.
                short state = SPCM.SPC_ARMED;
                // Starting from the armed value forces at least one status poll; the state is then
                // read every 10 ms until the armed bit clears, and a failing read abandons the
                // frame.
                while ((state & SPCM.SPC_ARMED) != 0)
                {
                    System.Threading.Thread.Sleep(10);
                    if (!HandleError(SPCM.test_state(deviceIndex, ref state), "Status"))
                        return null;
                }

                ushort[] data = new ushort[length];
                // The last point index is length-1, which matches the buffer size.
                if (!HandleError(SPCM.read_data_block(deviceIndex, 0, 0, 1, 0, (short)(length - 1), ref data), "Read"))
                    return null;

                Frame frame = new Frame(length, 1);
                for (int i = 0; i < length; i++)
                    frame.Data[i] = data[i];
                return new List<Frame> { frame };
            }
            finally
            {
                acquisitionIsActive = false;
            }
        }

        public override void Abort()
        {
            base.Abort();
            // base.Abort runs first; the stop command is only sent to an opened card.
            if (IsOpen)
                SPCM.stop_measurement(deviceIndex);
        }

        /// <summary>Switches the DCC outputs (detector supply) on or off.</summary>
        public void DCC_setOutput(bool enable)
        {
            if (dccIsOpen)
                HandleError(DCC.enable_outputs(deviceIndex, (short)(enable ? 1 : 0)), "DCC outputs");
        }

        private short WriteSpcParameters()
        {
            SPCM.SPCdata data = new SPCM.SPCdata();
            // Reading the current parameters first keeps every field not set below at the card's
            // own value.
            short ret = SPCM.get_parameters(deviceIndex, ref data);
            if (ret < 0)
                return ret;

            SPC_Settings spc = Settings.SPC;
            data.cfd_limit_low = (float)spc.CFD_LimitLow;
            data.cfd_limit_high = (float)spc.CFD_LimitHigh;
            data.cfd_zc_level = (float)spc.CFD_ZCLevel;
            data.cfd_holdoff = (float)spc.CFD_Hold;
            data.tac_range = (float)spc.TAC_Range;
            data.tac_gain = (short)spc.TAC_Gain;
            data.tac_offset = (float)spc.TAC_Offset;
            data.tac_limit_low = (float)spc.TAC_LimitLow;
            data.tac_limit_high = (float)spc.TAC_LimitHigh;
            // Same clamp as HistogramLength, so the card's resolution and the frame size agree.
            data.adc_resolution = AdcResolutions[Math.Max(0, Math.Min(spc.ADC_ResolutionIndex, AdcResolutions.Length - 1))];
            data.dither_range = (short)Math.Max(0, spc.ADC_DitherRangeIndex);
            data.count_incr = (short)spc.ADC_CountIncrement;
            data.sync_zc_level = (float)spc.SYNC_ZCLevel;
            data.sync_freq_div = (short)spc.SYNC_FreqDivider;
            data.sync_threshold = (float)spc.SYNC_Threshold;
            data.trigger = (ushort)spc.TriggerMode;
            // Exposure in milliseconds becomes seconds, so 500 ms gives 0.5; with stop_on_time set
            // to 1, the card stops after that time.
            data.collect_time = (float)(Settings.General.ExposureTimeMilliseconds / 1000.0);
            data.stop_on_time = 1;

            ret = SPCM.set_parameters(deviceIndex, ref data);
            if (ret < 0)
                return ret;

            SPCM.SPCMemConfig memory = new SPCM.SPCMemConfig();
            // Memory is configured for the resolution just written, and that call's result is the
            // method's result.
            return SPCM.configure_memory(deviceIndex, data.adc_resolution, 0, ref memory);
        }

        private void WriteDccParameters()
        {
            if (!dccIsOpen)
                return;
            DCC_Settings dcc = Settings.DCC;
            DCC.set_parameter(deviceIndex, (short)DCC.DCC_PARAMETERS.C3_COOLING, 1, dcc.CoolingEnabled ? 1 : 0);
            DCC.set_parameter(deviceIndex, (short)DCC.DCC_PARAMETERS.C3_COOLVOLT, 1, (float)dcc.CoolingVoltage);
            DCC.set_parameter(deviceIndex, (short)DCC.DCC_PARAMETERS.C3_COOLCURR, 1, (float)dcc.CoolingAmpere);
            DCC.set_parameter(deviceIndex, (short)DCC.DCC_PARAMETERS.C3_GAIN_HV, 1, (float)dcc.Connector3Gain);
        }

        /// <summary>False, with the driver's text as error message, for a negative result.</summary>
        private bool HandleError(short result, string action)
        {
            if (result >= 0)
                return true;
            // The code is kept in ErrorCode, and the message starts with the failed step, for
            // example "Start: " followed by the driver's text.
            ErrorCode = result;
            AddErrorMessage(action + ": " + SPCM.get_error_string(result));
            return false;
        }
    }

    /// <summary>Initialises the SPC library (and the DCC library, if present) and lists the cards.</summary>
    public class Driver : DetectorDriverBase
    {
        public const string Name = "ZenvaLia SPC Driver";

        public Driver()
        {
            PeldaRa.Library.Global.SendTextToSplashWindow("Init 'ZenvaLia SPC' Driver");
        }

        public override string DriverName { get { return Name; } }
        public override string Description { get { return "Time-correlated single photon counting cards"; } }

        /// <summary>The ini files sit in the plug-in settings folder.</summary>
        private static string IniFile(string name)
        {
            return Path.Combine(PeldaRa.Library.Global.SettingsPluginsPath ?? "", name);
        }

        public override bool Open()
        {
            try
            {
                // A negative init result or a missing SPC library leaves the driver closed.
                if (SPCM.init(IniFile("spcm.ini")) < 0)
                    return false;
            }
            catch (Exception)
            {
                return false;   // no SPC library
            }
            try
            {
                // DCC initialisation is optional: any failure is ignored, and Detector.Open later
                // decides for each card whether the DCC is usable.
                DCC.init(IniFile("dcc100.ini"));
            }
            catch (Exception)
            {
            }
            SearchDetectors();
            IsOpen = true;
            return true;
        }

        public override bool Close()
        {
            foreach (DetectorBase detector in Detectors)
                detector.Close();
            SPCM.close();
            IsOpen = false;
            return true;
        }

        public override void GetAvailableDetectors()
        {
            // A rescan closes and drops the previous detectors, which saves their settings, before
            // probing every module number.
            foreach (DetectorBase detector in Detectors)
                detector.Close();
            Detectors.Clear();
            for (short module = 0; module < SPCM.MAX_NO_OF_SPC; module++)
            {
                if (SPCM.get_init_status(module) != SPCM.INIT_SPC_OK)
                    continue;
                Detector detector = new Detector() { Parent = this, deviceIndex = module };
                // A card that fails to open is left out of the list.
                if (!detector.Open())
                    continue;
                detector.DisplayName = detector.Name;

                // A card the hardware file knows by name keeps its identity and the user's settings.
                foreach (DetectorBase saved in Application.Hardware.Detectors)
                {
                    // Matching is by name, meaning module type and number, so a card that shows up
                    // under another module number counts as new.
                    if (saved.Name == detector.Name)
                    {
                        detector.GUID = saved.GUID;
                        detector.DisplayName = saved.DisplayName;
                        detector.Usage = saved.Usage;
                        // The saved Size overrides the one Open computed; SetupAcquisition sets it
                        // again from the histogram length.
                        detector.Size = saved.Size;
                        break;
                    }
                }
                Detectors.Add(detector);
            }
        }

        public override void SearchDetectors()
        {
            GetAvailableDetectors();
        }
    }

    public class Registration : PlugInBaseRegister
    {
        public void main()
        {
            RegisterDriverDetectorPlugIn(new Driver());
        }
    }
}
