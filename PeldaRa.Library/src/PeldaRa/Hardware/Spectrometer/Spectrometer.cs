/*
 * Drives a single spectrometer through an ISpectrometer driver held in device and keeps the unit's
 * persisted configuration: optics, gratings, mirrors, slits, filter wheel, shutter and port.
 * Cached fields track each move, so the same calls work in demo mode with no hardware attached. A
 * Stage supplies the target grating, mirror positions and slit widths, which SetSpectrometer or
 * SetSpectrometerNoThread apply after Open succeeds. SetWavelength turns a requested position into
 * a device coordinate using the stage's order and offsets, and then hands it to the Wavelength
 * setter, which clamps it and sends it. ReadoutHardware fills the configuration from the device,
 * and WriteXml and ReadXml store the same state in a fixed element order.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO.Ports;
using PeldaRa.Hardware.Setup;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using System.Threading.Tasks;
using System.Windows;
using MirrorType = PeldaRa.Hardware.Spectrometer.MirrorState;

namespace PeldaRa.Hardware.Spectrometer
{
    /// <summary>
    /// Joins one spectrometer's settings, shown in a property grid through the type converter, with
    /// its live driver. Its mirrors, slits, filter wheel and shutter are bound back to it in
    /// Initialize.
    /// </summary>
    [System.ComponentModel.TypeConverter(typeof(SpectrometerTypeConverter))]
    public class Spectrometer
    {
        #region Public Member

        /// <summary>
        /// Driver that every hardware call goes through. It is null until assigned, and Open,
        /// Close, CheckHardware and ReadoutHardware all dereference it.
        /// </summary>
        public ISpectrometer device = null;
        private string lockObject = "";
        private string lastErrorString = "";
        private int lastErrorCode = 0;
        
        public Guid GUID = Guid.Empty;
        /// <summary>
        /// Additive mode selects ScanUp backlash in SetSpectrometerNoThread. When false, positions
        /// for stage 1 are negated in SetWavelength.
        /// </summary>
        public bool IsAdditive = true;
        public bool IsAvailable = true;
        /// <summary>
        /// Cleared when a move or a SetSpectrometer run starts and set again when it ends, so
        /// callers can poll it while the background worker runs.
        /// </summary>
        public bool IsCompleted = false;

        public PeldaRa.Hardware.Setup.Setup Setup = null;
        /// <summary>
        /// Stage whose grating, mirror and slit targets are applied by SetSpectrometerNoThread and
        /// read by the slit getters. Those calls need it to be non-null, and the slit getters
        /// return null when it is missing.
        /// </summary>
        public Stage Stage = null;

        // for fixed calibration
        public bool IsFixedCalibration = false;
        public List<Point> FixedCalibrationPoints = new List<Point>();

        public string DriverName = "";
        private string model = "";
        private string serialnumber = "";
        private int focalLength = -1;
        private double inclusionAngle = -1;
        private double inclusionAngleAdditive = -1;
        private double detectorAngle = 0;
        private double pixelWidthExitFront = -1;
        private double pixelWidthExitSide = -1;
        private BacklashEnum backlashCompensation = BacklashEnum.ScanUp;
        internal string portSpec = "";
        private bool demoMode = false;


        private bool activated = false;
        private bool usedAsLightsource = false;
        private bool useBackwards = false;
        /// <summary>
        /// Last known position. It is refreshed from the device on read and written back to XML as
        /// is, so a saved file holds the last cached value rather than a fresh device reading.
        /// </summary>
        private double wavelength = 0;
        /// <summary>
        /// Set only in demo mode and when a requested position is clamped to the grating limits.
        /// </summary>
        public double? CurrentWavelength = null;
        private List<Grating> gratings = new List<Grating>();
        /// <summary>
        /// Index into gratings. ReadXml resets it to 0 when it points past the loaded list.
        /// </summary>
        private int grating = 0;
        private Mirror mirrorEntrance = new Mirror("M1", "ent-mirror");
        private Mirror mirrorExit = new Mirror("M2", "exit-mirror");


        private Slit _SlitEntranceSide = new Slit("S1");
        private Slit _SlitEntranceFront = new Slit("S2");
        private Slit _SlitExitFront = new Slit("S3");
        private Slit _SlitExitSide = new Slit("S4");

        private FilterWheel filterWheel = new FilterWheel();
        private Shutter shutter = new Shutter();
        private int readTimeout = 35000;

        /// <summary>
        /// A new worker is created on each SetSpectrometer call, and the field holds the most
        /// recent one.
        /// </summary>
        public System.ComponentModel.BackgroundWorker Worker = null;
        #endregion
        #region Public Properties

        [System.ComponentModel.Description("Spectrometer-Model")]
        [System.ComponentModel.Category("General")]
        public string Model
        {
            get { return model; }
            set { model = value; }
        }

        [System.ComponentModel.Description("Spectrometer-Serialnumber")]
        [System.ComponentModel.Category("General")]
        public string Serialnumber
        {
            get { return serialnumber; }
            set { serialnumber = value; }
        }

        [System.ComponentModel.Description("Spectrometer-Focal-Length")]
        [System.ComponentModel.Category("General")]
        public int FocalLength
        {
            get { return focalLength; }
            set { focalLength = value; }
        }

        [System.ComponentModel.Description("Spectrometer-Inclusion Angle")]
        [System.ComponentModel.Category("General")]
        public double InclusionAngle
        {
            get { return inclusionAngle; }
            set { inclusionAngle = value; }
        }

        [System.ComponentModel.Description("Spectrometer-Inclusion Angle for additive mode")]
        [System.ComponentModel.Category("General")]
        public double InclusionAngleAdditive
        {
            get { return inclusionAngleAdditive; }
            set { inclusionAngleAdditive = value; }
        }

        [System.ComponentModel.Description("Spectrometer-Detector Angle")]
        [System.ComponentModel.Category("General")]
        public double DetectorAngle
        {
            get { return detectorAngle; }
            set { detectorAngle = value; }
        }

        [System.ComponentModel.Description("Spectrometer-Pixel-Width Exit-Front")]
        [System.ComponentModel.Category("General")]
        public double PixelWidthExitFront
        {
            get { return pixelWidthExitFront; }
            set { pixelWidthExitFront = value; }
        }

        [System.ComponentModel.Description("Spectrometer-Pixel-Width Exit-Side")]
        [System.ComponentModel.Category("General")]
        public double PixelWidthExitSide
        {
            get { return pixelWidthExitSide; }
            set { pixelWidthExitSide = value; }
        }

        [System.ComponentModel.Description("Backlash-Compensation")]
        [System.ComponentModel.Category("General")]
        public BacklashEnum BacklashCompensation
        {
            get { return backlashCompensation; }
            set { backlashCompensation = value; }
        }

        public DriveDirection DriveDirection { get; set; }

        [System.ComponentModel.Description("Spectrometers COM-Port")]
        [System.ComponentModel.Category("Communication")]
        public string ComPortSpec
        {
            get { return portSpec; }
            set { portSpec = value; }
        }

        [System.ComponentModel.Description("Demo-Mode")]
        [System.ComponentModel.Category("General")]
        public bool DemoMode
        {
            get { return demoMode; }
            set { demoMode = value; }
        }

        [System.ComponentModel.Description("is activ in the User-Interface")]
        [System.ComponentModel.Category("General")]
        public bool Activated
        {
            get { return activated; }
            set { activated = value; }
        }

        [System.ComponentModel.Description("UsedAsLightsource")]
        [System.ComponentModel.Category("General")]
        public bool UsedAsLightsource
        {
            get { return usedAsLightsource; }
            set { usedAsLightsource = value; }
        }

        [System.ComponentModel.Description("UseBackwards")]
        [System.ComponentModel.Category("General")]
        public bool UseBackwards
        {
            get { return useBackwards; }
            set { useBackwards = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.Description("Wavelegth in nm")]
        [System.ComponentModel.Category("Spectrometer")]
        public double Wavelength
        {
            // Unless in demo mode, each read queries the device. A failed query keeps the previous
            // cached value, and with Reversed drive a valid reading is negated so callers see the
            // normal sign.
            get
            {
                if (!DemoMode)
                {
                    try
                    {
                        wavelength = this.device.GetWavelength();
                        if (!double.IsNaN(wavelength) && this.DriveDirection == DriveDirection.Reversed)
                            wavelength *= -1;
                    }
                    catch (Exception) { }
                }
                return wavelength;
            }
            set
            {
                // The sign flip happens before the range check, so the limits apply in device
                // coordinates. For example, a reversed request of 500 is checked as -500.
                if (this.DriveDirection == DriveDirection.Reversed) value *= -1;
                if (!DemoMode)
                {
                    // Limits apply only when the grating has a groove density. With a density of 0
                    // the value goes straight to the device.
                    if (gratings[grating].GrooveDensityValue != 0)
                    {
                        double min = gratings[grating].MinValue;
                        double max = gratings[grating].MaxValue;

                        // With no stored limits, the range is derived from the groove density. For
                        // 1200 this gives max = 1680000 / 1200 = 1400 and min = -1400.
                        if (min == 0 && max == 0)
                        {
                            max = 1680000 / gratings[grating].GrooveDensityValue;
                            min = -max;
                        }

                        // An out-of-range request does not move the device. The limit is stored as
                        // the position and returned, so a request of 1500 on that grating leaves
                        // wavelength at 1400.
                        if (value < min)
                        {
                            wavelength = min;
                            CurrentWavelength = min;
                            return;
                        }
                        else if (value > max)
                        {
                            wavelength = max;
                            CurrentWavelength = max;
                            return;
                        }
                    }
                    // Only a move the driver confirms updates the cache. CurrentWavelength is left
                    // unchanged on this path.
                    if (this.device.SetWavelength(value))
                        wavelength = value;
                }
                else
                {
                    // Demo mode simulates the move by storing the value. The status message is
                    // shown only to developer-level users.
                    wavelength = value;
                    CurrentWavelength = value;
                    if (Global.application.UserLevel == UserLevels.Developer)
                        Global.application.UserInterface.AddMessage(
                            "pack://application:,,,/PeldaRa.Resources;component/Images/Devices/Spectrometer.png",
                            "Demo: Spectrometer (" + portSpec + ") moved to position: " + wavelength.ToString("#0.000"));
                }
            }
        }

        [System.ComponentModel.Description("The installed Gratings")]
        [System.ComponentModel.Category("Gratings")]
        public List<Grating> Gratings
        {
            get { return gratings; }
            set { gratings = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        [System.ComponentModel.Browsable(false)]
        [System.ComponentModel.Description("The selected Grating")]
        [System.ComponentModel.Category("Gratings")]
        public int Grating
        {
            get
            {
                // Outside demo mode the selected grating is read from the device on every access,
                // not from the cache.
                if (DemoMode) return grating;
                else
                {
                    return this.device.GetGrating();
                }
            }

            set
            {
                if (!DemoMode)
                {
                    // The cached index takes the requested value whether or not the device accepts
                    // it, and a message is raised in both modes.
                    if (this.device.SetGrating(value))
                        grating = value;
                    grating = value;
                }
                else
                {
                    grating = value;
                    if (Global.application.UserLevel == UserLevels.Developer)
                        Global.application.UserInterface.AddMessage(
                            "pack://application:,,,/PeldaRa.Resources;component/Images/Devices/Spectrometer.png",
                            "Demo: Spectrometer changed grating: " + grating.ToString());
                }
                this.ThrowMessage(
                    this,
                    "Spectrometer(" + this.ComPortSpec + ") Set Grating=" + value.ToString());
            }
        }

        public double?  MinWavelengthValue
        {
            // Returns the lower limit of the selected grating, or the negative derived limit when
            // neither limit is set. It returns null on any exception, such as an empty grating
            // list.
            get 
            {
                try
                {
                    double min = gratings[grating].MinValue;
                    double max = gratings[grating].MaxValue;

                    if (min == 0 && max == 0)
                        return -1680000 / gratings[grating].GrooveDensityValue;

                    return min;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        public double? MaxWavelengthValue
        {
            // Mirrors MinWavelengthValue for the upper limit, with the same derived fallback and
            // the same null on failure.
            get
            {
                try
                {
                    double min = gratings[grating].MinValue;
                    double max = gratings[grating].MaxValue;

                    if (min == 0 && max == 0)
                        return 1680000 / gratings[grating].GrooveDensityValue;

                    return max;
                }
                catch (Exception)
                {
                    return null;
                }
            }
        }

        [System.ComponentModel.Description("Mirror-Entrance")]
        [System.ComponentModel.Category("Mirrors")]
        public Mirror MirrorEntrance
        {
            get { return mirrorEntrance; }
            set { mirrorEntrance = value; }
        }

        [System.ComponentModel.Description("Mirror-Exit")]
        [System.ComponentModel.Category("Mirrors")]
        public Mirror MirrorExit
        {
            get { return mirrorExit; }
            set { mirrorExit = value; }
        }

        [System.ComponentModel.Description("Entrance-Side")]
        [System.ComponentModel.Category("Slits")]
        public Slit SlitEntranceSide
        {
            get { return _SlitEntranceSide; }
            set { _SlitEntranceSide = value; }
        }

        [System.ComponentModel.Description("Entrance-Front")]
        [System.ComponentModel.Category("Slits")]
        public Slit SlitEntranceFront
        {
            get { return _SlitEntranceFront; }
            set { _SlitEntranceFront = value; }
        }

        [System.ComponentModel.Description("Exit-Front")]
        [System.ComponentModel.Category("Slits")]
        public Slit SlitExitFront
        {
            get { return _SlitExitFront; }
            set { _SlitExitFront = value; }
        }

        [System.ComponentModel.Description("Exit-Side")]
        [System.ComponentModel.Category("Slits")]
        public Slit SlitExitSide
        {
            get { return _SlitExitSide; }
            set { _SlitExitSide = value; }
        }

        [System.ComponentModel.Description("Filter-Wheel")]
        [System.ComponentModel.Category("Additional Hardware")]
        public FilterWheel FilterWheel
        {
            get { return filterWheel; }
            set { filterWheel = value; }
        }

        [System.ComponentModel.Description("Shutter")]
        [System.ComponentModel.Category("Additional Hardware")]
        public Shutter Shutter
        {
            get { return shutter; }
            set { shutter = value; }
        }

        public bool IsOpen
        {
            get
            {
                // Demo mode always reports open. Otherwise a missing driver counts as closed.
                if (demoMode) return true;
                else return device != null && device.IsOpen();
            }
        }

        public int ReadTimeout
        {
            get { return readTimeout; }
            set { readTimeout = value; }
        }

        public string HardwareID
        {
            // Combines serial number and port, for example "123;COM3". SetWavelength looks the
            // stage up by this key.
            get { return serialnumber + ";" + ComPortSpec; }
        }
        #endregion
        #region Konstruktoren
        /// <summary>
        /// Each new instance gets a fresh GUID, which ReadXml replaces when the file stores one.
        /// Initialize then binds the parts to this instance.
        /// </summary>
        public Spectrometer()
        {
            GUID = Guid.NewGuid();
            Initialize();
        }

        /// <summary>
        /// Gives each mirror, slit, filter wheel and shutter a back-reference to this spectrometer,
        /// together with the key it is known by. Call it again after any of these parts is replaced
        /// through its property.
        /// </summary>
        public void Initialize()
        {
            MirrorEntrance.Initialize(this, "ent-mirror");
            MirrorExit.Initialize(this, "exit-mirror");
            SlitEntranceSide.Initialize(this, "side-ent-slit");
            SlitEntranceFront.Initialize(this, "front-ent-slit");
            SlitExitFront.Initialize(this, "front-exit-slit");
            SlitExitSide.Initialize(this, "side-exit-slit");
            FilterWheel.Initialize(this);
            Shutter.Initialize(this);
        }
        #endregion
        #region Methoden

        /// <summary>
        /// Returns true as soon as the worker starts, not when the settings are applied. Callers
        /// poll IsCompleted, which Worker_DoWork sets once SetSpectrometerNoThread returns. The
        /// slitArgs parameter is not passed on.
        /// </summary>
        public bool SetSpectrometer(bool setGrating = true, bool setMirrors = true, bool setSlits = true, SetSpectrometerSlitArgs slitArgs = null)
        {
            Worker = new System.ComponentModel.BackgroundWorker();
            Worker.WorkerSupportsCancellation = true;
            Worker.DoWork += Worker_DoWork;
            SetSpectrometerArgs args = new SetSpectrometerArgs()
            {
                SetGrating = setGrating,  SetMirrors = setMirrors, SetSlits = setSlits
            };

            IsCompleted = false;
            Worker.RunWorkerAsync(args);            
            return true;
        }


        /// <summary>
        /// Applies the stage's targets in this order: grating, then mirrors, then slits, then the
        /// backlash direction. It returns false without changing anything when Open fails. Only
        /// parts reported as motorized are moved.
        /// </summary>
        public bool SetSpectrometerNoThread(SetSpectrometerArgs args = null)
        {
            if (Open())
            {
                if (args == null) args = new SetSpectrometerArgs();

                // In hardware mode, reading Grating queries the device, so the turret only turns
                // when its actual position differs from the stage's.
                if (args.SetGrating && Grating != Stage.GratingIndex)
                    Grating = Stage.GratingIndex;

                if (args.SetMirrors)
                {
                    if (MirrorEntrance.State == MirrorState.isMotorized)
                        MirrorEntrance.Position = Stage.MirrorEntranceState;
                    if (MirrorExit.State == MirrorState.isMotorized)
                        MirrorExit.Position = Stage.MirrorExitState;
                }

                if (args.SetSlits)
                {

                    if (SlitEntranceFront.State == SlitState.isMotorized)
                        SlitEntranceFront.Position = Stage.SlitEntranceFrontValue;

                    if (SlitEntranceSide.State == SlitState.isMotorized)
                        SlitEntranceSide.Position = Stage.SlitEntranceSideValue;

                    if (SlitExitFront.State == SlitState.isMotorized)
                        SlitExitFront.Position = Stage.SlitExitFrontValue;

                    if (SlitExitSide.State == SlitState.isMotorized)
                        SlitExitSide.Position = Stage.SlitExitSideValue;
                }

                // The backlash direction follows IsAdditive rather than the BacklashCompensation
                // property, with ScanUp for additive and ScanDown otherwise.
                if (!DemoMode)
                {
                    if (IsAdditive)
                        device.SetBacklashCompensation(BacklashEnum.ScanUp);
                    else
                        device.SetBacklashCompensation(BacklashEnum.ScanDown);
                }

                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs the same synchronous routine on a thread-pool task so a caller can await it.
        /// </summary>
        private async Task SetSpectrometerNoThreadAsync(SetSpectrometerArgs args = null)
        {
            if (args == null) args = new SetSpectrometerArgs();

            await Task.Run(() =>
            {
                SetSpectrometerNoThread(args);
            });
        }

        /// <summary>
        /// Treats a missing argument as default settings. IsCompleted is raised only after the
        /// whole sequence has run.
        /// </summary>
        private void Worker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            var args = e.Argument as SetSpectrometerArgs;
            if (args == null) args = new SetSpectrometerArgs();

            var worker = sender as System.ComponentModel.BackgroundWorker;

            SetSpectrometerNoThread(args);

            IsCompleted = true;
            e.Cancel = true;
        }

        /// <summary>
        /// ordnet die Wellenzahl dem Spektrometer zu und kivertiert die Werte für das 
        /// Spektrometer
        /// </summary>
        public bool SetWavelength(PeldaRa.Hardware.Setup.Setup setup, double position, double? offsetValue = null, bool waitForReady = false)
        {
            // Converts a requested position into this spectrometer's coordinate. It returns false
            // when there is no setup or this spectrometer has no stage in it.
            if (setup == null) return false;
            int stageNumber = setup.GetStageNumberBySpectrometer(this);
            if (stageNumber == -1) return false;
            Stage stage = setup.GetStageByID(HardwareID);
            // The linearized offset is looked up with the unscaled position. An explicit
            // offsetValue replaces it rather than adding to it.
            double? offset = setup.GetLinearizedOffsetValue(stageNumber, position);
            if (offsetValue != null) offset = null;
            // Worked example: position 500, Order 2, Offset 0.5 and linearized offset 0.1 give
            // 1000.6. With offsetValue 0.3 the linearized offset is dropped and the result is
            // 1000.8.
            position *= stage.Order;
            position += stage.Offset;
            if (offset != null) position += (double)offset;


            if (offsetValue != null) position += (double)offsetValue;

            return SetWavelength(stageNumber, position, waitForReady);
        }

        /// <summary>
        /// Returns true whenever the stage number is valid, even if Open fails. Only IsCompleted
        /// shows whether a move was made.
        /// </summary>
        public bool SetWavelength(int stageNumber, double position, bool waitForReady = false)
        {
            if (stageNumber == -1) return false;
            
            // For stage 1 in subtractive mode the position is negated, so 1000.6 becomes -1000.6.
            // A Reversed drive direction negates it again in the Wavelength setter.
            if (stageNumber == 1 && !IsAdditive)
            {
                position *= -1;
            }

            IsCompleted = false;
            // Both branches move synchronously. They differ only in that waitForReady leaves
            // IsCompleted false when the port cannot be opened.
            if (waitForReady)
            {
                if (this.Open())
                {
                    this.Wavelength = position;
                    this.IsCompleted = true;
                }
            }
            else
            {
                if (this.Open())
                {
                    this.Wavelength = position;
                }
                this.IsCompleted = true;
            }
            
            return true;
        }

        /// <summary>
        /// Forwards a status text to subscribers of NewMessage. Nothing happens when there are
        /// none.
        /// </summary>
        public void ThrowMessage(object obj, string message)
        {
            if (this.NewMessage != null)
                this.NewMessage(obj, message);
        }

        /// <summary>
        /// Turns on demo mode when the whole application runs in demo. Any failure, including a
        /// refused port, ends in the catch with a status message and false.
        /// </summary>
        public bool Open()
        {
            try
            {
                if (Global.application.IsDemoMode)
                    demoMode = true;
                if (device.IsOpen())
                    return true;
                if (!DemoMode)
                {
                    // A refused port is turned into an exception so that it reaches the shared
                    // failure path.
                    if (!device.Open(ComPortSpec))
                    {
                        throw new Exception();
                    }
                    // After a fresh open the cached grating index is taken from the hardware.
                    grating = device.GetGrating();
                }

                return true;
            }
            catch
            {
                string message = "Spectrometer( " + this.ComPortSpec + ") Open " + ComPortSpec + "=failed";

                this.ThrowMessage(this, message);
                return false;
            }
        }

        /// <summary>
        /// Unlike Open(), this variant never checks whether the port is already open and opens it
        /// directly. With CheckDemoMode set, demo mode makes it return false before the device is
        /// touched.
        /// </summary>
        public bool Open(bool CheckDemoMode)
        {
            try
            {
                if (CheckDemoMode & DemoMode) return false;
                if (device.Open(ComPortSpec))
                    this.ThrowMessage(this, "Spectrometer(" + this.ComPortSpec + ") Open Port=ok");
                else
                    throw new Exception(device.GetLastErrorAsString());
                grating = device.GetGrating();
                return true;
            }
            catch
            {
                this.ThrowMessage(this, "Spectrometer(" + this.ComPortSpec + ") Open Port=failed");
                return false;
            }
        }

        /// <summary>
        /// The close message is raised before the attempt, so it appears even when closing fails.
        /// Demo mode does not touch the device.
        /// </summary>
        public bool Close()
        {
            ThrowMessage(this, "Spectrometer(" + ComPortSpec + ") Close Port");
            try
            {
                if (!DemoMode)
                {
                    device.Close();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Any exception from the driver check is reported as false.
        /// </summary>
        public bool CheckHardware()
        {
            try
            {
                if (device.CheckHardware()) return true;
            }
            catch (Exception)
            {
                return false;
            }
            return false;
        }

        /// <summary>
        /// Rebuilds the configuration from the connected device. Gratings are replaced, and each
        /// mirror or slit state is derived from the reported type. Any exception stores its message
        /// in lastErrorString and returns false, leaving whatever was already updated in place.
        /// </summary>
        public bool ReadoutHardware()
        {
            try
            {
                int index = 0;
                string grooveDensity = "";

                // Interner Geräte Name
                Model = device.GetModel();

                // Seriennummer des Gerätes
                this.Serialnumber = device.GetSerialNumber();

                List<GratingInfo> list = device.GetGratingsInfo();
                gratings.Clear();
                foreach (GratingInfo gInfo in list)
                {
                    gratings.Add(new Grating { GrooveDensity = gInfo.GrooveDensity, Blaze = gInfo.Blaze, Turret = gInfo.Turret, MinValue = gInfo.Minimum, MaxValue = gInfo.Maximum });
                }

                // Any mirror type other than fixed counts as motorized, and a fixed mirror is
                // switched off.
                if (device.GetMirrorType(eMirror.Entrance) != MirrorType.isFixed)
                    MirrorEntrance.State = MirrorState.isMotorized;
                else
                    MirrorEntrance.State = MirrorState.off;

                if (device.GetMirrorType(eMirror.Exit) != MirrorType.isFixed)
                    MirrorExit.State = MirrorState.isMotorized;
                else
                    MirrorExit.State = MirrorState.off;

                // A slit reported as None is disabled. Every other type counts as motorized.
                if (device.GetSlitType(eSlit.SideEntrance) == SlitType.None)
                    SlitEntranceSide.State = SlitState.disabled;
                else
                    SlitEntranceSide.State = SlitState.isMotorized;
                if (device.GetSlitType(eSlit.FrontEntrance) == SlitType.None)
                    SlitEntranceFront.State = SlitState.disabled;
                else
                    SlitEntranceFront.State = SlitState.isMotorized;
                if (device.GetSlitType(eSlit.FrontExit) == SlitType.None)
                    SlitExitFront.State = SlitState.disabled;
                else
                    SlitExitFront.State = SlitState.isMotorized;
                if (device.GetSlitType(eSlit.SideExit) == SlitType.None)
                    SlitExitSide.State = SlitState.disabled;
                else
                    SlitExitSide.State = SlitState.isMotorized;

                SlitEntranceFront.MaxWidth = device.GetSlitMaxValue(eSlit.FrontEntrance);
                SlitEntranceSide.MaxWidth = device.GetSlitMaxValue(eSlit.SideEntrance);
                SlitExitFront.MaxWidth = device.GetSlitMaxValue(eSlit.FrontExit);
                SlitExitSide.MaxWidth = device.GetSlitMaxValue(eSlit.SideExit);

                // The filter wheel is always disabled here, whatever the device reports.
                this.FilterWheel.State = FilterWheelState.disabled;

                double fl = 0;
                // The driver writes the angles directly into the backing fields. The focal length
                // comes back as a double and is truncated to an int.
                device.GetGeneralInfo(ref fl, ref inclusionAngle, ref inclusionAngleAdditive,ref detectorAngle);
                focalLength = (int)fl;
                return true;
            }
            catch (Exception ex)
            {
                lastErrorString = ex.Message;
                return false;
            }
        }

        /// <summary>
        /// Returns the text between the search string and the next carriage return. For example,
        /// text "\nFL=300\r" with search "FL=" gives "300". The default is returned when the search
        /// string is absent, found only at position 0, or followed directly by "\r".
        /// </summary>
        private string SearchValue(string text, string search, string defaultString)
        {
            string value = defaultString;
            int idx = text.IndexOf(search);
            if (idx > 0)
            {
                idx += search.Length;
                int end = text.IndexOf("\r", idx);
                if (end > idx)
                    value = text.Substring(idx, end - idx);
                else
                    value = defaultString;
            }
            else
                value = defaultString;
            return value;
        }

        /// <summary>
        /// Formats 0.1 with the current culture and takes the character after the leading zero,
        /// which gives "." or ",".
        /// </summary>
        private string DecimalChar()
        {
            return 0.1.ToString().Substring(1, 1);
        }

        /// <summary>
        /// Converts both separators to the current culture's, so "3,5" becomes "3.5" under a "."
        /// culture.
        /// </summary>
        private string DecimalCharReplace(string text)
        {
            if (DecimalChar() == ".")
                return text.Replace(",", ".");
            else
                return text.Replace(".", ",");
        }
        #endregion
        #region XML-Methoden
        /// <summary>
        /// Writes scalar settings as attributes on one Spectrometer element, followed by child
        /// elements in a fixed order. ReadXml stops at Shutter, so that element must remain last.
        /// </summary>
        public void WriteXml(XmlTextWriter xmlOut)
        {
            xmlOut.WriteStartElement("Spectrometer");

            xmlOut.WriteAttributeString("GUID", GUID.ToString());
            xmlOut.WriteAttributeString("DriverName", DriverName);
            xmlOut.WriteAttributeString("Model", Model);
            xmlOut.WriteAttributeString("Serialnumber", Serialnumber);
            xmlOut.WriteAttributeString("FocalLength", FocalLength.ToString());
            xmlOut.WriteAttributeString("InclusionAngle", Library.Tools.XML.ConvertToString(InclusionAngle));
            xmlOut.WriteAttributeString("InclusionAngleAdditive", Library.Tools.XML.ConvertToString(InclusionAngleAdditive));
            xmlOut.WriteAttributeString("DetectorAngle", Library.Tools.XML.ConvertToString(DetectorAngle));
            xmlOut.WriteAttributeString("PixelWidthExitFront", Library.Tools.XML.ConvertToString(PixelWidthExitFront));
            xmlOut.WriteAttributeString("PixelWidthExitSide", Library.Tools.XML.ConvertToString(PixelWidthExitSide));
            xmlOut.WriteAttributeString("Backlash", Library.Tools.XML.ConvertToString(BacklashCompensation));
            xmlOut.WriteAttributeString("DriveDirection", Library.Tools.XML.ConvertToString(DriveDirection));
            xmlOut.WriteAttributeString("ComPortSpec", ComPortSpec);
            xmlOut.WriteAttributeString("DemoMode", Library.Tools.XML.ConvertToString(DemoMode));
            xmlOut.WriteAttributeString("UsedAsLightsource", Library.Tools.XML.ConvertToString(UsedAsLightsource));
            xmlOut.WriteAttributeString("UseBackwards", Library.Tools.XML.ConvertToString(UseBackwards));
            
            // The cached field is written, not the Wavelength property, so saving does not query
            // the device.
            xmlOut.WriteAttributeString("Wavelength", Library.Tools.XML.ConvertToString(wavelength));
            xmlOut.WriteAttributeString("Grating", grating.ToString());
            xmlOut.WriteAttributeString("ReadTimeout", readTimeout.ToString());
            xmlOut.WriteAttributeString("Activated", Library.Tools.XML.ConvertToString(Activated));
            xmlOut.WriteAttributeString("IsFixedCalibration", Library.Tools.XML.ConvertToString(IsFixedCalibration));
            xmlOut.WriteAttributeString("FixedCalibrationPoints", Library.Tools.XML.PointListToString(FixedCalibrationPoints));

            xmlOut.WriteStartElement("Gratings");
            if (Gratings == null)
                xmlOut.WriteAttributeString("Count", "0");
            else
            {
                // Count tells ReadXml how many grating elements to read inside this element.
                xmlOut.WriteAttributeString("Count", Gratings.Count.ToString());
                foreach (Grating g in Gratings)
                {
                    g.WriteXml(xmlOut);
                }
            }
            xmlOut.WriteEndElement();

            MirrorEntrance.WriteXml(xmlOut, "MirrorEntrance");
            MirrorExit.WriteXml(xmlOut, "MirrorExit");

            SlitEntranceSide.WriteXml(xmlOut, "SlitEntranceSide");
            SlitEntranceFront.WriteXml(xmlOut, "SlitEntranceFront");
            SlitExitFront.WriteXml(xmlOut, "SlitExitFront");
            SlitExitSide.WriteXml(xmlOut, "SlitExitSide");
            FilterWheel.WriteXml(xmlOut, "FilterWheel");
            Shutter.WriteXml(xmlOut, "Shutter");

            xmlOut.WriteEndElement(); // end Spectrometer
        }

        /// <summary>
        /// Expects the reader positioned on the Spectrometer element. Missing attributes fall back
        /// to the defaults given here, and a missing GUID produces a new one.
        /// </summary>
        public void ReadXml(XmlTextReader xmlIn)
        {
            string value = Library.Tools.XML.GetAttribute(xmlIn, "GUID", "");
            if (value == "") GUID = Guid.NewGuid();
            else GUID = new Guid(value);

            DriverName = Library.Tools.XML.GetAttribute(xmlIn, "DriverName", "Solratec");
            
            Model = Library.Tools.XML.GetAttribute(xmlIn, "Model", "");
            Serialnumber = Library.Tools.XML.GetAttribute(xmlIn, "Serialnumber", "");
            FocalLength = (int)Library.Tools.XML.ConvertFromString(typeof(int), Library.Tools.XML.GetAttribute(xmlIn, "FocalLength", "0"));
            InclusionAngle = Library.Tools.XML.StringToDouble(Library.Tools.XML.GetAttribute(xmlIn, "InclusionAngle", "0"));
            // The default for the additive angle is six times the angle just read, so an
            // InclusionAngle of 10 gives 60.
            InclusionAngleAdditive = Library.Tools.XML.StringToDouble(Library.Tools.XML.GetAttribute(xmlIn, "InclusionAngleAdditive", (InclusionAngle * 6).ToString()));
            DetectorAngle = Library.Tools.XML.StringToDouble(Library.Tools.XML.GetAttribute(xmlIn, "DetectorAngle", "0"));
            PixelWidthExitFront = Library.Tools.XML.StringToDouble(Library.Tools.XML.GetAttribute(xmlIn, "PixelWidthExitFront", "0"));
            PixelWidthExitSide = Library.Tools.XML.StringToDouble(Library.Tools.XML.GetAttribute(xmlIn, "PixelWidthExitSide", "0"));
            BacklashCompensation = (BacklashEnum)Library.Tools.XML.ConvertFromString(typeof(BacklashEnum), Library.Tools.XML.GetAttribute(xmlIn, "Backlash", "NotUsed"));
            DriveDirection = (DriveDirection)Library.Tools.XML.ConvertFromString(typeof(DriveDirection), Library.Tools.XML.GetAttribute(xmlIn, "DriveDirection", "Normal"));
            ComPortSpec = Library.Tools.XML.GetAttribute(xmlIn, "ComPortSpec", "");
            // A file without this attribute loads in demo mode.
            DemoMode = (bool)Library.Tools.XML.ConvertFromString(typeof(bool), Library.Tools.XML.GetAttribute(xmlIn, "DemoMode", "True"));
            UsedAsLightsource = (bool)Library.Tools.XML.ConvertFromString(typeof(bool), Library.Tools.XML.GetAttribute(xmlIn, "UsedAsLightsource", "False"));
            UseBackwards = (bool)Library.Tools.XML.ConvertFromString(typeof(bool), Library.Tools.XML.GetAttribute(xmlIn, "UseBackwards", "False"));
            
            wavelength = Library.Tools.XML.StringToDouble(Library.Tools.XML.GetAttribute(xmlIn, "Wavelength", "0"));
            grating = (int)Library.Tools.XML.ConvertFromString(typeof(int), Library.Tools.XML.GetAttribute(xmlIn, "Grating", "0"));
            readTimeout = (int)Library.Tools.XML.ConvertFromString(typeof(int), Library.Tools.XML.GetAttribute(xmlIn, "ReadTimeout", "35000"));
            Activated = (bool)Library.Tools.XML.ConvertFromString(typeof(bool), Library.Tools.XML.GetAttribute(xmlIn, "Activated", "False"));

            IsFixedCalibration = (bool)Library.Tools.XML.ConvertFromString(typeof(bool), Library.Tools.XML.GetAttribute(xmlIn, "IsFixedCalibration", "False"));
            FixedCalibrationPoints = Library.Tools.XML.PointListFromString(Library.Tools.XML.GetAttribute(xmlIn, "FixedCalibrationPoints", "0"));
        
            // Walks the child elements in order. The loop stops after Shutter, on any unknown
            // element, or when no further element exists.
            int count = 0;
            int j = 0;
            bool exit = false;
            Library.Tools.XML.MoveToNextElement(xmlIn);
            do
            {
                switch (xmlIn.Name)
                {
                    case "Modes":
                        // Modes elements are skipped up to their end tag.
                        Library.Tools.XML.MoveToEndElement(xmlIn, "Modes");
                        break;
                    case "Gratings":
                        count = (int)Library.Tools.XML.ConvertFromString(typeof(int), Library.Tools.XML.GetAttribute(xmlIn, "Count", "0"));
                        if (count > 0)
                        {
                            j = 0;
                            while (j < count)
                            {
                                Library.Tools.XML.MoveToNextElement(xmlIn);
                                Grating gr = new Grating();
                                gr.ReadXml(xmlIn);
                                // Gratings are appended, not cleared first, so reading is meant
                                // for an instance whose list is still empty.
                                gratings.Add(gr);
                                j++;
                            }
                        }
                        // Keeps the saved grating selection within the loaded list by falling back
                        // to index 0.
                        if (grating >= gratings.Count)
                            grating = 0;
                        break;
                    case "MirrorEntrance":
                        MirrorEntrance.ReadXml(xmlIn);
                        break;
                    case "MirrorExit":
                        MirrorExit.ReadXml(xmlIn);
                        break;
                    case "SlitEntranceSide":
                        SlitEntranceSide.ReadXml(xmlIn);
                        break;
                    case "SlitEntranceFront":
                        SlitEntranceFront.ReadXml(xmlIn);
                        break;
                    case "SlitExitFront":
                        SlitExitFront.ReadXml(xmlIn);
                        break;
                    case "SlitExitSide":
                        SlitExitSide.ReadXml(xmlIn);
                        break;
                    case "FilterWheel":
                        FilterWheel.ReadXml(xmlIn);
                        break;
                    case "Shutter":
                        Shutter.ReadXml(xmlIn);
                        exit = true;
                        break;
                    default:
                        exit = true;
                        break;
                }
            }
            while (!exit && Library.Tools.XML.MoveToNextElement(xmlIn));
        }
        #endregion
        #region Hilfsmethoden
        /// <summary>
        /// Builds a code with one letter for each mirror, F for front and S for side, entrance
        /// first. Stage 1 also gets "sub" or "add" from the setup mode, so front entrance, side
        /// exit and double subtractive give "FSsub".
        /// </summary>
        private string GetMirrorPosString(PeldaRa.Hardware.Setup.Setup setup)
        {
            if (setup == null) return null;
            int stageNumber = setup.GetStageNumberBySpectrometer(this);
            if (stageNumber == -1) return null;
            string StMirrorPos = "";
            Stage stage = setup.Stages[stageNumber];
            if (stage.MirrorEntranceState == MirrorPosition.Front) StMirrorPos = "F";
            else StMirrorPos = "S";

            if (stage.MirrorExitState == MirrorPosition.Front) StMirrorPos += "F";
            else StMirrorPos += "S";

            if (stageNumber == 1)
            {
                if (setup.Mode == Library.Classes.Enumerations.ModeEnum.Double_Subtractive
                    || setup.Mode == Library.Classes.Enumerations.ModeEnum.Triple_Subtractive)
                    StMirrorPos += "sub";
                else
                    StMirrorPos += "add";
            }

            return StMirrorPos;
        }

        /// <summary>
        /// The entrance slit in use follows the entrance mirror: Front selects the front slit and
        /// anything else the side slit.
        /// </summary>
        public Slit GetSlitEntrance()
        {
            if (Stage == null) return null;
            if (Stage.MirrorEntranceState == MirrorPosition.Front)
                return SlitEntranceFront;
            return SlitEntranceSide;
        }

        /// <summary>
        /// Same choice as GetSlitEntrance, but also returns the width the stage wants for that
        /// slit. It returns null and 0 when no stage is set.
        /// </summary>
        public void GetSlitEntrance(out Slit slit, out int value)
        {
            if (Stage == null)
            {
                slit = null;
                value = 0;
                return;
            }
            if (Stage.MirrorEntranceState == MirrorPosition.Front)
            {
                slit = SlitEntranceFront;
                value = Stage.SlitEntranceFrontValue;
            }
            else
            {
                slit = SlitEntranceSide;
                value = Stage.SlitEntranceSideValue;
            }
        }

        /// <summary>
        /// Picks the exit slit from the exit mirror the same way and returns the stage's width for
        /// it.
        /// </summary>
        public void GetSlitExit(out Slit slit, out int value)
        {
            if (Stage == null)
            {
                slit = null;
                value = 0;
                return;
            }
            if (Stage.MirrorExitState == MirrorPosition.Front)
            {
                slit = SlitExitFront;
                value = Stage.SlitExitFrontValue;
            }
            else
            {
                slit = SlitExitSide;
                value = Stage.SlitExitSideValue;
            }
        }

        public static Spectrometer ByID(string id)
        {
            // Parses the text with Guid's constructor, so text that is not a valid GUID throws
            // instead of returning null.
            return ByID(new Guid(id));
        }

        /// <summary>
        /// Scans the registered spectrometers in order and returns the first one with a matching
        /// GUID, or null when none matches.
        /// </summary>
        public static Spectrometer ByID(Guid id)
        {
            foreach (Spectrometer item in Global.Hardware.Spectrometers)
            {
                if (item.GUID == id)
                    return item;
            }
            return null;
        }
        #endregion
        #region Events
        /// <summary>
        /// Being private, this event can only be subscribed to from inside the class and is raised
        /// only through ThrowMessage.
        /// </summary>
        private event NewMessageEventDelegate NewMessage;
        #endregion
    }
}
