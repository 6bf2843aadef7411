/*
 * Models one three-axis controller reached through GCS2_64 calls, with a demo mode in which the
 * axes only remember their last target. Open connects over RS232, checks the identification
 * string, loads the settings file keyed by the controller's serial number, enables the three axes
 * and waits until they stop moving. The StageAxis objects share this stage's id, Settings and
 * lockObject: their position setters convert and clamp targets and send MOV, while their getters
 * call GetPositions here. SetPositions moves X, then Y, then Z, each move blocking until the
 * controller reports no axis moving. Close ends the connection but keeps id.
 */
using System;
using System.Collections.Generic;
using System.Windows.Media.Media3D;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem.MotorizedStage;
using PeldaRa.Library.Tools;
using System.IO;
using System.Windows.Controls;
using System.Text;
using PeldaRa.Library.IO.SerialPort;
using System.Threading.Tasks;
using wrapper;

namespace MotorizedStage.PI
{
    public class Stage: StageBase
    {
        #region Member
        /// <summary>
        /// Each axis is created with its name, which StageAxis maps to controller axis 1, 2 or 3;
        /// the constructor then points each axis back to this stage.
        /// </summary>
        private StageAxis _xAxis = new StageAxis("X", "x");
        private StageAxis _yAxis = new StageAxis("Y", "y");
        private StageAxis _zAxis = new StageAxis("Z", "z");
        #endregion

        #region Internal        
        /// <summary>
        /// Locked by the axis position getter, setter and IsAxisMoving around their controller
        /// calls; Stage's own methods do not take it.
        /// </summary>
        internal string lockObject = "lockObject";
        /// <summary>
        /// LoadSettings replaces this object entirely, so it should always be read through the
        /// field rather than through an earlier saved reference; the driver, the axes and Close all
        /// read it.
        /// </summary>
        internal StageSettings Settings = new StageSettings();
        /// <summary>
        /// Controller handle passed to every GCS2_64 call here and in StageAxis; it is -1 until
        /// Open connects and is set back to -1 when the connection attempt times out.
        /// </summary>
        internal int id = -1;
        #endregion

        #region Private
        /// <summary>
        /// Shared 1024-character buffer filled by the qIDN and qSSN queries in Open and
        /// ReadoutProperties.
        /// </summary>
        private StringBuilder sResult = new StringBuilder(1024);
        #endregion

        #region Custom Control
        private SettingsControl settingsControl = new SettingsControl();
        #endregion

        public Stage()
        {
            _xAxis.parent = this;
            _yAxis.parent = this;
            _zAxis.parent = this;
        }

        private bool ResultToBool(int result)
        {
            if (result == 0)
                return true;
            return false;
        }
        private void InitController()
        {
            double value = 1.0; // 1.0 is full movement!

            _xAxis.resolution = value;
            _yAxis.resolution = value;
            _zAxis.resolution = value;
        }

        /// <summary>
        /// Same unbounded busy-wait as the axis version: it ends when all three axes have stopped and
        /// throws if the query fails.
        /// </summary>
        private void WaitForEndOfMovement()
        {
            // Every flag starts at 1, so at least one IsMoving query is made before the loop can
            // end.
            int[] isMoving = new int[] { 1, 1, 1 };

            while (isMoving[0] == 1 || isMoving[1] == 1 || isMoving[2] == 1)
            {

                
                if (GCS2_64.IsMoving(id, string.Empty, isMoving) == 0)
                {
                    // Error 
                    throw new Exception();
                }

            }
        }
        #region Overrides
        public override Control SettingsControl
        {
            get
            {
                return settingsControl;
            }
        }
        public override string Manufacturer
        {
            get
            {
                return "PI";
            }
        }
        public override string ControllerName
        {
            get
            {
                return "E-727";
            }
        }
        public override bool ShowWobbleButton
        {
            get
            {
                // The wobble flag lives in Settings, so it is persisted whenever the stage
                // settings are saved.
                return Settings.ShowWobble;
            }
            set
            {
                Settings.ShowWobble = value;
            }
        }
        public override StageAxisBase xAxis
        {
            get
            {
                return _xAxis;
            }
        }
        public override StageAxisBase yAxis
        {
            get
            {
                return _yAxis;
            }
        }
        public override StageAxisBase zAxis
        {
            get
            {
                return _zAxis;
            }
        }
        public override List<AcquisitionMode> AvailableModes
        {
            get
            {
                // Builds a fresh list of seven modes on each read, so changes made by a caller
                // don't affect later reads.
                List<AcquisitionMode> _list = new List<AcquisitionMode>(); 
                
                _list.Add(AcquisitionMode.Normal);
                _list.Add(AcquisitionMode.Accumulation);
                _list.Add(AcquisitionMode.Kinetics);
                _list.Add(AcquisitionMode.FastKinetics);
                _list.Add(AcquisitionMode.RunTillAbort);
                _list.Add(AcquisitionMode.Scan);
                _list.Add(AcquisitionMode.Externaltrigger);
                return _list; 
            }
        }
        public override List<AcquisitionMode> AvailableFastModes
        {
            get
            {
                List<AcquisitionMode> _list = new List<AcquisitionMode>();

                // IsTriggerModeAvailable always returns false in this class, so this list comes
                // back empty.
                if (IsTriggerModeAvailable)
                {
                    _list.Add(AcquisitionMode.Normal);
                    _list.Add(AcquisitionMode.FastKinetics);
                    _list.Add(AcquisitionMode.RunTillAbort);
                    _list.Add(AcquisitionMode.Scan);
                }

                return _list;
            }
        }
        public override bool IsTriggerModeAvailable
        {
            get
            {
                return false;
            }
        }
        #endregion

