using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

using PeldaRa.Hardware.ArduinoHardware;
using PeldaRa.Hardware.Detector;
using PeldaRa.Hardware.Spectrometer;
using PeldaRa.Library.Classes.Enumerations;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.Tools;

namespace PeldaRa.Hardware.Setup
{
    /// <summary>
    /// One measurement setup: the light path (Objects, from the light source to the detector),
    /// the spectrometer stages on it, the offsets and calibration points, and the values an
    /// acquisition needs (laser, detector, center wavelength). Setups live in the ".setups" file
    /// (SetupFile) and in the "Setup" element of document files.
    /// </summary>
    public class Setup
    {
        #region Stored values
        public string Name = "";
        public string DetectorName = "";
        /// <summary>Name of the light source, e.g. "Laser (532)".</summary>
        public string LightSource = "";
        public double LaserWavelength = 0;
        public ModeEnum Mode = ModeEnum.Stage_1;
        public ModeEnum ExcitationMode = ModeEnum.Stage_1;
        public MethodEnum Method = MethodEnum.CCD;
        public bool UseCustomSettings = false;
        public bool IsVisibleForUser = true;
        public bool UseSubtractiveStageSeparate = false;
        public bool UseSpecSpecial = false;

        public double Wavelength = 0;
        public double WavelengthSubtractiveStage = 0;
        public double WavelengthExitation = 0;
        /// <summary>Center wavelength the info values (dispersion, coverage, ...) are calculated for.</summary>
        public double WavelengthCalculation = 0;

        public string CalibrationID = "";
        public string CalibrationSettingsString = "";

        public List<Object> Objects = new List<Object>();
        public List<Offset> Offsets = new List<Offset>();
        public List<Calibration> Calibrations = new List<Calibration>();
        public List<OnlineCorrectionBase> UsedOnlineCorrections = new List<OnlineCorrectionBase>();
        #endregion

        private List<Stage> stages = new List<Stage>();
        private bool stagesFromObjects = false;

        /// <summary>Stages built from the "SpectrometerObject" entries of Objects (see Update); after reading a file on first use.</summary>
        public List<Stage> Stages
        {
            get { if (stagesFromObjects) Update(); return stages; }
            set { stages = value; stagesFromObjects = false; }
        }
        /// <summary>Set when the setup changed; the next SetSetup or SetWavelength applies it to the hardware again.</summary>
        public bool SetupShouldReset = true;

        public override string ToString()
        {
            return Name;
        }

        #region Lookups
        public static Setup ByName(string name)
        {
            if (PeldaRa.Library.Global.SetupFile == null) return null;
            return PeldaRa.Library.Global.SetupFile.ByName(name);
        }

        /// <summary>The detector named in the setup, as the hardware (or its driver) holds it.</summary>
        public DetectorBase Detector
        {
            get
            {
                if (PeldaRa.Library.Global.Hardware == null || string.IsNullOrEmpty(DetectorName)) return null;
                return PeldaRa.Library.Global.Hardware.GetDetectorByName(DetectorName);
            }
            set { DetectorName = value == null ? "" : value.Name; }
        }

        /// <summary>The registered calibration the setup uses (the first one when none is chosen), bound to this setup.</summary>
        public CalibrationBase Calibration
        {
            get
            {
                CalibrationBase calibration = PeldaRa.Library.PlugInSystem.Calibration.ByID(CalibrationID);
                if (calibration == null && PeldaRa.Library.PlugInSystem.Calibration.PlugIns.Count > 0)
                    calibration = PeldaRa.Library.PlugInSystem.Calibration.PlugIns[0];
                if (calibration != null) calibration.Setup = this;
                return calibration;
            }
            set { CalibrationID = value == null ? "" : value.ID; }
        }

        public List<Stage> UsedStages { get { return Stages.Where(s => !s.IsExcistationStage).ToList(); } }
        public List<Stage> UsedExcitationStages { get { return Stages.Where(s => s.IsExcistationStage).ToList(); } }

        public Stage GetStageByID(string hardwareID)
        {
            return Stages.FirstOrDefault(s => s.HardwareID == hardwareID);
        }

