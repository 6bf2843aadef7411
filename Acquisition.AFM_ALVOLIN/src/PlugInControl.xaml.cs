/*
 * Runs a line-based TCP command server through which a remote client sends a list or grid of
 * measurement points, reads and sets detector exposure and accumulations, and triggers one
 * spectrum per point, with each reply prefixed by the client's command ID. The Start button only
 * wires and starts the server. The acquisition itself begins on the first StartRamanMeasurement
 * command. From then on, the socket thread and the detector's event handlers hand control back and
 * forth through the shared flags AcquisitionStart, AcquisitionIsDone and CancelAll, each side
 * spinning until the other sets its flag. When a run ends, OnEndAcquire has tagged each frame with
 * its point position, and OnExitAcquire writes the document to the chosen file. Settings,
 * including the point list, live in Global.Settings and round-trip as XML.
 */
using System;
using System.Windows.Controls;
using System.Windows;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Document;
using System.Windows.Media.Media3D;
using System.ComponentModel;
using PeldaRa.Library.Tools;
using VistaControl.Remoting.TCP;
using System.Threading;
using PeldaRa.Controls.Acquisition;
using System.Net.Sockets;

namespace PeldaRa.PlugIns.Acquisition.AFM
{
    /// <summary>
    /// Interaction logic for PlugInControl.xaml
    /// </summary>
    public partial class PlugInControl : PlugInBase
    {
        private IAcquisitionControl docWindow = null;
        /// <summary>
        /// Same object as docWindow when that window is an AcquisitionControl, otherwise null;
        /// every acquisition, cursor and detector call goes through this field.
        /// </summary>
        private AcquisitionControl acqControl = null;
        private DetectorBase detector = null;
        Document.Document newDoc = null;
        int posCnt = 0;
        double start;
        double end;
        double step;

        /// <summary>
        /// StartServer replaces this instance with a new one on each start, and StopServer sets the
        /// field to null.
        /// </summary>
        TcpServer server = new TcpServer(1234);

        /// <summary>
        /// First token of the most recent command line, overwritten by every message; the command
        /// helpers prefix their final reply with it so the client can match replies to requests.
        /// </summary>
        String CommandID = "";

        /// <summary>
        /// Mirrors the "show messages" check box; it gates only messages sent with check set to
        /// true.
        /// </summary>
        bool ShowMessagesEnabled = false;

        /// <summary>
        /// Image sized to the last point grid, with micrometre calibrations; SendAFMStream fills it
        /// one row per call.
        /// </summary>
        Document.Document docAFM = null;

        /// <summary>
        /// Index of the current point, and so of the current frame; set from the client's
        /// StartRamanMeasurement argument, it picks the highlighted list row and the frame whose
        /// data is returned.
        /// </summary>
        int frameCnt = 0;

        /// <summary>
        /// True from a successful StartExperiment until OnExitAcquire; it keeps each later
        /// StartRamanMeasurement from starting a second acquisition.
        /// </summary>
        bool AcquisitionIsRunning = false;

        /// <summary>
        /// Set by the socket thread in StartRamanMeasurement to release the spin in OnBeginAcquire,
        /// which clears it again so the next frame waits for the next request.
        /// </summary>
        bool AcquisitionStart = false;

        /// <summary>
        /// Set by OnEndAcquire once a frame is done; StartRamanMeasurement spins on it before
        /// reading frame data and then clears it.
        /// </summary>
        bool AcquisitionIsDone = false;

        /// <summary>
        /// Breaks both spin loops; set by the Stop button, by a failed or impossible start, and
        /// after the last point's frame.
        /// </summary>
        bool CancelAll = false;


        /// <summary>
        /// True only after SetPointGrid has built the grid and docAFM; SetPointList clears it, and
        /// SendAFMStream refuses to write without it.
        /// </summary>
        bool IsPointGridValid = false;

        int PointGridWidth = 0;

        int PointGridHeight = 0;

        /// <summary>
        /// docWindow may be null; acqControl then stays null and the experiment buttons report that
        /// no acquisition window is open.
        /// </summary>
        public PlugInControl(IAcquisitionControl docWindow)
        {
            InitializeComponent();
            this.docWindow = docWindow;
            if (docWindow != null)
                acqControl = docWindow as AcquisitionControl;
        }

