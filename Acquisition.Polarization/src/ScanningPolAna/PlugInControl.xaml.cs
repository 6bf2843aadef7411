/*
 * Runs a polarizer/analyzer angle scan as an acquisition plug-in and builds an
 * intensity-versus-angle curve from the frames. The start button checks the settings and motors,
 * builds the angle list and the destination curve document, and then hooks the acquisition
 * control's begin, end and exit callbacks. For each frame, the begin callback turns both motors to
 * the current angle and the end callback advances the shared position counter. The exit callback
 * calibrates, annotates and writes the acquired document. Motors come from two hardware families
 * and are held as plain objects, so small helper methods branch on the runtime type. Settings live
 * in the shared Global.Settings.ScanningPolAna object, which is read on load, written on unload
 * and serialized as XML for the host.
 */
using System;
using System.ComponentModel;
using System.IO;
using System.Xml.Serialization;
using System.Collections.Generic;
using PeldaRa.Hardware.Spectrometer;
using PeldaRa.Library.PlugInSystem;
using BRARARIO.Hardware.PowerBoard.Classes;
using System.Windows.Controls;
using BRARARIO.Hardware;
using BRARARIO.Hardware.PowerBoard;

namespace PeldaRa.PlugIns.Acquisition.Polarization.ScanningPolAna
{
    /// <summary>
    /// Interaction logic for PlugInControl.xaml
    /// </summary>
    public partial class PlugInControl : PlugInBase
    {
        /// <summary>
        /// Step width captured when a scan starts; the exit callback writes this value into the
        /// document info rather than rereading the settings.
        /// </summary>
        private double step;

        #region IPlugIn Members
        public override string Identifier
        {
            get
            {
                // The identifier also gates SetSettingsFromString: incoming XML is applied only
                // when its identifier matches this one.
                return Global.Settings.ScanningPolAna.Identifier;
            }
        }