        public int GetStageNumberBySpectrometer(Spectrometer.Spectrometer spectrometer)
        {
            if (spectrometer == null) return -1;
            Stage stage = GetStageByID(spectrometer.HardwareID);
            return stage == null ? -1 : stage.StageNumber;
        }

        /// <summary>The spectrometers of the used stages, in stage order; stages without a configured spectrometer are left out.</summary>
        public List<Spectrometer.Spectrometer> GetUsedSpectrometers()
        {
            return UsedStages.Select(s => s.Spectrometer).Where(s => s != null).ToList();
        }

        /// <summary>The spectrometers of the excitation stages, in stage order.</summary>
        public List<Spectrometer.Spectrometer> GetUsedExitationSpectrometers()
        {
            return UsedExcitationStages.Select(s => s.Spectrometer).Where(s => s != null).ToList();
        }

        /// <summary>Opens the spectrometers of all stages; false when one of them is missing or does not open.</summary>
        public bool TryOpenSpecs()
        {
            bool ok = true;
            foreach (Stage stage in Stages)
                ok &= stage.Spectrometer != null && stage.Spectrometer.Open();
            return ok;
        }

        public Object GetObjectByID(string hardwareID)
        {
            return Objects.FirstOrDefault(o => o.GetValue("HardwareID") == hardwareID);
        }

        /// <summary>The motors of that type; with onlyInSetup only those on the setup's light path.</summary>
        public List<Motor> GetMotorsByType(eMotorType type, bool onlyInSetup)
        {
            List<Motor> motors = ArduinoHardware.ArduinoHardware.GetMotorsByType(type);
            if (onlyInSetup) motors = motors.Where(m => GetObjectByID(m.GetHardwareID()) != null).ToList();
            return motors;
        }

        /// <summary>The microscope when the setup's light path passes one (a configuration holds one microscope).</summary>
        public Microscope.Microscope GetUsedMicroscope()
        {
            if (PeldaRa.Library.Global.Hardware == null || !Objects.Any(o => o.GetValue("ObjectType") == "MicroscopeObject")) return null;
            return PeldaRa.Library.Global.Hardware.Microscopes.FirstOrDefault();
        }

        /// <summary>The motorized stage of the used microscope.</summary>
        public PeldaRa.Library.PlugInSystem.MotorizedStage.StageBase GetUsedMotorizedStage()
        {
            Microscope.Microscope microscope = GetUsedMicroscope();
            return microscope == null ? null : PeldaRa.Library.PlugInSystem.MotorizedStage.StageBase.GetStageFromGUID(microscope.StageID);
        }
        #endregion

        #region Offsets
        /// <summary>
        /// The offset of the stage at that wavelength, interpolated linearly between the stored
        /// offsets (sorted by wavelength) and held constant beyond them; null without offsets.
        /// </summary>
        public double? GetLinearizedOffsetValue(int stageNumber, double position)
        {
            if (stageNumber < 0) return null;
            List<Offset> offsets = Offsets.Where(o => o.StageOffsets != null && o.StageOffsets.Length > stageNumber).OrderBy(o => o.Wavelength).ToList();
            if (offsets.Count == 0) return null;
            if (position <= offsets[0].Wavelength) return offsets[0].StageOffsets[stageNumber];
            for (int i = 1; i < offsets.Count; i++)
            {
                if (position <= offsets[i].Wavelength)
                {
                    Offset a = offsets[i - 1], b = offsets[i];
                    if (b.Wavelength == a.Wavelength) return b.StageOffsets[stageNumber];
                    return a.StageOffsets[stageNumber] + (b.StageOffsets[stageNumber] - a.StageOffsets[stageNumber]) * (position - a.Wavelength) / (b.Wavelength - a.Wavelength);
                }
            }
            return offsets[offsets.Count - 1].StageOffsets[stageNumber];
        }