        public bool LoadSettings()
        {
            // The per-stage file name inserts the serial number: with assembly "Foo.dll" and
            // serial "123" it becomes SettingsPluginsPath + "Foo_123.xml".
            string _filename = PeldaRa.Library.Global.SettingsPluginsPath + Global.GetAssemblyName().Replace(".dll", "_" + this.Settings.Serialnumber + ".xml");

            // Returns true only when a file was found; otherwise the current Settings, including
            // any serial number and port set by the caller, stay as they are.
            if (File.Exists(_filename))
            {
                // The deserialized object replaces Settings entirely, so values assigned before
                // the call survive only if the file holds them.
                Settings = XmlSerializationHelper.Deserialize<StageSettings>(_filename);
                return true;
            }

            return false;
        }
        public void SaveSettings()
        {
            string _filename = PeldaRa.Library.Global.SettingsPluginsPath + Global.GetAssemblyName().Replace(".dll", "_" + this.Settings.Serialnumber + ".xml");

            XmlSerializationHelper.Serialize<StageSettings>(_filename, Settings);
        }
        public override bool Open()
        {
            try
            {
                // Calling Open on a stage that is already open returns true without reconnecting.
                if (this.IsOpen) return true;

                // The ports "Demo" and "None" both select demo mode; any other value is treated as
                // a COM port name.
                if (this.Settings.CommunicationPort == "Demo" || this.Settings.CommunicationPort == "None")
                {
                    IsDemoMode = true;
                }
                else IsDemoMode = false;

                _xAxis.parent = this;
                _yAxis.parent = this;
                _zAxis.parent = this;

                // Init Object                
                if (!IsDemoMode)
                {
                    try
                    {
                        // Takes the number out of the port name: "COM3" becomes "com3", then "3",
                        // then 3; a name without a number makes int.Parse throw, and the catch
                        // below reports it.
                        int p = int.Parse(this.Settings.CommunicationPort.ToLower().Replace("com", ""));
                        // The value returned here is later passed to GetControllerID, whose result
                        // becomes the id used for all further calls.
                        id = GCS2_64.TryConnectRS232(p, 115200);

                        // Polls without delay for up to 2 seconds: the loop ends when IsConnecting
                        // reports 0, taking the controller id, or on timeout with id set to -1.
                        DateTime timeout = DateTime.Now.AddSeconds(2);
                        bool waiting = true;
                        while (waiting)
                        {
                            int isConnecting = 0;
                            int ret = GCS2_64.IsConnecting(id, ref isConnecting);

                            if (isConnecting == 0)
                            {
                                waiting = false;
                                id = GCS2_64.GetControllerID(id);
                                break;
                            }

                            if (DateTime.Now > timeout)
                            {
                                id = -1;
                                waiting = false;
                            }
                        }

                       

                        //_init
                        if (id >= 0)
                        {
                            // The identification answer must contain both expected markers; any
                            // other device on the port is closed and Open returns false.
                            GCS2_64.qIDN(id, sResult, 1024);

                            if (sResult.ToString().Contains("(PI)") && sResult.ToString().Contains("E-727"))
                            {
                                IsOpen = true;

                                // The trailing newline is removed from the serial number answer,
                                // which then keys the settings file that LoadSettings reads next.
                                GCS2_64.qSSN(id, sResult, 1024);
                                Settings.Serialnumber = sResult.ToString().TrimEnd(new char[] { '\n' });

                                // Because LoadSettings swaps in the stored object, the serial
                                // number and port held afterwards are the ones saved in the file,
                                // if a file exists.
                                LoadSettings();

                                // A zero return from the wrapper means failure: the error code is
                                // translated to text and thrown, and the catch below reports it,
                                // closes the connection and returns false.
                                if (GCS2_64.SVO(id, "1 2 3", new int[] { 1, 1, 1 }) == 0)
                                {
                                    // Error
                                    int _error = GCS2_64.GetError(id);

                                    StringBuilder _errorStr = new StringBuilder(1024);
                                    GCS2_64.TranslateError(_error, _errorStr, _errorStr.Capacity);

                                    throw new Exception("Open(): " + _errorStr.ToString());
                                }


                                // Runs ATZ on axes 1–3; Open then blocks until all three axes
                                // stop.
                                if (GCS2_64.ATZ(id, "1 2 3", new double[] { 0, 0, 0 }, new int[] { 1, 1, 1 }) == 0)
                                {
                                    // Error
                                    int _error = GCS2_64.GetError(id);

                                    StringBuilder _errorStr = new StringBuilder(1024);
                                    GCS2_64.TranslateError(_error, _errorStr, _errorStr.Capacity);

                                    throw new Exception("Open(): " + _errorStr.ToString());
                                }

                                // A failed IsMoving query during this wait throws; the catch
                                // reports it and closes the connection.
                                WaitForEndOfMovement();

                                return true;
                            }

                            // Reached when the identification check fails: the connection is
                            // closed, IsOpen stays false and id keeps its value.
                            Close();
                            return false;
                        }

                        // A connection timeout leaves id at -1 and returns false without calling
                        // Close.
                        return false;
                    }
                    catch (Exception ex)
                    {
                        SetErrorMessage(ex.Message);
                        Close();
                        return false;
                    }
                }
                else
                {

                    //_init
                    LoadSettings();

                    if (!IsDemoMode)
                    {
                        InitController();
                    }


                    // In demo mode the stage counts as open once settings are loaded; no port is
                    // touched.
                    IsOpen = true;
                    return true;
                }
            }
            catch (Exception ex)
            {
                // This outer catch reports the message and returns false without calling Close.
                SetErrorMessage(ex.Message);
                return false;
            }
        }

