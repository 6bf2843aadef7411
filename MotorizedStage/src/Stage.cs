/*
 * Drives a three-axis motorized stage through the Tango controller calls and runs an autofocus
 * loop against a separate lf210 device. Open picks demo or hardware mode, connects, loads per-port
 * settings and then pushes axis speeds and factors. Most controller calls take lockObject, so
 * calls from the UI and from the worker thread run one at a time on the connection. EnableAFC
 * configures lf210, sets the state to SearchReference and starts a BackgroundWorker. That worker
 * runs a state machine on AdFoConState: it reads focus deltas and moves the z axis.
 * StagePositionChanged, ContinueAfterExternal and DisableAFC steer the loop from outside by
 * changing shared fields.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using System.ComponentModel;
using MotorizedStage.Control;
using PeldaRa;
using PeldaRa.Library;
using PeldaRa.Library.Tools;
using PeldaRa.Library.PlugInSystem.MotorizedStage;
using SolraLin;
using Math = System.Math;

namespace MotorizedStage
{
    /// <summary>
    /// State such as IsOpen, IsDemoMode, AdFoConState and IsAdFoConEnabled comes from StageBase;
    /// the members below read and set it.
    /// </summary>
    public class Stage : StageBase
    {
        /// <summary>
        /// Runs the autofocus loop; the constructor enables progress reports and cancellation, and
        /// EnableAFC starts it.
        /// </summary>
        private BackgroundWorker afcWorker = new BackgroundWorker();
        /// <summary>
        /// Created on the first EnableAFC and reused by later calls; DisableAFC and the worker loop
        /// both use it.
        /// </summary>
        internal Device lf210 = null;
        /// <summary>
        /// Holds the starting z, wavelength, modes and the per-direction calibration filled in by
        /// the reference search; EnableAFC replaces the whole object on each call.
        /// </summary>
        public AdFoConParams afcParams = new AdFoConParams();
        public AdFoConSettings AfcSettings = new AdFoConSettings();
        /// <summary>
        /// Tuning values (ranges, damping, step factors, try limits) read by EnableAFC and on every
        /// worker pass; EnableAFC recreates it if it is null.
        /// </summary>
        public AdFoConParamSet activeAFCParamSet = new AdFoConParamSet();
        public AFCWaitMode AFCWaitMode = AFCWaitMode.None;
        /// <summary>
        /// Handshake flag: the worker spins until ContinueAfterExternal sets it, and then clears it
        /// again after restoring z.
        /// </summary>
        public bool AFCContinueAfterExternal = false;
        /// <summary>
        /// Last control created by GetControl or OpenControl; while it is set, OpenControl skips
        /// creating a window.
        /// </summary>
        internal PlugInControl control = null;

        /// <summary>
        /// Result code of the last connect step in Open; zero means success, and demo mode forces
        /// it to zero.
        /// </summary>
        private int resultTango;
        private StageAxis _xAxis = new StageAxis("X", "x");
        private StageAxis _yAxis = new StageAxis("Y", "y");
        private StageAxis _zAxis = new StageAxis("Z", "z");
        /// <summary>
        /// Shared lock for controller traffic; every method here that locks uses this same
        /// instance.
        /// </summary>
        internal string lockObject = "lockObject";
        internal StageSettings Settings = new StageSettings();
        /// <summary>
        /// Controller handle filled by CreateLSID; it stays -1 until Open connects.
        /// </summary>
        internal int id = -1;

        /// <summary>
        /// Links each axis back to this stage so axis operations can reach it; Open sets the same
        /// links again.
        /// </summary>
        public Stage()
            : base()
        {
            _xAxis.parent = this;
            _yAxis.parent = this;
            _zAxis.parent = this;
            afcWorker.WorkerReportsProgress = true;
            afcWorker.WorkerSupportsCancellation = true;
        }

        /// <summary>
        /// Maps controller result codes to success: 0 gives true, and any other value, such as -1
        /// or 4, gives false.
        /// </summary>
        private bool ResultToBool(int result)
        {
            if (result == 0) return true;
            else return false;
        }

        private SettingsControl settingsControl = new SettingsControl();
        public override System.Windows.Controls.Control SettingsControl
        {
            get { return settingsControl; }
        }

        public override string Manufacturer
        {
            get { return "Märzhäuser"; }
        }

        public override string ControllerName
        {
            get { return "TANGO"; }
        }

        public override StageAxisBase xAxis
        {
            get { return _xAxis; }
        }

        public override StageAxisBase yAxis
        {
            get { return _yAxis; }
        }

        public override StageAxisBase zAxis
        {
            get { return _zAxis; }
        }

        public override bool ShowButton
        {
            get
            {
                return this.Settings.ShowButton;
            }
            set
            {
                this.Settings.ShowButton = value;
            }
        }

        /// <summary>
        /// Builds a new list on each get, so a caller's changes never reach the stage.
        /// </summary>
        public override List<AcquisitionMode> AvailableModes
        {
            get
            {
                List<AcquisitionMode> modes = new List<AcquisitionMode>();
                modes.Add(AcquisitionMode.DiscreteMode);
                modes.Add(AcquisitionMode.LivingCellMode);
                modes.Add(AcquisitionMode.RectangularWrapMode);
                modes.Add(AcquisitionMode.MeanderWrapMode);
                modes.Add(AcquisitionMode.Free);
                modes.Add(AcquisitionMode.AutofocusSingle);
                modes.Add(AcquisitionMode.AutofocusContinuos);
                modes.Add(AcquisitionMode.JoystickMode);
                return modes;
            }
        }

        /// <summary>
        /// Returns an empty list when IsTriggerModeAvailable is false; otherwise it gives the
        /// AvailableModes list without AutofocusSingle and JoystickMode.
        /// </summary>
        public override List<AcquisitionMode> AvailableFastModes
        {
            get
            {
                List<AcquisitionMode> modes = new List<AcquisitionMode>();
                if (IsTriggerModeAvailable)
                {
                    modes.Add(AcquisitionMode.DiscreteMode);
                    modes.Add(AcquisitionMode.LivingCellMode);
                    modes.Add(AcquisitionMode.RectangularWrapMode);
                    modes.Add(AcquisitionMode.MeanderWrapMode);
                    modes.Add(AcquisitionMode.Free);
                    modes.Add(AcquisitionMode.AutofocusContinuos);
                }
                return modes;
            }
        }

        public override bool IsTriggerModeAvailable
        {
            get
            {
                return Settings.IsFastModeAvailable;
            }
        }

        public override int TriggerDelayTimeMicroseconds
        {
            get
            {
                return Settings.TriggerDelayTimeMicroseconds;
            }
            set
            {
                Settings.TriggerDelayTimeMicroseconds = value;
            }
        }

        public override bool PowerSwitchesAvailable
        {
            get
            {
                return Settings.PowerSwitchesAvailable;
            }
            set
            {
                Settings.PowerSwitchesAvailable = value;
            }
        }

        public override bool AutofocusAvailable
        {
            get
            {
                return Settings.AutofocusAvailable;
            }
            set
            {
                Settings.AutofocusAvailable = value;
            }
        }

        public override bool AFCAvailable
        {
            get
            {
                return this.Settings.AFCAvailable;
            }
            set
            {
                this.Settings.AFCAvailable = value;
            }
        }

        public override string AFC_IP
        {
            get
            {
                return this.Settings.AFC_IP;
            }
            set
            {
                this.Settings.AFC_IP = value;
            }
        }

        /// <summary>
        /// Demo mode reports power as on without touching the controller; otherwise the amplifier
        /// status is queried under the lock.
        /// </summary>
        public override bool IsControllerPowerEnabled
        {
            get
            {
                if (IsDemoMode) return true;
                else return GetPowerAmplifierStatus();
            }
        }

        /// <summary>
        /// The file name is the assembly path with ".dll" replaced by port and serial number, so
        /// Stage.dll with port COM3 and serial 1234 reads Stage_COM3_1234.xml. The loaded object
        /// replaces Settings as a whole. A missing file or any read error returns false and keeps
        /// the current settings.
        /// </summary>
        public bool LoadSettings()
        {
            try
            {
                string fileName = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + Settings.CommunicationPort + "_" + Settings.Serialnumber + ".xml");
                if (System.IO.File.Exists(fileName))
                {
                    Settings = XmlSerializationHelper.Deserialize<StageSettings>(fileName);
                    return true;
                }
                else
                {
                    return false;
                }
            }
            catch (System.Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Uses the same per-port, per-serial name as LoadSettings, so changing CommunicationPort
        /// or Serialnumber before saving writes to a different file.
        /// </summary>
        public void SaveSettings()
        {
            string fileName = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + Settings.CommunicationPort + "_" + Settings.Serialnumber + ".xml");
            XmlSerializationHelper.Serialize<StageSettings>(fileName, Settings);
        }

        /// <summary>
        /// Creates a new control on each call and keeps only the latest in control, which
        /// OpenControl then treats as already open.
        /// </summary>
        public override System.Windows.Controls.Control GetControl()
        {
            control = new PlugInControl(this);
            return control;
        }

        /// <summary>
        /// Opens a floating window only when no control exists yet; later calls return true without
        /// reopening. An exception during window creation returns false.
        /// </summary>
        public override bool OpenControl()
        {
            try
            {
                if (control == null)
                {
                    control = new PlugInControl(this);
                    Global.application.UserInterface.OpenControlInFloatingWindow(Name, control);
                    IsControlOpen = true;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true at once if already open. Demo mode applies when the settings ask for it,
        /// when the port is "Demo" or "None", or when the application runs in demo mode. In that
        /// case resultTango is set to 0, so the setup below runs without any controller call.
        /// </summary>
        public override bool Open()
        {
            try
            {
                if (IsOpen) return true;
                if (Settings.IsDemoMode || Settings.CommunicationPort == "Demo" || Settings.CommunicationPort == "None" || Global.application.IsDemoMode)
                {
                    IsDemoMode = true;
                    resultTango = 0;
                }
                else
                {
                    IsDemoMode = false;
                }
                _xAxis.parent = this;
                _yAxis.parent = this;
                _zAxis.parent = this;

                try
                {
                    if (AFCAvailable)
                    {
                    }
                }
                catch (System.Exception)
                {
                }

                if (!IsDemoMode)
                {
                    try
                    {
                        // CreateLSID fills id, and only the ConnectSimple result stays in
                        // resultTango, so a failed connect leads to FreeLSID below. An exception
                        // from either call shows a message that includes the port name and fails
                        // the open.
                        resultTango = Tango.CreateLSID(ref id);
                        resultTango = Tango.ConnectSimple(id, Settings.CommunicationPort, 57600, false);
                    }
                    catch (Exception e)
                    {
                        SetMessage(e.ToString() + " (" + Settings.CommunicationPort + ")");
                        return false;
                    }
                }

                if (resultTango == 0)
                {
                    // Backlash flags come from the settings in place before LoadSettings; the
                    // joystick speeds and factors below come from the loaded file when one exists.
                    xAxis.UseBacklash = Settings.xUseBacklash;
                    yAxis.UseBacklash = Settings.yUseBacklash;

                    // The return value is ignored: without a file, the current Settings stay in
                    // effect.
                    LoadSettings();

                    _xAxis.JoystickSpeed = this.Settings.xSpeedJoystick;
                    _yAxis.JoystickSpeed = this.Settings.ySpeedJoystick;
                    _zAxis.JoystickSpeed = this.Settings.zSpeedJoystick;

                    if (!IsDemoMode)
                    {
                        // Sets all four controller dimensions to millimeters, matching the
                        // millimeter positions used by the axes and by SetPositions.
                        Tango.SetDimensions(id, Tango.eDimension.mm, Tango.eDimension.mm, Tango.eDimension.mm, Tango.eDimension.mm);
                        Tango.SendString(id, "!resolution 6");

                        // InitStrings holds one command per line; empty lines are skipped, and
                        // each reply is discarded.
                        string[] lines = Settings.InitStrings.Split('\n');
                        foreach (string l in lines)
                        {
                            if (!string.IsNullOrEmpty(l))
                            {
                                string result = SendAndReceiveCommand(l);
                            }
                        }
                    }

                    // Joystick speeds also serve as the initial move speeds, the same values Close
                    // restores.
                    _xAxis.Speed = _xAxis.JoystickSpeed;
                    _yAxis.Speed = _yAxis.JoystickSpeed;
                    _zAxis.Speed = _zAxis.JoystickSpeed;

                    // SetPositions multiplies every target by these factors before adding the
                    // offset.
                    _xAxis.Factor = Settings.xFactor;
                    _yAxis.Factor = Settings.yFactor;
                    _zAxis.Factor = Settings.zFactor;

                    IsOpen = true;
                    return true;
                }
                else
                {
                    // Releases the handle from CreateLSID when the connect result was nonzero;
                    // demo mode never allocated one.
                    if (!IsDemoMode) Tango.FreeLSID(id);
                    return false;
                }
            }
            catch (Exception e)
            {
                SetMessage(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Fills Serialnumber, Model and ConnectionString from the controller; it does nothing when
        /// the stage is closed or in demo mode.
        /// </summary>
        public void ReadoutProperties()
        {
            if (IsOpen && !IsDemoMode)
            {
                Serialnumber = Tango.GetSerialNr(id);
                Model = Tango.SendString(id, "?version");
                ConnectionString = Settings.CommunicationPort;
            }
        }

        /// <summary>
        /// StopThread runs and IsOpen is cleared before the demo check, so a demo stage closes
        /// without any controller call. In hardware mode, speeds return to joystick speeds before
        /// the handle is disconnected and freed under the lock.
        /// </summary>
        public override bool Close()
        {
            try
            {
                StopThread();
                IsOpen = false;
                if (IsDemoMode) return true;
                xAxis.Speed = ((StageAxis)xAxis).JoystickSpeed;
                yAxis.Speed = ((StageAxis)yAxis).JoystickSpeed;
                zAxis.Speed = ((StageAxis)zAxis).JoystickSpeed;
                lock (lockObject)
                {
                    Tango.Disconnect(id);
                    Tango.FreeLSID(id);
                }
                return true;
            }
            catch (Exception e)
            {
                SetMessage(e.Message);
                return false;
            }
        }

        /// <summary>
        /// Demo mode reports success without a call; otherwise the StopAxes result code goes
        /// through ResultToBool.
        /// </summary>
        public override bool Stop()
        {
            if (IsDemoMode) return true;
            else
            {
                lock (lockObject)
                {
                    return ResultToBool(Tango.StopAxes(id));
                }
            }
        }

        /// <summary>
        /// Always reports true; the amplifier call's outcome is not checked.
        /// </summary>
        public override bool SetControllerPower(bool mode)
        {
            lock (lockObject)
            {
                Tango.SetPowerAmplifier(id, mode);
            }
            return true;
        }

        public bool GetPowerAmplifierStatus()
        {
            bool result = false;
            lock (lockObject)
            {
                result = Tango.GetPowerAmplifierStatus(id);
            }
            return result;
        }

        /// <summary>
        /// Sends the reset command under the lock and returns true whatever the reply.
        /// </summary>
        public bool Reset()
        {
            lock (lockObject)
            {
                string reply = Tango.SendString(id, "!reset");
            }
            return true;
        }

        /// <summary>
        /// The reply is discarded; use SendAndReceiveCommand when the answer matters.
        /// </summary>
        public override bool SendCommand(string command)
        {
            lock (lockObject)
            {
                string reply = Tango.SendString(id, command);
            }
            return true;
        }

        /// <summary>
        /// Returns the controller's raw reply string, read under the lock.
        /// </summary>
        public string SendAndReceiveCommand(string command)
        {
            string reply = "";
            lock (lockObject)
            {
                reply = Tango.SendString(id, command);
            }
            return reply;
        }

        /// <summary>
        /// Positions come from each axis's PositionInMillimeter, not from the controller. A null
        /// axis value makes .Value throw. Outside demo mode this returns the origin (0, 0, 0); in
        /// demo mode the exception propagates.
        /// </summary>
        public override Point3D GetPositions()
        {
            if (IsDemoMode) return new Point3D(xAxis.PositionInMillimeter.Value, yAxis.PositionInMillimeter.Value, zAxis.PositionInMillimeter.Value);
            else
            {
                try
                {
                    return new Point3D(xAxis.PositionInMillimeter.Value, yAxis.PositionInMillimeter.Value, zAxis.PositionInMillimeter.Value);
                }
                catch
                {
                    Point3D point = new Point3D();
                    return point;
                }
            }
        }

        /// <summary>
        /// Each target is multiplied by the axis Factor, then OffsetInMicrons divided by 1000 is
        /// added. For example, x = 10 with Factor 1.0 and OffsetInMicrons 250 is sent as 10.25.
        /// </summary>
        public override bool SetPositions(double x)
        {
            lock (lockObject)
            {                
                x *= ((StageAxis)xAxis).Factor;
                x += ((StageAxis)xAxis).OffsetInMicrons / 1000.0;

                Tango.MoveEx(id, x, 0, 0, 0, false, true, 1);
                
            }
            return true;
        }

        /// <summary>
        /// Uses the same scaling as the one-axis overload; the scaled, offset values are also
        /// stored in each axis position field.
        /// </summary>
        public override bool SetPositions(double x, double y)
        {
            lock (lockObject)
            {                
                x *= ((StageAxis)xAxis).Factor;
                x += ((StageAxis)xAxis).OffsetInMicrons / 1000.0;
                                
                y *= ((StageAxis)yAxis).Factor;
                y += ((StageAxis)yAxis).OffsetInMicrons / 1000.0;
                
                Tango.MoveEx(id, x, y, 0, 0, false, true, 2);
                ((StageAxis)xAxis).position = x;
                ((StageAxis)yAxis).position = y;
            }
            return true;
        }

        /// <summary>
        /// Three-axis form of the same move; z is scaled and offset like x and y before the call.
        /// </summary>
        public override bool SetPositions(double x, double y, double z)
        {
            lock (lockObject)
            {                
                x *= ((StageAxis)xAxis).Factor;
                x += ((StageAxis)xAxis).OffsetInMicrons / 1000.0;

                y *= ((StageAxis)yAxis).Factor;
                y += ((StageAxis)yAxis).OffsetInMicrons / 1000.0;

                z *= ((StageAxis)zAxis).Factor;
                z += ((StageAxis)zAxis).OffsetInMicrons / 1000.0;

                Tango.MoveEx(id, x, y, z, 0, false, true, 3);
                ((StageAxis)xAxis).position = x;
                ((StageAxis)yAxis).position = y;
                ((StageAxis)zAxis).position = z;
            }
            return true;
        }

        /// <summary>
        /// Moves with MoveAbs rather than MoveEx. The axis position fields are written only in demo
        /// mode, and then with the unscaled input rather than the values sent.
        /// </summary>
        public override bool SetPositions(Point3D position, bool useOwnTask = true)
        {
            lock (lockObject)
            {
                double x = position.X * ((StageAxis)xAxis).Factor;
                x += ((StageAxis)xAxis).OffsetInMicrons / 1000.0;

                double y = position.Y * ((StageAxis)yAxis).Factor;
                y += ((StageAxis)yAxis).OffsetInMicrons / 1000.0;

                double z = position.Z * ((StageAxis)zAxis).Factor;
                z += ((StageAxis)zAxis).OffsetInMicrons / 1000.0;

                Tango.MoveAbs(id, x, y, z, 0, true);
                if (IsDemoMode)
                {
                    ((StageAxis)xAxis).position = position.X;
                    ((StageAxis)yAxis).position = position.Y;
                    ((StageAxis)zAxis).position = position.Z;                    
                }               
            }
            return true;
        }

        /// <summary>
        /// Redefines the controller's current coordinate for one axis and keeps the other two. The
        /// start point is GetPositions, replaced by the controller's own reading when GetPos
        /// returns 0. Only the first non-null argument, in the order x, y, z, is applied; for
        /// example, Here(5, 3, null) sets x to 5 and ignores y.
        /// </summary>
        public void Here(double? x, double? y, double? z)
        {
            var pos = GetPositions();
            if (!IsDemoMode)
            {
                lock (lockObject)
                {
                    double wx = 0, wy = 0, wz = 0, wa = 0;
                    if (Tango.GetPos(id, ref wx, ref wy, ref wz, ref wa) == 0)
                    {
                        pos = new Point3D(wx, wy, wz);
                    }
                }
            }
            lock (lockObject)
            {
                if (x.HasValue) Tango.SetPos(id, x.Value, pos.Y, pos.Z, 0);
                else if (y.HasValue) Tango.SetPos(id, pos.X, y.Value, pos.Z, 0);
                else if (z.HasValue) Tango.SetPos(id, pos.X, pos.Y, z.Value, 0);
            }
        }

        /// <summary>
        /// Opens the lf210 port at AFC_IP on each call and shows an error box if that fails. It
        /// then stores the start values and pushes laser power, exposure, binning and automatic
        /// power from activeAFCParamSet. The exposure is sent as ten times ExposureTime rounded to
        /// a whole number, so 12.34 becomes "itime 123".
        /// </summary>
        public override void EnableAFC(double currentZPosition, double laserWavelength, AFCMode mode, AFCFailureMode failureMode, double currentObjectiveMagnification)
        {
            try
            {
                AdFoConMode = mode;
                if (lf210 == null)
                {
                    lf210 = new Device();
                }
                if (!lf210.OpenPort(Settings.AFC_IP)) throw new Exception("Couldn't open LF210 controller");
                afcParams = new AdFoConParams()
                {
                    zPosition = currentZPosition,
                    laserWavelength = laserWavelength,
                    mode = mode,
                    failureMode = failureMode,
                    objectiveMagnification = currentObjectiveMagnification
                };
                if (activeAFCParamSet == null) activeAFCParamSet = new AdFoConParamSet();
                lf210.SetLaserIntensityPercent((double)activeAFCParamSet.LaserPowerPercentValue);
                lf210.SendCommand("itime " + (activeAFCParamSet.ExposureTime * 10).ToString("#0"));
                lf210.binning = activeAFCParamSet.Binning;
                lf210.adjustLaserPowerAuto = activeAFCParamSet.LaserPowerAutoAdjustEnabled;
                SetAdFoConState(AFCState.SearchReference);
                afcWorker.DoWork += new DoWorkEventHandler(backgroundWorker_DoWork);
                afcWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(backgroundWorker_RunWorkerCompleted);
                afcWorker.ProgressChanged += new ProgressChangedEventHandler(afcWorker_ProgressChanged);
                // Clears any leftover handshake so the first wait inside the loop really waits.
                AFCContinueAfterExternal = false;
                // Must be true before RunWorkerAsync, because the worker loop runs only while it
                // is set.
                IsAdFoConEnabled = true;
                afcWorker.RunWorkerAsync();
            }
            catch (System.Exception e)
            {
                MessageBox.Show(e.Message, "Error", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Requests cancellation and clears IsAdFoConEnabled, which ends the worker loop at its
        /// next check, then switches the laser off. Any exception, for example lf210 not yet
        /// created, is swallowed.
        /// </summary>
        public override void DisableAFC()
        {
            try
            {
                if (afcWorker.WorkerSupportsCancellation)
                {
                    // Cancel the asynchronous operation.
                    afcWorker.CancelAsync();
                }
                IsAdFoConEnabled = false;
                lf210.LaserOff();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The worker reads this in InFocus and SearchingFine. In Raman mode, WaitForExternal makes
        /// the worker park the stage and wait for ContinueAfterExternal.
        /// </summary>
        public override void SetWaitMode(AFCWaitMode mode)
        {
            AFCWaitMode = mode;
        }

        /// <summary>
        /// Releases the worker from its wait loop; the worker clears the flag again after restoring
        /// z.
        /// </summary>
        public override void ContinueAfterExternal()
        {
            AFCContinueAfterExternal = true;
        }

        /// <summary>
        /// A stage move restarts the search, except while the initial reference search is still
        /// pending, which is left to run.
        /// </summary>
        public override void StagePositionChanged()
        {
            if (AdFoConState != AFCState.SearchReference)
            {
                AdFoConState = AFCState.StartSearching;
            }
        }

        /// <summary>
        /// Keeps IsInFocus in step with the state: it is true only for InFocus.
        /// </summary>
        public void SetAdFoConState(AFCState state)
        {
            AdFoConState = state;
            if (state == AFCState.InFocus) IsInFocus = true;
            else IsInFocus = false;
        }

        /// <summary>
        /// Runs on the worker thread while IsAdFoConEnabled is true and handles one state per pass,
        /// then sleeps 10 ms and reports progress. Exceptions, including the one thrown on
        /// cancellation, are logged to adfocon_logfile.txt and set e.Cancel, but the loop keeps
        /// running. DisableAFC ends it by clearing the flag.
        /// </summary>
        private void backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Get the BackgroundWorker that raised this event.
            BackgroundWorker aworker = sender as BackgroundWorker;

            // Holds the last rough step, so a change of direction can be detected; see the halving
            // below.
            double? lastDelta = null;
            // Set when a candidate z leaves the Failure_Range window around Z_Reference.
            bool tooBig = false;
            // Set when a candidate z leaves the Complete_Range window around the starting z.
            bool tooSmall = false;
            // Candidate z values collected before they are averaged into a final position.
            var lstZ = new List<double>();
            // The search counters persist across passes; reaching coarse focus resets them.
            int observerCounter = 0;
            // Divisor for rough steps; it grows by one each time the try limit is exceeded.
            int baseSteps = 1;
            // Extra milliseconds of rough-stage sleep; it grows along with baseSteps.
            int targetCounter = 0;

            lf210.SetLaserIntensityPercent((double)activeAFCParamSet.LaserPowerPercentValue);
            // Center of the Failure_Range window; it moves to each newly found focus.
            double Z_Reference = afcParams.zPosition;

            while (IsAdFoConEnabled)
            {
                try
                {
                    // Cancellation is raised as an exception, so it goes through the same logging
                    // path as errors.
                    if (aworker.CancellationPending)
                    {
                        throw new Exception("canceled");
                    }

                    int? delta = null;
                    int com1 = 1;
                    switch (AdFoConState)
                    {
                        // Sends SetTarget twice, with buffer clears around it. The stage then
                        // moves up and down by Reference_Range / 1000 around the start z, reads
                        // lf210's delta at each end, and returns to the start. The two readings
                        // give the per-direction scale between stage travel and delta.
                        case AFCState.SearchReference:
                            string debug;
                            lf210.ClearBuffer();
                            debug = lf210.SetTarget();
                            debug = lf210.SetTarget();
                            System.Threading.Thread.Sleep(200);
                            lf210.ClearBuffer();
                            afcParams.paramUp.deltaStage = activeAFCParamSet.Reference_Range / 1000.0;
                            afcParams.paramDown.deltaStage = -activeAFCParamSet.Reference_Range / 1000.0;
                            zAxis.PositionInMillimeter = afcParams.zPosition + afcParams.paramUp.deltaStage;
                            System.Threading.Thread.Sleep(500);
                            var delt1 = lf210.GetDelta(2);
                            zAxis.PositionInMillimeter = afcParams.zPosition + afcParams.paramDown.deltaStage;
                            System.Threading.Thread.Sleep(500);
                            var delt2 = lf210.GetDelta(2);
                            zAxis.PositionInMillimeter = afcParams.zPosition;
                            if (delt1.HasValue && delt2.HasValue)
                            {
                                // The focus thresholds are the measured deltas times
                                // Rough_Focus_Range / Reference_Range and Fine_Focus_Range /
                                // Reference_Range. For example, Reference_Range 20 and
                                // Rough_Focus_Range 5 give fact1 = 4, so a deltaLaser of 400
                                // yields inFocusRangeRough 100.
                                double fact1 = activeAFCParamSet.Reference_Range / activeAFCParamSet.Rough_Focus_Range;
                                double fact2 = activeAFCParamSet.Reference_Range / activeAFCParamSet.Fine_Focus_Range;
                                afcParams.paramUp.deltaLaser = delt1.Value;
                                afcParams.paramUp.inFocusRangeRough = (int)(Math.Abs(afcParams.paramUp.deltaLaser) / fact1);
                                afcParams.paramUp.inFocusRangeFine = (int)(Math.Abs(afcParams.paramUp.deltaLaser) / fact2);
                                afcParams.paramDown.deltaLaser = delt2.Value;
                                afcParams.paramDown.inFocusRangeRough = (int)(Math.Abs(afcParams.paramDown.deltaLaser) / fact1);
                                afcParams.paramDown.inFocusRangeFine = (int)(Math.Abs(afcParams.paramDown.deltaLaser) / fact2);
                                lstZ = new List<double>();
                                AdFoConState = AFCState.Searching;
                            }
                            else
                            {
                                // The state is set before throwing so the loop does not retry the
                                // reference. No case handles ReferenceNotFound, so later passes
                                // only sleep.
                                AdFoConState = AFCState.ReferenceNotFound;
                                throw new Exception("error reference");
                            }
                            break;
                        // Entered after a stage move; drops old candidates and resumes the rough
                        // search without a new reference.
                        case AFCState.StartSearching:
                            lstZ.Clear();
                            AdFoConState = AFCState.Searching;
                            break;
                        // Rough search: the damping sleep grows by targetCounter ms as the search
                        // goes on. A missing reading throws, and the next pass tries again in the
                        // same state.
                        case AFCState.Searching:
                            System.Threading.Thread.Sleep(activeAFCParamSet.Rough_Damping + targetCounter);
                            lf210.ClearBuffer();
                            delta = lf210.GetDelta(2);
                            if (!delta.HasValue) throw new Exception("no value received");
                            delta = delta / com1;
                            afcParams.currentDelta = delta.Value;
                            // Only the upward calibration's rough range serves as the threshold,
                            // for both signs of delta.
                            bool isFocusCoarse = Math.Abs(delta.Value) < afcParams.paramUp.inFocusRangeRough;
                            // Coarse focus resets the counters; the fine stage follows if it is
                            // enabled, otherwise the search ends in focus.
                            if (isFocusCoarse)
                            {
                                observerCounter = 0;
                                baseSteps = 1;
                                targetCounter = 0;
                                lstZ.Clear();
                                if (activeAFCParamSet.Fine_IsEnabled) AdFoConState = AFCState.SearchingFine;
                                else AdFoConState = AFCState.InFocus;
                            }
                            else
                            {
                                observerCounter++;
                                // For example, with Rough_MaxTries 5, the sixth miss resets the
                                // counter, makes baseSteps 2 (halving each step) and adds 1 ms to
                                // each later sleep.
                                if (observerCounter > activeAFCParamSet.Rough_MaxTries)
                                {
                                    observerCounter = 0;
                                    baseSteps++;
                                    targetCounter++;
                                }
                                double Z_Neu = 0;
                                // Converts delta into a stage distance using the calibration for
                                // its sign. For example, deltaStage 0.02 over deltaLaser 400,
                                // times delta 200, gives 0.01.
                                if (delta.Value > 0)
                                {
                                    Z_Neu = afcParams.paramUp.deltaStage / afcParams.paramUp.deltaLaser * (double)delta.Value;
                                }
                                else
                                {
                                    Z_Neu = afcParams.paramDown.deltaStage / afcParams.paramDown.deltaLaser * (double)delta.Value;
                                }
                                Z_Neu = Z_Neu / baseSteps;
                                // lastDelta is filled only when it is empty. When the stored step
                                // and the new step point in opposite directions, the new step is
                                // halved and the store is emptied, which damps overshoot.
                                if (lastDelta.HasValue)
                                {
                                    if (lastDelta.Value < 0 && Z_Neu > 0)
                                    {
                                        Z_Neu = Z_Neu / 2.0;
                                        lastDelta = null;
                                    }
                                    else if (lastDelta.Value > 0 && Z_Neu < 0)
                                    {
                                        Z_Neu = Z_Neu / 2.0;
                                        lastDelta = null;
                                    }
                                }
                                else lastDelta = Z_Neu;
                                // The step is divided by Rough_Stepsize_Factor and subtracted from
                                // the current z; a step of 0.01 with factor 2 moves z down by
                                // 0.005.
                                Z_Neu = zAxis.PositionInMillimeter.Value - Z_Neu / this.activeAFCParamSet.Rough_Stepsize_Factor;
                                tooBig = false;
                                tooSmall = false;
                                // For example, Z_Reference 1.0 with Failure_Range 50 accepts
                                // candidates between 0.95 and 1.05.
                                if (Z_Neu < Z_Reference - activeAFCParamSet.Failure_Range / 1000.0 || Z_Neu > Z_Reference + activeAFCParamSet.Failure_Range / 1000.0) tooBig = true;
                                if (Z_Neu < afcParams.zPosition - activeAFCParamSet.Complete_Range / 1000.0 || Z_Neu > afcParams.zPosition + activeAFCParamSet.Complete_Range / 1000.0) tooSmall = true;
                                // A candidate inside both windows is applied at once. The tenth
                                // candidate is replaced by the average of all ten, which ends the
                                // search and recenters Z_Reference.
                                if (!tooBig && !tooSmall)
                                {
                                    lstZ.Add(Z_Neu);
                                    if (lstZ.Count >= 10)
                                    {
                                        Z_Neu = lstZ.Average();
                                        zAxis.PositionInMillimeter = Z_Neu;
                                        AdFoConState = AFCState.InFocus;
                                        lstZ.Clear();
                                        Z_Reference = zAxis.PositionInMillimeter.Value;
                                    }
                                    else
                                        zAxis.PositionInMillimeter = Z_Neu;
                                }
                                else
                                {
                                    // Stop mode stops at NotFound. Otherwise a Failure_Range
                                    // breach returns to the reference height and counts as in
                                    // focus. A Complete_Range breach only waits as
                                    // LostFocusExternal.
                                    if (afcParams.failureMode == AFCFailureMode.Stop)
                                    {
                                        AdFoConState = AFCState.NotFound;
                                    }
                                    else
                                    {
                                        if (tooBig)
                                        {
                                            zAxis.PositionInMillimeter = Z_Reference;
                                            AdFoConState = AFCState.InFocus;
                                        }
                                        else if (tooSmall)
                                        {
                                            AdFoConState = AFCState.LostFocusExternal;
                                        }
                                    }
                                    lstZ.Clear();
                                }
                            }
                            break;
                        // Fine search uses the same conversion as the rough stage but divides by
                        // Fine_Stepsize_Factor. It has no baseSteps or direction halving, and it
                        // averages Fine_MaxTries candidates instead of ten.
                        case AFCState.SearchingFine:
                            System.Threading.Thread.Sleep(activeAFCParamSet.Fine_Damping);
                            lf210.ClearBuffer();
                            delta = lf210.GetDelta(2);
                            if (!delta.HasValue) throw new Exception("no value received");
                            delta = delta / com1;
                            afcParams.currentDelta = delta.Value;
                            // Despite the variable name, this compares against the fine range from
                            // the upward calibration.
                            isFocusCoarse = Math.Abs(delta.Value) < afcParams.paramUp.inFocusRangeFine;
                            if (isFocusCoarse)
                            {
                                AdFoConState = AFCState.InFocus;
                                lstZ.Clear();
                                Z_Reference = zAxis.PositionInMillimeter.Value;
                            }
                            else
                            {
                                double Z_Neu = 0;
                                if (delta.Value > 0)
                                {
                                    Z_Neu = (afcParams.paramUp.deltaStage / afcParams.paramUp.deltaLaser * (double)delta.Value);
                                }
                                else
                                {
                                    Z_Neu = (afcParams.paramDown.deltaStage / afcParams.paramDown.deltaLaser * (double)delta.Value);
                                }
                                Z_Neu = Z_Neu / activeAFCParamSet.Fine_Stepsize_Factor;
                                Z_Neu = zAxis.PositionInMillimeter.Value - Z_Neu;
                                tooBig = false;
                                tooSmall = false;
                                if (Z_Neu < Z_Reference - activeAFCParamSet.Failure_Range / 1000.0 || Z_Neu > Z_Reference + activeAFCParamSet.Failure_Range / 1000.0) tooBig = true;
                                if (Z_Neu < afcParams.zPosition - activeAFCParamSet.Complete_Range / 1000.0 || Z_Neu > afcParams.zPosition + activeAFCParamSet.Complete_Range / 1000.0) tooSmall = true;
                                // Only a Failure_Range breach decides here; a candidate outside
                                // Complete_Range but inside Failure_Range is still applied.
                                if (!tooBig)
                                {
                                    lstZ.Add(Z_Neu);
                                    if (lstZ.Count >= activeAFCParamSet.Fine_MaxTries)
                                    {
                                        Z_Neu = lstZ.Average();
                                        zAxis.PositionInMillimeter = Z_Neu;
                                        AdFoConState = AFCState.InFocus;
                                        Z_Reference = zAxis.PositionInMillimeter.Value;
                                    }
                                    else
                                        zAxis.PositionInMillimeter = Z_Neu;
                                }
                                if (tooBig)
                                {
                                    if (afcParams.failureMode == AFCFailureMode.Stop)
                                    {
                                        AdFoConState = AFCState.NotFound;
                                    }
                                    else
                                    {
                                        // In Raman mode with WaitForExternal, z moves by
                                        // AFC_RamanOffset / 1000 and the laser is optionally
                                        // switched off. The thread then spins, pumping application
                                        // events, until ContinueAfterExternal, and afterwards
                                        // restores the laser and z. The state stays
                                        // LostFocusExternal after the wait.
                                        if (afcParams.mode == AFCMode.Raman && AFCWaitMode == AFCWaitMode.WaitForExternal)
                                        {
                                            double oldZ = zAxis.PositionInMillimeter.Value;
                                            double newZ = oldZ + Settings.AFC_RamanOffset / 1000.0;
                                            zAxis.PositionInMillimeter = newZ;
                                            if (Settings.AFC_RamanSwitchOffLaser) lf210.LaserOff();
                                            AdFoConState = AFCState.LostFocusExternal;
                                            while (!AFCContinueAfterExternal)
                                            {
                                                Global.application.DoEvents(false);
                                                if (aworker.CancellationPending)
                                                {
                                                    throw new Exception("canceled");
                                                }
                                            }
                                            if (Settings.AFC_RamanSwitchOffLaser) lf210.LaserOn();                                            
                                            zAxis.PositionInMillimeter = oldZ;
                                            AFCContinueAfterExternal = false;
                                        }
                                        else AdFoConState = AFCState.LostFocusExternal;
                                    }
                                }
                            }
                            break;
                        // In Raman mode with WaitForExternal, every pass parks the stage at the
                        // Raman offset and waits for ContinueAfterExternal, so each release starts
                        // another park-and-wait cycle. Otherwise one reading is taken per pass,
                        // and the state holds until StagePositionChanged or another setter changes
                        // it.
                        case AFCState.InFocus:
                        case AFCState.ManualIntervention:
                            lstZ.Clear();
                            if (afcParams.mode == AFCMode.Raman && AFCWaitMode == AFCWaitMode.WaitForExternal)
                            {
                                double oldZ = zAxis.PositionInMillimeter.Value;
                                double newZ = oldZ + Settings.AFC_RamanOffset / 1000.0;
                                zAxis.PositionInMillimeter = newZ;
                                if (afcParams.mode == AFCMode.Raman && Settings.AFC_RamanSwitchOffLaser) lf210.LaserOff();
                                IsInFocus = true;
                                while (!AFCContinueAfterExternal)
                                {
                                    Global.application.DoEvents(false);
                                    if (aworker.CancellationPending)
                                    {
                                        throw new Exception("canceled");
                                    }
                                }
                                if (afcParams.mode == AFCMode.Raman && Settings.AFC_RamanSwitchOffLaser) lf210.LaserOn();
                                zAxis.PositionInMillimeter = oldZ;
                                AFCContinueAfterExternal = false;
                            }
                            else
                            {
                                lf210.GetDelta(1);
                            }
                            break;
                        // Idle state: candidates are dropped and nothing moves until
                        // StagePositionChanged restarts the search.
                        case AFCState.LostFocusExternal:
                            lstZ.Clear();
                            break;
                    }
                    // Paces the loop and raises ProgressChanged once per pass.
                    System.Threading.Thread.Sleep(10);
                    aworker.ReportProgress(1);
                }
                catch (System.Exception exception)
                {
                    // Marks the worker result as canceled; the while condition, not this flag,
                    // decides whether the loop goes on.
                    e.Cancel = true;
                    Logfile.AddString("adfocon_logfile.txt", exception.Message);
                }
            }
        }

        /// <summary>
        /// Integer division truncates toward zero, so a reading of 7 with divisor 2 gives 3; a
        /// missing reading stays null.
        /// </summary>
        private int? GetDelta(int averageCounts, int divisor)
        {
            int? value = lf210.GetDelta(averageCounts);
            if (!value.HasValue) return null;
            else return value.Value / divisor;
        }

        /// <summary>
        /// Sends "target" to lf210; the reply and any exception are discarded.
        /// </summary>
        public void SetTarget()
        {
            try
            {
                string result = lf210.SendCommand("target");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Subscribed in EnableAFC; completion needs no handling here.
        /// </summary>
        private void backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
        }

        /// <summary>
        /// Subscribed in EnableAFC; the progress reported on each loop pass is not acted on here.
        /// </summary>
        private void afcWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
        }
    }
}