        /// <summary>
        /// Copies the saved filename into the file selection control.
        /// </summary>
        private void UpdateControls()
        {
            ctrlFileSelection.Filename = Global.Settings.Filename;
        }

        private void UpdateDestDocument(bool updateView = true)
        {

        }

        /// <summary>
        /// Rebuilds the list view from PointList on the UI thread, so it can be called from socket
        /// and detector threads. Row n shows "#n" in a 60-wide label and the coordinates to three
        /// decimals, e.g. (1.5, -2) becomes "Point (1.500 ; -2.000)". Row indices match PointList
        /// indices, which lets SelectedIndex = frameCnt highlight the current point.
        /// </summary>
        private void UpdateList()
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                listMain.Items.Clear();
                int cnt = 0;
                foreach (System.Windows.Point p in Global.Settings.PointList)
                {
                    StackPanel stackPanel = new StackPanel();
                    stackPanel.Orientation = Orientation.Horizontal;

                    Label label = new Label();
                    label.Padding = new Thickness(1);
                    label.Width = 60;
                    label.Content = "#" + cnt.ToString();
                    stackPanel.Children.Add(label);

                    label = new Label();
                    label.Padding = new Thickness(1);
                    label.Content = "Point (" + p.X.ToString("#0.000") + " ; " + p.Y.ToString("#0.000") + ")";
                    stackPanel.Children.Add(label);

                    listMain.Items.Add(stackPanel);
                    cnt++;
                }
            });
        }

        /// <summary>
        /// Marshals the value to the progress bar on the UI thread, because it is called from the
        /// detector's end-of-acquisition handler.
        /// </summary>
        private void UpdateProgressBar(double val)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                statusProgressBar.Value = val;
            });
        }

        /// <summary>
        /// Because &amp;&amp; binds tighter than ||, check=false always shows the message and
        /// check=true shows it only when ShowMessagesEnabled is set.
        /// </summary>
        private void AddErrorMessage(string msg, string description, bool check = true)
        {
            if (ShowMessagesEnabled && check || !check)
                Library.Global.application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, msg, description, "AFM-ALVOLIN");
        }

        private void AddMessage(string msg, string description, bool check = true)
        {
            if (ShowMessagesEnabled && check || !check)
                Library.Global.application.UserInterface.AddMessage(System.Drawing.SystemIcons.Information, msg, description, "AFM-ALVOLIN");
        }

        #region PlugInBase Implementation
        public override string Identifier => Global.Settings.Identifier;

        /// <summary>
        /// Serializes Global.Settings to XML; any exception yields an empty string, which
        /// SetSettingsFromString treats as nothing to load.
        /// </summary>
        public override string GetSettingsString()
        {
            try
            {
                System.Xml.Serialization.XmlSerializer SerializerObj = new System.Xml.Serialization.XmlSerializer(typeof(Settings));
                System.IO.TextWriter WriteFileStream = new System.IO.StringWriter();
                // Serialize the settings into the string writer
                SerializerObj.Serialize(WriteFileStream, Global.Settings);
                // Release resources
                WriteFileStream.Close();
                // StringWriter keeps its buffer after Close, so the text is still available here.
                return WriteFileStream.ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Empty or null input returns true and changes nothing. Parsed settings replace the
        /// current ones only if their Identifier matches; otherwise they are dropped but the call
        /// still returns true. Only a parse failure returns false.
        /// </summary>
        public override bool SetSettingsFromString(string settings)
        {
            if (string.IsNullOrEmpty(settings)) return true;
            try
            {
                System.Xml.Serialization.XmlSerializer SerializerObj = new System.Xml.Serialization.XmlSerializer(typeof(Settings));
                System.IO.TextReader ReadFileStream = new System.IO.StringReader(settings);
                // Deserialize the settings from the string
                var s = (Settings)SerializerObj.Deserialize(ReadFileStream);
                // Release resources
                ReadFileStream.Close();
                if (Global.Settings.Identifier == s.Identifier)
                {
                    Global.Settings = s;
                    UpdateControls();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region Eventhandler
        /// <summary>
        /// Settings are loaded before the filename control and the point list are filled from them.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Global.LoadSettings();
            UpdateControls();
            UpdateList();
        }

        /// <summary>
        /// Stores the filename the user chose back into the settings before saving them.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (acqControl != null)
            {
                acqControl.CursorPositionChanged -= acqControl_CursorPositionChanged;
            }
            Global.Settings.Filename = ctrlFileSelection.Filename;
            Global.SaveSettings();
        }

        private void ctrlShowMessages_Click(object sender, RoutedEventArgs e)
        {
            ShowMessagesEnabled = ctrlShowMessages.IsChecked.Value;
        }

        /// <summary>
        /// Shared by the start and stop buttons, told apart by their Tag values "start" and "stop".
        /// Both require an open acquisition window with a selected detector.
        /// </summary>
        private void btnExperiment_Click(object sender, RoutedEventArgs e)
        {
            Control control = sender as Control;
            if (control != null && control.Tag != null)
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

                // DocumentControl.StartUpdate returns at once without a parent, so this must be
                // set before any acquisition events refresh the preview.
                docControl.ParentDocumentControl = acqControl;

                String buttonTag = (String)control.Tag;
                switch (buttonTag)
                {
                    case "start":
                        // The filename is saved before it is checked, so an empty choice is also
                        // persisted.
                        Global.Settings.Filename = ctrlFileSelection.Filename;
                        Global.SaveSettings();
                        if (String.IsNullOrEmpty(Global.Settings.Filename))
                        {
                            MessageBox.Show("Select a filename for acquisition data before starting!", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }

                        // Only the server starts here; the detector run begins when the client
                        // sends its first StartRamanMeasurement.
                        StartServer();
                        break;

                    case "stop":
                        // StopServer runs before StopExperiment sets CancelAll, which releases any
                        // thread still spinning in OnBeginAcquire or StartRamanMeasurement.
                        StopServer();
                        StopExperiment();
                        break;
                }
            }

        }

        #endregion



        private void acqControl_CursorPositionChanged(object sender, RoutedEventArgs e)
        {
            UpdateDestDocument(true);
        }


        #region Communication
        /// <summary>
        /// Swaps the buttons, snapshots the message check box, builds a new server with its four
        /// handlers and starts listening, then returns true. On an exception it detaches the
        /// handlers from that server, restores the buttons, reports the error (shown only when
        /// messages are enabled) and returns false.
        /// </summary>
        internal bool StartServer()
        {
            try
            {
                btnStartExperiment.IsEnabled = false;
                btnStopExperiment.IsEnabled = true;

                ShowMessagesEnabled = ctrlShowMessages.IsChecked.Value;
                AddMessage("Server Started", "", false);
                server = new TcpServer(1234);
                server.OnErrorOccured += server_OnErrorOccured;
                server.OnClientConnected += server_OnClientConnected;
                server.OnDataReceived += server_OnDataReceived;
                server.OnDataSend += server_OnDataSend;
                server.StartListening();
                return true;
            }
            catch (Exception ex)
            {
                server.OnErrorOccured -= server_OnErrorOccured;
                server.OnClientConnected -= server_OnClientConnected;
                server.OnDataReceived -= server_OnDataReceived;
                server.OnDataSend -= server_OnDataSend;

                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    btnStartExperiment.IsEnabled = true;
                    btnStopExperiment.IsEnabled = false;
                    AddErrorMessage("Error starting server", ex.Message, true);
                });
                btnStartExperiment.IsEnabled = true;
                btnStopExperiment.IsEnabled = false;
            }
            return false;
        }

        /// <summary>
        /// Handlers are detached first so no further commands are processed during shutdown. On the
        /// UI thread it then stops any acquisition, restores the buttons and clears the point list
        /// and its view. Finally it stops listening and drops the server, so the next start
        /// constructs a fresh one.
        /// </summary>
        internal void StopServer()
        {
            server.OnErrorOccured -= server_OnErrorOccured;
            server.OnClientConnected -= server_OnClientConnected;
            server.OnDataReceived -= server_OnDataReceived;
            server.OnDataSend -= server_OnDataSend;

            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                acqControl.AcquireStop();
                btnStartExperiment.IsEnabled = true;
                btnStopExperiment.IsEnabled = false;
                AddMessage("Server Stopped", "", false);
                Global.Settings.PointList.Clear();
                UpdateList();
            });

            if (server != null)
                server.StopListening();
            server = null;
        }

        private void server_OnErrorOccured(SocketErrorEventArgs e)
        {
            AddErrorMessage(e.Message, e.Description);
        }

        /// <summary>
        /// Each new client is greeted with the fixed line "* OK AFMServer 1.0".
        /// </summary>
        private void server_OnClientConnected(SocketDataEventArgs e)
        {
            AddMessage("Client Connected", "", false);
            server.SendLine(e.Client, "* OK AFMServer 1.0");
        }

        /// <summary>
        /// Each line has the form "&lt;id&gt; &lt;command&gt; [args]", split on single spaces, e.g.
        /// "a7 SetRamanParams 100.5 3". Any exception, such as a line with one token or an
        /// unparsable number, is swallowed and no reply is sent, as is the case for unknown
        /// commands.
        /// </summary>
        private void server_OnDataReceived(SocketDataEventArgs e)
        {
            double time = 0;
            int accum = 1;
            AddMessage("Data received", e.Message);

            try
            {
                String line = e.Message;

                string[] strings = line.Split(' ');
                CommandID = strings[0];
                switch (strings[1])
                {
                    case "Logout":
                        server.SendLine(e.Client, CommandID + " OK");
                        break;

                    // Clears the old points before SetPointList reads the new ones; that method
                    // does its own socket exchange, synchronously on this thread.
                    case "SetPointList":
                        Global.Settings.PointList.Clear();
                        SetPointList(e.Client, line);
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            UpdateList();
                        });
                        break;

                    // Grid coordinates are appended to an emptied list, and the view is rebuilt
                    // afterwards.
                    case "SetPointGrid":
                        Global.Settings.PointList.Clear();
                        SetPointGrid(e.Client, line);
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            UpdateList();
                        });
                        break;

                    // Only the first request of a run starts the acquisition; later ones just
                    // release the next frame. The reply is sent by StartRamanMeasurement after the
                    // frame is done.
                    case "StartRamanMeasurement":
                        if (!AcquisitionIsRunning)
                            StartExperiment();

                        StartRamanMeasurement(e.Client, line);
                        break;

                    // Detector values are read on the UI thread into the locals, which default to
                    // 0 ms and 1 accumulation when there is no detector or a value is null.
                    case "GetRamanParam":
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (acqControl != null && acqControl.SelectedDetector != null)
                            {
                                if (acqControl.SelectedDetector.ExposureTimeInMilliseconds != null)
                                    time = acqControl.SelectedDetector.ExposureTimeInMilliseconds.Value;
                                if (acqControl.SelectedDetector.Accumulations != null)
                                    accum = acqControl.SelectedDetector.Accumulations.Value;
                            }
                        });
                        switch (strings[2])
                        {
                            case "AcquisitionTime":
                                // Total time is exposure × accumulations, sent with a dot as
                                // decimal mark, e.g. 12.5 ms × 3 = 37.5 gives "37,5" in a comma
                                // culture, and that is sent as "37.5".
                                server.SendLine(e.Client, CommandID + " " + (time * accum).ToString().Replace(",", "."));
                                break;

                            case "NumberOfAccumulations":
                                server.SendLine(e.Client, CommandID + " " + accum.ToString());
                                break;
                        }
                        break;

                    case "SetRamanParams":
                        // The client always sends a dot, so it is replaced by the separator the
                        // current culture reports before parsing; e.g. "100.5" still parses as
                        // 100.5 in a comma culture.
                        time = double.Parse(strings[2].Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencyDecimalSeparator));
                        accum = int.Parse(strings[3]);

                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            if (acqControl != null && acqControl.SelectedDetector != null)
                            {
                                acqControl.SelectedDetector.ExposureTimeInMilliseconds = time;
                                acqControl.SelectedDetector.Accumulations = accum;
                            }
                        });

                        server.SendLine(e.Client, CommandID + " OK");
                        break;
                    // Moves the acquisition cursor to the given point index and refreshes. A bad
                    // index or parse error is ignored, and OK is sent in every case.
                    case "SetActivePoint":
                        System.Windows.Application.Current.Dispatcher.Invoke(() =>
                        {
                            try
                            {
                                int point = int.Parse(strings[2]);
                                acqControl.SetCursorPosition(null, null, point);
                                acqControl.Update(false);
                            }
                            catch (Exception e1)
                            {
                            }
                        });
                        server.SendLine(e.Client, this.CommandID + " OK");
                        break;

                    // These two commands are acknowledged with OK and cause no other action.
                    case "SetMapChannels":
                        server.SendLine(e.Client, CommandID + " OK");
                        break;

                    case "SetChannelData":
                        server.SendLine(e.Client, CommandID + " OK");
                        break;
                }
            }
            catch (Exception ex)
            {
            }
        }

        private void server_OnDataSend(SocketDataEventArgs e)
        {
            AddMessage("Data send", e.Message);
        }
        #endregion enregion

        #region Experimentierleben
        /// <summary>
        /// Runs on the UI thread. Handlers are removed before being added, so repeated starts never
        /// subscribe twice. The run flags are reset and the detector's accumulation parameter is
        /// set to the number of points. If AcquireStartRunFocus succeeds, the parameters are set
        /// again and the acquisition thread starts. If it fails, or no detector is selected,
        /// CancelAll is set so that the caller's wait in StartRamanMeasurement ends at once.
        /// </summary>
        private void StartExperiment()
        {

            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                statusProgressBar.Value = 0;

                if (acqControl.SelectedDetector != null)
                {
                    acqControl.OnBeginAcquire -= SelectedDetector_OnBeginAcquire;
                    acqControl.OnEndAcquire -= SelectedDetector_OnEndAcquire;
                    acqControl.OnExitAcquire -= SelectedDetector_OnExitAcquire;
                    acqControl.OnBeginAcquire += SelectedDetector_OnBeginAcquire;
                    acqControl.OnEndAcquire += SelectedDetector_OnEndAcquire;
                    acqControl.OnExitAcquire += SelectedDetector_OnExitAcquire;

                    frameCnt = 0;
                    AcquisitionStart = false;
                    AcquisitionIsDone = false;
                    CancelAll = false;
                    AcquisitionIsRunning = true;
                    acqControl.SelectedDetector.SetParameterValue(eParameters.ExposureNoOfAccumulations, Global.Settings.PointList.Count);
                    if (acqControl.AcquireStartRunFocus(true, true, false))
                    {
                        acqControl.SelectedDetector.SetParameterValue(eParameters.ExposureNoOfAccumulations, Global.Settings.PointList.Count);
                        acqControl.SelectedDetector.SetParameterValue(eParameters.SPECTROMETER_CENTER_WAVELENGTH, 0d);
                        acqControl.SelectedDetector.SetParameterValue(eParameters.IMAGE_READOUT_LINES, true);
                        acqControl.StartThread();
                        this.btnStartExperiment.IsEnabled = false;
                        this.btnStopExperiment.IsEnabled = true;
                    }
                    else
                    {
                        acqControl.OnBeginAcquire -= SelectedDetector_OnBeginAcquire;
                        acqControl.OnEndAcquire -= SelectedDetector_OnEndAcquire;
                        acqControl.OnExitAcquire -= SelectedDetector_OnExitAcquire;
                        AcquisitionIsRunning = false;
                        CancelAll = true;
                    }
                }
                else
                {
                    CancelAll = true;
                }
            });
        }

        /// <summary>
        /// Only sets the flag; the spin loops and OnEndAcquire react to it.
        /// </summary>
        private void StopExperiment()
        {
            CancelAll = true;
        }


        /// <summary>
        /// Called on the acquisition side before each frame. It highlights the current point, then
        /// yields in a loop until the client asks for the next point (AcquisitionStart) or
        /// everything is cancelled. Resetting the flag makes the next frame wait for a new request.
        /// </summary>
        private void SelectedDetector_OnBeginAcquire(AcquireBeginEventArgs e)
        {
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                if (frameCnt < listMain.Items.Count)
                    listMain.SelectedIndex = frameCnt;
            });
            while (!AcquisitionStart && !CancelAll)
            {
                Thread.Sleep(0);
            }
            AcquisitionStart = false;
        }

        /// <summary>
        /// Runs after each frame. While frame 0 is not yet tagged as a derived spectrum, every
        /// frame i gets the position of PointList[i] and that type; once tagged, later calls skip
        /// the loop. Frames without a matching point fail and are ignored. It then requests a
        /// preview refresh and sets AcquisitionIsDone to release the waiting socket thread.
        /// </summary>
        private void SelectedDetector_OnEndAcquire(AcquireEventArgs e)
        {
            Document.Document d = acqControl.Document;
            if (d.Frames[0].Type !=FrameType.ZIndependentDerivedSpectrum)
            {
                for (int i = 0; i < d.Frames.Count; i++)
                {
                    try
                    {
                        d.Frames[i].ValuePosition = new Point3D(Global.Settings.PointList[i].X, Global.Settings.PointList[i].Y, 0);
                        d.Frames[i].Type = FrameType.ZIndependentDerivedSpectrum;
                        UpdateProgressBar((frameCnt + 1) / Global.Settings.PointList.Count);
                    }
                    catch(Exception)
                    {

                    }
                }
            }

            // StartUpdate(true) is throttled to one refresh per five seconds, so not every frame
            // updates the preview.
            docControl.StartUpdate(true);

            AcquisitionIsDone = true;
            // The last point ends the run: with 4 points, frameCnt 3 satisfies 3 >= 3, so
            // CancelAll is set and the acquisition is told to cancel.
            if (frameCnt >= Global.Settings.PointList.Count - 1)
            {
                CancelAll = true;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Final handler of a run. It does a last preview refresh, detaches all three handlers and
        /// writes the acquired document to the chosen file on the UI thread.
        /// </summary>
        private void SelectedDetector_OnExitAcquire()
        {
            docControl.StartUpdate(true);
            acqControl.OnBeginAcquire -= SelectedDetector_OnBeginAcquire;
            acqControl.OnEndAcquire -= SelectedDetector_OnEndAcquire;
            acqControl.OnExitAcquire -= SelectedDetector_OnExitAcquire;

            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                string fileName = Global.Settings.Filename;
                // To avoid overwriting, an existing file gets the current time inserted before its
                // extension, with ':', '.' and '/' replaced by '_'; e.g. scan.spe becomes
                // scan<time>.spe.
                if (System.IO.File.Exists(fileName))
                {
                    System.IO.FileInfo info = new System.IO.FileInfo(fileName);
                    string currentTime = DateTime.Now.ToString().Replace(":", "_").Replace(".", "_").Replace("/", "_");
                    fileName = fileName.Replace(info.Extension, currentTime + info.Extension);
                }

                acqControl.Document.WriteBinaryFile(fileName);

                UpdateList();
            });

            // Cleared last, so the next StartRamanMeasurement starts a fresh acquisition.
            AcquisitionIsRunning = false;
        }

        #endregion

        #region Commands
        /// <summary>
        /// Expects "&lt;id&gt; SetPointList &lt;n&gt; ..." with an optional unit as the fifth
        /// token, defaulting to "um" when it is missing. It announces readiness, then reads n lines
        /// of "x y", each with a 10000 receive timeout. Every point is converted to micrometres,
        /// stored and echoed back with its original text, and a final "&lt;id&gt; OK plist" ends
        /// the exchange.
        /// </summary>
        private void SetPointList(Socket socket, string line)
        {

            IsPointGridValid = false;
            String[] strings = line.Split(' ');
            int nofPoints = int.Parse(strings[2]);
            String sUnit = "um";
            try
            {
                sUnit = strings[4];
            }
            catch (Exception e)
            {
                sUnit = "um";
            }

            server.SendLine(socket, "OK Ready to receive " + nofPoints.ToString() + " points");
            for (int cnt = 0; cnt < nofPoints; cnt++)
            {
                String line1 = server.ReceiveLine(socket, 10000);
                AddMessage("Data received", line1);
                string[] lineStrings = line1.Split(' ');

                string decSep = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;
                double x = double.Parse(lineStrings[0].Replace(".", decSep));
                double y = double.Parse(lineStrings[1].Replace(".", decSep));
                // Converts to micrometres, e.g. "2500 1000" in nm gives (2.5, 1.0), and "0.002
                // 0.001" in mm gives (2, 1). Unknown units are kept unscaled.
                switch (sUnit)
                {
                    case "um":
                        break;
                    case "nm":
                        x /= 1000;
                        y /= 1000;
                        break;
                    case "mm":
                        x *= 1000;
                        y *= 1000;
                        break;
                    case "m":
                        x *= 1000000;
                        y *= 1000000;
                        break;
                    default:
                        break;

                }
                Global.Settings.PointList.Add(new System.Windows.Point(x, y));
                server.SendLine(socket, "OK Point " + cnt.ToString() + " " + lineStrings[0] + " " + lineStrings[1]);

            }
            server.SendLine(socket, CommandID + " OK plist");
        }

        /// <summary>
        /// Expects "&lt;id&gt; SetPointGrid x y stepX stepY gridX gridY angle algorithm [unit]";
        /// with fewer than 10 tokens it returns without replying. It fills PointList with gridX ×
        /// gridY points, prepares docAFM for the grid, and replies "&lt;id&gt; OK pgrid".
        /// </summary>
        private void SetPointGrid(Socket socket, string line)
        {
            String[] strings = line.Split(' ');

            if (strings.Length < 10)
                return;

            string decSep = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

            double x = double.Parse(strings[2].Replace(".", decSep));
            double y = double.Parse(strings[3].Replace(".", decSep));
            double stepX = double.Parse(strings[4].Replace(".", decSep));
            double stepY = double.Parse(strings[5].Replace(".", decSep));
            int gridX = int.Parse(strings[6]);
            int gridY = int.Parse(strings[7]);
            double angle = double.Parse(strings[8].Replace(".", decSep));
            double index = 0;
            String sAlg = strings[9];

            String sUnit = "um";
            try
            {
                sUnit = strings[10];
            }
            catch (Exception e)
            {
                sUnit = "um";
            }

            // Same unit rule as SetPointList; e.g. origin 500 nm and step 250 nm become 0.5 and
            // 0.25 µm. The angle is not scaled.
            double unitScale = sUnit == "nm" ? 0.001 : sUnit == "mm" ? 1000 : sUnit == "m" ? 1000000 : 1;
            x *= unitScale;
            y *= unitScale;
            stepX *= unitScale;
            stepY *= unitScale;

            switch (sAlg)
            {
                // Each point is the origin plus cnt steps along the x axis and index steps along
                // the y axis, both rotated by angle degrees. E.g. origin (0,0), stepX 1, stepY 2,
                // angle 90: cnt=1,index=0 gives (≈0, 1), and cnt=0,index=1 gives (-2, ≈0). Here
                // every row runs in increasing cnt.
                case "BOOKWISE":
                    for (index = 0; index < gridY; index++)
                    {
                        for (int cnt = 0; cnt < gridX; cnt++)
                        {
                            double xCoord = x + cnt * stepX * cos(angle) - index * stepY * sin(angle);
                            double yCoord = y + cnt * stepX * sin(angle) + index * stepY * cos(angle);
                            Global.Settings.PointList.Add(new System.Windows.Point(xCoord, yCoord));
                        }
                    }
                    break;
                // Serpentine order: even rows run forward and odd rows backward. E.g. a 3×2 grid
                // visits (0,0),(1,0),(2,0),(2,1),(1,1),(0,1) as (cnt,index).
                case "BACKANDFORTH":
                    for (index = 0; index < gridY; index++)
                    {
                        if ((((int)index) & 1) == 0)
                        {
                            for (int cnt = 0; cnt < gridX; cnt++)
                            {
                                double xCoord = x + cnt * stepX * cos(angle) - index * stepY * sin(angle);
                                double yCoord = y + cnt * stepX * sin(angle) + index * stepY * cos(angle);
                                Global.Settings.PointList.Add(new System.Windows.Point(xCoord, yCoord));
                            }
                        }
                        else
                        {

                            for (int cnt = gridX - 1; cnt >= 0; cnt--)
                            {
                                double xCoord = x + cnt * stepX * cos(angle) - index * stepY * sin(angle);
                                double yCoord = y + cnt * stepX * sin(angle) + index * stepY * cos(angle);
                                Global.Settings.PointList.Add(new System.Windows.Point(xCoord, yCoord));
                            }
                        }
                    }
                    break;
                default:
                    break;
            }
            IsPointGridValid = true;

            PointGridWidth = gridX;
            PointGridHeight = gridY;
            {
                // The image is gridX by gridY pixels. Each axis is calibrated linearly from pixel
                // 1 at the origin coordinate to the last pixel at the matching coordinate of the
                // last point in the list, all in micrometres to match the conversion above.
                docAFM = new Document.Document(PointGridWidth, PointGridHeight);
                docAFM.ViewDisplayMode = "Image";
                docAFM.xCalibration = new Document.xCalibration(docAFM);
                docAFM.xCalibration.Type = CalibType.Linear;
                docAFM.xCalibration.InterpolationPointArray.Clear();
                docAFM.xCalibration.InterpolationPointArray.Add(new Point(1, x));
                docAFM.xCalibration.InterpolationPointArray.Add(new Point(PointGridWidth,Global.Settings.PointList[Global.Settings.PointList.Count-1].X));
                docAFM.xCalibration.DisplayUnit = Library.Math.Unit.Micrometer;
                docAFM.xCalibration.Unit = Library.Math.Unit.Micrometer;
                docAFM.xCalibration.Label = "µm";

                docAFM.yCalibration = new Document.Calibration();
                docAFM.yCalibration.Type = CalibType.Linear;
                docAFM.yCalibration.InterpolationPointArray.Clear();
                docAFM.yCalibration.InterpolationPointArray.Add(new Point(1, y));
                docAFM.yCalibration.InterpolationPointArray.Add(new Point(PointGridHeight, Global.Settings.PointList[Global.Settings.PointList.Count - 1].Y));
                docAFM.yCalibration.DisplayUnit = Library.Math.Unit.Micrometer;
                docAFM.yCalibration.Unit = Library.Math.Unit.Micrometer;
                docAFM.yCalibration.Label = "µm";
            }
            server.SendLine(socket, CommandID + " OK pgrid");

        }

        /// <summary>
        /// Expects "&lt;id&gt; StartRamanMeasurement &lt;index&gt;"; with fewer than 3 tokens it
        /// returns without replying. It releases OnBeginAcquire, then yields until OnEndAcquire
        /// reports the frame done or everything is cancelled. It replies with that frame's data, or
        /// with an "Error 200" line if reading it fails. This blocks the socket handler for the
        /// length of the frame.
        /// </summary>
        private void StartRamanMeasurement(Socket socket, string line)
        {
            try
            {
                String[] strings = line.Split(' ');

                if (strings.Length < 3)
                    return;

                frameCnt = int.Parse(strings[2]);
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    if (frameCnt < listMain.Items.Count)
                        listMain.SelectedIndex = frameCnt;
                });

                AcquisitionStart = true;
                while (!AcquisitionIsDone && !CancelAll)
                {
                    Thread.Sleep(0);
                }
                AcquisitionIsDone = false;

                try
                {
                    String data = "";
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        // Frame data is read on the UI thread and sent as a flat list of values
                        // after "OK".
                        data = XML.DoubleArrayToStringWithoutLengthInformation(acqControl.Document.Frames[frameCnt].Data);
                    });

                    server.SendLine(socket, CommandID + " OK " + data);
                }
                catch (Exception)
                {
                    server.SendLine(socket, CommandID + " Error 200 Raman error starting during measurement");
                }

                // Once OnExitAcquire has ended the run, the acquisition control is stopped as
                // well.
                if (!AcquisitionIsRunning)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                        acqControl.AcquireStop();
                    });
                }
            }
            catch (Exception ex)
            {
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    System.Windows.MessageBox.Show("An error occured during the measurement");
                });
            }

        }

        /// <summary>
        /// Expects "sAFMs &lt;any&gt; &lt;row&gt; v0 v1 ...". It needs a valid grid and at least 3
        /// tokens, and with any other command ID it reports an error (shown only when messages are
        /// enabled) without replying. The value at position i goes to column i of the given row;
        /// e.g. "sAFMs x 4 1.5 2.0" writes 1.5 and 2.0 to columns 0 and 1 of row 4.
        /// </summary>
        private void SendAFMStream(Socket socket, string line)
        {
            string[] strings = line.Split(' ');

            if (strings.Length < 3 || !IsPointGridValid)
                return;

            CommandID = strings[0];

            if (CommandID != "sAFMs")
            {
                AddErrorMessage("Wrong CommandID", "sAFMs estimated", true);
            }
            else
            {
                int cnt = 2;

                String decSep = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;

                int line1 = int.Parse(strings[cnt++]);

                for (int i = 0; i < strings.Length - 3; i++)
                {
                    double value = double.Parse(strings[cnt++].Replace(".", decSep));
                    docAFM.Frames[0].SetValueAt(i, line1, value);
                }
                server.SendLine(socket, CommandID + " OK");
            }
        }

        #endregion

        /// <summary>
        /// Takes degrees, as the grid angle is given in degrees; e.g. cos(60) = 0.5.
        /// </summary>
        public static double cos(double angle)
        {
            return Math.Cos(angle * Math.PI / 180);
        }

        /// <summary>
        /// Degree-based sine to match cos; e.g. sin(30) = 0.5.
        /// </summary>
        public static double sin(double angle)
        {
            return Math.Sin(angle * Math.PI / 180);
        }
    }
}
