/*
 * Builds one logical stage whose X, Y and Z axes are borrowed from other registered stages or wrap
 * power board motors, chosen by settings stored in an XML file next to the assembly. LoadSettings
 * and SaveSettings build that file's name from the communication port and serial number, so both
 * must be set before either is called. Open resolves each axis's device ID first as a stage GUID,
 * then as a motor ID, and falls back to an unavailable axis. Close closes each distinct borrowed
 * parent stage once. The AFC methods forward to a pipe client, while the focus-plugin region moves
 * the z axis of Global.AFC_Stage under that stage's lock.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Media3D;
using PeldaRa.Library.PlugInSystem.MotorizedStage;
using VistaControl.Remoting.AFC;
using AFCWaitMode = PeldaRa.Library.PlugInSystem.MotorizedStage.AFCWaitMode;
using AFCState = VistaControl.Remoting.AFC.AFCState;

namespace MotorizedStage.Custom
{
    /// <summary>
    /// Stage whose axes are taken from other stages or from power board motors.
    /// </summary>
    public class Stage : StageBase, ICallback
    {
        private int resultStage;
        /// <summary>
        /// Pipe client whose pipeProxy receives every AFC call made by the methods near the end of
        /// this class.
        /// </summary>
        internal Client client = new Client();
        internal bool isAFCEnabled = false;

        /// <summary>
        /// Instantiate class
        /// </summary>
        public Stage()
            : base()
        {
            // Field initializers run before this body, so the default axes already exist;
            // parenting them to this stage lets Close tell owned axes from borrowed ones.
            _xAxis.parent = this;
            _yAxis.parent = this;
            _zAxis.parent = this;
        }

        /// <summary>
        /// Convert zaber return to boolean
        /// </summary>
        /// <param name="result">Int result</param>
        /// <returns>bool result</returns>
        private bool ResultToBool(int result)
        {
            // Zero maps to true and any other value to false.
            if (result == 0) return true;
            else return false;
        }

        /// <summary>
        /// Reference to the settings control
        /// </summary>
        public override Control SettingsControl
        {
            get
            {
                return settingsControl;
            }
        }

        /// <summary>
        /// Default axes; Open replaces them when the settings point an axis at another stage's axis
        /// or at a power board motor.
        /// </summary>
        private PeldaRa.Library.PlugInSystem.MotorizedStage.StageAxisBase _xAxis = new StageAxisBase("X","x");
        private PeldaRa.Library.PlugInSystem.MotorizedStage.StageAxisBase _yAxis = new StageAxisBase("Y","y");
        private PeldaRa.Library.PlugInSystem.MotorizedStage.StageAxisBase _zAxis = new StageAxisBase("Z","z");

        /// <summary>
        /// Shared lock object: Here locks this instance's copy, and the z-move methods lock the
        /// copy on Global.AFC_Stage, so z moves through those methods run one at a time.
        /// </summary>
        internal string lockObject = "lockObject";

        /// <summary>
        /// Get the stage type
        /// </summary>
        public override string Manufacturer
        {
            get { return "GARVARIO"; }
        }

        /// <summary>
        /// Get the controller for the stage
        /// </summary>
        public override string ControllerName
        {
            get { return "Custom"; }
        }

        /// <summary>
        /// Reference to x axis
        /// </summary>
        public override StageAxisBase xAxis
        {
            get { return _xAxis; }
        }

        /// <summary>
        /// Reference to y axis
        /// </summary>
        public override StageAxisBase yAxis
        {
            get { return _yAxis; }
        }

        /// <summary>
        /// Reference to z axis
        /// </summary>
        public override StageAxisBase zAxis
        {
            get { return _zAxis; }
        }

        /// <summary>
        /// List of available acquisition modes
        /// </summary>
        public override List<AcquisitionMode> AvailableModes
        {
            get
            {
                // A new list is built on each read and lists all eight modes, whatever the axis
                // configuration is.
                List<AcquisitionMode> list = new List<AcquisitionMode>();
                list.Add(AcquisitionMode.Forward);
                list.Add(AcquisitionMode.Reverse);
                list.Add(AcquisitionMode.FastForward);
                list.Add(AcquisitionMode.FastReverse);
                list.Add(AcquisitionMode.Wobbling);
                list.Add(AcquisitionMode.Bidirectional);
                list.Add(AcquisitionMode.FastBidirectional);
                list.Add(AcquisitionMode.Snake);

                return list;
            }
        }

        /// <summary>
        /// List of available fast acquisition modes
        /// </summary>
        public override List<AcquisitionMode> AvailableFastModes
        {
            get
            {
                // Empty when trigger mode is unavailable; otherwise six modes, leaving out
                // Bidirectional and Snake.
                List<AcquisitionMode> list = new List<AcquisitionMode>();
                if (IsTriggerModeAvailable)
                {
                    list.Add(AcquisitionMode.Forward);
                    list.Add(AcquisitionMode.Reverse);
                    list.Add(AcquisitionMode.FastForward);
                    list.Add(AcquisitionMode.FastReverse);
                    list.Add(AcquisitionMode.Wobbling);
                    list.Add(AcquisitionMode.FastBidirectional);
                }
                
                return list;
            }
        }


        /// <summary>
        /// LoadSettings replaces this object wholesale, so the ShowButton and ShowWobbleButton
        /// properties below always read whichever instance is current.
        /// </summary>
        internal StageSettings Settings = new StageSettings();

        public override bool ShowButton
        {
            get => Settings.ShowButton;
            set => Settings.ShowButton = value;
        }

        public override bool ShowWobbleButton
        {
            get => Settings.ShowWobble;
            set => Settings.ShowWobble = value;
        }

        /// <summary>
        /// Load and apply changed settings
        /// </summary>
        /// <returns>true if file exists</returns>
        public bool LoadSettings()
        {
            // The ".dll" part of the assembly path is swapped for the port and serial, so an
            // assembly named Plugin.dll with port and serial both "Custom1" reads
            // Plugin_Custom1_Custom1.xml.
            string fileName = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + Settings.CommunicationPort+"_"+Settings.Serialnumber+ ".xml");
            if (System.IO.File.Exists(fileName))
            {
                // The deserialized object supplies the axis devices, indices, step factors and
                // offsets that Open uses.
                Settings = PeldaRa.Library.Tools.XmlSerializationHelper.Deserialize<StageSettings>(fileName);

                return true;
            }
            else return false;
        }

        internal int id = -1;
        /// <summary>
        /// Saves changed settings
        /// </summary>
        public void SaveSettings()
        {
            // Uses the same naming as LoadSettings, so a save followed by a load with unchanged
            // port and serial reads back the same file.
            string fileName = System.Reflection.Assembly.GetExecutingAssembly().Location.Replace(".dll", "_" + Settings.CommunicationPort + "_" + Settings.Serialnumber + ".xml");
            PeldaRa.Library.Tools.XmlSerializationHelper.Serialize<StageSettings>(fileName, Settings);
        }
        private SettingsControl settingsControl = new SettingsControl();

        /// <summary>
        /// Open communication to this stage
        /// </summary>
        /// <returns>true if open</returns>
        public override bool Open()
        {
            try
            {
                // An already open stage keeps its current axis bindings; Close it first so the
                // next Open rebinds the axes from the settings.
                if (IsOpen) return true;

                // The return value is ignored, so a missing file leaves the in-memory settings in
                // effect.
                LoadSettings();

                StageBase _stage = null;
                BRARARIO.Hardware.PowerBoard.Devices.MotorLinearStage motor = null;


                // LOAD X AXIS

                // Check if a new stage is defined
                _stage = StageBase.GetStageFromGUID(Settings.xDevice);
                // The same ID is tried both as a stage GUID and as a motor ID, and a matching
                // stage wins. If a motor is found but is not a MotorLinearStage, the explicit cast
                // throws and Open returns false.
                motor = (BRARARIO.Hardware.PowerBoard.Devices.MotorLinearStage)PeldaRa.Library.Global.Hardware.PowerBoards.GetMotorByCompleteID(Settings.xDevice);
                if (_stage != null)
                {
                    // Index 0 creates a fresh axis, and 1 to 3 borrow the source stage's x, y or z
                    // axis; for example, index 2 makes this stage's X drive the source's Y. Any
                    // other index keeps the axis object currently held.
                    switch(Settings.xDeviceAxisIndex)
                    {
                        case 0:
                            _xAxis = new StageAxisBase("X","x");
                            break;
                        case 1:
                            _xAxis = _stage.xAxis;
                            break;
                        case 2:
                            _xAxis = _stage.yAxis;
                            break;
                        case 3:
                            _xAxis = _stage.zAxis;
                            break;
                    }

                    // The parent is the source stage, so Close later closes that stage rather than
                    // this one.
                    _xAxis.parent = _stage;
                    _xAxis.IsAvailable = Settings.xIsAvailable;

                    // Opens the source stage so the borrowed axis can move; its result is not
                    // checked.
                    _xAxis.parent.Open();
                }
                else if(motor!=null)
                {
                    // A motor-backed axis is parented to this stage, so Close does not close
                    // anything for it.
                    _xAxis = new StageAxisPowerBoardMotor("X", motor);
                    _xAxis.parent = this;
                    _xAxis.IsAvailable = Settings.xIsAvailable;
                    (_xAxis as StageAxisPowerBoardMotor).StepsPerMillimeter = Settings.xStepsPerMillimeter;
                    (_xAxis as StageAxisPowerBoardMotor).ZeroPositionOffset = Settings.xZeroPositionOffset;
                }
                else
                {
                    // With no stage or motor found, the axis object already held (the default, or
                    // one from an earlier Open) is kept but marked unavailable.
                    _xAxis.IsAvailable = false;
                    _xAxis.parent = this;
                }



                // LOAD Y AXIS

                // Check if a new stage is defined
                _stage = StageBase.GetStageFromGUID(Settings.yDevice);
                // Same resolution as for X, driven by the y settings.
                motor = (BRARARIO.Hardware.PowerBoard.Devices.MotorLinearStage)PeldaRa.Library.Global.Hardware.PowerBoards.GetMotorByCompleteID(Settings.yDevice);
                if (_stage != null)
                {
                    switch(Settings.yDeviceAxisIndex)
                    {
                        case 0:
                            _yAxis = new StageAxisBase("Y","y");
                            break;
                        case 1:
                            _yAxis = _stage.xAxis;
                            break;
                        case 2:
                            _yAxis = _stage.yAxis;
                            break;
                        case 3:
                            _yAxis = _stage.zAxis;
                            break;
                    }

                    _yAxis.parent = _stage;
                    _yAxis.IsAvailable = Settings.yIsAvailable;

                    _yAxis.parent.Open();
                }
                else if(motor!=null)
                {
                    _yAxis = new StageAxisPowerBoardMotor("Y", motor);
                    _yAxis.parent = this;
                    _yAxis.IsAvailable = Settings.yIsAvailable;
                    (_yAxis as StageAxisPowerBoardMotor).StepsPerMillimeter = Settings.yStepsPerMillimeter;
                    (_yAxis as StageAxisPowerBoardMotor).ZeroPositionOffset = Settings.yZeroPositionOffset;
                }
                else
                {
                    _yAxis.IsAvailable = false;
                    _yAxis.parent = this;
                }



                // LOAD Z AXIS

                // Check if a new stage is defined
                _stage = StageBase.GetStageFromGUID(Settings.zDevice);
                // Same resolution as for X, driven by the z settings.
                motor = (BRARARIO.Hardware.PowerBoard.Devices.MotorLinearStage)PeldaRa.Library.Global.Hardware.PowerBoards.GetMotorByCompleteID(Settings.zDevice);
                if (_stage != null)
                {
                    switch(Settings.zDeviceAxisIndex)
                    {
                        case 0:
                            _zAxis = new StageAxisBase("Z","z");
                            break;
                        case 1:
                            _zAxis = _stage.xAxis;
                            break;
                        case 2:
                            _zAxis = _stage.yAxis;
                            break;
                        case 3:
                            _zAxis = _stage.zAxis;
                            break;
                    }

                    _zAxis.parent = _stage;
                    _zAxis.IsAvailable = Settings.zIsAvailable;

                    _zAxis.parent.Open();
                }
                else if(motor!=null)
                {
                    _zAxis = new StageAxisPowerBoardMotor("Z", motor);
                    _zAxis.parent = this;
                    _zAxis.IsAvailable = Settings.zIsAvailable;
                    (_zAxis as StageAxisPowerBoardMotor).StepsPerMillimeter = Settings.zStepsPerMillimeter;
                    (_zAxis as StageAxisPowerBoardMotor).ZeroPositionOffset = Settings.zZeroPositionOffset;
                }
                else
                {
                    _zAxis.IsAvailable = false;
                    _zAxis.parent = this;
                }


                // Set status

                IsOpen = true;

                // IsOpen is set only after all three axes are resolved; an exception partway
                // leaves IsOpen false, but axes already rebound and source stages already opened
                // stay that way.
                return true;
            }
            catch (Exception ex)
            {
                // The error text goes to SetMessage, and the caller gets false.
                SetMessage(ex.Message);

                return false;
            }
        }

        /// <summary>
        /// Read out properties of the stage
        /// </summary>
        public void ReadoutProperties()
        {
            // ConnectionString is refreshed from the settings only when the stage is open and not
            // in demo mode.
            if (IsOpen && !IsDemoMode)
            {
                ConnectionString = Settings.CommunicationPort;
            }
        }

        /// <summary>
        /// Close this driver
        /// </summary>
        /// <returns></returns>
        public override bool Close()
        {
            try
            {
                // The stage's thread is stopped before the stage is marked closed and any source
                // stage is closed.
                StopThread();

                // Set status
                IsOpen = false;
                            
                // No connection is available in demo mode
                if (IsDemoMode)
                    return true;

                // Close connections
                if (xAxis.parent != this) xAxis.parent.Close();
                // Each distinct parent is closed once. For example, if X and Y both borrow from
                // stage A and Z is motor-backed, the X line closes A, Y is skipped because it
                // shares A, and Z is skipped because its parent is this stage.
                if (yAxis.parent != this && xAxis.parent != yAxis.parent) yAxis.parent.Close();
                if (zAxis.parent != this && zAxis.parent != xAxis.parent && zAxis.parent != yAxis.parent) zAxis.parent.Close();

                return true;
            }
            catch (Exception ex)
            {
                SetMessage(ex.Message);

                return false;
            }
        }

        /// <summary>
        /// Opens the control if one is provided for this stage
        /// </summary>
        /// <returns>true if the control was shown</returns>
        public override bool OpenControl()
        {
            return false;
        }

        /// <summary>
        /// Stop the stage
        /// </summary>
        /// <returns>true if stopped</returns>
        public override bool Stop()
        {
            // Both branches report success without sending a command to any axis.
            if (IsDemoMode)
                return true;
            else
            {
                try
                {
                    return true;
                }
                catch { return false; }
            }
        }

        public override bool SetControllerPower(bool mode)
        {
            // Reports success without changing anything.
            return true;
        }

        /// <summary>
        /// Get Stage position
        /// </summary>
        /// <returns>3D position</returns>
        public override Point3D GetPositions()
        {
            // Each axis position is a nullable value that is cast to double. In demo mode an
            // exception from this cast propagates; otherwise it is caught and the origin (0,0,0)
            // is returned.
            if (IsDemoMode)
                return new Point3D((double)xAxis.PositionInMillimeter, (double)yAxis.PositionInMillimeter, (double)zAxis.PositionInMillimeter);
            else
            {
                try
                {
                    return new Point3D((double)xAxis.PositionInMillimeter, (double)yAxis.PositionInMillimeter, (double)zAxis.PositionInMillimeter);
                }
                catch { return new Point3D(); }
            }
        }

        public override bool SetPositions(Point3D position,bool useOwnTask = true)
        {
            // Movement is left entirely to the base class implementation.
            return base.SetPositions(position,useOwnTask);
        }

        /// <summary>
        /// Sets this point into memory
        /// </summary>
        /// <param name="x">x as set by user interface</param>
        /// <param name="y">y as set by user interface</param>
        /// <param name="z">z as set by user interface</param>
        public void Here(double? x, double? y, double? z)
        {
            // The position is read before the lock is taken.
            Point3D point_ = GetPositions();
            if (!IsDemoMode)
            {
                lock(lockObject)
                {
                            Double zValue = 0; 
                            Double xValue = 0; 
                            Double yValue = 0; 
                            Double wValue = 0;
                }
            }
        }
        public override void EnableAFC(double currentZPosition, double laserWavelength, AFCMode mode, AFCFailureMode failureMode, double currentObjectiveMagnification)
        {
            try
            {
            }
            catch (Exception)
            {
                System.Windows.MessageBox.Show("Couldn't connect to AFC software");
            }
            // IsAdFoConEnabled is set only if this forwarded call returns without throwing.
            client.pipeProxy.EnableAFC(currentZPosition, laserWavelength, mode, failureMode, currentObjectiveMagnification);

            IsAdFoConEnabled = true;
        }

        public override void DisableAFC()
        {
            // The flag is cleared only after the proxy call returns.
            client.pipeProxy.DisableAFC();
            IsAdFoConEnabled = false;
        }

        public override void SetWaitMode(AFCWaitMode mode)
        {
            // The two AFCWaitMode enums are converted by numeric value, so a member maps to
            // whichever remote member has the same underlying number.
            client.pipeProxy.SetWaitMode((VistaControl.Remoting.AFC.AFCWaitMode)mode);
        }

        public override void ContinueAfterExternal()
        {
            // Forwards straight to the remote AFC service with no local state change.
            client.pipeProxy.ContinueAfterExternal();
        }

        public override void StagePositionChanged()
        {
            // Lets the remote AFC service know that the stage has moved.
            client.pipeProxy.StagePositionChanged();
        }
        #region FCS plugin implementation
        /// <summary>
        /// The methods in this region act on Global.AFC_Stage's z axis, not on this instance's
        /// axes.
        /// </summary>
        public double GetZPosition()
        {
                try
                {
                    // A null position or a missing AFC stage throws here, and the method returns
                    // NaN instead.
                    return Global.AFC_Stage.zAxis.PositionInMillimeter.Value;
                }
                catch (Exception)
                {
                    return double.NaN;
                }
        }

        public bool SetZPosition(double pos)
        {
                try
                {
                    // Takes the same lock as MoveUp and MoveDown, so this assignment cannot run
                    // while one of their moves is waiting.
                    lock (Global.AFC_Stage.lockObject)
                    {
                        Global.AFC_Stage.zAxis.PositionInMillimeter = pos;
                    }
                    // True means the assignment returned, not that the axis has reached the
                    // position.
                    return true;
                }
                catch (Exception ex)
                {
                    return false;
                }
        }

        /// <summary>
        /// Math.Abs makes the sign of value irrelevant: starting at 2.0, both MoveUp(0.5) and
        /// MoveUp(-0.5) target 2.5 and return 2.5.
        /// </summary>
        public double MoveUp(double value)
        {
            double lastPosition = 0;
            lock (Global.AFC_Stage.lockObject)
            {
                try
                {
                    lastPosition = Global.AFC_Stage.zAxis.PositionInMillimeter.Value;
                    Global.AFC_Stage.zAxis.StartMoveToPositionInMillimeter(lastPosition + Math.Abs(value));
                    // The lock is held for the whole wait, so other threads calling these methods
                    // block until the move ends. DoEvents keeps UI messages flowing, and a call
                    // arriving on the same thread re-enters the lock because Monitor locks are
                    // reentrant.
                    while (Global.AFC_Stage.zAxis.IsAxisMoving)
                        PeldaRa.Library.Global.application.DoEvents(false);
                    return lastPosition + Math.Abs(value);
                }
                catch (Exception ex)
                {
                    // On any exception the step argument is returned unchanged (for example 0.5),
                    // not a position.
                    return value;
                }
            }
        }

        /// <summary>
        /// The mirror of MoveUp: starting at 2.0, MoveDown(0.5) or MoveDown(-0.5) targets and
        /// returns 1.5.
        /// </summary>
        public double MoveDown(double value)
        {
            double lastPosition = 0;
            lock (Global.AFC_Stage.lockObject)
            {
                try
                {
                    lastPosition = Global.AFC_Stage.zAxis.PositionInMillimeter.Value;
                    Global.AFC_Stage.zAxis.StartMoveToPositionInMillimeter(lastPosition - Math.Abs(value));
                    while (Global.AFC_Stage.zAxis.IsAxisMoving)
                        PeldaRa.Library.Global.application.DoEvents(false);
                    return lastPosition - Math.Abs(value);
                }
                catch (Exception ex)
                {
                    return value;
                }
            }
        }
        #endregion
        public void SetAdFoConState(AFCState state)
        {
            // The state is mapped by member name through ToString and Enum.Parse; for example,
            // InFocus maps to the plugin member named InFocus, and a name the plugin enum lacks
            // throws ArgumentException.
            AdFoConState = (PeldaRa.Library.PlugInSystem.MotorizedStage.AFCState)Enum.Parse(typeof(PeldaRa.Library.PlugInSystem.MotorizedStage.AFCState), state.ToString());

            // IsInFocus is true only for InFocus and false for every other state.
            if (state == AFCState.InFocus)
                IsInFocus = true;
            else
                IsInFocus = false;
        }
    }
}