        /// <summary>Stores the offset of the spectrometer's stage for that wavelength (adds an entry when there is none).</summary>
        public void SetOffsetValue(Spectrometer.Spectrometer spectrometer, double wavelength, double value)
        {
            int stageNumber = GetStageNumberBySpectrometer(spectrometer);
            if (stageNumber < 0) return;
            Offset offset = Offsets.FirstOrDefault(o => o.Wavelength == wavelength);
            if (offset == null)
            {
                offset = new Offset(this) { Wavelength = wavelength };
                Offsets.Add(offset);
            }
            if (offset.StageOffsets == null || offset.StageOffsets.Length <= stageNumber)
            {
                double[] values = new double[Math.Max(3, stageNumber + 1)];
                if (offset.StageOffsets != null) offset.StageOffsets.CopyTo(values, 0);
                offset.StageOffsets = values;
            }
            offset.StageOffsets[stageNumber] = value;
        }
        #endregion

        #region Hardware
        /// <summary>Rebuilds the stages from the "SpectrometerObject" entries; stages already known keep their instance.</summary>
        public void Update()
        {
            stagesFromObjects = false;
            List<KeyValuePair<int, Stage>> numbered = new List<KeyValuePair<int, Stage>>();
            foreach (Object obj in Objects)
            {
                if (obj.GetValue("ObjectType") != "SpectrometerObject") continue;
                string id = obj.GetValue("HardwareID", "");
                Stage stage = stages.FirstOrDefault(s => s.HardwareID == id) ?? new Stage { Parent = this, HardwareID = id };
                stage.Parent = this;
                stage.ReadParameters(obj);
                Spectrometer.Spectrometer spec = stage.Spectrometer;
                if (spec != null) stage.IsExcistationStage = spec.UsedAsLightsource;
                numbered.Add(new KeyValuePair<int, Stage>(int.Parse(obj.GetValue("StageNumber", numbered.Count.ToString())), stage));
            }
            // detection stages first, each path in the order of its stage numbers
            stages = numbered.OrderBy(p => p.Value.IsExcistationStage).ThenBy(p => p.Key).Select(p => p.Value).ToList();
            SetupShouldReset = true;
        }

        /// <summary>Hands each used spectrometer its stage and the direction of the mode.</summary>
        private void BindStages()
        {
            foreach (Stage stage in Stages)
            {
                Spectrometer.Spectrometer spec = stage.Spectrometer;
                if (spec == null) continue;
                ModeEnum mode = stage.IsExcistationStage ? ExcitationMode : Mode;
                spec.Stage = stage;
                spec.IsAdditive = mode != ModeEnum.Double_Subtractive && mode != ModeEnum.Triple_Subtractive;
            }
        }

        public bool SetSetup(bool waitForReady)
        {
            return SetSetup(new SetSpectrometerArgs(), waitForReady);
        }

        /// <summary>Sets grating, mirrors and slits of every stage (as args selects) and the stage offsets' base wavelength.</summary>
        public bool SetSetup(SetSpectrometerArgs args, bool waitForReady)
        {
            BindStages();
            bool ok = true;
            foreach (Stage stage in Stages)
            {
                Spectrometer.Spectrometer spec = stage.Spectrometer;
                if (spec == null) { ok = false; continue; }
                if (waitForReady) ok &= spec.SetSpectrometerNoThread(args);
                else ok &= spec.SetSpectrometer(args.SetGrating, args.SetMirrors, args.SetSlits);
            }
            SetupShouldReset = false;
            return ok;
        }

        public bool SetMirrorsOnly()
        {
            return SetSetup(new SetSpectrometerArgs { SetGrating = false, SetMirrors = true, SetSlits = false }, true);
        }

        /// <summary>
        /// Moves the detection stages to the wavelength (the subtractive stage to its own one when
        /// it runs separately), and with setExcitation the excitation stages too.
        /// </summary>
        public bool SetWavelength(double wavelength, bool waitForReady, bool setExcitation)
        {
            if (SetupShouldReset) SetSetup(true);
            BindStages();
            Wavelength = wavelength;
            bool ok = true;
            List<Stage> used = UsedStages;
            for (int i = 0; i < used.Count; i++)
            {
                Spectrometer.Spectrometer spec = used[i].Spectrometer;
                if (spec == null) { ok = false; continue; }
                double position = (i == 1 && UseSubtractiveStageSeparate) ? WavelengthSubtractiveStage : wavelength;
                ok &= spec.SetWavelength(this, position, null, waitForReady);
            }
            if (setExcitation) ok &= SetExitationWavelength(WavelengthExitation);
            return ok;
        }