        public void ReadoutProperties()
        {
            // Does nothing unless the stage is open and not in demo mode.
            if (IsOpen && !IsDemoMode)
            {
                try
                {
                    GCS2_64.qIDN(id, sResult, 1024);

                    // The identification answer is split at commas: for "A,B,C,D" the model
                    // becomes "B" and the serial "C"; with fewer than three fields the indexing
                    // throws, the error is reported, and properties already assigned keep their
                    // new values.
                    string[] identify = sResult.ToString().TrimEnd(new char[] { '\n' }).Split(new char[] { ',' });

                    this.Name = "PI Control";
                    this.Model = identify[1];
                    this.Serialnumber = identify[2];

                    this.ConnectionString = this.Settings.CommunicationPort;
                }
                catch (Exception ex)
                {
                    SetErrorMessage(ex.Message);
                }

                
           
            }
        }

        public override bool Close()
        {
            try
            {
                // StopThread runs first and IsOpen is cleared in both modes; only a connected
                // stage has its connection closed.
                StopThread();

                IsOpen = false;

                if (IsDemoMode) return true;

                // id keeps its value after the connection is closed.
                GCS2_64.CloseConnection(id);

                return true;
            }
            catch (Exception _e)
            {
                SetErrorMessage(_e.Message);
                return false;
            }
        }
        public override bool Stop()
        {
            if (IsDemoMode) return true;

            //! PI E-727 Stops the axes immediately regardless why the movement was started.
            //! Therefore this command can't be used!

            return true;
        }
        public override Point3D GetPositions()
        {
            // In demo mode the stored axis positions are returned without offsets, each nullable
            // value cast to double.
            if (IsDemoMode)
                return new Point3D((double)xAxis.PositionInMillimeter, (double)yAxis.PositionInMillimeter, (double)zAxis.PositionInMillimeter);

            try
            {
                // Reads all three axes in one qPOS call; a failed call throws an empty exception,
                // whose message is reported, and the origin (0,0,0) is returned.
                Point3D p = new Point3D();
                double[] position = new double[3];

                //Get positions  
                if (GCS2_64.qPOS(id, "1 2 3", position) == 0)
                    throw new Exception();

                //µm to mm
                p.X = position[0] / 1000;
                p.Y = position[1] / 1000;
                p.Z = position[2] / 1000;

                //Setz Offsets
                p.X += _xAxis.offset;
                // Each axis's offset field is in millimetres and is added after the division: a
                // reading of 12500 with offset 0.2 gives 12.5 + 0.2 = 12.7.
                p.Y += _yAxis.offset;
                p.Z += _zAxis.offset;

                return p;
            }
            catch (Exception _e)
            {
                SetErrorMessage(_e.Message);
                return new Point3D();
            }
        }
        public override bool SetPositions(Point3D position, bool useOwnTask = true)
        {
            try
            {
                // Set by the background task after all three setters return; the loop below pumps
                // the UI through DoEvents until it flips.
                bool isFinished = false;

                if (useOwnTask)
                {
                    // The axes move one after another: each setter blocks until the controller
                    // reports no axis moving, so Y starts only after X has stopped.
                    Task.Factory.StartNew(() =>
                    {
                        xAxis.PositionInMillimeter = position.X;
                        yAxis.PositionInMillimeter = position.Y;
                        zAxis.PositionInMillimeter = position.Z;

                        isFinished = true;
                    });

                    do
                    {
                        PeldaRa.Library.Global.application.DoEvents(false);
                    }
                    while (!isFinished);
                }
                else
                {
                    xAxis.PositionInMillimeter = position.X;
                    yAxis.PositionInMillimeter = position.Y;
                    zAxis.PositionInMillimeter = position.Z;
                }

                // Returns true once the setters have run; errors inside a setter are caught and
                // reported there, not here.
                return true;

            }
            catch (Exception _e)
            {
                SetErrorMessage(_e.Message);
                return false;
            }
        }
    }
}
