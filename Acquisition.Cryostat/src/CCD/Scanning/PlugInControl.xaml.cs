/*
 * Runs a temperature scan: the cryostat steps through evenly spaced setpoints, the detector takes
 * a frame at each, and a one-row plot shows the cursor column of every frame against temperature.
 * Start checks the input, builds the setpoint list and the plot document, sets the detector frame
 * count, hooks three acquisition events and starts the acquisition thread. For each frame,
 * OnBeginAcquire sets the temperature and waits for it, and OnEndAcquire counts the frame and
 * refreshes the plot. OnExitAcquire stops the cryostat, unhooks the events and saves the data.
 * Stop clears doLoop, which these handlers share with posCnt and tempArray.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Effects;
using System.Windows.Threading;
using System.Xml.Serialization;
using PeldaRa.Controls.Acquisition;
using PeldaRa.Controls.Document;
using PeldaRa.Controls.General.Editors;
using PeldaRa.Library;
using PeldaRa.Library.Math;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.PlugInSystem.MotorizedStage;
using PeldaRa.Document;
using PeldaRa.Document.Serializable;
using PeldaRa.Hardware;
using PeldaRa.Hardware.Setup;
using PeldaRa.Hardware.Cryostat;
using PeldaRa.Hardware.Detector;
using Frame = PeldaRa.Document.Frame;
using SettingsUIBase = PeldaRa.Hardware.Detector.SettingsUIBase;

namespace PeldaRa.PlugIns.Acquisition.CCD.Scanning
{
    /// <summary>
    /// Interaction logic for  PlugInControl.xaml
    /// </summary>
    public partial class PlugInControl : PlugInBase
    {
        /// <summary>
        /// The window passed in. acqControl holds the same object only when it is an
        /// AcquisitionControl, and most handlers return early or do nothing while acqControl is
        /// null.
        /// </summary>
        private IAcquisitionControl docWindow = null;
        private AcquisitionControl acqControl = null;
        /// <summary>
        /// Setpoints of the running scan in ascending order; index posCnt is the setpoint for the
        /// next frame.
        /// </summary>
        private double[] tempArray = null;
        /// <summary>
        /// The scan range after normalization: start is never above end, and step is the absolute
        /// step, which is also what the Experiment info records.
        /// </summary>
        private double start, end, step;

        /// <summary>
        /// Set by the cryostat combo box. It is null when nothing valid is selected, and then Start
        /// refuses to run and OnBeginAcquire cancels the frame.
        /// </summary>
        private CryostatBase cryostat = null;
        private DetectorBase detector = null;
        /// <summary>
        /// Motorized stage of the selected setup, found at load; autofocus is offered only when it
        /// is set.
        /// </summary>
        private StageBase Stage = null;
        /// <summary>
        /// Stage z position in millimetres, taken at Start as the autofocus reference; null means
        /// autofocus is off for this run.
        /// </summary>
        private double? zPosAutofocus = null;

        public PlugInControl(IAcquisitionControl docWindow)
        {
            InitializeComponent();
            this.docWindow = docWindow;
            if (docWindow != null) acqControl = docWindow as AcquisitionControl;
        }

        //------------------------------------------------------------------------
        private void UpdateControls()
        {
            // Without an AcquisitionControl the controls keep their designer values and no
            // cryostats are listed.
            if (acqControl == null) return;

            // Read settings
            ctrlFileSelection.Filename = Global.Settings.Scanning.Filename;
            ctrlFrom.Value = Global.Settings.Scanning.From;
            ctrlTo.Value = Global.Settings.Scanning.To;
            ctrlStep.Value = Global.Settings.Scanning.Step;
            ctrlWaitTime.Value = Global.Settings.Scanning.WaitTime;

            // Update selection list of cryostats
            ctrlCryostatSelection.Items.Clear();
            // Each item carries its cryostat in Tag, where the selection handler reads it back.
            foreach (CryostatBase c in Application.Hardware.Cryostats)
                ctrlCryostatSelection.Items.Add(new ComboBoxItem() { Content = c.Name, Tag = c });
            // Selecting the first entry fires SelectionChanged, which sets the cryostat field and
            // the unit label. With an empty list nothing is selected, so cryostat stays null and
            // Start shows an error.
            if(ctrlCryostatSelection.Items.Count>0) ctrlCryostatSelection.SelectedIndex = 0;
        }


        /// <summary>
        /// Sets the current settings to the virdocument
        /// </summary>
        private void UpdateDestDocument(bool updateView = true)
        {
            // Copies one column of the acquired frames into the plot: the value at the cursor's x
            // pixel, row 0, of frame n becomes point n of the result document. The frame count
            // must equal the plot's point count, and every frame must be marked as a temperature
            // frame, which OnEndAcquire does on the first frame. Example: with 5 setpoints and the
            // cursor at x = 120, point 3 gets frame 3's value at pixel 120.
            Document.Document docSource = acqControl.Document;
            Document.Document docDest = docControl.Document;
            if (docSource != null && docSource.HasData && docDest != null && docDest.HasData)
            {
                if (docSource.zDim == docDest.xDim)
                {
                    bool isTempDocument = true;
                    foreach (Frame f in docSource.Frames)
                    {
                        if (f.Type != FrameType.Temperature)
                        {
                            isTempDocument = false;
                            break;
                        }
                    }

                    if (isTempDocument)
                    {
                        // The cursor x is truncated to a pixel index, so 120.8 reads pixel 120.
                        int x = (int)acqControl.CursorPosition.X;
                        for (int fNr = 0; fNr < docSource.Frames.Count; fNr++)
                        {
                            docDest.Frames[0].SetValueAt(fNr, 0, docSource.Frames[fNr].GetValueAt(x, 0));
                        }
                    }

                    // The refresh is queued at Background priority on the control's Dispatcher
                    // instead of running inline. It runs whenever the sizes match, even if not all
                    // frames are temperature frames.
                    if (updateView) Dispatcher.BeginInvoke(new VoidDelegate(() =>
                    {
                        docControl.CurrentView.UpdateData();
                        docControl.UpdateDocumentStatus();
                    }), DispatcherPriority.Background);
                }
            }
        }

        #region -- Global PlugIn Members --
        /// <summary>
        /// SetSettingsFromString compares this identifier with the one inside a stored string
        /// before adopting it.
        /// </summary>
        public override string Identifier => Global.Settings.Scanning.Identifier;
        public override string GetSettingsString()
        {
            try
            {
                // Only the scanning part of the settings is serialized to XML. Any failure gives
                // an empty string, which SetSettingsFromString accepts as nothing to change.
                XmlSerializer x = new XmlSerializer(typeof(SettingsScanning));
                TextWriter st = new StringWriter();
                x.Serialize(st, Global.Settings.Scanning);
                st.Close();
                return st.ToString();
            }
            catch { return ""; }
        }

        public override bool SetSettingsFromString(string settings)
        {
            // Null or empty means no stored settings and counts as success without changing
            // anything.
            if (string.IsNullOrEmpty(settings)) return true;
            try
            {
                XmlSerializer x = new XmlSerializer(typeof(SettingsScanning));
                TextReader st = new StringReader(settings);
                SettingsScanning set1 = (SettingsScanning)x.Deserialize(st);
                st.Close();
                // Settings stored under a different identifier are ignored but still report
                // success; only a parse failure returns false.
                if (Global.Settings.Scanning.Identifier == set1.Identifier)
                {
                    Global.Settings.Scanning = set1;
                    UpdateControls();
                }
                return true;
            }
            catch { return false; }
        }
        #endregion

        //------------------------------------------------------------------------
        #region -- Events --
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Reloading from the file each time the control loads replaces the in-memory scanning
            // settings before they are shown.
            Global.LoadSettings();
            UpdateControls();

            if (acqControl != null)
            {
                ctrlAutofocus.acqControl = acqControl;

                // Removing the handler before adding it keeps a single subscription if Loaded
                // fires more than once.
                acqControl.CursorPositionChanged -= acqControl_CursorPositionChanged;
                acqControl.CursorPositionChanged += acqControl_CursorPositionChanged;

                // Prepare Autofocus
                Setup setup = acqControl.SettingsControl.SelectedSetup;
                // Autofocus is offered only when the selected setup has a motorized stage;
                // otherwise it is hidden, and both its setting and its check box are cleared.
                if (setup != null && setup.GetUsedMotorizedStage() != null)
                {
                    Stage = setup.GetUsedMotorizedStage();
                    expanderAutofocus.Visibility = Visibility.Visible;
                    ctrlAutofocus.Initialize(Application.ApplicationSettings.Settings.Hardware.MotorizedStageAutofocusSettings);
                }
                else
                {
                    expanderAutofocus.Visibility = Visibility.Collapsed;
                    Global.Settings.Scanning.IsAutofocusEnabled = false;
                    ctrlAutofocusIsEnabled.IsChecked = false;
                }

                // The acquisition window cannot close while this control is loaded; Unloaded
                // allows it again.
                acqControl.CanClose = false;
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (acqControl != null)
            {
                acqControl.CursorPositionChanged -= acqControl_CursorPositionChanged;
                acqControl.CanClose = true;
            }

            // On unload, control values are written back and saved to the settings file. The
            // autofocus settings go to the application settings only when autofocus is checked.
            Global.Settings.Scanning.Filename = ctrlFileSelection.Filename;
            Global.Settings.Scanning.From = ctrlFrom.Value;
            Global.Settings.Scanning.To = ctrlTo.Value;
            Global.Settings.Scanning.Step = ctrlStep.Value;
            Global.Settings.Scanning.WaitTime = ctrlWaitTime.Value;
            Global.Settings.Scanning.IsAutofocusEnabled = ctrlAutofocusIsEnabled.IsChecked.Value;
            if (ctrlAutofocusIsEnabled.IsChecked.GetValueOrDefault())
            {
                Application.ApplicationSettings.Settings.Hardware.MotorizedStageAutofocusSettings = ctrlAutofocus.GetSettings();
            }

            Global.SaveSettings();
        }

        private void btnExperiment_Click(object sender, RoutedEventArgs e)
        {
            // The start and stop buttons share this handler and are told apart by their string
            // Tag; a sender without a Tag does nothing.
            if (sender is Control c && c.Tag!=null)
            {
                if (acqControl == null || acqControl.SelectedDetector == null) return;

                string tag = (string)c.Tag;
                switch (tag)
                {
                    case "start":
                        // The cryostat must open and finish its setup before anything else
                        // happens; a failure in either step aborts with a message.
                        if (cryostat == null || !cryostat.Open() || !cryostat.Setup())
                        {
                            MessageBox.Show("No cryostat selected or initialization error!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }

                        // The control values are saved before validation, so they persist even if
                        // the run is refused below.
                        Global.Settings.Scanning.Filename = ctrlFileSelection.Filename;
                        Global.Settings.Scanning.From = ctrlFrom.Value;
                        Global.Settings.Scanning.To = ctrlTo.Value;
                        Global.Settings.Scanning.Step = ctrlStep.Value;
                        Global.Settings.Scanning.WaitTime = ctrlWaitTime.Value;
                        Global.SaveSettings();

                        // An empty filename stops the run here, because OnExitAcquire writes the
                        // acquired frames to this file.
                        if (string.IsNullOrEmpty(Global.Settings.Scanning.Filename))
                        {
                            MessageBox.Show("Select a filename for acquisition data before starting!", "Error", MessageBoxButton.OK, MessageBoxImage.Error);
                            return;
                        }
                        if (System.IO.File.Exists(Global.Settings.Scanning.Filename))
                        {
                            // Choosing No aborts the run and leaves the file alone; Yes lets the
                            // file be overwritten when the scan ends.
                            if (MessageBox.Show("The file '" + Global.Settings.Scanning.Filename + "' exists. Should it be overwritten?",
                                "Overwrite file?", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No) return;
                        }

                        if (acqControl.SelectedDetector != null)
                        {
                            SettingsUIBase settingsControl = acqControl.SelectedDetector.SettingsControl;
                            if (settingsControl != null)
                            {
                                // The detector settings panel stores its current values before the
                                // run begins.
                                settingsControl.SaveSettings();
                            }

                            statusProgressBar.Value = 0;

                            start = Global.Settings.Scanning.From;
                            end = Global.Settings.Scanning.To;
                            // The step's sign is dropped and a reversed range is swapped, so From
                            // 20, To -10, step -5 becomes start -10, end 20, step 5, which gives 7
                            // setpoints.
                            step = Math.Abs(Global.Settings.Scanning.Step);

                            if (start > end)
                            {
                                double tmp = start;
                                start = end;
                                end = tmp;
                            }

                            // Prepare new temperature experiment
                            Experiment exp = new Experiment(new ExperimentCCD(start));
                            exp.Setup = acqControl.acquireSetup;
                            exp.Hardware = Application.Hardware;

                            // A zero step would make the setpoint count below infinite or
                            // undefined, so it is rejected here.
                            if (step == 0)
                            {
                                MessageBox.Show("The step-size is zero.", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                                return;
                            }
                            // The count includes both end points: from 10 to 12 with step 0.5
                            // gives (2 / 0.5) + 1 = 5 setpoints. The cast truncates, so 10 to 12
                            // with step 0.3 gives 7.67 and 7 setpoints, the last at 11.8 rather
                            // than 12. The step's sign is ignored, since the range runs upward.
                            double size = ((end - start) / step) + 1;
                            int intSize = (int)size;

                            // Configure Experiment array
                            tempArray = new double[intSize];
                            // Setpoint i is computed as start + i·step rather than by repeated
                            // addition. For example, start 10 with step 0.5 gives 10, 10.5, 11,
                            // 11.5, 12.
                            for (int i = 0; i < intSize; i++)
                            {
                                double value = start + (i * step);
                                tempArray[i] = value;
                            }

                            // Prepare new document for temperature experiment
                            newDoc = new Document.Document(intSize, 1);
                            // Values are stored in °C and displayed in K. The axis runs linearly
                            // from start at point 1 to the last setpoint at point xDim.
                            xCalibration temperatureCalibration = new xCalibration(newDoc, CalibType.Temperature, Unit.C);
                            temperatureCalibration.DisplayUnit = Unit.K;
                            temperatureCalibration.InterpolationPointArray = new System.Collections.Generic.List<System.Windows.Point>();
                            temperatureCalibration.InterpolationPointArray.Add(new System.Windows.Point(1, start));
                            temperatureCalibration.InterpolationPointArray.Add(new System.Windows.Point(newDoc.xDim, tempArray[intSize - 1]));
                            temperatureCalibration.ValueArray = temperatureCalibration.GetLinearArray(true);
                            temperatureCalibration.Label = "Temperature in °C";
                            newDoc.xCalibration = temperatureCalibration;
                            // Clearing the document list before assigning replaces any previous
                            // scan's plot.
                            docControl.Documents.Clear();
                            docControl.Document = newDoc;
                            docControl.Update(false);   // Create a new Document1DView and a new SurfaceViewTab

                            // Handlers are removed before being added, so repeated starts never
                            // attach them twice.
                            acqControl.OnBeginAcquire -= SelectedCamera_OnBeginAcquire;
                            acqControl.OnEndAcquire -= SelectedDetector_OnEndAcquire;
                            acqControl.OnExitAcquire -= SelectedCamera_OnExitAcquire;

                            acqControl.OnBeginAcquire += SelectedCamera_OnBeginAcquire;
                            acqControl.OnEndAcquire += SelectedDetector_OnEndAcquire;
                            acqControl.OnExitAcquire += SelectedCamera_OnExitAcquire;

                            // posCnt and doLoop are reset before the thread starts, because
                            // OnBeginAcquire reads them for the first setpoint.
                            posCnt = 0;
                            doLoop = true;
                            // If the acquisition fails to start, the event handlers are removed
                            // again and the scan does not begin.
                            if (acqControl.AcquireStartRunFocus(true, true, false))
                            {
                                // Save origianl full vertical binning of detector
                                double focusFVB = (double)acqControl.SelectedDetector.GetParameterValue(eParameters.FocusFrameHeightBin);

                                // Prepare detector
                                acqControl.SelectedDetector.SetParameterValue(eParameters.ExposureNoOfFrames, tempArray.Length, true);
                                // The frame count is set to the number of setpoints, which matches
                                // the plot's point count that OnEndAcquire counts against.
                                acqControl.SelectedDetector.SetParameterValue(eParameters.ManualExposeSequence, true, true);

                                // PrepareAutofocus
                                if (Stage != null && Stage.Open() && Global.Settings.Scanning.IsAutofocusEnabled)
                                {
                                    zPosAutofocus = Stage.zAxis.PositionInMillimeter;
                                    Application.ApplicationSettings.Settings.Hardware.MotorizedStageAutofocusSettings = ctrlAutofocus.GetSettings();
                                    Application.ApplicationSettings.Settings.Hardware.MotorizedStageAutofocusSettings.IsEnabled = true;
                                    Stage.InitAutofocus(acqControl.SelectedDetector, Application.ApplicationSettings.Settings.Hardware.MotorizedStageAutofocusSettings,
                                        focusFVB);
                                }
                                else zPosAutofocus = null;

                                // Start thread
                                acqControl.SettingsControl.IsEnabled = false;
                                // The settings panel stays disabled during the scan; Stop and
                                // OnExitAcquire enable it again.
                                acqControl.StartThread();
                                btnStartExperiment.IsEnabled = false;
                                btnStopExperiment.IsEnabled = true;
                            }
                            else
                            {
                                acqControl.OnBeginAcquire -= SelectedCamera_OnBeginAcquire;
                                acqControl.OnEndAcquire -= SelectedDetector_OnEndAcquire;
                                acqControl.OnExitAcquire -= SelectedCamera_OnExitAcquire;
                            }
                        }
                        break;

                    case "stop":
                        // Clearing doLoop ends the wait loop in OnBeginAcquire, which then cancels
                        // its frame. AcquireStop ends the acquisition, and the handlers are
                        // removed here as well.
                        doLoop = false;
                        acqControl.AcquireStop();
                        acqControl.OnBeginAcquire -= SelectedCamera_OnBeginAcquire;
                        acqControl.OnEndAcquire -= SelectedDetector_OnEndAcquire;
                        acqControl.OnExitAcquire -= SelectedCamera_OnExitAcquire;
                        acqControl.SettingsControl.IsEnabled = true;
                        break;
                }
            }
        }

        private Document.Document newDoc = null;
        private int posCnt = 0;
        private bool doLoop = false;
        private void SelectedCamera_OnBeginAcquire(AcquireBeginEventArgs e)
        {
            // Check the cryostat
            if (cryostat == null)
            {
                // Without a cryostat, each frame is cancelled before any temperature is set.
                e.Cancel = true;
                return;
            }

            // Set New Temperature
            double temp = tempArray[posCnt];
            cryostat.SetTemperature(temp);

            // Wait until the new temperature has been reached for at least 3 s
            DateTime tempReachedTime = DateTime.Now;
            // last starts as Error, so the first HoldingAtLimit reading counts as a change and
            // starts the timer. Example: holding at 0 s and 1 s, another status at 1.5 s, and
            // holding again at 2 s restarts the timer, so the wait ends at about 5 s.
            CryostatStatus current = 0, last = CryostatStatus.Error;
            bool waitTimeReached = false;
            // Waits until the cryostat has reported HoldingAtLimit continuously for at
            // least 3 s. Any other status in between restarts the timer the next time the target
            // is reported, because last then differs from current.
            do
            {
                // The loop has no time limit: it exits only when the 3 s hold is reached or Stop
                // clears doLoop.
                current = cryostat.GetStatus();

                // Check if this is the first time that the state is Target_Temperature_Reached
                if (current != last && current == CryostatStatus.HoldingAtLimit)
                {
                    tempReachedTime = DateTime.Now;
                }

                // Show cryostat status
                System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                {
                    try
                    {
                        ctrlInfoStatus.Content = cryostat.GetStatus().ToString().Replace("_", " ");
                        ctrlInfoTemp.Content = cryostat.GetTemperature().ToString("#0.0");
                    }
                    catch { }
                }));

                // Check whether wait time is reached after temperature is reached
                if (current == CryostatStatus.HoldingAtLimit)
                {
                    TimeSpan t = DateTime.Now.Subtract(tempReachedTime);
                    if (t.TotalSeconds >= 3)
                    {
                        waitTimeReached = true;
                    }
                }

                last = current;

            } while (doLoop && !waitTimeReached);

            // A stopped scan cancels this frame; otherwise a further one-second pause follows the
            // 3 s hold.
            if (!doLoop) e.Cancel = true;
            else System.Threading.Thread.Sleep(1000);

            // User Wait Time
            if (waitTimeReached && Global.Settings.Scanning.WaitTime > 0)
            {
                // WaitTime is in whole seconds, and during it DoEvents keeps processing pending
                // application messages in a busy loop.
                DateTime userWaitTime = DateTime.Now.AddSeconds(Global.Settings.Scanning.WaitTime);
                while (DateTime.Now < userWaitTime)
                {
                    PeldaRa.Library.Global.application.DoEvents(false);
                }
            }


            // Autofocus (we have to switch off the excitation first)
            if (Global.Settings.Scanning.IsAutofocusEnabled && Stage != null && zPosAutofocus.HasValue)
            {
                // shutter stays null when there is no setup or no system shutter, and then the
                // shutter is left alone. Otherwise it is closed for the autofocus and set back to
                // its earlier state.
                object shutter = null;                                                                      // Set shutter to hardware setup
                ShutterState state = ShutterState.open;
                if (acqControl != null && acqControl.acquireSetup != null)
                {
                    shutter = acqControl.acquireSetup.GetSystemShutter();
                    state = acqControl.acquireSetup.GetShutterState(shutter);
                }
                if (shutter != null) acqControl.acquireSetup.SetShutter(shutter, ShutterState.closed);

                // The stage is given the z position recorded at Start.
                Stage.DoAutofocus(zPosAutofocus.Value);

                if (shutter != null) acqControl.acquireSetup.SetShutter(shutter, state);
            }
        }

        private void SelectedDetector_OnEndAcquire(AcquireEventArgs e)
        {
            Document.Document docSource = acqControl.Document;
            Document.Document docDest = docControl.Document;

            // Set values for TemperatureDocument
            if (posCnt == 0)
            {
                for (int i = 0; i < tempArray.Length; i++)
                {
                    docSource.Frames[i].Type = FrameType.Temperature;
                    docSource.Frames[i].ValueTemperature = tempArray[i];
                }
            }

            // The whole plot is rebuilt from all frames each time, not only the new point.
            UpdateDestDocument(true);

            posCnt++;

            // After the last setpoint, the number of finished frames reaches the plot's point
            // count, and the sequence is cancelled.
            if (posCnt >= docDest.xDim)
                e.Cancel = true;

            Dispatcher.BeginInvoke(new VoidDelegate(() => {
                // Progress is the share of finished frames: 3 of 5 gives 60 %.
                statusProgressBar.Value = 100d * posCnt / docDest.xDim;
            }), DispatcherPriority.Background);
        }

        private void SelectedCamera_OnExitAcquire()
        {
            // The cryostat is stopped as soon as acquisition exits; the remaining work is queued
            // on the UI Dispatcher.
            if (cryostat != null) cryostat.Stop();

            Dispatcher.BeginInvoke(new VoidDelegate(() =>
            {
                btnStartExperiment.IsEnabled = true;
                btnStopExperiment.IsEnabled = false;
                btnFileSave.IsEnabled = true;

                acqControl.OnBeginAcquire -= SelectedCamera_OnBeginAcquire;
                acqControl.OnEndAcquire -= SelectedDetector_OnEndAcquire;
                acqControl.OnExitAcquire -= SelectedCamera_OnExitAcquire;
                acqControl.SettingsControl.IsEnabled = true;

                // Save Original Temperature Document
                if (acqControl != null && acqControl.Document != null)
                {
                    // The info records From and To as entered, before any swap, while Step is the
                    // absolute step that was used.
                    Group Expgroup = acqControl.Document.Info.AddGroup("Experiment");     // Add Experiment-Info to temperature acquire document
                    if (Expgroup != null)
                    {
                        Expgroup.AddItem("Mode:", "Temperature-Scanning", true);
                        Expgroup.AddItem("From", Global.Settings.Scanning.From.ToString("#0.000"), true);
                        Expgroup.AddItem("To", Global.Settings.Scanning.To.ToString("#0.000"), true);
                        Expgroup.AddItem("Step", step.ToString("#0.000"), true);
                    }

                    // The acquired frames go to the chosen file, and the file is opened in the
                    // application only if writing succeeds.
                    if (acqControl.Document.WriteBinaryFile(Global.Settings.Scanning.Filename))
                    {
                        Application.Document.OpenFile(Global.Settings.Scanning.Filename, true, true);
                    }
                }

                // Add info to document with temperature values
                if (docControl != null && docControl.Document != null)
                {
                    Group Expgroup = docControl.Document.Info.AddGroup("Experiment");     // Add Experiment-Info to temperature values document
                    if (Expgroup != null)
                    {
                        Expgroup.AddItem("Mode:", "Temperature-Scanning", true);
                        Expgroup.AddItem("From", Global.Settings.Scanning.From.ToString("#0.000"), true);
                        Expgroup.AddItem("To", Global.Settings.Scanning.To.ToString("#0.000"), true);
                        Expgroup.AddItem("Step", step.ToString("#0.000"), true);
                    }

                    // The plot document also gets the setup and detector groups. It is not saved
                    // here, only through the save button.
                    if (acqControl != null && acqControl.acquireSetup != null)
                        Info.AddGroupsFromSetup(docControl.Document.Info, acqControl.acquireSetup, acqControl.SelectedDetector);
                }
            }));
        }

        private void acqControl_CursorPositionChanged(object sender, RoutedEventArgs e)
        {
            // Moving the cursor selects a new pixel column, so the plot is rebuilt from it.
            UpdateDestDocument(true);
        }

        private void btnFile_Click(object sender, RoutedEventArgs e)
        {
            // Only the save button is handled, and saving requires the plot to hold data.
            if (sender == btnFileSave)
            {
                if (docControl.Document != null && docControl.Document.HasData)
                {
                    Application.Document.SaveFileAs(docControl.Document, true);
                }
            }
        }
        #endregion

        private void ctrlCryostatSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // A missing selection, or a Tag that is not a cryostat, leaves cryostat null;
                // reading its Unit then throws, and the catch keeps it null.
                cryostat = (((ComboBoxItem)ctrlCryostatSelection.SelectedItem)?.Tag) as CryostatBase;
                ctrlUnit.Text = " " + cryostat.Unit;
            }
            catch
            {
                cryostat = null;
            }
        }
    }
}
