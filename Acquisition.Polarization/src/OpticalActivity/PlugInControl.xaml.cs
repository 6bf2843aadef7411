/*
 * Runs a two-step optical activity measurement from an acquisition window. An analyzer motor, on
 * either an Arduino controller or a power board, is turned to the right-handed and then the
 * left-handed angle, with one detector frame taken at each. A linear stage is moved out before the
 * first frame and in before the second. The start button saves the form into
 * Global.Settings.OpticalActivity, checks the hardware and target file, hooks the acquisition
 * events and starts the acquisition thread; the begin, end and exit handlers then drive the
 * motors, count steps in posCnt and end the run after two. After a run that was not stopped, the
 * document is calibrated, tagged, written, opened again if the write succeeded, and passed to
 * CalcValues, which combines the two frames into a result. The doLoop flag is shared by all
 * handlers, and the stop button clears it.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library.Tools;

using PeldaRa.Hardware.Detector;
using PeldaRa.Hardware.Setup;
using PeldaRa.Controls.Document;
using PeldaRa.Hardware.ArduinoHardware;
using PeldaRa.Controls.Acquisition;

using System.Xml;
using System.Xml.Serialization;
using System.IO;
using System.Collections.Generic;
using System.Windows.Threading;
using PeldaRa.Document;
using FileInfo = System.IO.FileInfo;

namespace PeldaRa.PlugIns.Acquisition.Polarization.OpticalActivity
{
    public partial class PlugInControl : PeldaRa.Library.PlugInSystem.PlugInBase
    {
        /// <summary>
        /// The window passed in by the host; acqControl below is the same object when it is an
        /// AcquisitionControl and null otherwise, and every hardware and document step in this
        /// class goes through acqControl.
        /// </summary>
        PeldaRa.Library.PlugInSystem.IAcquisitionControl docWindow = null;
        AcquisitionControl acqControl = null;

        /// <summary>
        /// Analyzer angles per acquisition step, indexed by posCnt: at start index 0 gets the
        /// right-handed value and index 1 the left-handed one, so frame 0 is right-handed and frame
        /// 1 left-handed.
        /// </summary>
        List<double> posArray = new List<double>();

        /// <summary>
        /// Typed as object because it holds the Tag of the selected combo box item, an Arduino
        /// Motor or a power board polarizer; the Analyzer helpers branch on the runtime type and
        /// treat null or any other type as failure.
        /// </summary>
        object MotorAnalyzer = null;
        /// <summary>
        /// Same scheme for the linear stage: the selected item's Tag, an Arduino Motor or a power
        /// board MotorLinearStage, used through the LinearStage helpers.
        /// </summary>
        object MotorLinear = null;
        PeldaRa.Hardware.Setup.Setup usedSetup = null;
        /// <summary>
        /// Index of the acquisition in progress; reset to 0 at start, advanced in the end handler,
        /// and the run is cancelled once it reaches 2.
        /// </summary>
        int posCnt = 0;
        /// <summary>
        /// True while a started run should proceed; clearing it makes the begin handler cancel,
        /// keeps the stage from moving in, and makes the exit handler skip saving and the
        /// end-of-run motor moves.
        /// </summary>
        bool doLoop = false;

        public PlugInControl(PeldaRa.Library.PlugInSystem.IAcquisitionControl docWindow)
        {
            InitializeComponent();

            this.docWindow = docWindow;
            if (docWindow != null)
                acqControl = docWindow as AcquisitionControl;

            // Any failure, including acqControl being null because the window was not an
            // AcquisitionControl, leaves usedSetup null; the Search methods read the selected
            // setup again on their own.
            try
            {
                usedSetup = acqControl.SettingsControl.SelectedSetup;
            }
            catch(Exception)
            {
                // Ignore exceptions
            }
        }

        /// <summary>
        /// Rebuilds both motor lists from the Arduino setup and the power boards, keeping only
        /// motors whose lower-cased name contains "ana" for analyzers or "act" for linear stages,
        /// so "Analyzer1" qualifies while "Polarizer1" does not. Setting SelectedIndex at the end
        /// raises the SelectionChanged handlers, which are the only place MotorAnalyzer and
        /// MotorLinear get assigned.
        /// </summary>
        void InitControls()
        {
            // Analyzers
            ctrAnalyzerSelection.Items.Clear();
            List<Motor> lPolarizerMotors = SearchPolarizers();
            foreach (Motor m in lPolarizerMotors)
            {
                if(m.Name.ToLower().Contains("ana"))
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = m.Name;
                    item.Tag = m;
                    ctrAnalyzerSelection.Items.Add(item);
                }
            }
            var lPolarizerMotorsPowerBoard = SearchPolarizersPowerBoard();
            foreach (BRARARIO.Hardware.PowerBoard.Devices.Motor m in lPolarizerMotorsPowerBoard)
            {
                if (m.Name.ToLower().Contains("ana"))
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = m.Name;
                    item.Tag = m;
                    ctrAnalyzerSelection.Items.Add(item);
                }
            }

            // LinearStages
            ctrLinearStageSelection.Items.Clear();
            List<Motor> lLinearStageMotors = SearchLinearStagesArduino();
            foreach (Motor m in lLinearStageMotors)
            {
                if (m.Name.ToLower().Contains("act"))
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = m.Name;
                    item.Tag = m;
                    ctrLinearStageSelection.Items.Add(item);
                }
            }
            var lLinearStageMotorsPowerBoard = SearchLinearStagesPowerBoard();
            foreach (BRARARIO.Hardware.PowerBoard.Devices.Motor m in lLinearStageMotorsPowerBoard)
            {
                if (m.Name.ToLower().Contains("act"))
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = m.Name;
                    item.Tag = m;
                    ctrLinearStageSelection.Items.Add(item);
                }
            }

            // Selection
            try
            {
                // Restores the index saved from the last run; if the assignment throws, the first
                // item is chosen when the list has any.
                ctrAnalyzerSelection.SelectedIndex = Global.Settings.OpticalActivity.SelectedAnalyzerIndex;
            }
            catch (Exception)
            {
                if (ctrAnalyzerSelection.Items.Count > 0) ctrAnalyzerSelection.SelectedIndex = 0;
            }
            try
            {
                ctrLinearStageSelection.SelectedIndex = Global.Settings.OpticalActivity.SelectedLinearStageIndex;
            }
            catch (Exception)
            {
                if (ctrLinearStageSelection.Items.Count > 0) ctrLinearStageSelection.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Copies the saved OpticalActivity values into the form and does nothing without an
        /// acquisition window; the motor selections are restored separately in InitControls.
        /// </summary>
        void UpdateControls()
        {
            if (acqControl == null) return;

            ctrlFileSelection.Filename = Global.Settings.OpticalActivity.Filename;

            ctrlCalculationMode.SelectedIndex = Global.Settings.OpticalActivity.CalculationModeIndex;
            ctrlAnalyzerLeftValue.Value = Global.Settings.OpticalActivity.AnalyzerValueLeft;
            ctrlAnalyzerRightValue.Value = Global.Settings.OpticalActivity.AnalyzerValueRight;
            ctrlSubtractBaseline.IsChecked = Global.Settings.OpticalActivity.CalcSubtractBaseline;
            ctrlNormalizeSpectra.IsChecked = Global.Settings.OpticalActivity.CalcNormalizeSpectra;

            ctrlAnalyzerHome.IsChecked = Global.Settings.OpticalActivity.AnalyzerHomeWhenFinsihed;
            ctrlLinearMoveOut.IsChecked = Global.Settings.OpticalActivity.LinearMoveOutWhenFinsihed;
        }

        /// <summary>
        /// Advances the bar by one on the UI thread and pumps pending UI work so the change shows
        /// while hardware calls block. A full run with an analyzer selected counts 9 steps: 2 at
        /// start (home, move out), 1 per begin (2), 1 per end (2) plus 1 after the stage moves in,
        /// and 2 in the exit handler, matching the Maximum of 9 set on load.
        /// </summary>
        void UpdateProgressBar()
        {
            System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                statusProgressBar.Value += 1.0;
                PeldaRa.Library.Global.application.DoEvents(false);
            }));
        }

        /// <summary>
        /// Returns the setup's polarizer motors plus each polarizer that a linear stage of the
        /// setup is connected to; a connected motor is added only when it is of polarizer type and
        /// the stage's own object is present in the setup. Returns an empty list when no setup is
        /// selected, and stores the setup in usedSetup.
        /// </summary>
        private List<Motor> SearchPolarizers()
        {
            if (acqControl == null || acqControl.SettingsControl == null || acqControl.SettingsControl.SelectedSetup == null)
                return new List<Motor>();

            usedSetup = acqControl.SettingsControl.SelectedSetup;

            List<Motor> lPolarizerMotors = usedSetup.GetMotorsByType(eMotorType.Polarizer, true);

            // Additional for the case that the angle of view of a polarisation filter shifts
            var lRotation = usedSetup.GetMotorsByType(eMotorType.LinearStage, true);
            foreach (var rot in lRotation)
            {
                if (!string.IsNullOrEmpty(rot.ConnectedMotorID))
                {
                    Motor rotConnMotor = PeldaRa.Hardware.ArduinoHardware.ArduinoHardware.GetMotorByHardwareID(rot.ConnectedMotorID);
                    if (rotConnMotor.Type == eMotorType.Polarizer)
                    {
                        PeldaRa.Hardware.Setup.Object obj = usedSetup.GetObjectByID(rot.GetHardwareID());
                        if (obj != null)
                            lPolarizerMotors.Add(rotConnMotor);
                    }
                }
            }
            return lPolarizerMotors;
        }

        /// <summary>
        /// Lists every power board polarizer; the selected setup only decides whether any are
        /// returned and does not filter them. The foreach casts each result to MotorPolarizer,
        /// which is the type the Analyzer helpers test for.
        /// </summary>
        private List<BRARARIO.Hardware.PowerBoard.Devices.Motor> SearchPolarizersPowerBoard()
        {
            if (acqControl == null || acqControl.SettingsControl == null || acqControl.SettingsControl.SelectedSetup == null)
                return new List<BRARARIO.Hardware.PowerBoard.Devices.Motor>();

            usedSetup = acqControl.SettingsControl.SelectedSetup;

            // Polarizer-Motoren
            List<BRARARIO.Hardware.PowerBoard.Devices.Motor> lPolarizerMotors = new List<BRARARIO.Hardware.PowerBoard.Devices.Motor>();
            foreach (BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer mot in PeldaRa.Library.Global.Hardware.PowerBoards.GetMotorsByType(BRARARIO.Hardware.PowerBoard.Classes.MotorType.Polarizer))
            {
                lPolarizerMotors.Add(mot);
            }

            return lPolarizerMotors;
        }

        /// <summary>
        /// Linear stages of the selected setup, or an empty list when no setup is selected.
        /// </summary>
        private List<Motor> SearchLinearStagesArduino()
        {
            if (acqControl == null || acqControl.SettingsControl == null || acqControl.SettingsControl.SelectedSetup == null)
                return new List<Motor>();

            usedSetup = acqControl.SettingsControl.SelectedSetup;
            List<Motor> lLinearStageMotors = usedSetup.GetMotorsByType(PeldaRa.Hardware.ArduinoHardware.eMotorType.LinearStage, true);
            return lLinearStageMotors;
        }
        /// <summary>
        /// All power board linear stages; as with the polarizers, the setup only gates whether any
        /// are returned.
        /// </summary>
        private List<BRARARIO.Hardware.PowerBoard.Devices.Motor> SearchLinearStagesPowerBoard()
        {
            if (acqControl == null || acqControl.SettingsControl == null || acqControl.SettingsControl.SelectedSetup == null)
                return new List<BRARARIO.Hardware.PowerBoard.Devices.Motor>();

            usedSetup = acqControl.SettingsControl.SelectedSetup;
            List<BRARARIO.Hardware.PowerBoard.Devices.Motor> lLinearStageMotors = PeldaRa.Library.Global.Hardware.PowerBoards.GetMotorsByType(BRARARIO.Hardware.PowerBoard.Classes.MotorType.Linearstage);

            return lLinearStageMotors;
        }

        /// <summary>
        /// Prepares the analyzer for moves: an Arduino motor opens its parent controller and
        /// returns that result, a power board polarizer needs no opening and reports success, and
        /// no selection or another type gives false.
        /// </summary>
        private bool AnalyzerOpen()
        {
            if (MotorAnalyzer != null)
            {
                if (MotorAnalyzer is Motor)
                {
                    return (((Motor)MotorAnalyzer).parent as ArduinoHardware).Open();
                }
                else if (MotorAnalyzer is BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Name of the selected analyzer for the document's info group, or an empty string when
        /// none is selected.
        /// </summary>
        private string AnalyzerGetName()
        {
            if (MotorAnalyzer != null)
            {
                if (MotorAnalyzer is Motor)
                {
                    return ((Motor)MotorAnalyzer).Name;
                }
                else if (MotorAnalyzer is BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer)
                {
                    return ((BRARARIO.Hardware.PowerBoard.Devices.Motor)MotorAnalyzer).Name;
                }
            }
                return "";
        }

        /// <summary>
        /// Shows a status text on the UI thread, homes the analyzer, clears the text and returns
        /// the motor's result; false when no analyzer is selected.
        /// </summary>
        private bool AnalyzerHome()
        {
            bool retVal = false;
            System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                labelStatus.Content = "Homing Analyzer...";
                PeldaRa.Library.Global.application.DoEvents(false);
            }));

            if (MotorAnalyzer != null)
            {
                if (MotorAnalyzer is Motor)
                {
                    retVal = ((Motor)MotorAnalyzer).Home();
                }
                else if (MotorAnalyzer is BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer)
                {
                    retVal = ((BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer)MotorAnalyzer).Home(true);
                }
            }

            System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                labelStatus.Content = "";
                PeldaRa.Library.Global.application.DoEvents(false);
            }));

            return retVal;
        }

        /// <summary>
        /// Powers the analyzer down after a run: Disable on an Arduino motor, SetPowerOff on a
        /// power board polarizer; false when nothing is selected.
        /// </summary>
        private bool AnalyzerDisable()
        {
            if (MotorAnalyzer != null)
            {
                if (MotorAnalyzer is Motor)
                {
                    return ((Motor)MotorAnalyzer).Disable();
                }
                else if (MotorAnalyzer is BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer)
                {
                    return ((BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer)MotorAnalyzer).SetPowerOff();
                }
            }

            return false;
        }

        /// <summary>
        /// Moves the analyzer to an angle and returns whether the motor call succeeded; the begin
        /// handler cancels the acquisition on false. The status text shows the angle without
        /// decimals, so 44.6 appears as 45°.
        /// </summary>
        private bool AnalyzerSetPosition(double angle)
        {
            bool retVal = false;

            if (MotorAnalyzer != null)
            {
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    labelStatus.Content = String.Format("Moving Analyzer to {0:#0}° ...", angle);
                    PeldaRa.Library.Global.application.DoEvents(false);
                }));

                if (MotorAnalyzer is Motor)
                {
                    retVal = ((Motor)MotorAnalyzer).SetPolarizerPosition(angle);
                }
                else if (MotorAnalyzer is BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer)
                {
                    retVal = ((BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer)MotorAnalyzer).MoveToAngle(angle, true);
                }

                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    labelStatus.Content = "";
                    PeldaRa.Library.Global.application.DoEvents(false);
                }));
            }

            return retVal;
        }

        /// <summary>
        /// Same as AnalyzerOpen for the linear stage: opens an Arduino controller, succeeds
        /// outright for a power board stage, false otherwise.
        /// </summary>
        private bool LinearStageOpen()
        {
            if (MotorLinear != null)
            {
                if (MotorLinear is Motor)
                {
                    return (((Motor)MotorLinear).parent as ArduinoHardware).Open();
                }
                else if (MotorLinear is BRARARIO.Hardware.PowerBoard.Devices.MotorLinearStage)
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Moves the linear stage to a named position; this class uses "out" before the first frame
        /// and at the end, and "in" before the second. Returns false when no stage is selected or
        /// the motor call fails, though every caller here ignores the result.
        /// </summary>
        private bool LinearStageMoveToPosition(string positionName)
        {
            bool retVal = false;

            if (MotorLinear != null)
            {
                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    labelStatus.Content = "Moving LinearStage " + positionName + "...";
                    PeldaRa.Library.Global.application.DoEvents(false);
                }));

                if (MotorLinear is Motor)
                {
                    retVal = ((Motor)MotorLinear).MoveToPosition(positionName);
                }
                else if (MotorLinear is BRARARIO.Hardware.PowerBoard.Devices.MotorLinearStage)
                {
                    retVal = ((BRARARIO.Hardware.PowerBoard.Devices.MotorLinearStage)MotorLinear).MoveTo(positionName, true);
                }

                System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                {
                    labelStatus.Content = "";
                    PeldaRa.Library.Global.application.DoEvents(false);
                }));
            }

            return retVal;
        }

        /// <summary>
        /// Builds the result from the current acquisition document: frame 0 (right-handed) and
        /// frame 1 (left-handed) are cloned, optionally baseline-corrected and normalized, then
        /// combined by the saved calculation mode. Both display controls are cleared first; the
        /// inputs go to docControl and the result to docResult. Needs at least two frames, which
        /// btnCalcValues_Click checks, and reads its options from Global.Settings rather than from
        /// the form.
        /// </summary>
        void CalcValues()
        {
            docControl.Documents.Clear();
            docControl.Document = null;
            docControl.Update(false);

            docResult.Documents.Clear();
            docResult.Document = null;
            docResult.Update(false);

            var frame1 = acqControl.Document.Frames[0].Clone();
            var frame2 = acqControl.Document.Frames[1].Clone();
            PeldaRa.Document.Frame frameResult = null;

            // Each frame is passed its own MinValue, so the two frames are offset independently of
            // each other.
            if (Global.Settings.OpticalActivity.CalcSubtractBaseline)
            {
                frame2.SubtractValue(frame2.MinValue);
                frame1.SubtractValue(frame1.MinValue);
            }
            // Runs after the baseline step, so normalization sees the already offset frames.
            if (Global.Settings.OpticalActivity.CalcNormalizeSpectra)
            {
                frame2.Normalize(0.0, 1.0);
                frame1.Normalize(0.0, 1.0);
            }

            // frame1 holds the right-handed frame and frame2 the left-handed one. For a single
            // pair of values R=3 and L=1, modes 0 to 3 give 3/1=3, 3−1=2, 3+1=4 and
            // (3−1)/(3+1)=0.5; any other index leaves frameResult null.
            switch (Global.Settings.OpticalActivity.CalculationModeIndex)
            {
                // Standard left/right-handed
                case 0:
                    frameResult = frame1 / frame2;
                    break;
                case 1:
                    frameResult = frame1 - frame2;
                    break;
                case 2:
                    frameResult = frame1 + frame2;
                    break;
                case 3:
                    frameResult = (frame1 - frame2) / (frame1 + frame2);
                    break;
            }

            // Add to display control
            var acqControlDoc = acqControl.Document.Clone();
            // Each display document is cloned from the acquisition document and then emptied of
            // frames, so only the one frame added next is shown.
            acqControlDoc.Frames.Clear();
            // Frame 1 is the left-handed acquisition, hence the "L" name; frame 0 below gets "R".
            acqControlDoc.Frames.Add(acqControl.Document.Frames[1].Clone());
            var df = new DocumentFile(acqControlDoc, null);
            df.Filename = "L";
            docControl.Document = acqControlDoc;

            acqControlDoc = acqControl.Document.Clone();
            acqControlDoc.Frames.Clear();
            acqControlDoc.Frames.Add(acqControl.Document.Frames[0].Clone());
            df = new DocumentFile(acqControlDoc, null);
            df.Filename = "R";
            docControl.Document = acqControlDoc;

            var acqControlDocRes = acqControl.Document.Clone();
            acqControlDocRes.Frames.Clear();
            acqControlDocRes.Frames.Add(frameResult);
            docResult.Document = acqControlDocRes;
        }


        /// <summary>
        /// The identifier, like both settings-string methods below, comes from the Scanning
        /// settings, not from OpticalActivity.
        /// </summary>
        public override string Identifier
        {
            get
            {
                return Global.Settings.Scanning.Identifier;
            }
        }

        /// <summary>
        /// Serializes Global.Settings.Scanning to XML for the host; any failure yields an empty
        /// string, which SetSettingsFromString treats as nothing to apply.
        /// </summary>
        public override string GetSettingsString()
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(SettingsScanning));
                TextWriter textWriter = new StringWriter();
                serializer.Serialize(textWriter, Global.Settings.Scanning);
                textWriter.Close();
                return textWriter.ToString();
            }
            catch
            {
                return "";
            }
        }

        /// <summary>
        /// Restores Scanning settings from XML produced by GetSettingsString. An empty string
        /// succeeds without change; settings with a different Identifier are parsed but discarded
        /// and still return true; only a parse failure returns false. After a match the form is
        /// refreshed from settings.
        /// </summary>
        public override bool SetSettingsFromString(string settings)
        {
            if (String.IsNullOrEmpty(settings)) return true;

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(SettingsScanning));
                TextReader textReader = new StringReader(settings);
                // The reader prohibits DTDs and has no resolver, so XML with a document type
                // declaration fails to parse and the method returns false.
                SettingsScanning obj = (SettingsScanning)serializer.Deserialize(XmlReader.Create(textReader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }));
                textReader.Close();

                if (Global.Settings.Scanning.Identifier == obj.Identifier)
                {
                    Global.Settings.Scanning = obj;
                    UpdateControls();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        #region event handling

        /// <summary>
        /// Loads settings before filling the form, then keeps the acquisition window from closing
        /// while this control is loaded and follows setup changes. InitControls runs after
        /// UpdateControls, and its restored selections set the motor fields.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Global.LoadSettings();
            UpdateControls();
            if (acqControl != null && acqControl.SettingsControl != null)
            {
                acqControl.SettingsControl.SetupChanged += new SetupChangedEventHandler(SettingsControl_SetupChanged);
                acqControl.CanClose = false;
            }

            InitControls();
            statusProgressBar.Maximum = 9.0;
        }

        /// <summary>
        /// Undoes the subscription and close lock made on load, and saves the file name together
        /// with the other settings.
        /// </summary>
        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (acqControl != null)
            {
                acqControl.SettingsControl.SetupChanged -= new SetupChangedEventHandler(SettingsControl_SetupChanged);
                acqControl.CanClose = true;
            }

            Global.Settings.OpticalActivity.Filename = ctrlFileSelection.Filename;
            Global.SaveSettings();
        }

        /// <summary>
        /// A new setup can bring different motors, so both lists are rebuilt and the saved indexes
        /// applied again.
        /// </summary>
        private void SettingsControl_SetupChanged(SetupChangedEventArgs e)
        {
            usedSetup = e.SelectedSetup;
            InitControls();
        }

        /// <summary>
        /// Buttons carry "start" or "stop" in Tag. Start copies the form into settings and saves
        /// them, checks that an analyzer and a linear stage can be opened and that a file name is
        /// set (asking before overwriting), then homes the analyzer, moves the stage out and starts
        /// the threaded two-frame acquisition. Nothing happens without a selected detector.
        /// </summary>
        private void btnExperiment_Click(object sender, RoutedEventArgs e)
        {
            var ctrl = sender as Control;
            if (ctrl != null && ctrl.Tag != null)
            {
                if (acqControl == null || acqControl.SelectedDetector == null) return;
                string tagButt = (string)ctrl.Tag;
                switch (tagButt)
                {
                    case "start":
                        statusProgressBar.Value = 0.0;
                        Global.Settings.OpticalActivity.Filename = ctrlFileSelection.Filename;
                        Global.Settings.OpticalActivity.AnalyzerValueLeft = ctrlAnalyzerLeftValue.Value;
                        Global.Settings.OpticalActivity.AnalyzerValueRight = ctrlAnalyzerRightValue.Value;
                        Global.Settings.OpticalActivity.CalculationModeIndex = ctrlCalculationMode.SelectedIndex;
                        Global.Settings.OpticalActivity.CalcSubtractBaseline = (bool)ctrlSubtractBaseline.IsChecked;
                        Global.Settings.OpticalActivity.CalcNormalizeSpectra = (bool)ctrlNormalizeSpectra.IsChecked;

                        Global.Settings.OpticalActivity.SelectedAnalyzerIndex = ctrAnalyzerSelection.SelectedIndex;
                        Global.Settings.OpticalActivity.SelectedLinearStageIndex = ctrLinearStageSelection.SelectedIndex;

                        Global.Settings.OpticalActivity.AnalyzerHomeWhenFinsihed = (bool)ctrlAnalyzerHome.IsChecked;
                        Global.Settings.OpticalActivity.LinearMoveOutWhenFinsihed = (bool)ctrlLinearMoveOut.IsChecked;
                        Global.SaveSettings();

                        // The right-handed angle goes first, so the first acquisition is
                        // right-handed; the "L"/"R" frame names in CalcValues depend on this
                        // order. The count of 2 becomes the detector's loop count.
                        posArray = new List<double>();
                        posArray.Add(Global.Settings.OpticalActivity.AnalyzerValueRight);
                        posArray.Add(Global.Settings.OpticalActivity.AnalyzerValueLeft);

                        // Do refresh because settings instrument may be invalid
                        acqControl.SelectedDetector.SaveSettings();

                        // Each failed check posts a message and returns before events are attached
                        // or any motor moves, so the run stays unstarted.
                        if (MotorAnalyzer != null)
                        {
                            if (!AnalyzerOpen())
                            {
                                Application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, "Analyzer error.", "An error occured in opening the controller!", "Optical Activity");
                                return;
                            }
                        }
                        else
                        {
                            Application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, "No Analyzer found.", "There is no analyzer defined in the system!", "Optical Activity");
                            return;
                        }

                        if (MotorLinear != null)
                        {
                            if (!LinearStageOpen())
                            {
                                Application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, "LinearStage error.", "An error occured in opening the controller!", "Optical Activity");
                                return;
                            }
                        }
                        else
                        {
                            Application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, "No LinearStage found.", "There is no LinearStage defined in the system!", "Optical Activity");
                            return;
                        }

                        // The run writes to this file when it ends; answering No to the overwrite
                        // prompt cancels the start.
                        if (string.IsNullOrEmpty(Global.Settings.OpticalActivity.Filename))
                        {
                            MessageBox.Show("Select a filename for acquisition data before starting!", "Error", MessageBoxButton.OK, MessageBoxImage.Hand);
                            return;
                        }
                        else
                        {
                            if (System.IO.File.Exists(Global.Settings.OpticalActivity.Filename))
                            {
                                if (MessageBox.Show("The file '" + Global.Settings.OpticalActivity.Filename + "' exists. Should it be overwritten?",
                                    "Overwrite file?", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.No)
                                    return;

                            }
                        }

                        int count = posArray.Count;

                        // Clear documents
                        docControl.Documents.Clear();
                        docControl.Document = null;
                        docControl.Update(false);

                        // Handlers are removed before being added so a repeated start cannot
                        // subscribe them twice; the exit handler removes them only after a run
                        // that was not stopped.
                        if (acqControl != null)
                        {
                            // Attach event for acquisition
                            acqControl.OnBeginAcquire -= new AcquireBeginEventHandler(SelectedCamera_OnBeginAcquire);
                            acqControl.OnEndAcquire -= new AcquireEndEventHandler(SelectedDetector_OnEndAcquire);
                            acqControl.OnExitAcquire -= new DefaultEventHandler(SelectedCamera_OnExitAcquire);

                            acqControl.OnBeginAcquire += new AcquireBeginEventHandler(SelectedCamera_OnBeginAcquire);
                            acqControl.OnEndAcquire += new AcquireEndEventHandler(SelectedDetector_OnEndAcquire);
                            acqControl.OnExitAcquire += new DefaultEventHandler(SelectedCamera_OnExitAcquire);

                            // Homing and moving out happen before acquisition starts, each
                            // advancing the progress bar; their results are not checked.
                            AnalyzerHome();
                            UpdateProgressBar();

                            LinearStageMoveToPosition("out");
                            UpdateProgressBar();

                            // Both must be set before starting, because the begin handler reads
                            // them for the first move.
                            posCnt = 0;
                            doLoop = true;
                            // If the start call fails, the handlers just attached are removed
                            // again and the buttons stay as they were.
                            if (acqControl.AcquireStartRunFocus(true, true, false))
                            {
                                // Start mode
                                acqControl.SelectedDetector.SetParameterValue(eParameters.LoopCnt, count, true);
                                acqControl.SelectedDetector.SetParameterValue(eParameters.InAnalysis, true, true);
                                acqControl.SettingsControl.IsEnabled = false;
                                acqControl.StartThread();

                                btnStartExperiment.IsEnabled = false;
                                btnStopExperiment.IsEnabled = true;
                            }
                            else
                            {
                                // Reset event attachment
                                acqControl.OnBeginAcquire -= new AcquireBeginEventHandler(SelectedCamera_OnBeginAcquire);
                                acqControl.OnEndAcquire -= new AcquireEndEventHandler(SelectedDetector_OnEndAcquire);
                                acqControl.OnExitAcquire -= new DefaultEventHandler(SelectedCamera_OnExitAcquire);
                            }
                        }
                        break;
                    case "stop":
                        // doLoop is cleared before stopping so the handlers that still run
                        // afterwards see the stop.
                        doLoop = false;
                        acqControl.AcquireStop();
                        acqControl.SettingsControl.IsEnabled = true;
                        break;
                }
            }
        }

        /// <summary>
        /// Runs before each acquisition: moves the analyzer to posArray[posCnt] (AnalyzerValueRight
        /// for posCnt 0, AnalyzerValueLeft for 1) and cancels the acquisition when no analyzer is
        /// selected, the run was stopped, or the move fails. After a stop the move is not attempted
        /// at all.
        /// </summary>
        private void SelectedCamera_OnBeginAcquire(PeldaRa.Hardware.Detector.AcquireBeginEventArgs e)
        {
            if (MotorAnalyzer == null)
            {
                e.Cancel = true;
            }
            else
            {
                if (!doLoop || !AnalyzerSetPosition(posArray[posCnt]))
                    e.Cancel = true;

                if (!e.Cancel)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke((Action)(() =>
                    {
                    }));
                }
                UpdateProgressBar();
            }
        }

        /// <summary>
        /// Runs after each acquisition. On the first pass it marks the frames at each posArray
        /// index as angle frames with their analyzer angles and moves the stage in for the second
        /// acquisition; it then advances posCnt and, at 2, cancels further acquisitions so the run
        /// ends. Any exception also cancels.
        /// </summary>
        private void SelectedDetector_OnEndAcquire(PeldaRa.Hardware.Detector.AcquireEventArgs e)
        {
            try
            {
                UpdateProgressBar();

                // Set type depending on iteration position!
                PeldaRa.Document.Document doc = acqControl.Document;
                if (posCnt == 0)
                {
                    for (int i = 0; i < posArray.Count; i++)
                    {
                        doc.Frames[i].Type = FrameType.Angle;
                        doc.Frames[i].ValueAngle = posArray[i];
                    }
                    // Skipped after a stop, so the stage does not move in for an acquisition that
                    // will not come.
                    if(doLoop) LinearStageMoveToPosition("in");
                    UpdateProgressBar();
                }

                posCnt += 1;
                if(posCnt >= 2)
                {
                    // Experiment finsihed
                    e.Cancel = true;
                }

                Dispatcher.BeginInvoke(DispatcherPriority.Background, new PeldaRa.Hardware.Spectrometer.VoidDelegate(delegate
                {
                }));
            }
            catch (Exception)
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Runs when acquisition ends for any reason. After a run that was not stopped it queues UI
        /// work that removes the handlers, calibrates and annotates the document, writes and opens
        /// the file and calls CalcValues; it also homes the analyzer if that option is set, powers
        /// it off and moves the stage out if set. The buttons are reset in every case.
        /// </summary>
        private void SelectedCamera_OnExitAcquire()
        {
            if (doLoop)
            {
                Dispatcher.BeginInvoke((Action)(() =>
            {
                // Reset event attachment
                acqControl.OnBeginAcquire -= new AcquireBeginEventHandler(SelectedCamera_OnBeginAcquire);
                acqControl.OnEndAcquire -= new AcquireEndEventHandler(SelectedDetector_OnEndAcquire);
                acqControl.OnExitAcquire -= new DefaultEventHandler(SelectedCamera_OnExitAcquire);
                acqControl.SettingsControl.IsEnabled = true;

                    if (acqControl != null && acqControl.Document != null)
                    {
                        // Create Document info
                        acqControl.Document.zCalibration.DisplayUnit = PeldaRa.Library.Math.Unit.Degrees;
                        acqControl.Document.zCalibration.InterpolationPointArray = new List<System.Windows.Point>();
                        // The z axis is calibrated linearly between plane 1 at Scanning.From and
                        // plane zDim at Scanning.To; for example zDim 2, From 0 and To 90 give the
                        // points (1, 0) and (2, 90).
                        acqControl.Document.zCalibration.InterpolationPointArray.Add(new System.Windows.Point(1, Global.Settings.Scanning.From));
                        acqControl.Document.zCalibration.InterpolationPointArray.Add(new System.Windows.Point(acqControl.Document.zDim, Global.Settings.Scanning.To));
                        acqControl.Document.zCalibration.ValueArray = acqControl.Document.zCalibration.GetLinearArray(true);
                        acqControl.Document.zCalibration.Label = "Angle in °";

                        // The null check skips the experiment entries when AddGroup returns null.
                        PeldaRa.Document.Serializable.Group acqInfoGroup = acqControl.Document.Info.AddGroup("Experiment");
                        if (acqInfoGroup != null)
                        {
                            acqInfoGroup.AddItem("Mode:", "Optical Activity", true);
                            acqInfoGroup.AddItem("Analyzer", AnalyzerGetName(), true);
                            acqInfoGroup.AddItem("Position Left-Handed", Global.Settings.OpticalActivity.AnalyzerValueLeft.ToString("#0.0"), true);
                            acqInfoGroup.AddItem("Position Right-Handed", Global.Settings.OpticalActivity.AnalyzerValueRight.ToString("#0.0"), true);
                        }

                        // Only a successful write opens the file in the application; CalcValues
                        // runs either way on acqControl.Document.
                        if (acqControl.Document.WriteBinaryFile(Global.Settings.OpticalActivity.Filename))
                        {
                            // Open as new file
                            Application.Document.OpenFile(Global.Settings.OpticalActivity.Filename, true, true);
                        }

                        // Calc values
                        CalcValues();
                    }
                }));
            }


            // These hardware calls are not part of the queued UI work, so they do not wait for the
            // file to be written. Powering off follows homing, and both are skipped after a stop.
            if (doLoop)
            {
                if (MotorAnalyzer != null)
                {
                    if (doLoop && Global.Settings.OpticalActivity.AnalyzerHomeWhenFinsihed) AnalyzerHome();
                    AnalyzerDisable();
                    UpdateProgressBar();
                }

                if (doLoop && Global.Settings.OpticalActivity.LinearMoveOutWhenFinsihed) LinearStageMoveToPosition("out");
                UpdateProgressBar();
            }

            // Queued at background priority, so on this control's dispatcher the buttons are
            // re-enabled after the normal-priority work queued above.
            Dispatcher.BeginInvoke(DispatcherPriority.Background, new PeldaRa.Hardware.Spectrometer.VoidDelegate(delegate
            {
                btnStartExperiment.IsEnabled = true;
                btnStopExperiment.IsEnabled = false;
                btnFileSave.IsEnabled = true;
            }));
        }


        /// <summary>
        /// Saves the displayed input document under a new name, only when it has data.
        /// </summary>
        private void btnFile_Click(object sender, RoutedEventArgs e)
        {
            if (sender == btnFileSave)
            {
                if (docControl.Document != null && docControl.Document.HasData)
                {
                    Application.Document.SaveFileAs(docControl.Document, true);
                }
            }
        }

        /// <summary>
        /// A change that only clears the selection has no added item and returns early, leaving
        /// MotorAnalyzer at its previous motor. The index is written to settings here as well as at
        /// start.
        /// </summary>
        private void CtrAnalyzerSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0) return;

            Global.Settings.OpticalActivity.SelectedAnalyzerIndex = ctrAnalyzerSelection.SelectedIndex;
            ComboBoxItem selC = e.AddedItems[0] as ComboBoxItem;
            if (selC != null)
            {
                MotorAnalyzer = selC.Tag;
            }
        }

        /// <summary>
        /// Same as the analyzer handler, for the linear stage and MotorLinear.
        /// </summary>
        private void ctrLinearStageSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0) return;

            Global.Settings.OpticalActivity.SelectedLinearStageIndex = ctrLinearStageSelection.SelectedIndex;
            ComboBoxItem selC = e.AddedItems[0] as ComboBoxItem;
            if (selC != null)
            {
                MotorLinear = selC.Tag;
            }
        }

        /// <summary>
        /// The mode is saved before calculating because CalcValues reads it from settings; nothing
        /// is computed unless the acquisition document has at least two frames.
        /// </summary>
        private void btnCalcValues_Click(object sender, RoutedEventArgs e)
        {
            Global.Settings.OpticalActivity.CalculationModeIndex = ctrlCalculationMode.SelectedIndex;
            Global.SaveSettings();

            if (acqControl == null || acqControl.Document == null || acqControl.Document.Frames.Count < 2) return;
            CalcValues();
        }

        /// <summary>
        /// Suggests the acquisition file name without its extension plus "_result.tvb" (a base
        /// "sample" becomes "sample_result.tvb") in that file's folder, and writes the result
        /// document only if the dialog returns a path; any exception is swallowed.
        /// </summary>
        private void btnSaveValues_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (docResult.Document != null)
                {
                    string filenameRes = PeldaRa.Library.Tools.File.GetFilenameWithoutExtension(Global.Settings.OpticalActivity.Filename, true);
                    filenameRes += "_result.tvb";

                    FileInfo fi = new FileInfo(filenameRes);
                    var ret = FileDialogs.SaveFileDialog(fi.Name, "*.tvb", "PeldaRa Binary File", fi.DirectoryName);
                    if (!string.IsNullOrEmpty(ret))
                        docResult.Document.WriteBinaryFile(ret);
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Stores the two calculation options as soon as they are clicked, because CalcValues reads
        /// them from settings; a null (indeterminate) state leaves the setting unchanged.
        /// </summary>
        private void ctrlCheckBox_Click(object sender, RoutedEventArgs e)
        {
            if (ctrlSubtractBaseline.IsChecked != null)
                Global.Settings.OpticalActivity.CalcSubtractBaseline = (bool)ctrlSubtractBaseline.IsChecked;
            if (ctrlNormalizeSpectra.IsChecked != null)
                Global.Settings.OpticalActivity.CalcNormalizeSpectra = (bool)ctrlNormalizeSpectra.IsChecked;
        }
        #endregion // event handling
    }
}