        public bool SetWavelength(Stage stage, double wavelength)
        {
            if (stage == null || stage.Spectrometer == null) return false;
            BindStages();
            return stage.Spectrometer.SetWavelength(this, wavelength, null, true);
        }

        public bool SetExitationWavelength(double wavelength)
        {
            BindStages();
            WavelengthExitation = wavelength;
            bool ok = true;
            foreach (Stage stage in UsedExcitationStages)
            {
                if (stage.Spectrometer == null) { ok = false; continue; }
                ok &= stage.Spectrometer.SetWavelength(this, wavelength, null, true);
            }
            return ok;
        }

        /// <summary>Others may move the hardware while the setup is not in use, so it is applied again on its next use.</summary>
        public void UnlockSetup()
        {
            SetupShouldReset = true;
        }
        #endregion

        #region Shutter
        /// <summary>The shutter on the setup's light path (a motor of type Shutter), or null.</summary>
        public object GetSystemShutter()
        {
            return GetMotorsByType(eMotorType.Shutter, true).FirstOrDefault();
        }

        public ShutterState GetShutterState(object shutter)
        {
            Motor motor = shutter as Motor;
            if (motor == null) return ShutterState.none;
            if (motor.parent is MultiControl) return ((MultiControl)motor.parent).IsShutterOpen ? ShutterState.open : ShutterState.closed;
            if (motor.parent is AlignmentControl) return ((AlignmentControl)motor.parent).IsShutterOpen ? ShutterState.open : ShutterState.closed;
            return ShutterState.none;
        }

        public bool SetShutter(object shutter, ShutterState state, bool waitForReady = false)
        {
            Motor motor = shutter as Motor;
            if (motor == null || state == ShutterState.none) return false;
            bool open = state == ShutterState.open;
            if (motor.parent is MultiControl) return open ? ((MultiControl)motor.parent).OpenShutter() : ((MultiControl)motor.parent).CloseShutter();
            if (motor.parent is AlignmentControl) return open ? ((AlignmentControl)motor.parent).OpenShutter() : ((AlignmentControl)motor.parent).CloseShutter();
            return false;
        }

        public eShutterMode GetShutterMode(object shutter)
        {
            return ((Motor)shutter).ShutterMode;
        }

        public void SetShutterMode(object shutter, eShutterMode mode)
        {
            ((Motor)shutter).ShutterMode = mode;
        }

        public bool SetSystemShutter(ShutterState state)
        {
            return SetShutter(GetSystemShutter(), state);
        }

        /// <summary>Opens the system shutter for an acquisition unless its mode keeps it closed.</summary>
        public void ShutterCheckOpen(eShutterMode trigger)
        {
            Motor shutter = GetSystemShutter() as Motor;
            if (shutter == null || shutter.ShutterMode == eShutterMode.AlwaysClosed || shutter.ShutterMode == eShutterMode.None) return;
            SetShutter(shutter, ShutterState.open, true);
        }

        /// <summary>Closes the system shutter after an acquisition when its mode opens it only for exposures or experiments.</summary>
        public void ShutterCheckClose(eShutterMode trigger)
        {
            Motor shutter = GetSystemShutter() as Motor;
            if (shutter == null) return;
            if (shutter.ShutterMode == eShutterMode.OpenForExposure || shutter.ShutterMode == eShutterMode.OpenForExperiment)
                SetShutter(shutter, ShutterState.closed, true);
        }
        #endregion

        #region Calculation (setup info)
        private Spectrometer.Spectrometer calcSpectrometer = null;
        private Stage calcStage = null;

