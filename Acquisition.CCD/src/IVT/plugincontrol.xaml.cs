/*
 * Runs an intensity-versus-time acquisition as a WPF plug-in panel that sits beside an acquisition
 * window. The panel keeps exposure time, delay, frame count and total time consistent with each
 * other, then on start saves these settings, configures the selected detector, sets up optional
 * per-frame autofocus, and builds a one-point-per-frame trace document with a linear time axis.
 * During the run, the begin-frame handler records the frame start time, and the end-frame handler
 * stamps that time on the frame and copies the column under the cursor into the trace. The exit
 * handler restores the UI, writes the experiment info into both documents, and saves and reopens
 * the data file.
 */
namespace PeldaRa.PlugIns.Acquisition.CCD.IVT
{
    using System;
    using System.Windows;
    using Library.PlugInSystem;
    using Library.Math;
    using Document;
    using Controls.Document.Views;
    using Controls.Acquisition;
    using Hardware.Detector;
    using Hardware.Setup;
    using Controls.Hardware.StageControl;
    using Controls.Document;
    using System.Xml.Serialization;
    using System.IO;

    /// <summary>
    /// Interaktionslogik für PlugInControl.xaml
    /// </summary>
    public partial class PlugInControl
    {
        /// <summary>
        /// Acquisition window passed in by the host; it is cast to AcquisitionControl in
        /// UserControl_Loaded and UpdateExposureTimeFromDetector.
        /// </summary>
        private IAcquisitionControl docWindow = null;
        /// <summary>
        /// Result of that cast; while it is null, the calculation, start and copy paths return
        /// early or skip their work.
        /// </summary>
        private AcquisitionControl acqControl = null;
        private DetectorBase detector = null;
        /// <summary>
        /// Set in UserControl_Loaded only when the selected setup reports a motorized stage; every
        /// autofocus step requires it to be non-null and open.
        /// </summary>
        private PeldaRa.Library.PlugInSystem.MotorizedStage.StageBase Stage = null;
        /// <summary>
        /// Written when each frame begins and copied as ticks into that frame's timestamp when it
        /// ends.
        /// </summary>
        private DateTime startTime;
        /// <summary>
        /// Z position read when autofocus is initialized at start, and used as the reference for
        /// every frame's autofocus; null turns per-frame autofocus off.
        /// </summary>
        private double? zPosAutofocus = null;
        /// <summary>
        /// Delay in milliseconds captured at start and passed to the detector as
        /// CorrExposureTimeDelay.
        /// </summary>
        private double expTimeDelay;

        public PlugInControl(IAcquisitionControl docWindow)
        {
            InitializeComponent();
            this.docWindow = docWindow;
        }

        /// <summary>
        /// Recomputes only the derived total time and the delay warning from the current editor
        /// values; the editors themselves are filled from Global.Settings.IVT in
        /// UserControl_Loaded.
        /// </summary>
        private void UpdateControls()
        {
            this.UpdateTotalTime();
            this.CheckDelay();
        }

        /// <summary>
        /// Same value that SetSettingsFromString compares against, so a settings string is accepted
        /// only when its identifier matches this one.
        /// </summary>
        public override string Identifier
        {
            get
            {
                return Global.Settings.IVT.Identifier;
            }
        }

