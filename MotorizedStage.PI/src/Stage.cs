/*
 * Represents one motion controller reached through the static GCS2_64 calls, using the connection
 * handle in id. Open connects by RS232 or USB and accepts only a recognized identification reply.
 * It then enables the servos, records which axes are available, waits until motion ends and writes
 * the axis velocities. The three StageAxis objects keep a reference to this stage and use its id,
 * Settings and lockObject for every hardware call. Settings are stored in one XML file per serial
 * number. When the port is "Demo" or "None", demo mode skips the hardware and the axes keep
 * positions in memory.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using PeldaRa.Library.PlugInSystem.MotorizedStage;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using PeldaRa.Library;
using wrapper;

namespace MotorizedStage.PI
{
    public class Stage : StageBase
    {
        #region Members
        /// <summary>
        /// Axis names X, Y and Z are what StageAxis maps to controller axis ids "1", "2" and "3".
        /// </summary>
        StageAxis _xAxis = new StageAxis("X", "x");
        StageAxis _yAxis = new StageAxis("Y", "y");
        StageAxis _zAxis = new StageAxis("Z", "z");
        /// <summary>
        /// The axes lock on this object around moves and queries. Because string literals are
        /// interned, every Stage instance locks on the same object.
        /// </summary>
        internal string lockObject = "lockObject";

        /// <summary>
        /// LoadSettings replaces this object as a whole, so a reference taken earlier can become
        /// stale.
        /// </summary>
        internal StageSettings Settings = new StageSettings();

        /// <summary>
        /// A value of -1 means not connected; Open sets it and GetPositions and the axes pass it to
        /// every call.
        /// </summary>
        internal int id = -1;
        /// <summary>
        /// This buffer is shared by the identification and serial-number queries, and 1024 is
        /// passed as its size.
        /// </summary>
        private StringBuilder sResult = new StringBuilder(1024);

        private SettingsControl settingsControl = new SettingsControl();
        /// <summary>
        /// Keeps this default until Open recognizes a model in the identification reply.
        /// </summary>
        private string controllerName = "E-727";
        #endregion

        #region Constructor
        public Stage()
        {
            // The back-reference lets each axis reach id, Settings and lockObject.
            _xAxis.parent = _yAxis.parent = _zAxis.parent = this;
        }
        #endregion

        private Boolean ResultToBool(int result)
        {
            if (result == 0)
                return true;
            return false;
        }

        private void InitController()
        {
            double resolution = 1.0;
            _xAxis.resolution = resolution;
            _yAxis.resolution = resolution;
            _zAxis.resolution = resolution;

            // The Velocity setter sends VEL for its axis and swallows any failure, so an axis that
            // rejects it does not abort Open.
            _xAxis.Velocity = Settings.xVelocity;
            _yAxis.Velocity = Settings.yVelocity;
            _zAxis.Velocity = Settings.zVelocity;
            bool value = _xAxis.IsJoyStickEnabled;
            int[] states = new int[1];
            if (GCS2_64.qRON(id, "1", states) == 0)
            {
            }
        }

        /// <summary>
        /// Leaves only when no entry of the all-axes query reads 1, so every axis has stopped;
        /// entries of axes the controller does not have stay 0. A failed query throws, and there
        /// is no timeout.
        /// </summary>
        private void WaitForEndOfMovement()
        {
            int[] isMoving = new int[] { 1, 1, 1 };
            while (isMoving[0] == 1 || isMoving[1] == 1 || isMoving[2] == 1)
            {
                isMoving = new int[3];
                if (GCS2_64.IsMoving(id, String.Empty, isMoving) == 0)
                {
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
                return controllerName;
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

        /// <summary>
        /// A new list is built on every get, so callers can change it freely.
        /// </summary>
        public override List<AcquisitionMode> AvailableModes
        {
            get
            {
                List<AcquisitionMode> list = new List<AcquisitionMode>();
                list.Add(AcquisitionMode.Single);
                list.Add(AcquisitionMode.Image2D);
                list.Add(AcquisitionMode.Image3D);
                list.Add(AcquisitionMode.ImageAuto);
                list.Add(AcquisitionMode.Mos);
                list.Add(AcquisitionMode.Wavelength);
                list.Add(AcquisitionMode.WavelengthAuto);
                return list;
            }
        }

        /// <summary>
        /// IsTriggerModeAvailable returns false, so this list is always empty.
        /// </summary>
        public override List<AcquisitionMode> AvailableFastModes
        {
            get
            {
                List<AcquisitionMode> list = new List<AcquisitionMode>();

                if (IsTriggerModeAvailable)
                {
                    list.Add(AcquisitionMode.Single);
                    list.Add(AcquisitionMode.ImageAuto);
                    list.Add(AcquisitionMode.Mos);
                    list.Add(AcquisitionMode.Wavelength);

                }
                return list;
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
        #region public methods

        public Boolean LoadSettings()
        {
            // The file name is the assembly name with ".dll" replaced by "_" + serial + ".xml".
            // For example, "MotorizedStage.PI.dll" with serial "123" becomes
            // "MotorizedStage.PI_123.xml" under the plug-in settings path. A name without ".dll"
            // stays unchanged.
            string fileName = PeldaRa.Library.Global.SettingsPluginsPath + Global.GetAssemblyName().Replace(".dll", "_" + Settings.Serialnumber + ".xml");
            if (System.IO.File.Exists(fileName))
            {
                // Every field comes from the file, including CommunicationPort and Serialnumber.
                Settings = PeldaRa.Library.Tools.XmlSerializationHelper.Deserialize<StageSettings>(fileName);
                return true;
            }
            return false;
        }

        public void SaveSettings()
        {
            // Uses the same name as LoadSettings, so the file for the current serial is
            // overwritten.
            string fileName = PeldaRa.Library.Global.SettingsPluginsPath + Global.GetAssemblyName().Replace(".dll", "_" + Settings.Serialnumber + ".xml");
            PeldaRa.Library.Tools.XmlSerializationHelper.Serialize<StageSettings>(fileName, Settings);
        }

        public override Boolean Open()
        {
            try
            {
                // An already open stage is not reconnected.
                if (IsOpen)
                    return true;


                if (Settings.CommunicationPort == "Demo" || Settings.CommunicationPort == "None")
                {
                    IsDemoMode = true;
                }
                else
                    IsDemoMode = false;

                // The axis back-references are set again before any hardware call through the
                // axes.
                _xAxis.parent = _yAxis.parent = _zAxis.parent = this;

                if (!IsDemoMode)
                {
                    try
                    {
                        id = -1;
                        // The "com" prefix is matched without regard to case. For example, "COM3"
                        // becomes "com3", then "3", then port 3. A name that does not parse throws
                        // and ends in the inner catch, which closes and returns false.
                        if (Settings.CommunicationPort.ToLower().StartsWith("com"))
                        {
                            int port = Int32.Parse(Settings.CommunicationPort.ToLower().Replace("com",""));


                            // Connects at 115200 baud. The loop polls IsConnecting with this id,
                            // without a pause, for at most 2 seconds. Once it reports 0, the id is
                            // exchanged for GetControllerID. After the deadline, id becomes -1.
                            id = GCS2_64.TryConnectRS232(port, 115200);
                            
                            DateTime t0 = DateTime.Now.AddSeconds(2);
                            bool loop = true;

                            while (loop)
                            {
                                int isConnecting = 0;
                                int result = GCS2_64.IsConnecting(id, ref isConnecting);
                                if (isConnecting == 0)
                                {
                                    loop = false;
                                    {
                                        id = GCS2_64.GetControllerID(id);
                                        break;
                                    }
                                }
                                if (DateTime.Now > t0)
                                {
                                    id = -1;
                                    loop = false;
                                }
                            }
                        }
                        else
                        {
                            // Any other port name, such as a USB result from SearchStages, is
                            // passed to ConnectUSB unchanged.
                            id = GCS2_64.ConnectUSB(Settings.CommunicationPort);
                        }
                        // Both connection paths signal failure with -1.
                        if (id == -1)
                        {
                            Close();
                            return false;
                        }

                        if (id >= 0)
                        {
                            GCS2_64.qIDN(id, sResult, 1024);
                            // The reply must contain "(PI)" and one of three model strings;
                            // otherwise the stage is closed and Open returns false. When more than
                            // one model string matches, the first branch below decides.
                            if (sResult.ToString().Contains("(PI)") && (sResult.ToString().Contains("E-727") || sResult.ToString().Contains("E-873") || sResult.ToString().Contains("C-863")))
                            {
                                if (sResult.ToString().Contains("E-727"))
                                    controllerName = "E-727";
                                else if (sResult.ToString().Contains("E-873"))
                                    controllerName = "E-873";
                                else if (sResult.ToString().Contains("C-863"))
                                    controllerName = "C-863";

                                IsOpen = true;
                                if (controllerName == "C-863" || controllerName == "E-873")
                                {
                                    // For these two models the serial is the third comma-separated
                                    // field with all spaces removed; for example " 12 34" becomes
                                    // "1234".
                                    string[] splitted = sResult.ToString().Split(new char[] { ',' });
                                    Settings.Serialnumber = splitted[2].Replace(" ", "");
                                    {
                                        // Each axis gets its servo enabled separately. A failure
                                        // only marks that axis unavailable, so a controller with
                                        // fewer axes still opens.
                                        if (GCS2_64.SVO(id, "1", new int[] { 1 }) == 0)
                                        {
                                            Int32 bufferSize = 1024;
                                            Int32 errorCode = GCS2_64.GetError(id);
                                            StringBuilder buffer = new StringBuilder(bufferSize);
                                            GCS2_64.TranslateError(errorCode, buffer, buffer.Capacity);
                                            _xAxis.IsAvailable = false;
                                        }
                                        else
                                        {
                                            _xAxis.IsAvailable = true;
                                        }
                                        if (GCS2_64.SVO(id, "2", new int[] { 1 }) == 0)
                                        {
                                            Int32 bufferSize = 1024;
                                            Int32 errorCode = GCS2_64.GetError(id);
                                            StringBuilder buffer = new StringBuilder(bufferSize);
                                            GCS2_64.TranslateError(errorCode, buffer, buffer.Capacity);
                                            _yAxis.IsAvailable = false;
                                        }
                                        else
                                        {
                                            _yAxis.IsAvailable = true;
                                        }
                                        if (GCS2_64.SVO(id, "3", new int[] { 1 }) == 0)
                                        {
                                            Int32 bufferSize = 1024;
                                            Int32 errorCode = GCS2_64.GetError(id);
                                            StringBuilder buffer = new StringBuilder(bufferSize);
                                            GCS2_64.TranslateError(errorCode, buffer, buffer.Capacity);
                                            _zAxis.IsAvailable = false;
                                        }
                                        else
                                        {
                                            _zAxis.IsAvailable = true;
                                        }
                                        // At least one axis must accept the servo command.
                                        // Otherwise the throw reaches the inner catch, which
                                        // closes the connection and returns false.
                                        if (!_xAxis.IsAvailable && !_yAxis.IsAvailable && !_zAxis.IsAvailable)
                                            throw new Exception("Open(): No Axis available");
                                    }
                                }
                                else
                                {
                                    // For the remaining model the serial comes from qSSN with the
                                    // trailing newline trimmed. Servo and ATZ are sent for all
                                    // three axes at once, and any failure aborts Open with the
                                    // translated error text.
                                    GCS2_64.qSSN(id, sResult, 1024);
                                    Settings.Serialnumber = sResult.ToString().TrimEnd('\n');
                                    if (GCS2_64.SVO(id, "1 2 3", new int[] { 1, 1, 1 }) == 0)
                                    {
                                        Int32 bufferSize = 1024;
                                        Int32 errorCode = GCS2_64.GetError(id);
                                        StringBuilder buffer = new StringBuilder(bufferSize);
                                        GCS2_64.TranslateError(errorCode, buffer, buffer.Capacity);
                                        throw new Exception("Open(): " + buffer.ToString());
                                    }

                                    if (GCS2_64.ATZ(id, "1 2 3", new double[] { 0.0, 0.0, 0.0 }, new int[] { 1, 1, 1 }) == 0)
                                    {
                                        Int32 bufferSize = 1024;
                                        Int32 errorCode = GCS2_64.GetError(id);
                                        StringBuilder buffer = new StringBuilder(bufferSize);
                                        GCS2_64.TranslateError(errorCode, buffer, buffer.Capacity);
                                        throw new Exception("Open(): " + buffer.ToString());
                                    }

                                    _xAxis.IsAvailable = true;
                                    _yAxis.IsAvailable = true;
                                    _zAxis.IsAvailable = true;
                                }
                                // Settings are loaded only now, because the file name needs the
                                // serial read above. Availability is then written into the loaded
                                // object.
                                LoadSettings();
                                Settings.xIsAvailable = _xAxis.IsAvailable;
                                Settings.yIsAvailable = _yAxis.IsAvailable;
                                Settings.zIsAvailable = _zAxis.IsAvailable;
                                // Open waits until all axes stop, for example after ATZ, before
                                // InitController writes velocities.
                                WaitForEndOfMovement();
                                if (!IsDemoMode)
                                {
                                    InitController();
                                }
                                return true;

                            }
                            Close();
                            return false;
                        }
                        return false;
                    }
                    catch (Exception ex)
                    {
                        // Close ends the connection and resets IsOpen, which may already be true
                        // when the throw happens.
                        SetErrorMessage(ex.Message);
                        Close();
                        return false;
                    }
                }
                // Demo path: only settings are loaded and the stage is marked open; id is not
                // touched.
                LoadSettings();
                IsOpen = true;
                return true;
            }
            catch (Exception ex)
            {
                SetErrorMessage(ex.Message);
                return false;
            }
        }

        public void ReadoutProperties()
        {
            if (IsOpen && !IsDemoMode)
            {
                try
                {
                    GCS2_64.qIDN(id, sResult, 1024);
                    // The reply is split on commas: field 1 is the model, and field 2 is the
                    // serial with its spaces removed. A reply with fewer than three fields throws,
                    // and the exception becomes the error message.
                    String[] split = sResult.ToString().TrimEnd('\n').Split(',');
                    Name = "PI Control";
                    Model = split[1].Trim(' ');
                    Serialnumber = split[2].Replace(" ", "");
                    ConnectionString = Settings.CommunicationPort;
                    

                }
                catch (Exception ex)
                {
                    SetErrorMessage(ex.Message);
                }
            }


        }



        public override Boolean Close()
        {
            try
            {
                    // StopThread runs before the connection is closed. In demo mode no connection
                    // call is made, and id keeps its value.
                    StopThread();
                IsOpen = false;
                if (IsDemoMode)
                    return true;
                GCS2_64.CloseConnection(id);
                return true;
            }
            catch (Exception ex)
            {
                SetErrorMessage(ex.Message);
                return false;
            }
        }

        public override Boolean Stop()
        {
            if (IsDemoMode)
                return true;
            return true;
        }

        public override Point3D GetPositions()
        {
            // Demo mode returns the values each axis keeps in memory.
            if (IsDemoMode)
                return new Point3D((double)xAxis.PositionInMillimeter, (double)yAxis.PositionInMillimeter, (double)zAxis.PositionInMillimeter);

            try
            {
                Point3D positions;
                positions = new Point3D();
                // Each available axis is queried on its own into currentPos[0]. A failed or
                // skipped query leaves that coordinate at 0.
                double[] currentPos = new double[3];
                if (xAxis.IsAvailable && GCS2_64.qPOS(id, "1", currentPos) != 0)
                {
                    // Controller units are divided by 1000 to give millimetres; for example 25
                    // becomes 0.025. The axis setters multiply by 1000.
                    positions.X = currentPos[0] / 1000;
                }
                if (yAxis.IsAvailable && GCS2_64.qPOS(id, "2", currentPos) != 0)
                {
                    positions.Y = currentPos[0] / 1000;
                }
                if (zAxis.IsAvailable && GCS2_64.qPOS(id, "3", currentPos) != 0)
                {
                    positions.Z = currentPos[0] / 1000;
                }

                // The axis offset fields are added here. The settings offsets are subtracted
                // later, in the PositionInMillimeter getter.
                positions.X += _xAxis.offset;
                positions.Y += _yAxis.offset;
                positions.Z += _zAxis.offset;

                return positions;
            }
            catch (Exception ex)
            {
                SetErrorMessage(ex.Message);
                Point3D p;
                p = new Point3D();
                return p;
            }
        }
        public override Boolean SetPositions(Point3D position, bool useOwnTask = true)
        {
            try
            {
                Boolean isFinished = false;
                if (useOwnTask)
                {
                    // Each axis setter blocks until its axis stops, so X, Y and Z move one after
                    // another, not together.
                    Task task = Task.Factory.StartNew(() =>
                    {
                        xAxis.PositionInMillimeter = position.X;
                        yAxis.PositionInMillimeter = position.Y;
                        zAxis.PositionInMillimeter = position.Z;
                        isFinished = true;
                    });
                
                    do
                    {
                        // The UI is pumped while the task runs, so the calling thread stays
                        // responsive without returning early.
                        PeldaRa.Library.Global.application.DoEvents(false);
                    } while (!isFinished && !task.IsCompleted);
                    if (task.IsFaulted)
                        throw task.Exception.InnerException;
                }
                else
                {
                    xAxis.PositionInMillimeter = position.X;
                    yAxis.PositionInMillimeter = position.Y;
                    zAxis.PositionInMillimeter = position.Z;
                }

                return true;
            }
            catch (Exception ex)
            {
                SetErrorMessage(ex.Message);
                return false;
            }
        }

        #endregion 
    }
}
