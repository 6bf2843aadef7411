/*
 * Runs a polarization scan: it steps a polarizer motor, either Arduino or PowerBoard, through a
 * list of angles while the acquisition control records one detector frame per angle, then saves
 * the result. The combo box is filled from both hardware families, and its selection sets
 * MotorPolarizer and, through a connected-motor ID, MotorAnalyzerLin. The Start button builds the
 * angle list and an empty one-row profile document, hooks the begin, end and exit acquisition
 * events and starts the acquisition thread. Each begin event moves to posArray[posCnt], and each
 * end event refreshes the profile and advances posCnt until every angle is done. The exit event
 * labels the frames' angle axis, writes the file and restores the UI.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using PeldaRa.Document;
using PeldaRa.Hardware.ArduinoHardware;
using PeldaRa.Hardware.Detector;
using PeldaRa.Library;
using System.Xml.Serialization;
using PeldaRa.Library.Math;
using BRARARIO.Hardware.PowerBoard.Devices;
using Motor = PeldaRa.Hardware.ArduinoHardware.Motor;
using PowerBoardMotor = BRARARIO.Hardware.PowerBoard.Devices.Motor;

namespace PeldaRa.PlugIns.Acquisition.Polarization.Scanning
{
    /// <summary>
    /// Interaction logic for PlugInControl.xaml
    /// </summary>
    public partial class PlugInControl : PeldaRa.Library.PlugInSystem.PlugInBase
    {
        #region Members

        /// <summary>
        /// Step size of the current scan, kept so the exit handler can write it into the document
        /// info after the run.
        /// </summary>
        double step;
        Library.PlugInSystem.IAcquisitionControl docWindow = null;
        /// <summary>
        /// Stays null when the window passed in is not an AcquisitionControl, and then most
        /// handlers return early or skip their hooks.
        /// </summary>
        PeldaRa.Controls.Acquisition.AcquisitionControl acqControl = null;
        /// <summary>
        /// Angles to visit, in acquisition order; posCnt indexes into it and its count sets the
        /// number of frames and profile columns.
        /// </summary>
        List<double> posArray = new List<double>();
        /// <summary>
        /// Holds the selected combo box Tag, either an Arduino Motor or a PowerBoard
        /// MotorPolarizer; each wrapper method below checks which of the two it is.
        /// </summary>
        object MotorPolarizer = null;
        /// <summary>
        /// Analyzer stage linked to the selected polarizer through its connected-motor ID, or null
        /// when there is none.
        /// </summary>
        object MotorAnalyzerLin = null;
        /// <summary>
        /// Setup last read by the search methods from the acquisition settings.
        /// </summary>
        Hardware.Setup.Setup usedSetup = null;
        PeldaRa.Document.Document newDoc = null;
        /// <summary>
        /// Index of the position being acquired: the begin handler reads it and the end handler
        /// increments it.
        /// </summary>
        int posCnt = 0;
        bool doLoop = false;
        
        #endregion

        #region Constructor

        /// <summary>
        /// Keeps the window and, when it is an AcquisitionControl, a typed reference that the rest
        /// of the class uses for documents, cursor and events.
        /// </summary>
        public PlugInControl(Library.PlugInSystem.IAcquisitionControl docWindow)
        {
            InitializeComponent();
            this.docWindow = docWindow;
            if (docWindow!=null)
                acqControl = docWindow as Controls.Acquisition.AcquisitionControl;
        }

        #endregion

        #region Methods

        /// <summary>
        /// Rebuilds the hardware list, with Arduino polarizers first and PowerBoard polarizers
        /// after them, each item carrying its motor object in Tag for the selection handler.
        /// </summary>
        void InitControls()
        {
            ctrlHardwareSelection.Items.Clear();
            // Arduino
            List<Motor> ardListPolarizers = SearchPolarizers();
            foreach (Motor motor in ardListPolarizers)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = motor.Name;
                item.Tag = motor;
                ctrlHardwareSelection.Items.Add(item);
            }

            // PowerBoard
            List<PowerBoardMotor> pbListPolarizers = SearchPolarizersPowerBoard();
            foreach (PowerBoardMotor motor in pbListPolarizers)
            {
                ComboBoxItem item = new ComboBoxItem();
                item.Content = motor.Name;
                item.Tag = motor;
                ctrlHardwareSelection.Items.Add(item);
            }

            // Restoring the stored index selects the same entry only while the list order is
            // unchanged. If it cannot be applied, the catch falls back to the first item when
            // there is one.
            try
            {
                ctrlHardwareSelection.SelectedIndex = Global.Settings.Scanning.SelectedHardwareIndex;
            }
            catch (Exception)
            {
                if (ctrlHardwareSelection.Items.Count > 0)
                    ctrlHardwareSelection.SelectedIndex = 0;
            }
        }

        void UpdateControls()
        {
            // Without an acquisition control the inputs keep their XAML defaults.
            if (acqControl == null) return;
            // MCU
            ctrlFileSelection.Filename = Global.Settings.Scanning.Filename;
            ctrlButtonMoveHome.IsChecked = Global.Settings.Scanning.MoveHomeAfterExperiment;
            ctrlFrom.Value = Global.Settings.Scanning.From;
            ctrlTo.Value = Global.Settings.Scanning.To;
            ctrlStep.Value = Global.Settings.Scanning.Step;
        }

        /// <summary>
        /// Builds the angle profile: for the cursor column it copies row 0 of every source frame
        /// into column z of the destination's single frame. For example, with the cursor at X=120
        /// and 10 frames, destination column 3 gets frame 3's value at (120,0).
        /// </summary>
        void UpdateDestDocument(bool updateView = true)
        {
            Document.Document docSrc = acqControl.Document;
            Document.Document docDest = docControl.Document;
            // Both documents must already hold data; the profile document is created when a scan
            // starts.
            if (docSrc == null || !docSrc.HasData || docDest == null || !docDest.HasData)
                return;
            // The destination has one column per scan position, so it must match the source frame
            // count, or the copy would index out of range.
            if (docSrc.zDim != docDest.xDim)
                return;
            // The copy runs only when every frame is tagged as an angle frame, which the end
            // handler does on the first frame of a scan.
            bool isSrcAcquisition = true;
            foreach (Document.Frame frm in docSrc.Frames)
            {
                if (frm.Type != FrameType.Angle)
                {
                    isSrcAcquisition = false;
                    break;
                }
            }
            if(isSrcAcquisition)
            {
                int x = (int)acqControl.CursorPosition.X;
                for (int z = 0; z < docSrc.Frames.Count; z++)
                {
                    docDest.Frames[0].SetValueAt(z, 0, docSrc.Frames[z].GetValueAt(x, 0));
                }
            }
            // The view refresh is posted to the dispatcher at Background priority, so this method
            // can be called from the acquisition events as well as from the cursor handler.
            if(updateView)
            {
                Dispatcher.BeginInvoke(new VoidDelegate(delegate
                {
                    docControl.CurrentView.UpdateData();
                    docControl.UpdateDocumentStatus();
                }), DispatcherPriority.Background, null);
            }
        }

        /// <summary>
        /// Collects the setup's polarizer motors plus polarizers that hang off a Motor1C motor of
        /// the same setup. The latter are added only when that motor is also an object of the
        /// setup.
        /// </summary>
        List<Motor> SearchPolarizers()
        {
            // Without a selected setup there is nothing to search, and an empty list leaves the
            // combo box without Arduino entries.
            if (acqControl == null || acqControl.SettingsControl == null || acqControl.SettingsControl.SelectedSetup == null)
                return new List<Motor>();
            usedSetup = acqControl.SettingsControl.SelectedSetup;
            List<Motor> listMotors = usedSetup.GetMotorsByType(eMotorType.Polarizer, true);
            List<Motor> motors = usedSetup.GetMotorsByType(eMotorType.Motor1C, true);
            // add polarizers that are connected to a motor of the setup
            foreach (Motor motor in motors)
            {
                if (!string.IsNullOrEmpty(motor.ConnectedMotorID))
                {
                    Motor connectedMotor = ArduinoHardware.GetMotorByHardwareID(motor.ConnectedMotorID);
                    if (connectedMotor.Type == eMotorType.Polarizer)
                    {
                        Hardware.Setup.Object setObj = usedSetup.GetObjectByID(motor.GetHardwareID());
                        if (setObj != null)
                                listMotors.Add(connectedMotor);
                    }
                }
            }
            return listMotors;
        }
        /// <summary>
        /// Lists every PowerBoard polarizer known to the global hardware, whatever the selected
        /// setup, cast to the common PowerBoard motor type for the combo box.
        /// </summary>
        List<PowerBoardMotor> SearchPolarizersPowerBoard()
        {
            if (acqControl == null || acqControl.SettingsControl == null || acqControl.SettingsControl.SelectedSetup == null)
                return new List<PowerBoardMotor>();
            usedSetup = acqControl.SettingsControl.SelectedSetup;
            List<PowerBoardMotor> listMotors = new List<PowerBoardMotor>();
            var listPolarizers = Library.Global.Hardware.PowerBoards.GetMotorsByType(BRARARIO.Hardware.PowerBoard.Classes.MotorType.Polarizer);
            foreach (MotorPolarizer polarizer in listPolarizers)
            {
                listMotors.Add((PowerBoardMotor)polarizer);
            }
            return listMotors;
        }
        /// <summary>
        /// Wrapper method to open selected item
        /// </summary>
        bool PolarizerOpen()
        {
            // For an Arduino motor the parent controller connection is opened; a PowerBoard
            // polarizer counts as open without a call. Any other value, or null, gives false.
            if (MotorPolarizer != null )
            {
                if (MotorPolarizer is Motor)
                {
                    return ((ArduinoHardware)((Motor)MotorPolarizer).parent).Open();
                }
                else if (MotorPolarizer is BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Wrapper method to open selected item
        /// </summary>
        bool LinearstageOpen()
        {
            // Same pattern as PolarizerOpen, for the analyzer stage.
            if (MotorAnalyzerLin != null )
            {
                if (MotorAnalyzerLin is Motor)
                {
                    return ((ArduinoHardware)((Motor)MotorAnalyzerLin).parent).Open();
                }
                else if (MotorAnalyzerLin is MotorLinearStage)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Wrapper method to get the name of the selected item
        /// </summary>
        string GetPolarizerName()
        {
            // Returns an empty string when nothing is selected; the exit handler writes this name
            // into the document info.
            if (MotorPolarizer != null )
            {
                if (MotorPolarizer is Motor)
                {
                    return ((Motor)MotorPolarizer).Name;
                }
                else if (MotorPolarizer is BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer)
                {
                    return ((PowerBoardMotor)(MotorPolarizer as MotorPolarizer)).Name;
                }
            }
            return "";
        }
        /// <summary>
        /// Wrapper method to move selected item home
        /// </summary>
        bool PolarizerHome()
        {
            // Homes the polarizer; false means no known motor type or a failed call. The start
            // handler calls it before the first position and the end handler calls it after the
            // last one when the option is set.
            if (MotorPolarizer != null )
            {
                if (MotorPolarizer is Motor)
                {
                    return ((Motor)MotorPolarizer).Home();
                }
                else if (MotorPolarizer is BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer)
                {
                    return ((PowerBoardMotor)(MotorPolarizer as MotorPolarizer)).Home(true);
                }
            }
            return false;
        }
        /// <summary>
        /// Wrapper method to disable selected item
        /// </summary>
        bool PolarizerDisable()
        {
            // Powers down the motor at the end of a scan: Disable for Arduino, SetPowerOff for
            // PowerBoard.
            if (MotorPolarizer != null )
            {
                if (MotorPolarizer is Motor)
                {
                    return ((Motor)MotorPolarizer).Disable();
                }
                else if (MotorPolarizer is BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer)
                {
                    return ((PowerBoardMotor)(MotorPolarizer as MotorPolarizer)).SetPowerOff();
                }
            }
            return false;
        }
        /// <summary>
        /// Wrapper method to move selected item to a certain angle
        /// </summary>
        bool PolarizerSetPosition(double angle)
        {
            // Called from the begin handler for every position; a false result there cancels that
            // acquisition step.
            if (MotorPolarizer != null )
            {
                if (MotorPolarizer is Motor)
                {
                    return ((Motor)MotorPolarizer).SetPolarizerPosition(angle);
                }
                else if (MotorPolarizer is BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer)
                {
                    return ((MotorPolarizer)MotorPolarizer).MoveToAngle(angle, true);
                }
            }
            return false;
        }
        /// <summary>
        /// Wrapper method to move the analyzer linear stage to its "in" position
        /// </summary>
        bool LinearstageMoveToPosition(string positionName)
        {
            // An Arduino stage is sent to the position named "in", a PowerBoard linear stage to
            // "*in".
            if (MotorAnalyzerLin != null )
            {
                if (MotorAnalyzerLin is Motor)
                {
                    return ((Motor)MotorAnalyzerLin).MoveToPosition("in");
                }
                else if (MotorAnalyzerLin is MotorLinearStage)
                {
                    return ((MotorLinearStage)MotorAnalyzerLin).MoveTo("*in", true);
                }
            }
            return false;
        }


        #endregion

        #region Overrides

        /// <summary>
        /// Returns identifier for plugin instance.
        /// </summary>
        public override String Identifier
        {
            // The identifier comes from the stored settings, and SetSettingsFromString compares
            // against it before taking over incoming settings.
            get { return Global.Settings.Scanning.Identifier; }
        }

        /// <summary>
        /// Override to return Settings as XML string.
        /// </summary>
        /// <returns></returns>
        public override String GetSettingsString()
        {
            // Serializes the current scanning settings to XML. Any failure gives an empty string
            // instead of an exception.
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(SettingsScanning));
                TextWriter writer = new StringWriter();
                ser.Serialize(writer, Global.Settings.Scanning);
                writer.Close();
                return writer.ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Override to set Settings from XML string.
        /// </summary>
        /// <param name="settings">String containing XML settings.</param>
        public override bool SetSettingsFromString(String settings)
        {
            // An empty string has nothing to apply and counts as success.
            if (string.IsNullOrEmpty(settings)) return true;
            try
            {
                XmlSerializer ser = new XmlSerializer(typeof(SettingsScanning));

                TextReader reader = new StringReader(settings);
                SettingsScanning tmp = (SettingsScanning)ser.Deserialize(reader);
                reader.Close();
                // Settings saved for a different identifier are read but ignored. Matching
                // settings replace the global ones and are pushed into the controls.
                if (Global.Settings.Scanning.Identifier == tmp.Identifier)
                {
                    Global.Settings.Scanning = tmp;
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

        #region Event Handlers

		/// <summary>
		/// Load Settings from file and init HardwareControl.
		/// </summary>
		private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
		{
            // Settings are loaded before the controls are filled from them, and the hardware list
            // is built last, so its stored index applies to the fresh list.
            Global.LoadSettings();
            UpdateControls();
            
            if (acqControl != null && acqControl.SettingsControl != null)
            {
                // Removing before adding keeps a single subscription when the control is loaded
                // more than once.
                acqControl.CursorPositionChanged -= Spectraview_CursorPositionChanged;
                acqControl.CursorPositionChanged += Spectraview_CursorPositionChanged;
                acqControl.SettingsControl.SetupChanged += SettingsControl_SetupChanged;
                // If the plugin is used inside a scanning-environment, the closing of this document cancels any scanning, therefore it should
                // not be closed while using the scanning plugin.
                acqControl.CanClose = false;
            }
            InitControls();
		}

        /// <summary>
        /// Save settings and cleanup.
        /// </summary>
        private void UserControl_Unloaded(object sender, System.Windows.RoutedEventArgs e)
		{
            // Unhooks the events and allows the document to close again, then copies the inputs
            // back into the settings and saves them.
            if (acqControl != null)
            {
                acqControl.CursorPositionChanged -= Spectraview_CursorPositionChanged;
                acqControl.SettingsControl.SetupChanged -= SettingsControl_SetupChanged;
                acqControl.CanClose = true;
            }
            Global.Settings.Scanning.Filename = ctrlFileSelection.Filename;
            Global.Settings.Scanning.MoveHomeAfterExperiment = ctrlButtonMoveHome.IsChecked.Value;
            Global.Settings.Scanning.From = ctrlFrom.Value;
            Global.Settings.Scanning.To = ctrlTo.Value;
            Global.Settings.Scanning.Step = ctrlStep.Value;
            Global.SaveSettings();
        }

        /// <summary>
        /// A new setup can have other motors, so the hardware list is rebuilt.
        /// </summary>
        void SettingsControl_SetupChanged(Controls.Acquisition.SetupChangedEventArgs e)
        {
            InitControls();
        }

        private void btnExperiment_Click(object sender, RoutedEventArgs e)
        {
            Control ctrl = sender as Control;
            if (ctrl!=null && ctrl.Tag!=null)
            {
                // Start and stop both need an acquisition control with a selected detector;
                // without one the click does nothing.
                if (acqControl == null || acqControl.SelectedDetector == null) return;

                string tag = (string)ctrl.Tag;
                switch (tag)
			    {
                    case "start":
                        // Stores the current inputs in the settings, which the rest of the start
                        // sequence and the exit handler read back.
                        Global.Settings.Scanning.Filename = ctrlFileSelection.Filename;
                        Global.Settings.Scanning.MoveHomeAfterExperiment = ctrlButtonMoveHome.IsChecked.Value;
                        Global.Settings.Scanning.From = ctrlFrom.Value;
                        Global.Settings.Scanning.To = ctrlTo.Value;
                        Global.Settings.Scanning.Step = ctrlStep.Value;
                        // Detector settings are saved here, before ExposureNoOfFrames and
                        // SynchronizeMode are changed further down.
                        acqControl.SelectedDetector.SaveSettings();
                        // A selected polarizer whose controller opens is required; each failure
                        // posts a message and aborts before anything changes.
                        if (MotorPolarizer != null)
                        {
                            if (!PolarizerOpen())
                            {
                                Application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, "Polarizer error.", "An error occured in opening the controller!", "Polarisation");
                                return;
                            }
                        }
                        else
                        {
                            Application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, "No Polarizer found.", "There is no polarizer defined in the system!", "Polarisation");
                            return;
                        }
                        // try to move analyzer to in position, if there is a position
                        if (MotorAnalyzerLin != null &&  LinearstageOpen())
                        {
                            LinearstageMoveToPosition("in");
                        }
                        
                        if (string.IsNullOrEmpty(Global.Settings.Scanning.Filename))
                        {
                            MessageBox.Show("Select a filename for acquisition data before starting!", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }
                        if (File.Exists(Global.Settings.Scanning.Filename))
                        {
                            if (MessageBox.Show("The file '" + Global.Settings.Scanning.Filename + "' exists. Should it be overwritten?", "Overwrite file?", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.No)
                                return;
                        }
                        // From and To go through Compare.SwapAndSortByMinimum and are written back
                        // to the settings, so the angle labels set at exit use the same values.
                        double from = Global.Settings.Scanning.From;
                        double to = Global.Settings.Scanning.To;
                        step = Global.Settings.Scanning.Step;
                        Compare.SwapAndSortByMinimum(ref from, ref to);
                        // A zero or negative step is rejected before the position list is built.
                        if (step <= 0)
                        {
                            Application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, "Step-Size is zero.", "Step-Size has to be greater than zero!", "Polarisation" );
                            return;
                        }
                        Global.Settings.Scanning.From = from;
                        Global.Settings.Scanning.To = to;
                        Global.Settings.Scanning.Step = step;
                        statusProgressBar.Value = 0;
                        // The number of positions sets both the profile length and the frame count
                        // requested from the detector below.
                        posArray = Library.Tools.Arrays.CreatePositionList(from, to, step);
                        int iLen = posArray.Count;
                        // One row with one column per position holds the intensity profile filled
                        // in by UpdateDestDocument.
                        newDoc = new Document.Document(iLen, 1);
                        xCalibration xCalib = new xCalibration(newDoc,CalibType.Log,Unit.None);
                        xCalib.DisplayUnit = Unit.Degrees;
                        xCalib.InterpolationPointArray = new List<System.Windows.Point>();
                        // The two interpolation points map pixel 1 to From and pixel iLen to To;
                        // for example, with 10 positions from 0 to 90, pixel 1 reads 0° and pixel
                        // 10 reads 90°.
                        xCalib.InterpolationPointArray.Add(new System.Windows.Point(1, from));
                        xCalib.InterpolationPointArray.Add(new System.Windows.Point(iLen, to));
                        xCalib.ValueArray = xCalib.GetLinearArray(true);
                        xCalib.Label = "Angle in °";
                        newDoc.xCalibration = xCalib;
                        docControl.Documents.Clear();
                        docControl.Document = newDoc;
                        docControl.Update(false);
                        // Handlers are removed before they are added so that repeated starts never
                        // stack duplicate subscriptions.
                        acqControl.OnBeginAcquire -= SelectedCamera_OnBeginAcquire;
                        acqControl.OnEndAcquire -= SelectedDetector_OnEndAcquire;
                        acqControl.OnExitAcquire -= SelectedCamera_OnExitAcquire;
                        acqControl.OnBeginAcquire += SelectedCamera_OnBeginAcquire;
                        acqControl.OnEndAcquire += SelectedDetector_OnEndAcquire;
                        acqControl.OnExitAcquire += SelectedCamera_OnExitAcquire;
                        // Resets the position counter; the begin handler of the first frame reads
                        // posArray[0].
                        posCnt = 0;
                        doLoop = true;
                        // Only when the acquisition can start is the polarizer homed, the detector
                        // set to one frame per position in synchronized mode, and the thread
                        // started. Otherwise the handlers just added are removed again.
                        if (acqControl.AcquireStartRunFocus(true, true, false))
                        {
                            PolarizerHome();
                            acqControl.SelectedDetector.SetParameterValue(eParameters.ExposureNoOfFrames, iLen);
                            acqControl.SelectedDetector.SetParameterValue(eParameters.SynchronizeMode,true);
                            // Setup changes are blocked during the scan and enabled again on stop
                            // or exit.
                            acqControl.SettingsControl.IsEnabled = false;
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
                        break;
                    case "stop":
                        // Stops the acquisition and enables the settings again; the buttons are
                        // reset in the exit handler.
                        doLoop = false;
                        acqControl.AcquireStop();
                        acqControl.SettingsControl.IsEnabled = true;
                        break;
			    }
            }
        }

        /// <summary>
        /// Move polarizer to the current scan position.
        /// </summary>
        void SelectedCamera_OnBeginAcquire(AcquireBeginEventArgs e)
        {
            // Cancelling the step when there is no polarizer, or when the move fails, keeps a
            // frame from being recorded at a wrong angle.
            if(MotorPolarizer == null)
            {
                e.Cancel = true;
            }
            else
            {
                if (!PolarizerSetPosition(posArray[posCnt]))
                    e.Cancel = true;
                if (!e.Cancel)
                {
                    // The position label is set through the application dispatcher; Invoke waits
                    // for it, so it reads posCnt before the end handler increments it.
                    System.Windows.Application.Current.Dispatcher.Invoke(new Action(() =>
                    {
                        ctrlInfoPosition.Content = posArray[posCnt].ToString("#0.0");

                    }));
                }
            }
        }
        /// <summary>
        /// Label the frames, update the profile and stop after the last position.
        /// </summary>
        void SelectedDetector_OnEndAcquire(AcquireEventArgs e)
        {
            // Source is the acquisition document with one frame per position; destination is the
            // profile built at start.
            Document.Document docSrc = acqControl.Document;
            Document.Document docDest = docControl.Document;
            // On the first completed frame all frames are tagged with their angles at once, which
            // lets UpdateDestDocument accept the source. This relies on the detector having been
            // set to posArray.Count frames.
            if(posCnt==0)
            {
                for(int z=0;z<posArray.Count;z++)
                {
                    docSrc.Frames[z].Type = FrameType.Angle;
                    docSrc.Frames[z].ValueAngle = posArray[z];
                }
            }
            UpdateDestDocument(true);
            posCnt++;
            // After the last position the acquisition is cancelled, and the polarizer is
            // optionally homed and then powered down.
            if (posCnt >= docDest.xDim)
            {
                e.Cancel = true;
                if (MotorPolarizer != null)
                {
                    if (Global.Settings.Scanning.MoveHomeAfterExperiment) PolarizerHome();
                    PolarizerDisable();
                }
            }
            // Progress is a percentage of positions done; with 10 positions, after the third frame
            // posCnt is 3 and the bar shows 30.
            Dispatcher.BeginInvoke(new VoidDelegate(delegate
            {
                statusProgressBar.Value = 100d * posCnt / docDest.xDim;
            }), DispatcherPriority.Background, null);
		}

		/// <summary>
		/// Reset controls, label and save the acquired document.
		/// </summary>
        void SelectedCamera_OnExitAcquire()
        {
			// All cleanup is posted to the dispatcher: the buttons are reset, the three handlers
			// are removed and setup changes are allowed again.
			Dispatcher.BeginInvoke(new VoidDelegate(delegate
			{
                btnStartExperiment.IsEnabled = true;
                btnStopExperiment.IsEnabled = false;
                btnFileSave.IsEnabled = true;
                acqControl.OnBeginAcquire -= SelectedCamera_OnBeginAcquire;
                acqControl.OnEndAcquire -= SelectedDetector_OnEndAcquire;
                acqControl.OnExitAcquire -= SelectedCamera_OnExitAcquire;
                acqControl.SettingsControl.IsEnabled = true;
                if (acqControl != null && acqControl.Document != null)
                {
                    // Label the z-dimension with the scanned angles.
                    acqControl.Document.zCalibration.DisplayUnit = Unit.Degrees;
                    acqControl.Document.zCalibration.InterpolationPointArray = new List<System.Windows.Point>();
                    acqControl.Document.zCalibration.InterpolationPointArray.Add(new System.Windows.Point(1, Global.Settings.Scanning.From));
                    // Frame 1 is mapped to From and the last frame to To; for example, 19 frames
                    // from 0 to 90 put frame 1 at 0° and frame 19 at 90°.
                    acqControl.Document.zCalibration.InterpolationPointArray.Add(new System.Windows.Point(acqControl.Document.zDim, Global.Settings.Scanning.To));
                    acqControl.Document.zCalibration.ValueArray = acqControl.Document.zCalibration.GetLinearArray(true);
                    acqControl.Document.zCalibration.Label = "Angle in °";

                    // Add experiment settings to info
                    Document.Serializable.Group info = acqControl.Document.Info.AddGroup("Experiment");
                    // Records the scan mode, the polarizer name and the range in an "Experiment"
                    // group of the document info, which is saved with the file.
                    if (info != null)
                    {
                        info.AddItem("Mode:", "Polarization-Scan", true);
                        if (MotorPolarizer != null)
                            info.AddItem("Polarizer", GetPolarizerName(), true);
                        info.AddItem("From", Global.Settings.Scanning.From.ToString("#0.000"), true);
                        info.AddItem("To", Global.Settings.Scanning.To.ToString("#0.000"), true);
                        info.AddItem("Step", step.ToString("#0.000"), true);
                    }
                    // The acquisition is written to the chosen filename, and opened in the
                    // workbench only when writing succeeds.
                    if (acqControl.Document.WriteBinaryFile(Global.Settings.Scanning.Filename))
                    {
                        //  Open acquired file in current workbench
                        Application.Document.OpenFile(Global.Settings.Scanning.Filename, true, true);
                    }
                }
            }), null);
        }

        /// <summary>
        /// Moving the cursor selects another column, so the profile is rebuilt for it.
        /// </summary>
        private void Spectraview_CursorPositionChanged(object sender, RoutedEventArgs e)
        {
            UpdateDestDocument(true);
        }


        private void btnFile_Click(object sender, RoutedEventArgs e)
        {
            // Saves the angle profile, not the acquisition document, and only when it holds data.
            if (sender == btnFileSave)
            {
				if (docControl.Document != null && docControl.Document.HasData)
				{
					Application.Document.SaveFileAs(docControl.Document, true);
				}
            }
        }

        #endregion

        private void ctrlHardwareSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Clearing the selection adds no item, and the current motors are kept.
            if (e.AddedItems.Count == 0) return;
            // The index is stored so the same entry can be selected again when the list is
            // rebuilt.
            Global.Settings.Scanning.SelectedHardwareIndex = ctrlHardwareSelection.SelectedIndex;
            ComboBoxItem item = e.AddedItems[0] as ComboBoxItem;
            if (item != null)
            {
                // The Tag becomes the active polarizer, and its connected-motor ID, if any, names
                // the analyzer stage. The ID is looked up in the Arduino hardware or the
                // PowerBoards depending on the motor type.
                MotorPolarizer = item.Tag;

                if (item.Tag is Motor)
                {
                    Motor motor = item.Tag as Motor;
                    if (!string.IsNullOrEmpty(motor.ConnectedMotorID))
                    {
                        MotorAnalyzerLin = ArduinoHardware.GetMotorByHardwareID(motor.ConnectedMotorID);
                    }
                    else MotorAnalyzerLin = null;
                }
                else if (item.Tag is BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer)
                {
                    MotorPolarizer motor = item.Tag as MotorPolarizer;
                    if (!string.IsNullOrEmpty(motor.Settings.ConnectedMotorID))
                    {
                        MotorAnalyzerLin = Library.Global.Hardware.PowerBoards.GetMotorByCompleteID(motor.Settings.ConnectedMotorID);
                    }
                    else MotorAnalyzerLin = null;
                }
            }
        }

    }
}
