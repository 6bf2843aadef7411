/*
 * Runs a TCP server on port 1234 through which a remote client loads a list or grid of stage
 * points and then steps a multi-frame acquisition one point at a time. server_OnDataReceived
 * splits each incoming line into an ID and a command and dispatches it: SetPointList and
 * SetPointGrid fill PointList, and StartRamanMeasurement starts the experiment at index 0 and then
 * hands over each frame. The network handler and the acquisition events coordinate through the
 * flags AcquisitionStart, AcquisitionIsDone and CancelAll, each side busy-waiting with
 * Thread.Sleep(0) until the other side sets its flag. When the acquisition exits, the document is
 * written to the configured file. All UI changes are marshalled through the application
 * dispatcher.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Sockets;
using System.Windows;
using System.Windows.Controls;
using VistaControl.Remoting.TCP;
using PeldaRa.Controls;
using PeldaRa.Controls.General;
using PeldaRa.Controls.Repository;
using PeldaRa.Controls.UserInterface;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using SystemIcons = System.Drawing.SystemIcons;
using Plugin = PeldaRa.Library.PlugInSystem;
using DataViewSettingsControl = PeldaRa.Controls.Acquisition.DataViewSettingsControl;
using Label = System.Windows.Controls.Label;
using UserControl = System.Windows.Controls.UserControl;
using PeldaRa.Library.PlugInSystem.MotorizedStage;
using System.Threading;
using PeldaRa.Document;
using System.Windows.Media.Media3D;



namespace PeldaRa.PlugIns.Acquisition.AFM
{
    public partial class PlugInControl : PlugInBase
    {
        private double start;
        private double end;
        private double step;
        /// <summary>
        /// Set by StartRamanMeasurement to release the wait in SelectedDetector_OnBeginAcquire,
        /// which resets it so the next frame waits again.
        /// </summary>
        private bool AcquisitionStart;
        /// <summary>
        /// Set by SelectedDetector_OnEndAcquire when a frame is finished, which releases the wait
        /// in StartRamanMeasurement; that method resets it before sending its reply.
        /// </summary>
        private bool AcquisitionIsDone;
        /// <summary>
        /// Ends both busy-wait loops. It is set by StopExperiment, by a failed start, and after the
        /// last point's frame, so a waiting client command still gets its reply.
        /// </summary>
        private bool CancelAll;
        /// <summary>
        /// Stops a repeated index-0 StartRamanMeasurement from starting a second experiment;
        /// cleared in SelectedDetector_OnExitAcquire.
        /// </summary>
        private bool AcquisitionIsRunning;
        /// <summary>
        /// Image sized to the grid by SetPointGrid, with one pixel per grid point; SendAFMStream
        /// writes rows of values into its first frame.
        /// </summary>
        private PeldaRa.Document.Document docAFM;
        #region UI Controls

        #endregion
        #region Members

        IAcquisitionControl docWindow = null;
        /// <summary>
        /// Stays null when the window passed in is an IAcquisitionControl of another type, so
        /// handlers check it before use.
        /// </summary>
        Controls.Acquisition.AcquisitionControl acqControl = null;
        DetectorBase detector = null;
        PeldaRa.Document.Document newDoc = null;

        int posCnt = 0;

        /// <summary>
        /// StartServer replaces this instance with a new one, and StopServer sets it to null.
        /// </summary>
        TcpServer server = new TcpServer(1234);
        /// <summary>
        /// First word of the most recent multi-word command, echoed at the start of replies. A
        /// single shared field, so each new command overwrites it.
        /// </summary>
        String CommandID = "";
        /// <summary>
        /// Copied from the checkbox only when the server starts, so toggling the checkbox later has
        /// no effect until the next start.
        /// </summary>
        bool ShowMessagesEnabled = false;

        #endregion
        #region Constructor

        public PlugInControl(IAcquisitionControl docWindow)
        {
            InitializeComponent();

            
            this.docWindow = docWindow;
            // The as-cast leaves acqControl null for other IAcquisitionControl implementations,
            // and most features then refuse to run.
            if (docWindow != null) acqControl = docWindow as PeldaRa.Controls.Acquisition.AcquisitionControl;
            
            
        }

        #endregion
        #region Private Methods
            
        /// <summary>
        /// Updates all controls
        /// </summary>
        void UpdateControls()
        {           
            // Puts the saved output file name back into the file selector after loading or
            // restoring settings.
            ctrlFileSelection.Filename = Global.Settings.Filename;

            if (acqControl == null)
            {
                
            }
            else
            {
                
            }
        }

        /// <summary>
        /// Index of the current point. The client sets it through StartRamanMeasurement and
        /// StartExperiment resets it to 0. It drives the list selection, the progress value and the
        /// last-frame test.
        /// </summary>
        int frameCnt = 0;
        /// <summary>
        /// Stage coordinates in acquisition order; frame z is stamped with PointList[z]. Cleared
        /// before each SetPointList or SetPointGrid.
        /// </summary>
        List<Point> PointList = new List<Point>();
        /// <summary>
        /// Update the point list
        /// </summary>
        private void UpdateList()
        {
            // Called from the server's receive handler, so the list is rebuilt synchronously on
            // the UI thread. A point (1.5, 2) at index 0 shows as "#0" and "Point (1.500 ;
            // 2.000)", with the decimal separator of the current culture.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                listMain.Items.Clear();
                int cnt = 0;
                foreach (Point p in PointList)
                {
                    var sp = new StackPanel();
                    sp.Orientation = Orientation.Horizontal;
                    var label = new Label();
                    label.Padding = new Thickness(1);
                    label.Width = 60;
                    label.Content = "#" + cnt.ToString();
                    sp.Children.Add(label);
                    label = new Label();
                    label.Padding = new Thickness(1);
                    label.Content = "Point (" + p.X.ToString("#0.000") + " ; " + p.Y.ToString("#0.000") + ")";
                    sp.Children.Add(label);
                    listMain.Items.Add(sp);
                    cnt++;
                }
            }));
        }

        private void UpdateProgressBar(double val)
        {
            // OnEndAcquire passes the fraction of points done: for frame index 4 of 10 points,
            // (4+1)/10 = 0.5.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                statusProgressBar.Value = val;
            }));
        }

        /// <summary>
        /// Displays an error message in the Log
        /// </summary>
        /// <param name="msg"></param>
        private void AddErrorMessage(string msg, string description, bool check = true)
        {
			// Read as (ShowMessagesEnabled && check) || !check: with check false the message is
			// always logged, and with check true only when messages were enabled at server start.
			if (ShowMessagesEnabled && check || !check) PeldaRa.Library.Global.application.UserInterface.AddMessage(SystemIcons.Error, msg, description, "AFM Nano-Observer");
        }

        /// <summary>
        /// Displays a message in the Log
        /// </summary>
        /// <param name="msg"></param>
        private void AddMessage(string msg, string description, bool check = true)
        {
			// Same gating as AddErrorMessage; the server start and stop notices pass false so they
			// are always shown.
			if (ShowMessagesEnabled && check|| !check) PeldaRa.Library.Global.application.UserInterface.AddMessage(SystemIcons.Information, msg, description, "AFM Nano-Observer");
        }

        #endregion

        #region PlugIn Interface
        public override string Identifier
        {
            get
            {
                // SetSettingsFromString compares this value to decide whether a stored settings
                // string belongs to this plugin.
                return Global.Settings.Identifier;
            }
        }
        /// <summary>
        /// Returns the settings of the acquisition plugin as XML string
        /// used for serialization of the window layout in the application 
        /// settings
        /// </summary>
        /// <returns></returns>
        public override string GetSettingsString()
        {
            try
            {
                // Serializes Global.Settings to XML. Any failure gives an empty string, which
                // SetSettingsFromString treats as nothing to restore.
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(Settings));
                TextWriter textWriter = new StringWriter();
                serializer.Serialize(textWriter, Global.Settings);
                textWriter.Close();
                return textWriter.ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Sets the settings of the acquisition plugin from a XML string
        /// used for deserialization of the window layout
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        public override bool SetSettingsFromString(string settings)
        {
            // An empty string counts as success and leaves the current settings untouched.
            if (string.IsNullOrEmpty(settings)) return true;
            try
            {
                var serializer = new System.Xml.Serialization.XmlSerializer(typeof(Settings));
                TextReader textReader = new StringReader(settings);
                var ps = (Settings)serializer.Deserialize(textReader);
                textReader.Close();
                // A string with a different identifier is parsed but ignored, and the call still
                // returns true.
                if (Global.Settings.Identifier == ps.Identifier)
                {
                    Global.Settings = ps;
                    UpdateControls();
                }
                return true;
            }
            catch
            {
                // A parse failure returns false and keeps the previous Global.Settings.
                return false;
            }

        }
        #endregion

        #region UI Events

        /// <summary>
        /// Loaded Event des PlugIns
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Settings are reloaded on every Loaded event, so the controls reflect the stored file
            // and not the in-memory values.
            Global.LoadSettings();
            UpdateControls();

            if (acqControl != null) 
            {  
                
            }
			
        }
        /// <summary>
        /// Acuire-Starten des Detectors wenn möglich
        /// </summary>
        private void btnCameraStart_Click(object sender, RoutedEventArgs e)
        {
            // Starts acquisition with whatever PointList holds, without waiting for a network
            // client.
            StartExperiment();
        }
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            // The server and acquisition are stopped before the file name is saved, so the chosen
            // name survives the next load.
            StopServer();
            StopExperiment();
            Global.Settings.Filename = ctrlFileSelection.Filename;
            Global.SaveSettings();
        }

        private void btnExperiment_Click(object sender, RoutedEventArgs e)
        {
            // The Tag holds "start" or "stop"; any other tag passes the checks but does nothing.
            Control btn = sender as Control;
            if (btn != null && btn.Tag != null)
            {
                if (acqControl == null)
                {
                    AddErrorMessage("No acquisition window opened!", "To start an acquisition, an acquisition windows has to be opened!", false);
                    return;
                }
                if (acqControl.SelectedDetector == null)
                {
                    AddErrorMessage("No camera selected!", "To start an acquisition, a camera has to be selected in the acquisition window!", false);
                    return;
                }

                // Links the document view to the acquisition window so it can display the acquired
                // document.
                docControl.ParentDocumentControl = acqControl;

                String command = (String)btn.Tag;
                switch (command)
                {
                    case "start":
                        // Captured here because SelectedDetector_OnExitAcquire writes to
                        // Global.Settings.Filename and not to the control.
                        Global.Settings.Filename = ctrlFileSelection.Filename;
                        // "start" only opens the server; acquisition begins when the client sends
                        // StartRamanMeasurement with index 0.
                        StartServer();
                        break;
                    case "stop":
                        StopServer();
                        StopExperiment();
                        break;
                    default:
                        break;
                }

            }

        }

        /// <summary>
        /// Starts the TCP server and registers its events.
        /// </summary>
        internal bool StartServer()
        {
            // Returns true once the server is listening and false on any exception, with the
            // buttons reset in both cases.
            try
            {
                //Reset the UI
                btnStartExperiment.IsEnabled = false;
                btnStopExperiment.IsEnabled = true;

                //Save the setting of the checkbox to show messages.
                ShowMessagesEnabled = ctrlShowMessages.IsChecked.Value;

                // Passing false logs the notice even when messages are disabled.
                AddMessage("Server Started", "", false);

                //Setup server
                server = new TcpServer(1234);

                // Handlers are attached before StartListening so events from the first client
                // reach them.
                server.OnErrorOccured += new SocketErrorEventHandler(server_OnErrorOccured);
                server.OnClientConnected += new SocketDataEventHandler(server_OnClientConnected);
                server.OnDataReceived += new SocketDataEventHandler(server_OnDataReceived);
                server.OnDataSend += new SocketDataEventHandler(server_OnDataSend);
                server.StartListening();
                return true;
            }
            catch (Exception ex)
            {
                // Detaching on failure keeps a later StartServer from attaching the handlers
                // twice; removal with new delegate instances works because delegates compare by
                // target and method.
                server.OnErrorOccured -= new SocketErrorEventHandler(server_OnErrorOccured);
                server.OnClientConnected -= new SocketDataEventHandler(server_OnClientConnected);
                server.OnDataReceived -= new SocketDataEventHandler(server_OnDataReceived);
                server.OnDataSend -= new SocketDataEventHandler(server_OnDataSend);

                // The error is logged through the dispatcher because it reaches the UI log.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    btnStartExperiment.IsEnabled = true;
                    btnStopExperiment.IsEnabled = false;

                    AddErrorMessage("Error starting server", ex.Message);
                }));
                btnStartExperiment.IsEnabled = true;
                btnStopExperiment.IsEnabled = false;

                return false;
            }
        }

        /// <summary>
        /// Stops the server if has been created.
        /// </summary>
        internal void StopServer()
        {
            // Handlers are detached before StopListening, so events raised while the server shuts
            // down are not handled.
            if (server != null)
            {
                server.OnErrorOccured -= new SocketErrorEventHandler(server_OnErrorOccured);
                server.OnClientConnected -= new SocketDataEventHandler(server_OnClientConnected);
                server.OnDataReceived -= new SocketDataEventHandler(server_OnDataReceived);
                server.OnDataSend -= new SocketDataEventHandler(server_OnDataSend);
            }

            // Invoke is used because StopServer also runs from the Logout command on the server's
            // callback.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                btnStartExperiment.IsEnabled = true;
                btnStopExperiment.IsEnabled = false;
                AddMessage("Server Stopped", "", false);
            }));

            if (server != null) server.StopListening();

            // Dropping the instance makes the next StartServer build a fresh server.
            server = null;
        }
        #endregion
        #region Server Events

        /// <summary>
        /// When errors on the server occur display them in the log
        /// </summary>
        /// <param name="e">Event argumtes of the server</param>
        private void server_OnErrorOccured(SocketErrorEventArgs e)
        {
            // Shown only when messages were enabled at server start.
            AddErrorMessage(e.Message, e.Description);
        }
        /// <summary>
        /// When a client connects, send a greeting line to the client identified by its socket
        /// </summary>
        /// <param name="e"></param>
        private void server_OnClientConnected(SocketDataEventArgs e)
        {
            AddMessage("Client Connected", "");
            server.SendLine(e.Client, "* OK GARVARIO-Server connected");
        }

        /// <summary>
        /// Data received event. Display the data in the log and send a response back to the client.
        /// </summary>
        /// <param name="e"></param>
        private void server_OnDataReceived(SocketDataEventArgs e)
        {
            AddMessage("Data received", e.Message);

            try
            {
                String line = e.Message;

                // Words are split on single spaces. A single word is a bare command; otherwise
                // word 0 is the ID and word 1 the command, for example "sAFMl SetPointList 3" sets
                // CommandID to "sAFMl" and selects SetPointList.
                String[] lineWords = line.Split(' ');

                if (lineWords.Length == 1)
                {
                    switch (lineWords[0])
                    {
                        case "Logout":
                            // The reply goes out before StopServer, which sets server to null.
                            server.SendLine(e.Client, " OK");
                            StopServer();
                            break;
                    }
                }
                else
                {
                    // Set before dispatch so every reply, including the one for the last point in
                    // SetPointList, carries it. Unknown commands get no reply.
                    CommandID = lineWords[0];
                    switch (lineWords[1])
                    {
                        case "SetPointList":
                            // Clearing replaces the previous points instead of appending to them.
                            PointList.Clear();
                            SetPointList(e.Client, line);
                            UpdateList();
                            break;

                        case "SetPointGrid":
                            PointList.Clear();
                            SetPointGrid(e.Client, line);
                            UpdateList();
                            break;

                        case "StartRamanMeasurement":
                            // This reply is sent only after the frame for the given index is done
                            // or the experiment is cancelled.
                            StartRamanMeasurement(e.Client, line);
                            break;

                        case "SetExtraMap":
                            // Acknowledged without any action.
                            server.SendLine(e.Client, CommandID + " OK");
                            break;
                        case "Set3PointMeasurement":
                            server.SendLine(e.Client, CommandID + " OK");
                            break;

                        case "GetTimeout":
                            {
                                // Exposure time times accumulations, truncated to whole
                                // milliseconds: 250.7 ms with 4 accumulations gives 1002.8 and is
                                // sent as "1002". It stays 0 without a detector or exposure time.
                                double time = 0;
                                Application.Current.Dispatcher.Invoke(new Action(() =>
                                {
                                    // The detector is read on the UI thread because this handler
                                    // runs on the server's callback.
                                    if (acqControl != null && acqControl.SelectedDetector != null && acqControl.SelectedDetector.ExposureTimeInMilliseconds.HasValue)
                                    {
                                        time = acqControl.SelectedDetector.ExposureTimeInMilliseconds.Value;
                                        if (acqControl.SelectedDetector.Accumulations.HasValue)
                                            time *= (double)acqControl.SelectedDetector.Accumulations.Value;
                                    }
                                }));
                                server.SendLine(e.Client, CommandID + " " + ((int)time).ToString() + " OK");
                                break;
                            }

                        case "OpenShutter":
                            // The shutter is driven on the UI thread; the OK is sent whether or
                            // not an acquisition window exists.
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                if (acqControl != null)
                                {
                                    acqControl.ShutterOpen();
                                }
                            }));
                            server.SendLine(e.Client, CommandID + " OK");
                            break;

                        case "CloseShutter":
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                if (acqControl != null)
                                {
                                    acqControl.ShutterClose();
                                }
                            }));
                            server.SendLine(e.Client, CommandID + " OK");
                            break;

                        case "StagePowerOn":
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                // Only stages whose name contains "afm" in any letter case are
                                // switched; an OK is sent even if none match.
                                foreach (var stage in PeldaRa.Library.Global.Hardware.MotorizedStages)
                                {
                                    if (stage.Name.ToLower().Contains("afm"))
                                    {
                                        stage.SetControllerPower(true);
                                    }
                                }
                            }));
                            server.SendLine(e.Client, CommandID + " OK");
                            break;

                        case "StagePowerOff":
                            Application.Current.Dispatcher.Invoke(new Action(() =>
                            {
                                foreach (var stage in PeldaRa.Library.Global.Hardware.MotorizedStages)
                                {
                                    if (stage.Name.ToLower().Contains("afm"))
                                    {
                                        stage.SetControllerPower(false);
                                    }
                                }
                            }));
                            server.SendLine(e.Client, CommandID + " OK");
                            break;

                    }
                }
            }
            catch(Exception ex)
            {
                // A malformed command, such as a missing or non-numeric argument, is only logged,
                // and the client receives no reply.
                AddErrorMessage("Error in OnReceive()", ex.Message);
            }
        }

        /// <summary>
        /// When data is send from the server, display it in the log.
        /// </summary>
        /// <param name="e"></param>
        private void server_OnDataSend(SocketDataEventArgs e)
        {
            // Outgoing lines are logged only when messages are enabled.
            AddMessage("Data send", e.Message);
        }

        /// <summary>
        /// Prozedur startet ein GARVARIO Experiment
        /// </summary>
        private void StartExperiment()
        {
            // Runs synchronously on the UI thread. It subscribes the three acquisition events and
            // resets the hand-off flags before the detector starts.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                statusProgressBar.Value = 0;
                if (acqControl.SelectedDetector != null)
                {
                    acqControl.OnBeginAcquire += new AcquireBeginEventHandler(SelectedDetector_OnBeginAcquire);
                    acqControl.OnEndAcquire += new AcquireEndEventHandler(SelectedDetector_OnEndAcquire);
                    acqControl.OnExitAcquire += new DefaultEventHandler(SelectedDetector_OnExitAcquire);

                    frameCnt = 0;
                    AcquisitionStart = false;
                    AcquisitionIsDone = false;
                    CancelAll = false;
                    

                    // Start the acquisition.
                    if (acqControl.AcquireStartRunFocus(true, true))
                    {
                        // One region per point, and frames are mapped into a sequence starting at
                        // index 0.
                        acqControl.SelectedDetector.SetParameterValue(eParameters.ACQUISITION_ROI_COUNT, PointList.Count);
                        acqControl.SelectedDetector.SetParameterValue(eParameters.FRAME_TO_SEQ_INDEX, 0.0);
                        acqControl.SelectedDetector.SetParameterValue(eParameters.FRAME_TO_SEQ_ENABLED, true);

                        //Blocking of the acquisition controls
                        AcquisitionIsRunning = true;
                        // Settings stay locked while running; StopExperiment unlocks them.
                        acqControl.SettingsControl.IsEnabled = false;
                        //Start the visible calibration data acquisition
                        acqControl.StartThread();

                        btnStartExperiment.IsEnabled = false;
                        btnStopExperiment.IsEnabled = true;
                    }
                    else
                    {
                        // On a failed start the handlers are removed, and CancelAll lets any
                        // waiting StartRamanMeasurement reply.
                        acqControl.OnBeginAcquire -= new AcquireBeginEventHandler(SelectedDetector_OnBeginAcquire);
                        acqControl.OnEndAcquire -= new AcquireEndEventHandler(SelectedDetector_OnEndAcquire);
                        acqControl.OnExitAcquire -= new DefaultEventHandler(SelectedDetector_OnExitAcquire);
                        CancelAll = true;
                    }
                }
                else
                {
                    // Without a detector nothing starts, and CancelAll keeps the client from
                    // waiting forever.
                    CancelAll = true;
                }
            }));
        }

        private void StopExperiment()
        {
            // Set first so both busy-wait loops exit even if there is no acquisition window.
            CancelAll = true;
            if (acqControl == null) return;
            acqControl.AcquireStop();
            acqControl.SettingsControl.IsEnabled = true;
        }

        private void SelectedDetector_OnBeginAcquire(AcquireBeginEventArgs e)
        {
            // Runs for each frame on the acquisition side: the row of the current point is
            // highlighted, then the frame is held until the client asks for it.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if(frameCnt < listMain.Items.Count) listMain.SelectedIndex = frameCnt;
            }));

            while (!AcquisitionStart && !CancelAll)
            {
                Thread.Sleep(0);
            }
            // Reset so the next frame waits for its own StartRamanMeasurement.
            AcquisitionStart = false;

        }
        private void SelectedDetector_OnEndAcquire(AcquireEventArgs e)
        {
            PeldaRa.Document.Document doc = acqControl.Document;
            // Only the first time, while frames are not yet Position frames, every frame is
            // stamped with its point's X and Y and a Z of 0, indexed by frame number into
            // PointList.
            if (doc.Frames[0].Type != FrameType.Position)
            {
                for (int z = 0; z < doc.Frames.Count; z++)
                {
                    doc.Frames[z].ValuePosition = new Point3D(PointList[z].X, PointList[z].Y, 0);
                    doc.Frames[z].Type = FrameType.Position;
                }
            }
            UpdateProgressBar(((double)frameCnt+1) / (double)PointList.Count);
			docControl.StartUpdate();

            // Releases the StartRamanMeasurement that is waiting for this frame.
            AcquisitionIsDone = true;
            // With 10 points the frame at index 9 is the last: CancelAll ends the waits and
            // e.Cancel ends the acquisition.
            if (frameCnt >= PointList.Count - 1)
            {
                CancelAll = true;
                e.Cancel = true;
            }
        }
        private void SelectedDetector_OnExitAcquire()
        {
            try
            {
                // The handlers are detached on the UI thread so that a later StartExperiment
                // subscribes each of them only once.
                Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                   
                    docControl.StartUpdate(false);
                    acqControl.OnBeginAcquire -= new AcquireBeginEventHandler(SelectedDetector_OnBeginAcquire);
                    acqControl.OnEndAcquire -= new AcquireEndEventHandler(SelectedDetector_OnEndAcquire);
                    acqControl.OnExitAcquire -= new DefaultEventHandler(SelectedDetector_OnExitAcquire);
                    acqControl.AcquireStop();

                    String file = Global.Settings.Filename;

                    // An existing file is not overwritten: the current time is inserted before the
                    // extension, with ':', '.' and '/' replaced by '_' so it adds no separators or
                    // extra dots.
                    if(File.Exists(file))
                    {
                        FileInfo fi = new FileInfo(file);
                        string dateTime = DateTime.Now.ToString().Replace(":", "_").Replace(".", "_").Replace("/", "_");
                        file = file.Replace(fi.Extension, dateTime + fi.Extension);
                    }

                    if (acqControl.Document.WriteBinaryFile(file))
                    {

                    }
                    acqControl.SettingsControl.IsEnabled = false;
                }));
                // Cleared so that the next index-0 StartRamanMeasurement starts a new experiment.
                AcquisitionIsRunning = false;
            }
            catch(Exception ex)
            {
                // Any failure while saving is shown in a blocking message box.
                MessageBox.Show("An error occured after the measurement. Please save the file manually and restart the software!", "Error occured", MessageBoxButton.OK, MessageBoxImage.Error);
            }
        }

        /// <summary>
        /// Becomes true only after SetPointGrid, and SendAFMStream refuses to write without it;
        /// SetPointList sets it back to false.
        /// </summary>
        bool IsPointGridValid = false;
        int PointGridWidth = 0;
        int PointGridHeight = 0;

        /// <summary>
        /// Word 2 is the point count. The method then reads that many lines synchronously from the
        /// same socket, for example "1.22 3.55 standard", using only the first two words.
        /// </summary>
        private void SetPointList(Socket socket, String line)
        {
            IsPointGridValid = false;
            String[] words = line.Split(' ');
            int cnt = Int32.Parse(words[2]);

            // With a count of 0 only this line is sent and no final "plist" reply follows.
            server.SendLine(socket, CommandID + " OK Ready to receive " + cnt.ToString() + " points");
            for (int i = 0; i < cnt; i++)
            {
                // eingehend "1.22 3.55 standard"
                String _line = server.ReceiveLine(socket);
                String[] _words = _line.Split(' ');
                String realSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                // The client sends '.' as decimal point; it is swapped for the culture's separator
                // so "1.22" also parses under comma cultures.
                double x = Double.Parse(_words[0].Replace(".", realSeparator));
                double y = Double.Parse(_words[1].Replace(".", realSeparator));

                PointList.Add(new Point(x, y));

                // Every point except the last is echoed with its zero-based index; the last point
                // is answered with the command ID instead.
                if (i < cnt - 1)
                {
                    // ausgehend, nach jedem erfolgreichen Schritt die letztenb zwei gelesenen 
                    // Werte zurückschicken 
                    // bsp.: "OK Point 1 1.22 3.55"
                    server.SendLine(socket, "OK Point " + i.ToString() + " " + _words[0] + " " + _words[1]);
                }
                else
                {
                    //Nach dem letzten Schritt den Identifier wieder mitsenden.
                    // bsp.: "sAFMl OK plist"
                    server.SendLine(socket, CommandID + " OK plist");
                }
            }
        }

        private void SetPointGrid(Socket socket, String line)
        {
            // eingehend sAFMl SetPointGrid 1.0 1.0 1.0 1.0 32 32 30 gridmap
            // eingehend UID    Command      Xref Yref Xinc Yinc  X  Y alpha Identifier
            // 
            String[] words = line.Split(' ');
            // Word 2 to word 9 are reference X and Y, X and Y increments, column and row counts,
            // rotation angle in degrees and an identifier. A shorter line returns with no reply.
            if (words.Length < 10) return;

            String realSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            double xref = Double.Parse(words[2].Replace(".", realSeparator));
            double yref = Double.Parse(words[3].Replace(".", realSeparator));

            double xinc = Double.Parse(words[4].Replace(".", realSeparator));
            double yinc = Double.Parse(words[5].Replace(".", realSeparator));

            int x = Int32.Parse(words[6]);
            int y = Int32.Parse(words[7]);

            double alpha = Double.Parse(words[8].Replace(".", realSeparator));

            string rasterId = words[9];

            // Row-major order, rotated by alpha: with origin 0, increments 1 and alpha 90, column
            // 1 of row 0 gives cos 0 and sin 1, so the point lands at (0, 1).
            for (int i = 0; i < y; i++)
            {
                for (int k = 0; k < x; k++)
                {
                    var xPos = xref + ((double)k * xinc * cos(alpha)) - ((double)i * yinc * sin(alpha));
                    var yPos = yref + ((double)k * xinc * sin(alpha)) + ((double)i * yinc * cos(alpha));
                    PointList.Add(new Point(xPos, yPos));
                }
            }

            IsPointGridValid = true;
            PointGridWidth = x;
            PointGridHeight = y;

            // Pixel 1 of each axis maps to the reference coordinate and the last pixel to the last
            // point's coordinate; with no rotation, xref 1, xinc 1 and 32 columns, pixel 32 maps
            // to 32 µm.
            docAFM = new PeldaRa.Document.Document(PointGridWidth, PointGridHeight);
            docAFM.ViewDisplayMode = "Image";
            docAFM.xCalibration = new xCalibration(docAFM);
            docAFM.xCalibration.Type = CalibType.Interpolation;
            docAFM.xCalibration.InterpolationPointArray.Clear();
            docAFM.xCalibration.InterpolationPointArray.Add(new Point(1, xref));
            docAFM.xCalibration.InterpolationPointArray.Add(new Point(PointGridWidth, PointList[PointList.Count - 1].X));
            docAFM.xCalibration.DisplayUnit = PeldaRa.Library.Math.Unit.Micrometer;
            docAFM.xCalibration.Unit = PeldaRa.Library.Math.Unit.Micrometer;
            docAFM.xCalibration.Label = "µm";

            docAFM.yCalibration = new Calibration();
            docAFM.yCalibration.Type = CalibType.Interpolation;
            docAFM.yCalibration.InterpolationPointArray.Clear();
            docAFM.yCalibration.InterpolationPointArray.Add(new Point(1, yref));
            docAFM.yCalibration.InterpolationPointArray.Add(new Point(PointGridHeight, PointList[PointList.Count - 1].Y));
            docAFM.yCalibration.DisplayUnit = PeldaRa.Library.Math.Unit.Micrometer;
            docAFM.yCalibration.Unit = PeldaRa.Library.Math.Unit.Micrometer;
            docAFM.yCalibration.Label = "µm";

            // ausgehend, nach letztem Schritt "UID OK pgrid"
            // bsp. "sAFMl OK pgrid"
            server.SendLine(socket, CommandID + " OK pgrid");
        }

        /// <summary>
        /// Word 2 is the point index. Index 0 starts the experiment if none is running; fewer than
        /// three words return with no reply.
        /// </summary>
        private void StartRamanMeasurement(Socket socket, string line)
        {
            String[] words = line.Split(' ');
            if (words.Length < 3) return;

            frameCnt = Int32.Parse(words[2]);
            if (frameCnt == 0 && !AcquisitionIsRunning) StartExperiment();

            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                if(frameCnt < listMain.Items.Count) listMain.SelectedIndex = frameCnt;
            }));

            // Releases the frame held in SelectedDetector_OnBeginAcquire, then waits until
            // OnEndAcquire or a cancel before replying OK.
            AcquisitionStart = true;
            while(!AcquisitionIsDone && !CancelAll)
            {
                Thread.Sleep(0);
            }
            AcquisitionIsDone = false;
            server.SendLine(socket, CommandID + " OK");
        }

        /// <summary>
        /// Expects "sAFMs &lt;word&gt; &lt;row&gt; v0 v1 ..."; word 1 is skipped, and value n goes
        /// to column n of the given row, for example "sAFMs a 5 1.0 2.0" sets (0,5) and (1,5).
        /// </summary>
        private void SendAFMStream(System.Net.Sockets.Socket socket, String line)
        {
            // aktiver Ram
            //  sAFMs PointNr x0 x1 x2 x3 x4 ......  x<i> 
            //
            String[] words = line.Split(' ');
            if (words.Length < 3 || !IsPointGridValid) return;

            CommandID = words[0];
            if (CommandID != "sAFMs")
            {
                AddErrorMessage("Wrong CommandID", "sAFMs estimated");
                return;
            }

            int wordPos = 2;
            String realSeparator = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
            int pos = Int32.Parse(words[wordPos++]);
            
            for (int cnt = 0; cnt < words.Length - 3; cnt++)
            {
                double val = Double.Parse(words[wordPos++].Replace(".", realSeparator));
                docAFM.Frames[0].SetValueAt(cnt, pos, val);
            }

            server.SendLine(socket, CommandID + " OK");
        }



        public static double cos(double angle)
        {
            // The angle is in degrees: cos(60) gives 0.5, up to rounding.
            return Math.Cos(angle * Math.PI / 180);
        }


        public static double sin(double angle)
        {
            // Same degree conversion as cos; sin(90) gives 1.
            return Math.Sin(angle * Math.PI / 180);
        }
        #endregion
    }
}