        public override string GetSettingsString()
        {
            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(SettingsScanningPolAna));
                // StringWriter only buffers in memory, so ToString still returns the XML after
                // Close.
                TextWriter textWriter = new StringWriter();
                serializer.Serialize(textWriter, Global.Settings.ScanningPolAna);
                textWriter.Close();
                return textWriter.ToString();
            }
            catch
            {
                // An empty string on failure is the same value that SetSettingsFromString treats
                // as "nothing to apply".
                return "";
            }
        }

        public override bool SetSettingsFromString(string settings)
        {
            // A null or empty string counts as success and leaves the current settings untouched.
            if (String.IsNullOrEmpty(settings))
                return true;

            try
            {
                XmlSerializer serializer = new XmlSerializer(typeof(SettingsScanningPolAna));
                TextReader textReader = new StringReader(settings);
                SettingsScanningPolAna newSettings = (SettingsScanningPolAna)serializer.Deserialize(textReader);
                textReader.Close();
                // XML that deserializes but carries another plug-in's identifier is ignored, yet
                // the method still returns true; only a deserialization failure returns false.
                if (Global.Settings.ScanningPolAna.Identifier == newSettings.Identifier)
                {
                    // The whole settings object is replaced, not merged, and the controls are then
                    // refreshed from it.
                    Global.Settings.ScanningPolAna = newSettings;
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

        /// <summary>
        /// Host window; it is kept only as the concrete AcquisitionControl in acqControl, and when
        /// that cast fails most handlers do nothing.
        /// </summary>
        private IAcquisitionControl docWindow = null;
        private PeldaRa.Controls.Acquisition.AcquisitionControl acqControl = null;
        /// <summary>
        /// Angles for the current scan, one per detector frame, indexed by posCnt in the
        /// acquisition callbacks.
        /// </summary>
        private List<double> posArray = new List<double>();
        /// <summary>
        /// Each motor field holds whichever motor object was selected in the combo boxes: either an
        /// ArduinoHardware.Motor or a power-board motor. The helper methods below test the runtime
        /// type before each call.
        /// </summary>
        private object MotorPolarizer = null;
        private object MotorAnalyzer = null;
        /// <summary>
        /// Optional linear stage linked to the analyzer through the analyzer's ConnectedMotorID; it
        /// is set in the analyzer selection handler.
        /// </summary>
        private object MotorAnalyzerLin = null;
        PeldaRa.Hardware.Setup.Setup usedSetup = null;
        PeldaRa.Document.Document newDoc = null;
        /// <summary>
        /// Index of the frame being acquired; it is reset to 0 at start, read by OnBeginAcquire and
        /// incremented by OnEndAcquire, so each frame's motor angle and its curve point stay
        /// matched.
        /// </summary>
        int posCnt = 0;
        bool doLoop = false;

        public PlugInControl(IAcquisitionControl docWindow)
        {
            InitializeComponent();
            // In the designer the control stays inert: no host reference and no event handlers.
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            // Copy parameters
            this.docWindow = docWindow;
            if (docWindow != null)
                acqControl = docWindow as PeldaRa.Controls.Acquisition.AcquisitionControl;

            // Add event handler
            Loaded += new System.Windows.RoutedEventHandler(UserControl_Loaded);
            Unloaded += new System.Windows.RoutedEventHandler(UserControl_Unloaded);
        }

        /// <summary>
        /// Rebuilds both motor combo boxes from the selected setup and then restores the stored
        /// selections. Clearing the items raises SelectionChanged with no added item, which the
        /// handlers ignore, so the motor fields keep their old values until a new item is selected.
        /// </summary>
        private void InitControls()
        {
            ctrlHardwareSelection.Items.Clear();
            ctrlHardwareSelection2.Items.Clear();
            // Arduino
            List<PeldaRa.Hardware.ArduinoHardware.Motor> motors = SearchPolarizers();
            // Matching is by case-insensitive name substring. A motor whose name contains both
            // "pol" and "ana" is offered in both lists, and a motor whose name contains neither is
            // dropped even though its type is Polarizer.
            foreach (PeldaRa.Hardware.ArduinoHardware.Motor motor in motors)
            {
                // Determine if the motor is a polarizer
                if (motor.Name.ToLower().Contains("pol"))
                {
                    // Add the polarizer to the combobox items list
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = motor.Name;
                    item.Tag = motor;
                    ctrlHardwareSelection.Items.Add(item);
                }

                // Determine if the motor is an analyzer
                if (motor.Name.ToLower().Contains("ana"))
                {
                    // Add the analyzer to the combobox items list
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = motor.Name;
                    item.Tag = motor;
                    ctrlHardwareSelection2.Items.Add(item);
                }
            }

            // Power-board polarizers go through the same name filter and are appended after the
            // ArduinoHardware motors, so stored indices refer to this combined order.
            List<BRARARIO.Hardware.PowerBoard.Devices.Motor> motorsPower = SearchPolarizersPowerBoard();
            foreach (BRARARIO.Hardware.PowerBoard.Devices.Motor motor in motorsPower)
            {
                // Determine if the motor is a polarizer
                if (motor.Name.ToLower().Contains("pol"))
                {
                    // Add the polarizer to the combobox items list
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = motor.Name;
                    item.Tag = motor;
                    ctrlHardwareSelection.Items.Add(item);
                }

                // Determine if the motor is an analyzer
                if (motor.Name.ToLower().Contains("ana"))
                {
                    // Add the analyzer to the combobox items list
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = motor.Name;
                    item.Tag = motor;
                    ctrlHardwareSelection2.Items.Add(item);
                }
            }

            // Select the stored polarizer and analyzer, otherwise the first one found
            try{
                // The stored index is positional. If the setup changed and the index is now
                // rejected, the first entry is chosen when the list has any items.
                ctrlHardwareSelection.SelectedIndex = Global.Settings.ScanningPolAna.SelectedPolarizerIndex;
            }
            catch (Exception) {
                if (ctrlHardwareSelection.Items.Count > 0) ctrlHardwareSelection.SelectedIndex = 0;
            }
            try{
                ctrlHardwareSelection2.SelectedIndex = Global.Settings.ScanningPolAna.SelectedAnalyzerIndex;
            }
            catch (Exception) {
                if (ctrlHardwareSelection2.Items.Count > 0) ctrlHardwareSelection2.SelectedIndex = 0;
            }
        }

        private void UpdateControls()
        {
            // Without a host acquisition control the controls are left at their XAML defaults.
            if (acqControl == null)
                return;

            ctrlFileSelection.Filename = Global.Settings.ScanningPolAna.Filename;
            ctrlButtonMoveHome.IsChecked = Global.Settings.ScanningPolAna.MoveHomeAfterExperiment;
            ctrlFrom.Value = Global.Settings.ScanningPolAna.From;
            ctrlTo.Value = Global.Settings.ScanningPolAna.To;
            ctrlStep.Value = Global.Settings.ScanningPolAna.Step;
            ctrlPolOffset.Value = Global.Settings.ScanningPolAna.PolarizerOffset;
            ctrlUseHalfPosition.IsChecked = Global.Settings.ScanningPolAna.UseHalfPositionForPolarizer;
            ctrlAnaOffset.Value = Global.Settings.ScanningPolAna.AnalyzerOffset;
        }

        /// <summary>
        /// Update destination document.
        /// </summary>

        private void UpdateDestDocument(bool updateView = true)
        {
            // Fills the destination curve: point i gets the value of source frame i at the cursor
            // column, row 0. With the cursor at x = 120 and 19 frames, the curve holds pixel 120
            // of frames 0..18.
            PeldaRa.Document.Document srcDoc = acqControl.Document;
            PeldaRa.Document.Document destDoc = docControl.Document;
            // Runs only when both documents hold data and the source frame count (zDim) equals the
            // curve length (xDim), so the index i is valid on both sides.
            if (srcDoc == null || !srcDoc.HasData || destDoc == null || !destDoc.HasData || srcDoc.zDim != destDoc.xDim)
                return;

            bool isAngleArray = true;
            // A single frame not tagged Angle stops the copy. OnEndAcquire tags all frames when
            // the first frame ends, so the curve stays empty until then.
            foreach (PeldaRa.Document.Frame frame in srcDoc.Frames)
            {
                if (frame.Type != PeldaRa.Document.FrameType.Angle)
                {
                    isAngleArray = false;
                    break;  
                }
            }
            if (isAngleArray)
            {
                // The cursor position is truncated to a whole column index.
                int ix = (int)acqControl.CursorPosition.X;
                for (int i = 0; i < srcDoc.Frames.Count; i++)
                {
                    destDoc.Frames[0].SetValueAt(i, 0, srcDoc.Frames[i].GetValueAt(ix, 0));
                }
            }
            
            if (updateView)
            {
                // The view refresh is posted at background priority, so it runs after pending UI
                // work and the method does not wait for it.
                Dispatcher.BeginInvoke(new VoidDelegate(delegate()
                {
                    docControl.CurrentView.UpdateData();
                    docControl.UpdateDocumentStatus();
                }), System.Windows.Threading.DispatcherPriority.Background);
            }
        }

        /// <summary>
        /// Collects polarizer motors in the selected setup, including polarizers connected to
        /// Motor1C drives. A connected motor is taken only if its driving motor is an object of the
        /// setup. Returns an empty list when no setup is selected.
        /// </summary>
        private List<PeldaRa.Hardware.ArduinoHardware.Motor> SearchPolarizers()
        {
            // Besides returning the list, this stores the selected setup in usedSetup.
            if (acqControl != null && acqControl.SettingsControl != null && acqControl.SettingsControl.SelectedSetup != null)
            {
                usedSetup = acqControl.SettingsControl.SelectedSetup;

                // Find all motors with polarizers on system
                List<PeldaRa.Hardware.ArduinoHardware.Motor> motors = usedSetup.GetMotorsByType(PeldaRa.Hardware.ArduinoHardware.eMotorType.Polarizer, true);

                // Find all motors connected to the motors of the system with can drive polarizers
                List<PeldaRa.Hardware.ArduinoHardware.Motor> m = usedSetup.GetMotorsByType(PeldaRa.Hardware.ArduinoHardware.eMotorType.Motor1C, true);
                foreach (PeldaRa.Hardware.ArduinoHardware.Motor motorOnSetup in m)
                {
                    // A Motor1C drive contributes only its linked motor, and only when that motor
                    // has the Polarizer type.
                    if (!string.IsNullOrEmpty(motorOnSetup.ConnectedMotorID))
                    {
                        PeldaRa.Hardware.ArduinoHardware.Motor motorConnected = PeldaRa.Hardware.ArduinoHardware.ArduinoHardware.GetMotorByHardwareID(motorOnSetup.ConnectedMotorID);
                        if (motorConnected.Type == PeldaRa.Hardware.ArduinoHardware.eMotorType.Polarizer)
                        {
                            // Check if motor is in setup (to get correct name)
                            PeldaRa.Hardware.Setup.Object obj = usedSetup.GetObjectByID(motorOnSetup.GetHardwareID());
                            if (obj != null)
                                motors.Add(motorConnected);
                        }
                    }
                }

                return motors;
            }

            return new List<PeldaRa.Hardware.ArduinoHardware.Motor>();  
        }

        private List<BRARARIO.Hardware.PowerBoard.Devices.Motor> SearchPolarizersPowerBoard()
        {
            // The selected setup is required, but the list is not filtered by it: every
            // power-board motor of polarizer type is taken.
            if (acqControl != null && acqControl.SettingsControl != null && acqControl.SettingsControl.SelectedSetup != null)
            {
                usedSetup = acqControl.SettingsControl.SelectedSetup;
                List<BRARARIO.Hardware.PowerBoard.Devices.Motor> motors = new  List <BRARARIO.Hardware.PowerBoard.Devices.Motor>();
                // Find all motors with polarizers on system

                foreach (BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer motorP in PeldaRa.Library.Global.Hardware.PowerBoards.GetMotorsByType(MotorType.Polarizer))
                {
                    motors.Add(motorP);
                }
                return motors;
            }

            return new List<BRARARIO.Hardware.PowerBoard.Devices.Motor>();
        }

        /// <summary>
        /// Opening an ArduinoHardware motor opens its parent controller; a power-board polarizer
        /// needs no opening and counts as open. Null or any other type returns false.
        /// </summary>
        private bool PolarizerOpen(object motor)
        {
            if (motor != null)
            {
                if (motor is PeldaRa.Hardware.ArduinoHardware.Motor)
                {
                    return ((motor as PeldaRa.Hardware.ArduinoHardware.Motor).parent as PeldaRa.Hardware.ArduinoHardware.ArduinoHardware).Open();
                }
                else if (motor is BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer)
                {
                    // nothing to open, power board is not opened.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Same rule as PolarizerOpen, applied to the analyzer's linear stage: a power-board
        /// MotorLinearStage counts as open, and other types or null return false.
        /// </summary>
        private bool LinearstageOpen()
        {
            if (MotorAnalyzerLin != null)
            {
                if (MotorAnalyzerLin is PeldaRa.Hardware.ArduinoHardware.Motor)
                {
                    return ((MotorAnalyzerLin as PeldaRa.Hardware.ArduinoHardware.Motor).parent as PeldaRa.Hardware.ArduinoHardware.ArduinoHardware).Open();
                }
                else if (MotorAnalyzerLin is BRARARIO.Hardware.PowerBoard.Devices.MotorLinearStage)
                {
                    // nothing to open, power board is not opened.
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns an empty string for null or an unknown type, so callers can always write the
        /// result into the document info.
        /// </summary>
        private string GetPolarizerName(object motor)
        {
            if (motor != null)
            {
                if (motor is PeldaRa.Hardware.ArduinoHardware.Motor)
                {
                    return (motor as PeldaRa.Hardware.ArduinoHardware.Motor).Name;
                }
                else if (motor is BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer)
                {
                    return (motor  as BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer).Name;
                }
            }
            return "";
        }

        /// <summary>
        /// Power-board motors are called with true and ArduinoHardware motors without arguments.
        /// Every helper below returns false for null or for an unrecognised type instead of
        /// throwing.
        /// </summary>
        private bool PolarizerHome(object motor)
        {
            if (motor != null)
            {
                if (motor is PeldaRa.Hardware.ArduinoHardware.Motor)
                {
                    return (motor as PeldaRa.Hardware.ArduinoHardware.Motor).Home();
                }
                else if (motor is BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer)
                {
                    return (motor as BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer).Home(true);
                }
            }
            return false;
        }
        private bool PolarizerDisable(object motor)
        {
            if (motor != null)
            {
                if (motor is PeldaRa.Hardware.ArduinoHardware.Motor)
                {
                    return (motor as PeldaRa.Hardware.ArduinoHardware.Motor).Disable();
                }
                else if (motor is BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer)
                {
                    return (motor as BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer).SetPowerOff();
                }
            }
            return false;
        }
        /// <summary>
        /// The angle passed in already includes offset and halving; this method only routes the
        /// move to the right motor family.
        /// </summary>
        private bool PolarizerSetPosition(object motor, double angle)
        {
            if (motor != null)
            {
                if (motor is PeldaRa.Hardware.ArduinoHardware.Motor)
                {
                    return (motor as PeldaRa.Hardware.ArduinoHardware.Motor).SetPolarizerPosition(angle);
                }
                else if (motor is BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer)
                {
                    return (motor as BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer).MoveToAngle(angle,true);
                }
            }
            return false;
        }
        private bool LinearstageMoveToPosition(string positionName)
        {
            if (MotorAnalyzerLin != null)
            {
                if (MotorAnalyzerLin is PeldaRa.Hardware.ArduinoHardware.Motor)
                {
                    return (MotorAnalyzerLin as PeldaRa.Hardware.ArduinoHardware.Motor).MoveToPosition("in");
                }
                else if (MotorAnalyzerLin is BRARARIO.Hardware.PowerBoard.Devices.MotorLinearStage)
                {
                    return (MotorAnalyzerLin as BRARARIO.Hardware.PowerBoard.Devices.MotorLinearStage).MoveTo("*in",true);
                }
            }
            return false;
        }

        #region Events
        /// <summary>
        /// Settings are reloaded from storage each time the control loads, before the controls are
        /// filled.
        /// </summary>
        private void UserControl_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            Global.LoadSettings();
            UpdateControls();

            // Register events
            if (acqControl != null && acqControl.SettingsControl != null)
            {
                // Removing before adding keeps the cursor handler from being registered twice when
                // the control is loaded again.
                acqControl.CursorPositionChanged -= new System.Windows.RoutedEventHandler(acqControl_CursorPositionChanged);
                acqControl.CursorPositionChanged += new System.Windows.RoutedEventHandler(acqControl_CursorPositionChanged);
                acqControl.SettingsControl.SetupChanged += new PeldaRa.Controls.Acquisition.SetupChangedEventHandler(SettingsControl_SetupChanged);
                // The host window may not close while this plug-in is loaded; UserControl_Unloaded
                // allows closing again.
                acqControl.CanClose = false;
            }
            // The combo boxes are filled last, after SetupChanged is hooked, so a later change of
            // setup rebuilds them through SettingsControl_SetupChanged.
            InitControls();
        }

        void UserControl_Unloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // Unregister events
            if (acqControl != null)
            {
                acqControl.CursorPositionChanged -= new System.Windows.RoutedEventHandler(acqControl_CursorPositionChanged);
                acqControl.SettingsControl.SetupChanged -= new PeldaRa.Controls.Acquisition.SetupChangedEventHandler(SettingsControl_SetupChanged);
                acqControl.CanClose = true;
            }

            // Control values are written back to the settings and saved. The selected motor
            // indices are already stored by the selection handlers.
            Global.Settings.ScanningPolAna.Filename = ctrlFileSelection.Filename;
            Global.Settings.ScanningPolAna.MoveHomeAfterExperiment = (bool)ctrlButtonMoveHome.IsChecked;
            Global.Settings.ScanningPolAna.From = ctrlFrom.Value;
            Global.Settings.ScanningPolAna.To = ctrlTo.Value;
            Global.Settings.ScanningPolAna.Step = ctrlStep.Value;

            Global.Settings.ScanningPolAna.UseHalfPositionForPolarizer = (bool)ctrlUseHalfPosition.IsChecked;
            Global.Settings.ScanningPolAna.AnalyzerOffset = ctrlAnaOffset.Value;
            Global.Settings.ScanningPolAna.PolarizerOffset = ctrlPolOffset.Value;
            Global.SaveSettings();
        }

        private void SettingsControl_SetupChanged(PeldaRa.Controls.Acquisition.SetupChangedEventArgs e)
        {
            InitControls();
        }

        private void btnExperiment_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // One handler serves both buttons; the string in the button's Tag ("start" or "stop")
            // picks the action. Nothing happens without a host control and a selected detector.
            Control control = sender as Control;
            if (control != null && control.Tag != null)
            {
                if (acqControl == null || acqControl.SelectedDetector == null)
                    return;
                string tag = (string)control.Tag;
                if (tag == "start")
                {
                    // The control values are copied into the settings before any check, so they
                    // are kept even if the start is refused below.
                    Global.Settings.ScanningPolAna.MoveHomeAfterExperiment = (bool)ctrlButtonMoveHome.IsChecked;
                    Global.Settings.ScanningPolAna.Filename = ctrlFileSelection.Filename;
                    Global.Settings.ScanningPolAna.From = ctrlFrom.Value;
                    Global.Settings.ScanningPolAna.To = ctrlTo.Value;
                    Global.Settings.ScanningPolAna.Step = ctrlStep.Value;
                    Global.Settings.ScanningPolAna.PolarizerOffset = ctrlPolOffset.Value;
                    Global.Settings.ScanningPolAna.UseHalfPositionForPolarizer = (bool)ctrlUseHalfPosition.IsChecked;
                    Global.Settings.ScanningPolAna.AnalyzerOffset = ctrlAnaOffset.Value;
                    acqControl.SelectedDetector.SaveSettings();

                    if (MotorPolarizer == null)
                    {
                        Application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, "No Polarizer found.", "There is no polarizer defined in the system!", "Polarisation");
                        return;
                    }
                    // A polarizer and an analyzer are both required, and each must open. The
                    // linear stage is optional: if it fails to open, the start goes on without
                    // moving it.
                    if (!PolarizerOpen(MotorPolarizer))
                    {
                        Application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, "Polarizer error.", "An error occured in opening the controller!", "Polarisation");
                        return;
                    }
                    if (MotorAnalyzer != null)
                    {
                        if (!PolarizerOpen(MotorAnalyzer))
                        {
                            Application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, "Analyzer error.", "An error occured in opening the controller!", "Polarisation");
                            return;
                        }
                        if (MotorAnalyzerLin != null)
                        {
                            if (LinearstageOpen())
                            {
                                LinearstageMoveToPosition("in");
                            }
                        }
                    }
                    else
                    {
                        Application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, "No Analyzer found.", "There is no analyzer defined in the system!", "Polarisation");
                        return;
                    }

                    // The filename must be set before the run because the exit callback writes the
                    // acquired document to it.
                    if (string.IsNullOrEmpty(Global.Settings.ScanningPolAna.Filename))
                    {
                        System.Windows.MessageBox.Show("Select a filename for acquisition data before starting!", "Error",
                                                        System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                        return;
                    }
                    if (System.IO.File.Exists(Global.Settings.ScanningPolAna.Filename))
                    {
                        if (System.Windows.MessageBox.Show(
                                "The file '" + Global.Settings.ScanningPolAna.Filename + "' exists. Should it be overwritten?",
                                "Overwrite file?",
                                System.Windows.MessageBoxButton.YesNo,
                                System.Windows.MessageBoxImage.Exclamation) == System.Windows.MessageBoxResult.No)
                            return;
                    }

                    // Bounds and step are read back from the settings that were just filled.
                    // SwapAndSortByMinimum takes the bounds by reference, so its reordered values
                    // are what get stored and used for the list and the calibration.
                    double from = Global.Settings.ScanningPolAna.From;
                    double to = Global.Settings.ScanningPolAna.To;
                    step = Global.Settings.ScanningPolAna.Step;
                    PeldaRa.Library.Math.Compare.SwapAndSortByMinimum(ref from, ref to);

                    // A step of zero or less is refused before the position list is built.
                    if (step <= 0)
                    {
                        Application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, "Step-Size is zero.", "Step-Size has to be greater than zero!", "Polarisation");
                        return;
                    }
                    Global.Settings.ScanningPolAna.From = from;
                    Global.Settings.ScanningPolAna.To = to;
                    Global.Settings.ScanningPolAna.Step = step;
                    statusProgressBar.Value = 0;

                    // The number of positions sets the curve length, the number of frames
                    // requested from the detector, and the stop condition in OnEndAcquire.
                    posArray = PeldaRa.Library.Tools.Arrays.CreatePositionList(from, to, step);
                    int iPos = posArray.Count;

                    // Create new document for new construct.
                    newDoc = new PeldaRa.Document.Document(iPos, 1);
                    PeldaRa.Document.xCalibration xCalib = new PeldaRa.Document.xCalibration(newDoc, PeldaRa.Document.CalibType.Interpolation, PeldaRa.Library.Math.Unit.Degrees);
                    xCalib.DisplayUnit = PeldaRa.Library.Math.Unit.None;
                    xCalib.InterpolationPointArray = new System.Collections.Generic.List<System.Windows.Point>();
                    // Two interpolation points tie point 1 to the first angle and point iPos to
                    // the last. With from 0, to 180 and 19 positions, the points are (1, 0) and
                    // (19, 180).
                    xCalib.InterpolationPointArray.Add(new System.Windows.Point(1, from));
                    xCalib.InterpolationPointArray.Add(new System.Windows.Point(iPos, to));
                    xCalib.ValueArray = xCalib.GetLinearArray(true);
                    xCalib.Label = "Angle in °";
                    newDoc.xCalibration = xCalib;
                    docControl.Documents.Clear();
                    docControl.Document = newDoc;
                    docControl.Update(false);

                    // create new callbacks for the experiment
                    acqControl.OnBeginAcquire -= SelectedCamera_OnBeginAcquire;
                    acqControl.OnEndAcquire -= SelectedDetector_OnEndAcquire;
                    acqControl.OnExitAcquire -= SelectedCamera_OnExitAcquire;
                    acqControl.OnBeginAcquire += SelectedCamera_OnBeginAcquire;
                    acqControl.OnEndAcquire += SelectedDetector_OnEndAcquire;
                    acqControl.OnExitAcquire += SelectedCamera_OnExitAcquire;

                    // The counter is reset before the run starts, so the first begin callback uses
                    // posArray[0].
                    posCnt = 0;
                    doLoop = true;
                    // If the run cannot start, the callbacks are unhooked again so the acquisition
                    // control is left as it was.
                    if (acqControl.AcquireStartRunFocus(true, true))
                    {
                        // Both motors are homed before the first frame; the homing results are not
                        // checked.
                        PolarizerHome(MotorPolarizer);
                        PolarizerHome(MotorAnalyzer);

                        // The detector is asked for exactly one frame per angle, which keeps
                        // source frame i matched to posArray[i].
                        acqControl.SelectedDetector.SetParameterValue(PeldaRa.Hardware.Detector.eParameters.ExposureNoOfFrames, iPos);
                        acqControl.SelectedDetector.SetParameterValue(PeldaRa.Hardware.Detector.eParameters.DualFrame, true);

                        // Settings and plug-in inputs stay disabled until
                        // SelectedCamera_OnExitAcquire re-enables them.
                        acqControl.SettingsControl.IsEnabled = false;
                        stackMain.IsEnabled = false;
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
                else if (tag == "stop")
                {
                    // Stop only asks the acquisition control to stop; button states and callbacks
                    // are restored in SelectedCamera_OnExitAcquire.
                    doLoop = false;
                    acqControl.AcquireStop();
                }
            }
        }

        /// <summary>
        /// Runs before each frame and sets both motors for posArray[posCnt]. Any failure sets
        /// e.Cancel, which asks the acquisition control to cancel, and reports the error through
        /// the dispatcher.
        /// </summary>
        private void SelectedCamera_OnBeginAcquire(PeldaRa.Hardware.Detector.AcquireBeginEventArgs e)
        {
            try
            {
                // An out-of-range posCnt throws here and is caught below, so it cancels the frame
                // like any other error.
                double angle = posArray[posCnt];

                if (MotorPolarizer == null)
                {
                    throw new Exception("BeginAcquire: No polarizer motor");
                }
                angle = posArray[posCnt];
                // With half positions on, the polarizer turns half the scan angle. For a scan
                // angle of 90 and a polarizer offset of 5, the polarizer goes to 90 / 2 + 5 = 50.
                if (Global.Settings.ScanningPolAna.UseHalfPositionForPolarizer)
                    angle /= 2;
                angle += Global.Settings.ScanningPolAna.PolarizerOffset;
                if (!PolarizerSetPosition(MotorPolarizer, angle))
                    throw new Exception("BeginAcquire: Error moving polarizer motor");


                if (MotorAnalyzer == null)
                {
                    throw new Exception("BeginAcquire: No analyzer motor");
                }
                // The analyzer starts again from the raw scan angle: it gets the full angle plus
                // its own offset and is never halved.
                angle = posArray[posCnt];
                angle += Global.Settings.ScanningPolAna.AnalyzerOffset;
                if (!PolarizerSetPosition(MotorAnalyzer, angle))
                    throw new Exception("BeginAcquire: Error moving analyzer motor");

                // The position label is a UI element, so it is updated through the application
                // dispatcher; the call waits until the update has run.
                System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    ctrlInfoPosition.Content = posArray[posCnt].ToString("#0.0");
                }));
            }
            catch (Exception ex)
            {
                e.Cancel = true;
                System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    PeldaRa.Library.Global.application.UserInterface.AddErrorMessage(ex.Message ?? "", "", "Scanning Polarizer/Analyser");
                }));
            }
        }

        /// <summary>
        /// Runs after each frame: it updates the curve, advances posCnt, and ends the run once
        /// every angle is acquired. Any exception cancels the run and is reported.
        /// </summary>
        private void SelectedDetector_OnEndAcquire(PeldaRa.Hardware.Detector.AcquireEventArgs e)
        {
            try
            {
                PeldaRa.Document.Document docSrc = acqControl.Document;
                PeldaRa.Document.Document docDest = docControl.Document;

                // Angle tags are written to every source frame once, after the first frame
                // arrives. UpdateDestDocument copies data only when all frames are tagged as
                // Angle, so this must run before the curve can fill.
                if (posCnt == 0)
                {
                    // Write angle information to source document
                    for (int i = 0; i < posArray.Count; i++)
                    {
                        // Tagging assumes the source document already holds at least
                        // posArray.Count frames; fewer frames throw here and cancel the run.
                        docSrc.Frames[i].Type = PeldaRa.Document.FrameType.Angle;
                        docSrc.Frames[i].ValueAngle = posArray[i];
                    }
                }
                // The curve is refreshed after every frame, but the copy only happens once the
                // frame count matches the curve length.
                UpdateDestDocument(true);
                
                ++posCnt;
                // Once the counter reaches the curve length (the number of angles), e.Cancel ends
                // the run. Homing is optional, but both motors are always disabled afterwards.
                if (posCnt >= docDest.xDim)
                {
                    e.Cancel = true;
                    if (Global.Settings.ScanningPolAna.MoveHomeAfterExperiment)
                    {
                        PolarizerHome(MotorPolarizer);
                        PolarizerHome(MotorAnalyzer);
                    }
                    PolarizerDisable(MotorPolarizer);
                    PolarizerDisable(MotorAnalyzer);
                }
                Dispatcher.BeginInvoke(new VoidDelegate(delegate()
                {
                    // The 100d factor keeps the division in floating point: 5 of 20 frames gives
                    // 25, where integer division would give 0.
                    statusProgressBar.Value = 100d * posCnt / docDest.xDim;
                }), System.Windows.Threading.DispatcherPriority.Background);
            }
            catch (Exception ex)
            {
                e.Cancel = true;
                System.Windows.Application.Current.Dispatcher.Invoke(new System.Action(() =>
                {
                    PeldaRa.Library.Global.application.UserInterface.AddErrorMessage(ex.Message ?? "", "", "Scanning Polarizer/Analyser");
                }));
            }

        }

        /// <summary>
        /// Runs once the acquisition exits. All of its work is posted to the UI dispatcher:
        /// restoring the buttons, unhooking the callbacks, calibrating and annotating the source
        /// document, writing it to the chosen file and opening that file.
        /// </summary>
        private void SelectedCamera_OnExitAcquire()
        {
            Dispatcher.BeginInvoke(new PeldaRa.Library.VoidDelegate(delegate()
            {
                btnStartExperiment.IsEnabled = true;
                btnStopExperiment.IsEnabled = false;
                btnFileSave.IsEnabled = true;

                // Callbacks are removed here so the acquisition control does not keep calling into
                // this plug-in after the scan.
                acqControl.OnBeginAcquire -= SelectedCamera_OnBeginAcquire;
                acqControl.OnEndAcquire -= SelectedDetector_OnEndAcquire;
                acqControl.OnExitAcquire -= SelectedCamera_OnExitAcquire;

                acqControl.SettingsControl.IsEnabled = true;
                stackMain.IsEnabled = true;

                if (acqControl != null && acqControl.Document != null)
                {
                    acqControl.Document.zCalibration.DisplayUnit = PeldaRa.Library.Math.Unit.None;
                    // The frame axis is calibrated like the curve's x axis: frame 1 maps to From
                    // and frame zDim maps to To, with values filled in linearly between them.
                    acqControl.Document.zCalibration.InterpolationPointArray = new System.Collections.Generic.List<System.Windows.Point>();
                    acqControl.Document.zCalibration.InterpolationPointArray.Add(new System.Windows.Point(1, Global.Settings.ScanningPolAna.From));
                    acqControl.Document.zCalibration.InterpolationPointArray.Add(new System.Windows.Point(acqControl.Document.zDim, Global.Settings.ScanningPolAna.To));
                    acqControl.Document.zCalibration.ValueArray = acqControl.Document.zCalibration.GetLinearArray(true);
                    acqControl.Document.zCalibration.Label = "Angle in °";

                    // Scan parameters go into an "Experiment" info group and are saved with the
                    // data; the step comes from the captured field, not the settings.
                    PeldaRa.Document.Serializable.Group group = acqControl.Document.Info.AddGroup("Experiment");
                    if (group != null)
                    {
                        group.AddItem("Mode:", "Polarization-Scan", true);
                        if (MotorPolarizer != null)
                            group.AddItem("Polarizer", GetPolarizerName(MotorPolarizer), true);
                        if (MotorAnalyzer != null)
                            group.AddItem("Analyzer", GetPolarizerName(MotorAnalyzer), true);
                        group.AddItem("From", Global.Settings.ScanningPolAna.From.ToString("#0.000"), true);
                        group.AddItem("To", Global.Settings.ScanningPolAna.To.ToString("#0.000"), true);
                        group.AddItem("Step", step.ToString("#0.000"), true);
                    }

                    // The file is opened in the application only when writing succeeds; a failed
                    // write is not reported here.
                    if (acqControl.Document.WriteBinaryFile(Global.Settings.ScanningPolAna.Filename))
                    {
                        Application.Document.OpenFile(Global.Settings.ScanningPolAna.Filename, true, true);
                    }
                }

            }));
        }

        /// <summary>
        /// Moving the cursor re-extracts the curve for the new column from the frames already
        /// acquired.
        /// </summary>
        private void acqControl_CursorPositionChanged(object sender, System.Windows.RoutedEventArgs e)
        {
            UpdateDestDocument(true);
        }

        private void btnFile_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            if (sender == btnFileSave)
            {
                // Only the curve document is saved here, and only when it has data; the raw frames
                // are written by the exit callback.
                if (docControl.Document != null && docControl.Document.HasData)
                {
                    Application.Document.SaveFileAs(docControl.Document, true);
                }
            }
        }
        #endregion

        private void ctrlHardwareSelection_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            // Events that only remove an item (for example when InitControls clears the list)
            // leave the stored index and motor unchanged.
            if (e.AddedItems.Count == 0)
                return;
            Global.Settings.ScanningPolAna.SelectedPolarizerIndex = ctrlHardwareSelection.SelectedIndex;
            ComboBoxItem cbItem = e.AddedItems[0] as ComboBoxItem;
            if (cbItem != null)
            {
                // The Tag holds the motor object itself, from either hardware family.
                MotorPolarizer = cbItem.Tag;
            }
        }

        private void ctrlHardwareSelection2_SelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
                return;
            // The stored index is positional within the combined list built by InitControls.
            Global.Settings.ScanningPolAna.SelectedAnalyzerIndex = ctrlHardwareSelection2.SelectedIndex;
            ComboBoxItem cbItem = e.AddedItems[0] as ComboBoxItem;
            if (cbItem != null)
            {
                MotorAnalyzer = cbItem.Tag;
                // The linear stage is found through the analyzer's connected-motor ID, using the
                // lookup that matches the analyzer's hardware family. An empty ID clears it; any
                // other tag type leaves the previous stage in place.
                if (cbItem.Tag is PeldaRa.Hardware.ArduinoHardware.Motor)
                {
                    PeldaRa.Hardware.ArduinoHardware.Motor m = cbItem.Tag as PeldaRa.Hardware.ArduinoHardware.Motor;
                    if (!string.IsNullOrEmpty(m.ConnectedMotorID))
                    {
                        MotorAnalyzerLin = PeldaRa.Hardware.ArduinoHardware.ArduinoHardware.GetMotorByHardwareID(m.ConnectedMotorID);
                    }
                    else
                        MotorAnalyzerLin = null;
                }
                else if (cbItem.Tag is BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer)
                {
                    BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer m = cbItem.Tag as BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer;
                    if (!string.IsNullOrEmpty(m.Settings.ConnectedMotorID))
                    {
                        MotorAnalyzerLin = PeldaRa.Library.Global.Hardware.PowerBoards.GetMotorByCompleteID(m.Settings.ConnectedMotorID);
                    }
                    else
                        MotorAnalyzerLin = null;
                }
            }
        }
    }
}