        /// <summary>
        /// Serializes the shared IVT settings to XML; a StringWriter still returns its text after
        /// Close. Any serialization failure yields an empty string, which SetSettingsFromString
        /// treats as nothing to restore.
        /// </summary>
        public override string GetSettingsString()
        {
            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(SettingsIVT));
                TextWriter textWriter = new StringWriter();
                xmlSerializer.Serialize(textWriter, Global.Settings.IVT);
                textWriter.Close();
                return textWriter.ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// An empty or null string succeeds without changing anything. A parsed object with a
        /// different identifier is silently ignored but still reports true; only a deserialization
        /// failure returns false.
        /// </summary>
        public override bool SetSettingsFromString(string settings)
        {
            if (string.IsNullOrEmpty(settings))
            {
                return true;
            }

            try
            {
                XmlSerializer xmlSerializer = new XmlSerializer(typeof(SettingsIVT));
                TextReader textReader = new StringReader(settings);
                SettingsIVT settingsSaved = (SettingsIVT)xmlSerializer.Deserialize(textReader);
                textReader.Close();
                if (Global.Settings.IVT.Identifier == settingsSaved.Identifier)
                {
                    Global.Settings.IVT = settingsSaved;
                    UpdateControls();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Needs the selected detector because the delayed case multiplies by its accumulation
        /// count (1 is passed as the default). With zero delay, 10 frames of 100 ms give 1000 ms.
        /// With a delay, 10 frames, 200 ms delay, 100 ms exposure and 2 accumulations give ((10 −
        /// 1) × 200 + 100) × 2 = 3800 ms.
        /// </summary>
        public void UpdateTotalTime()
        {
            if (this.acqControl is null || this.acqControl.SelectedDetector is null)
            {
                return;
            }

            if (this.ctrlDelay.ValueInMilliseconds == 0)
            {
                this.ctrlTotalTime.ValueInMilliseconds = this.ctrlNoOfFrames.Value * this.ctrlExposureTime.ValueInMilliseconds;
            }
            else
            {
                double exposureTime = this.ctrlExposureTime.ValueInMilliseconds;
                double delay = this.ctrlDelay.ValueInMilliseconds;
                int accumulationFrames = (int)this.acqControl.SelectedDetector.GetParameterValue(eParameters.ExposureNoOfAccumulations, 1);

                double totalTime = ((this.ctrlNoOfFrames.Value - 1) * delay + exposureTime) * accumulationFrames;
                this.ctrlTotalTime.ValueInMilliseconds = totalTime;
            }
        }

        /// <summary>
        /// Converts the milliseconds value to seconds.
        /// </summary>
        public double GetTotalTimeInSeconds()
        {
            return this.ctrlTotalTime.ValueInMilliseconds / 1000;
        }

        public double GetExposureTimeInSeconds()
        {
            return this.ctrlExposureTime.ValueInMilliseconds / 1000;
        }

        /// <summary>
        /// Inverse of UpdateTotalTime, run when the user edits the total time; the null checks
        /// cover events raised before every editor exists.
        /// </summary>
        public void UpdateNoOfFrames()
        {
            if (this.ctrlTotalTime is null || this.ctrlDelay is null || this.ctrlExposureTime is null || this.ctrlNoOfFrames is null)
            {
                return;
            }

            double delay = this.ctrlDelay.ValueInMilliseconds;
            // Zero delay divides the total by the exposure and truncates, so 1000 ms / 300 ms
            // gives 3 frames.
            if (this.ctrlDelay.Value == 0)
            {
                this.ctrlNoOfFrames.Value = (int)(this.ctrlTotalTime.ValueInMilliseconds / this.ctrlExposureTime.ValueInMilliseconds);
            }
            else
            {
                // Otherwise the first frame takes one exposure and each further frame one delay:
                // (3800 − 100) / 200 + 1 = 19.5 truncates to 19.
                this.ctrlNoOfFrames.Value = (int)((this.ctrlTotalTime.ValueInMilliseconds - this.ctrlExposureTime.ValueInMilliseconds) / delay + 1);
            }

            // A total shorter than one exposure gives a negative or zero count, which is raised to
            // 1 so that at least one frame is acquired.
            if (this.ctrlNoOfFrames.Value <= 0)
            {
                this.ctrlNoOfFrames.Value = 1;
            }
        }

        /// <summary>
        /// Only shows or hides a warning; starting is not blocked. A zero delay with any positive
        /// exposure also triggers the warning.
        /// </summary>
        public void CheckDelay()
        {
            if (this.ctrlDelay is null || this.ctrlExposureTime is null || this.ctrlNoOfFrames is null)
            {
                return;
            }

            double delay = this.ctrlDelay.ValueInMilliseconds;
            double exposure = this.ctrlExposureTime.ValueInMilliseconds;
            if (delay < exposure)
            {
                this.ctrlDelayInfo.SetText("Value incorrect", "Delay time has to be equal or greater then Exposure time!");
            }
            else
            {
                this.ctrlDelayInfo.Close();
            }
        }

        /// <summary>
        /// Used only for photon-counting cameras, whose exposure editor is read-only. The settings
        /// control and then the detector save their settings first, so CorrExposureTime is read
        /// after they are stored; it falls back to 0.0 and is shown in the editor.
        /// </summary>
        private void UpdateExposureTimeFromDetector()
        {
            this.acqControl = this.docWindow as AcquisitionControl;
            if (this.acqControl is not null && this.acqControl.SelectedDetector is not null)
            {
                if (this.acqControl.SelectedDetector.DetectorType == eDetectorType.PhotonCountingCamera)
                {
                    // Save detector settings to update them correcting
                    if (this.acqControl.SelectedDetector.SettingsControl is not null)
                    {
                        this.acqControl.SelectedDetector.SettingsControl.SaveSettings();
                    }

                    this.acqControl.SelectedDetector.SaveSettings();

                    // Update exposure time
                    double corrExposureTime = (double)this.acqControl.SelectedDetector.GetParameterValue(eParameters.CorrExposureTime, 0.0);
                    this.ctrlExposureTime.ValueInMilliseconds = corrExposureTime;
                }
            }
        }

        /// <summary>
        /// Restores the editors from the loaded settings, then adapts the panel to the detector.
        /// Other detectors get an editable exposure and no update button; a photon-counting camera
        /// gets a locked exposure taken from the detector.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Global.LoadSettings();
            this.ctrlFileSelection.Filename = Global.Settings.IVT.Filename;
            this.ctrlExposureTime.ValueInMilliseconds = Global.Settings.IVT.ExposureTimeInMilliSeconds;
            this.ctrlExposureTime.Unit = Global.Settings.IVT.ExposureTimeUnit;
            this.ctrlDelay.ValueInMilliseconds = Global.Settings.IVT.DelayInMilliSeconds;
            this.ctrlDelay.Unit = Global.Settings.IVT.DelayTimeUnit;
            this.ctrlNoOfFrames.Value = Global.Settings.IVT.NoOfFrames;
            this.ctrlAutofocusIsEnabled.IsChecked = Global.Settings.IVT.IsAutofocusEnabled;

            // Eventuelle Geräte vorkonfigurieren
            if (this.docWindow is not null)
            {
                this.acqControl = this.docWindow as AcquisitionControl;
                if (this.acqControl is not null && this.acqControl.SelectedDetector is not null)
                {
                    // Ist es eine PCC?
                    if (this.acqControl.SelectedDetector.DetectorType != eDetectorType.PhotonCountingCamera)
                    {
                        this.ctrlExposureTime.IsEnabled = true;
                        this.btnUpdateExpTime.Visibility = Visibility.Collapsed;
                    }
                    else
                    {
                        this.ctrlExposureTime.IsEnabled = false;
                        this.btnUpdateExpTime.Visibility = Visibility.Visible;
                        this.UpdateExposureTimeFromDetector();
                    }
                }

                // Autofocus is offered only when the selected setup has a motorized stage; without
                // one, autofocus is forced off in both the settings and the checkbox, so a stale
                // saved flag cannot enable it.
                if (this.acqControl is not null)
                {
                    this.ctrlAutofocus.acqControl = this.acqControl;

                    // Existiert ein Fokusmotor?
                    var setup = this.acqControl.SettingsControl.SelectedSetup;
                    if (setup is not null && setup.GetUsedMotorizedStage() is not null)
                    {
                        this.Stage = setup.GetUsedMotorizedStage();
                        this.expanderAutofocus.Visibility = Visibility.Visible;
                        this.ctrlAutofocus.Initialize(this.Application.ApplicationSettings.Settings.Hardware.MotorizedStageAutofocusSettings);
                    }
                    else
                    {
                        this.expanderAutofocus.Visibility = Visibility.Collapsed;
                        Global.Settings.IVT.IsAutofocusEnabled = false;
                        this.ctrlAutofocusIsEnabled.IsChecked = false;
                    }

                    // Keeps the acquisition window from closing while this panel is loaded;
                    // UserControl_Unloaded sets it back to true.
                    this.acqControl.CanClose = false;
                }
            }

            // Run last because acqControl was only assigned above, and UpdateTotalTime returns
            // early without it.
            this.UpdateTotalTime();
        }

        /// <summary>
        /// Removes the DocumentViewChanged handler added by the experiment buttons, copies the
        /// editor values back into the shared settings, and saves them at the end. Autofocus
        /// parameters are written back to the application settings only while the checkbox is
        /// ticked.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (this.acqControl is not null)
            {
                this.acqControl.DocumentViewChanged -= this.acqControl_DocumentViewChanged;
            }

            // Settings sichern
            Global.Settings.IVT.Filename = this.ctrlFileSelection.Filename;
            Global.Settings.IVT.ExposureTimeInMilliSeconds = this.ctrlExposureTime.ValueInMilliseconds;
            Global.Settings.IVT.ExposureTimeUnit = this.ctrlExposureTime.Unit;
            Global.Settings.IVT.DelayInMilliSeconds = this.ctrlDelay.ValueInMilliseconds;
            Global.Settings.IVT.DelayTimeUnit = this.ctrlDelay.Unit;
            Global.Settings.IVT.NoOfFrames = this.ctrlNoOfFrames.Value;
            Global.Settings.IVT.TotalTimeInMilliSeconds = this.ctrlTotalTime.ValueInMilliseconds;
            Global.Settings.IVT.IsAutofocusEnabled = this.ctrlAutofocusIsEnabled.IsChecked.Value;

            if ((bool)this.ctrlAutofocusIsEnabled.IsChecked)
            {
                this.Application.ApplicationSettings.Settings.Hardware.MotorizedStageAutofocusSettings = this.ctrlAutofocus.GetSettings();
            }

            if (this.acqControl is not null)
            {
                // The acquisition window may close again once this plug-in is unloaded.
                this.acqControl.CanClose = true;
            }

            Global.SaveSettings();
        }

        /// <summary>
        /// Shared by the start and stop buttons, which are told apart by their Tag text. Removing
        /// the handler before adding it keeps exactly one DocumentViewChanged subscription, however
        /// often the buttons are clicked.
        /// </summary>
        private void btnExperiment_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Controls.Control control = sender as System.Windows.Controls.Control;
            if (control is not null && control.Tag is not null)
            {
                // Detektor?
                if (this.acqControl is null || this.acqControl.SelectedDetector is null)
                {
                    return;
                }

                this.acqControl.DocumentViewChanged -= this.acqControl_DocumentViewChanged;
                this.acqControl.DocumentViewChanged += this.acqControl_DocumentViewChanged;

                switch (control.Tag.ToString())
                {
                    // The display strings stored here are what the exit handler later writes into
                    // the document info.
                    case "start":
                        // Werte final aktualisieren
                        this.UpdateTotalTime();
                        // Settings sichern
                        Global.Settings.IVT.Filename = this.ctrlFileSelection.Filename;
                        Global.Settings.IVT.ExposureTimeInMilliSeconds = this.ctrlExposureTime.ValueInMilliseconds;
                        Global.Settings.IVT.ExposureTimeUnit = this.ctrlExposureTime.Unit;
                        Global.Settings.IVT.DelayInMilliSeconds = this.ctrlDelay.ValueInMilliseconds;
                        Global.Settings.IVT.DelayTimeUnit = this.ctrlDelay.Unit;
                        Global.Settings.IVT.NoOfFrames = this.ctrlNoOfFrames.Value;
                        Global.Settings.IVT.TotalTimeInMilliSeconds = this.ctrlTotalTime.ValueInMilliseconds;
                        Global.Settings.IVT.ExposureTimeString = this.ctrlExposureTime.ToString();
                        Global.Settings.IVT.DelayTimeString = this.ctrlDelay.ToString();
                        Global.Settings.IVT.TotalTimeString = this.ctrlTotalTime.ToString();
                        Global.Settings.IVT.IsAutofocusEnabled = this.ctrlAutofocusIsEnabled.IsChecked.Value;
                        Global.SaveSettings();

                        // Check Filename
                        if (string.IsNullOrEmpty(Global.Settings.IVT.Filename))
                        {
                            MessageBox.Show("Select a filename for acquisition data before starting!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            break;
                        }

                        // exist file?
                        if (System.IO.File.Exists(Global.Settings.IVT.Filename))
                        {
                            if (MessageBox.Show("The file '" + Global.Settings.IVT.Filename + "' exists. Should it be overwritten?", "Overwrite file?", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                            {
                                return;
                            }
                        }

                        // Everything below runs only when AcquireStart reports success; otherwise
                        // the handler ends without changing buttons or subscriptions.
                        if (this.acqControl.AcquireStart(true, true, false, false))
                        {
                            double exposureTime = this.ctrlExposureTime.ValueInMilliseconds;
                            this.expTimeDelay = this.ctrlDelay.ValueInMilliseconds;

                            // Herzlichen Glückwunsch, ein Fokusmotor ist da! Also Autofokussierung initialisieren!
                            if (this.Stage is not null && this.Stage.Open() && Global.Settings.IVT.IsAutofocusEnabled)
                            {
                                // Aktuelle Position speichern
                                this.zPosAutofocus = this.Stage.zAxis.PositionInMillimeter;

                                this.Application.ApplicationSettings.Settings.Hardware.MotorizedStageAutofocusSettings = this.ctrlAutofocus.GetSettings();
                                this.Application.ApplicationSettings.Settings.Hardware.MotorizedStageAutofocusSettings.IsEnabled = true;
                                this.Stage.InitAutofocus(this.acqControl.SelectedDetector, this.Application.ApplicationSettings.Settings.Hardware.MotorizedStageAutofocusSettings, exposureTime);
                            }
                            else
                            {
                                this.zPosAutofocus = null;
                            }

                            // Is it a PCC
                            if (this.acqControl.SelectedDetector.DetectorType != eDetectorType.PhotonCountingCamera)
                            {
                                // Set parameters to default values
                                _ = this.acqControl.SelectedDetector.SetParameterValue(eParameters.ExposureTimeMilliseconds, this.ctrlExposureTime.Value, true);
                                _ = this.acqControl.SelectedDetector.SetParameterValue(eParameters.ExposureTimeDisplayUnit, this.ctrlExposureTime.Unit.ToString(), true);
                                _ = this.acqControl.SelectedDetector.SetParameterValue(eParameters.CorrExposureTime, exposureTime, true);
                            }

                            // The delay and frame count are sent to every detector type; the exit
                            // handler later resets the frame count parameter to 1.
                            _ = this.acqControl.SelectedDetector.SetParameterValue(eParameters.CorrExposureTimeDelay, this.expTimeDelay, true);
                            _ = this.acqControl.SelectedDetector.SetParameterValue(eParameters.ExpTimeAccumulationFrames, this.ctrlNoOfFrames.Value, true);

                            // Set total number of accumulations
                            _ = this.acqControl.SelectedDetector.SetParameterValue(eParameters.AccumulationFrames, true, true);

                            // These three handlers drive the run and are removed again in the stop
                            // case and in the exit handler.
                            this.acqControl.OnBeginAcquire += this.SelectedDetector_OnBeginAcquire;
                            this.acqControl.OnEndAcquire += this.SelectedDetector_OnEndAcquire;
                            this.acqControl.OnExitAcquire += this.SelectedCamera_OnExitAcquire;

                            this.btnStartExperiment.IsEnabled = false;
                            this.btnStopExperiment.IsEnabled = true;

                            // Anlegen eines Datendokumentes
                            int noOfFrames = this.ctrlNoOfFrames.Value;
                            // One data point per frame; the end-frame handler fills point i with
                            // frame i's value at the cursor column.
                            PeldaRa.Document.Document newDocument = new(noOfFrames, 1, 1);

                            // Zeitkalibration einrichten
                            xCalibration timeCalibration = new(newDocument, CalibType.Linear, Unit.None);

                            timeCalibration.Label = this.ctrlTotalTime.GetUnitText();
                            timeCalibration.UseAutoLabel = false;
                            timeCalibration.InterpolationPointArray = new();
                            timeCalibration.InterpolationPointArray.Add(new(1.0, 0.0));
                            timeCalibration.InterpolationPointArray.Add(new(noOfFrames, this.ctrlTotalTime.Value));
                            timeCalibration.ValueArray = timeCalibration.GetLinearArray(false);

                            newDocument.xCalibration = timeCalibration;

                            // Dokument anzeigen
                            this.docControl.Documents.Clear();
                            this.docControl.Document = newDocument;
                            this.docControl.Update(false);

                            // Saving and setup changes stay disabled during the run; the exit
                            // handler enables them again.
                            this.btnFileSave.IsEnabled = false;
                            this.acqControl.SettingsControl.IsEnabled = false;

                            // Start_event
                            this.acqControl.StartThread();
                        }
                        break;
                    // Stops the run and detaches the per-run handlers; the settings panel is
                    // enabled again here.
                    case "stop":
                        this.acqControl.AcquireStop();
                        this.acqControl.OnBeginAcquire -= this.SelectedDetector_OnBeginAcquire;
                        this.acqControl.OnEndAcquire -= this.SelectedDetector_OnEndAcquire;
                        this.acqControl.OnExitAcquire -= this.SelectedCamera_OnExitAcquire;
                        this.acqControl.SettingsControl.IsEnabled = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Rebuilds the trace whenever the acquisition view changes: for each frame index i below
        /// zDim, the value at the cursor's x column, row 0, frame i, becomes point i, so the trace
        /// shows that column's intensity over time.
        /// </summary>
        private void acqControl_DocumentViewChanged(Controls.Document.DocumentControl sender, ViewBase view)
        {
            int x = (int)this.acqControl.CursorPosition.X;

            // Copy data from one trace to another
            for (int i = 0; i < this.acqControl.Document.zDim; i++)
            {
                double newValue = this.acqControl.Document.GetDataValue(x, 0, i);
                this.docControl.Document.SetDataValue(newValue, i, 0, 0);
            }

            // Update colors
            this.docControl.CurrentView.UpdateData();
        }

        /// <summary>
        /// Runs before each frame. With autofocus active, it reads the system shutter and its
        /// current state, opens the shutter, focuses around the stored z position, and then returns
        /// the shutter to its earlier state. Without an acquisition setup, no shutter is touched.
        /// </summary>
        private void SelectedDetector_OnBeginAcquire(AcquireBeginEventArgs e)
        {
            // Ist Autofokus aktiv zu jedem neuem Frame?
            if (Global.Settings.IVT.IsAutofocusEnabled && this.Stage is not null && this.Stage.IsOpen && this.zPosAutofocus.HasValue)
            {
                object shutter = null;

                // get state of shutter
                ShutterState shutterState = ShutterState.closed;

                if (this.acqControl is not null && this.acqControl.acquireSetup is not null)
                {
                    // Shutter schließen während AF
                    shutter = this.acqControl.acquireSetup.GetSystemShutter();
                    shutterState = this.acqControl.acquireSetup.GetShutterState(shutter);
                }

                if (shutter is not null)
                {
                    _ = this.acqControl.acquireSetup.SetShutter(shutter, ShutterState.open, true);
                }

                this.Stage.DoAutofocus((double)this.zPosAutofocus);

                if (shutter is not null)
                {
                    _ = this.acqControl.acquireSetup.SetShutter(shutter, shutterState, true);
                }
            }

            // Set after autofocus, so the frame timestamp excludes the focusing time.
            this.startTime = DateTime.Now;
        }

        /// <summary>
        /// Runs after each frame: it stores the start time and, with autofocus active, the stage
        /// positions on that frame.
        /// </summary>
        private void SelectedDetector_OnEndAcquire(AcquireEventArgs e)
        {
            // Timestamp setzen
            this.acqControl.Document.Frames[e.Data.NoOfFrame].TimeStamp = this.startTime.Ticks;

            // Ist Autofokus aktiv?
            if (Global.Settings.IVT.IsAutofocusEnabled && this.Stage is not null && this.Stage.IsOpen && this.zPosAutofocus.HasValue)
            {
                this.acqControl.Document.Frames[e.Data.NoOfFrame].ValuePosition = this.Stage.GetPositions();
            }

            // Setting Cancel once the frame index reaches the requested frame count ends the
            // acquisition loop.
            if (e.Data.NoOfFrame >= e.Data.NoOfFrames)
            {
                e.Cancel = true;
            }

            // The trace document and its view are updated on the UI thread through the dispatcher,
            // using the same column copy as acqControl_DocumentViewChanged.
            System.Windows.Application.Current.Dispatcher.Invoke(() =>
            {
                int x = (int)this.acqControl.CursorPosition.X;

                // Copy data from one trace to another
                for (int i = 0; i < this.acqControl.Document.zDim; i++)
                {
                    double newValue = this.acqControl.Document.GetDataValue(x, 0, i);
                    this.docControl.Document.SetDataValue(newValue, i, 0, 0);
                }

                // Update colors
                this.docControl.CurrentView.UpdateData();
            });
        }

        /// <summary>
        /// Runs when the acquisition ends and does all of its work on the UI thread. It resets the
        /// detector's frame count to 1, restores the buttons, and detaches the per-run handlers.
        /// </summary>
        private void SelectedCamera_OnExitAcquire()
        {
            this.Dispatcher.Invoke(() =>
            {
                // Last frame number to 1!
                this.acqControl.SelectedDetector.SetParameterValue(eParameters.ExpTimeAccumulationFrames, 1, true);

                // Enable button
                this.btnStartExperiment.IsEnabled = true;
                this.btnStopExperiment.IsEnabled = false;
                this.btnFileSave.IsEnabled = true;
                this.acqControl.OnBeginAcquire -= this.SelectedDetector_OnBeginAcquire;
                this.acqControl.OnEndAcquire -= this.SelectedDetector_OnEndAcquire;
                this.acqControl.OnExitAcquire -= this.SelectedCamera_OnExitAcquire;

                // The experiment group is added to the acquisition document, which is the one
                // written to disk below, so the saved file carries the run parameters.
                if (this.acqControl is not null && this.acqControl.Document is not null)
                {
                    this.acqControl.SettingsControl.IsEnabled = true;

                    // Save settings to document

                    // 1. Experiment parameters
                    PeldaRa.Document.Serializable.Group group1 = this.acqControl.Document.Info.AddGroup("Experiment");

                    if (group1 is not null)
                    {
                        group1.AddItem("Mode:", "Intensity Versus Time", true);
                        group1.AddItem("Exposure Time", Global.Settings.IVT.ExposureTimeString, true);
                        group1.AddItem("No Of Frames", Global.Settings.IVT.NoOfFrames.ToString(), true);
                        group1.AddItem("Delay", Global.Settings.IVT.DelayTimeString, true);
                        group1.AddItem("Total Time", Global.Settings.IVT.TotalTimeString, true);
                    }
                }

                // The trace document gets the same group plus the setup and detector groups. The
                // acquisition document is written to the chosen filename and opened in the
                // application only when writing succeeds.
                if (this.docControl is not null && this.docControl.Document is not null)
                {
                    // 1. Experiment parameters
                    PeldaRa.Document.Serializable.Group group = this.docControl.Document.Info.AddGroup("Experiment");
                    if (group is not null)
                    {
                        group.AddItem("Mode:", "Intensity Versus Time", true);
                        group.AddItem("Exposure Time", Global.Settings.IVT.ExposureTimeString, true);
                        group.AddItem("No Of Frames", Global.Settings.IVT.NoOfFrames.ToString(), true);
                        group.AddItem("Delay", Global.Settings.IVT.DelayTimeString, true);
                        group.AddItem("Total Time", Global.Settings.IVT.TotalTimeString, true);
                    }

                    if (this.acqControl is not null && this.acqControl.acquireSetup is not null)
                    {
                        PeldaRa.Document.Serializable.Info.AddGroupsFromSetup(this.docControl.Document.Info, this.acqControl.acquireSetup, this.acqControl.SelectedDetector);
                    }

                    // 2. Save
                    if (this.acqControl is not null && this.acqControl.Document is not null && this.acqControl.Document.WriteBinaryFile(Global.Settings.IVT.Filename))
                    {
                        this.Application.Document.OpenFile(Global.Settings.IVT.Filename, true, true);
                    }
                }
            });
        }

        /// <summary>
        /// Routes editor changes to the matching recalculation: exposure, delay or frame count
        /// changes recompute the total time, while a total time change recomputes the frame count.
        /// The event arguments are never read.
        /// </summary>
        private void ctrl_OnValueChanged(object sender, PeldaRa.Controls.General.Editors.DoubleValueChangedEventArgs e)
        {
            if (sender == this.ctrlExposureTime)
            {
                this.CheckDelay();
                this.UpdateTotalTime();
            }
            else if (sender == this.ctrlNoOfFrames)
            {
                this.UpdateTotalTime();
            }
            else if (sender == this.ctrlDelay)
            {
                this.CheckDelay();
                this.UpdateTotalTime();
            }
            else if (sender == this.ctrlTotalTime)
            {
                this.CheckDelay();
                this.UpdateNoOfFrames();
            }
        }

        /// <summary>
        /// Integer editors reuse the same routing; null is passed because the arguments are
        /// ignored.
        /// </summary>
        private void ctrl_OnValueChangedInteger(object sender, PeldaRa.Controls.General.Editors.IntegerValueChangedEventArgs e)
        {
            this.ctrl_OnValueChanged(sender, null);
        }

        /// <summary>
        /// A unit change does not alter the stored milliseconds, but it re-runs the delay check and
        /// the total-time calculation.
        /// </summary>
        private void ctrlTotalTimeUnit_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            this.CheckDelay();

            this.UpdateTotalTime();
        }

        /// <summary>
        /// Only the save button acts here, and only when the trace document exists and holds data.
        /// </summary>
        private void btnFile_Click(object sender, RoutedEventArgs e)
        {
            // Security
            if (sender == this.btnFileSave)
            {
                if (this.docControl.Document is not null && this.docControl.Document.HasData)
                {
                    this.Application.Document.SaveFileAs(this.docControl.Document, true);
                }
            }
        }

        /// <summary>
        /// Re-reads the corrected exposure from a photon-counting camera on request, using the same
        /// path as loading.
        /// </summary>
        private void btnUpdateExposureTime_Click(object sender, RoutedEventArgs e)
        {
            this.UpdateExposureTimeFromDetector();
        }
    }
}