        /// <summary>Prepares PixelWidth, Dispersion, FocalPlaneCoverage... for the last used (dispersing) stage.</summary>
        public void InitCalculation()
        {
            List<Stage> used = UsedStages;
            calcStage = used.Count > 0 ? used[used.Count - 1] : null;
            calcSpectrometer = calcStage == null ? null : calcStage.Spectrometer;
        }

        /// <summary>Width of a detector pixel in µm at the exit port the stage uses.</summary>
        public double PixelWidth
        {
            get
            {
                if (calcSpectrometer == null) return 0;
                return calcStage.MirrorExitState == MirrorPosition.Front ? calcSpectrometer.PixelWidthExitFront : calcSpectrometer.PixelWidthExitSide;
            }
        }

        /// <summary>Width of the detector chip in mm.</summary>
        public double FocalPlaneCoverageAsMillimeter
        {
            get
            {
                DetectorBase detector = Detector;
                if (detector == null) return 0;
                return detector.Size.Width * PixelWidth / 1000.0;
            }
        }

        public double LowWavelength { get { double[] range = CalculateRange(); return range == null ? 0 : Math.Min(range[0], range[1]); } }
        public double HighWavelength { get { double[] range = CalculateRange(); return range == null ? 0 : Math.Max(range[0], range[1]); } }
        public double FocalPlaneCoverageAsNanometer { get { return HighWavelength - LowWavelength; } }

        /// <summary>Nanometers per millimeter of the focal plane.</summary>
        public double Dispersion
        {
            get
            {
                double mm = FocalPlaneCoverageAsMillimeter;
                return mm == 0 ? 0 : FocalPlaneCoverageAsNanometer / mm;
            }
        }

        /// <summary>Share of the grating's wavelength range that the detector covers at once.</summary>
        public double FocalPlaneCoverageAsPercent
        {
            get
            {
                if (calcSpectrometer == null) return 0;
                double? min = calcSpectrometer.MinWavelengthValue, max = calcSpectrometer.MaxWavelengthValue;
                if (min == null || max == null || max.Value <= min.Value) return 0;
                return 100.0 * FocalPlaneCoverageAsNanometer / (max.Value - min.Value);
            }
        }

        /// <summary>Wavelengths of the first and last detector pixel at WavelengthCalculation, from the setup's calibration.</summary>
        private double[] CalculateRange()
        {
            DetectorBase detector = Detector;
            CalibrationBase calibration = Calibration;
            if (detector == null || calibration == null || !calibration.Init(WavelengthCalculation)) return null;
            int last = (int)(detector.Size.Width / Math.Max(1, calibration.BinningX)) - 1;
            double? low = calibration.GetValue(0), high = calibration.GetValue(last);
            if (low == null || high == null || double.IsNaN(low.Value) || double.IsNaN(high.Value)) return null;
            return new double[] { low.Value, high.Value };
        }
        #endregion

        #region XML
        public void WriteXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("Setup");
            xmlOut.WriteAttributeString("Name", Name);
            xmlOut.WriteAttributeString("DetectorName", DetectorName);
            xmlOut.WriteAttributeString("LightSource", LightSource);
            xmlOut.WriteAttributeString("LaserWavelength", XML.ConvertToString(LaserWavelength));
            xmlOut.WriteAttributeString("Mode", XML.ConvertToString(Mode));
            xmlOut.WriteAttributeString("ExcitationMode", XML.ConvertToString(ExcitationMode));
            xmlOut.WriteAttributeString("Method", XML.ConvertToString(Method));
            xmlOut.WriteAttributeString("UseCustomSettings", XML.ConvertToString(UseCustomSettings));
            xmlOut.WriteAttributeString("IsVisibleForUser", XML.ConvertToString(IsVisibleForUser));
            xmlOut.WriteAttributeString("UseSubtractiveStageSeparate", XML.ConvertToString(UseSubtractiveStageSeparate));
            xmlOut.WriteAttributeString("Wavelength", XML.ConvertToString(Wavelength));
            xmlOut.WriteAttributeString("WavelengthSubtractiveStage", XML.ConvertToString(WavelengthSubtractiveStage));
            xmlOut.WriteAttributeString("WavelengthExitation", XML.ConvertToString(WavelengthExitation));
            xmlOut.WriteAttributeString("CalibrationID", CalibrationID);
            xmlOut.WriteAttributeString("CalibrationSettingsString", CalibrationSettingsString ?? "");
            xmlOut.WriteAttributeString("OnlineCorrections", string.Join("|", UsedOnlineCorrections.Select(c => c.ID)));
            foreach (Object obj in Objects) obj.WriteXml(xmlOut);
            foreach (Offset offset in Offsets) offset.WriteXml(xmlOut);
            foreach (Calibration calibration in Calibrations) calibration.WriteXml(xmlOut);
            xmlOut.WriteEndElement();
        }

        /// <summary>
        /// Reads the Setup element the reader stands on, up to its end; the stages are built on first use.
        /// Online corrections that are not registered are dropped.
        /// </summary>
        public void ReadXml(XmlTextReader xmlIn)
        {
            Name = XML.GetAttribute(xmlIn, "Name", "");
            DetectorName = XML.GetAttribute(xmlIn, "DetectorName", "");
            LightSource = XML.GetAttribute(xmlIn, "LightSource", "");
            LaserWavelength = XML.StringToDouble(XML.GetAttribute(xmlIn, "LaserWavelength", "0"));
            Mode = (ModeEnum)XML.ConvertFromString(typeof(ModeEnum), XML.GetAttribute(xmlIn, "Mode", "Stage_1"));
            ExcitationMode = (ModeEnum)XML.ConvertFromString(typeof(ModeEnum), XML.GetAttribute(xmlIn, "ExcitationMode", "Stage_1"));
            Method = (MethodEnum)XML.ConvertFromString(typeof(MethodEnum), XML.GetAttribute(xmlIn, "Method", "CCD"));
            UseCustomSettings = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, "UseCustomSettings", "False"));
            IsVisibleForUser = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, "IsVisibleForUser", "True"));
            UseSubtractiveStageSeparate = (bool)XML.ConvertFromString(typeof(bool), XML.GetAttribute(xmlIn, "UseSubtractiveStageSeparate", "False"));
            Wavelength = XML.StringToDouble(XML.GetAttribute(xmlIn, "Wavelength", "0"));
            WavelengthSubtractiveStage = XML.StringToDouble(XML.GetAttribute(xmlIn, "WavelengthSubtractiveStage", "0"));
            WavelengthExitation = XML.StringToDouble(XML.GetAttribute(xmlIn, "WavelengthExitation", "0"));
            CalibrationID = XML.GetAttribute(xmlIn, "CalibrationID", "");
            CalibrationSettingsString = XML.GetAttribute(xmlIn, "CalibrationSettingsString", "");
            UsedOnlineCorrections.Clear();
            foreach (string id in XML.GetAttribute(xmlIn, "OnlineCorrections", "").Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                OnlineCorrectionBase correction = OnlineCorrection.ByID(id);
                if (correction != null) UsedOnlineCorrections.Add(correction);
            }

            Objects.Clear();
            Offsets.Clear();
            Calibrations.Clear();
            if (!xmlIn.IsEmptyElement)
            {
                while (xmlIn.Read())
                {
                    if (xmlIn.NodeType == XmlNodeType.EndElement && xmlIn.Name == "Setup") break;
                    if (xmlIn.NodeType != XmlNodeType.Element) continue;
                    switch (xmlIn.Name)
                    {
                        case "Object":
                            Object obj = new Object();
                            obj.ReadXml(xmlIn);
                            Objects.Add(obj);
                            break;
                        case "Offset":
                            Offset offset = new Offset(this);
                            offset.ReadXml(xmlIn);
                            Offsets.Add(offset);
                            break;
                        case "Calibration":
                            Calibration calibration = new Calibration(this);
                            calibration.ReadXml(xmlIn);
                            Calibrations.Add(calibration);
                            break;
                    }
                }
            }
            stagesFromObjects = true;
        }
        #endregion
    }
}
