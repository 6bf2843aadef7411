/*
 * Runs a two-frame polarization measurement. The polarizer stays at one fixed angle while the
 * analyzer is moved first to a crossed angle and then to a parallel angle, with one detector frame
 * taken at each analyzer position. InitControls fills two combo boxes with motors from two
 * hardware families, and the selection handlers store the chosen motors as untyped fields. The
 * Polarizer* and Linearstage* helpers then branch on the runtime type of those fields. The start
 * click checks the motors and the output file, hooks three acquisition events, homes the motors
 * and starts the acquisition thread. OnBeginAcquire moves the analyzer, OnEndAcquire counts frames
 * and OnExitAcquire saves the result and a ratio file. Default angles are kept per setup in
 * XIIDefinition entries, keyed by grating combination and laser name.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.Windows.Threading;
using System.IO;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library;
using PeldaRa.Library.Tools;
using PeldaRa.Controls.Acquisition;
using PeldaRa.Hardware.ArduinoHardware;
using PeldaRa.Hardware.Detector;
using BRARARIO.Hardware.PowerBoard.Devices;
using BRARARIO.Hardware.PowerBoard.Classes;
using System.Xml.Serialization;
using PeldaRa.Document;
using PeldaRa.Hardware.Setup;
using Motor = PeldaRa.Hardware.ArduinoHardware.Motor;

namespace PeldaRa.PlugIns.Acquisition.Polarization.CrossedParallel
{
    /// <summary>
    /// Interaktionslogik für PlugInControl.xaml
    /// </summary>
    public partial class PlugInControl : PlugInBase
    {
        /// <summary>
        /// Host window passed to the constructor. acqControl is the same object cast to the
        /// concrete AcquisitionControl, and stays null when the host is null or of another type;
        /// most methods return early on a null acqControl.
        /// </summary>
        private IAcquisitionControl docWindow = null;
        private Controls.Acquisition.AcquisitionControl acqControl = null;
        /// <summary>
        /// Analyzer angles, one per frame, rebuilt on every start as [crossed, parallel] and
        /// indexed by posCnt in OnBeginAcquire.
        /// </summary>
        private List<double> posArray = new List<double>();
        private double step;

        /// <summary>
        /// Each field holds either an ArduinoHardware Motor or a PowerBoard motor object, copied
        /// from a ComboBoxItem.Tag. Because the type is object, every helper below checks the
        /// runtime type before calling the driver.
        /// </summary>
        private object MotorPolarizer = null;
        private object MotorAnalyzer = null;
        /// <summary>
        /// Linear stage linked to the selected analyzer through its ConnectedMotorID; set or
        /// cleared only in CtrAnalyzerSelection_SelectionChanged.
        /// </summary>
        private object MotorAnalyzerLin = null;

        /// <summary>
        /// Copied from the value controls at start, so the exit handler writes the same numbers
        /// into the calibration and metadata even if the controls are edited during the run.
        /// </summary>
        private double polarizerValue = 0;
        private double analyzerCrossedValue = 0;
        private double analyzerParallelValue = 0;

        /// <summary>
        /// Read from the check box at start; applied to every frame in
        /// SelectedCamera_OnExitAcquire.
        /// </summary>
        private bool useBackgroundSubtraction = false;

        /// <summary>
        /// Overwritten by the constructor, by both Search methods and by
        /// SettingsControl_SetupChanged; GetDefinition builds its lookup key from it.
        /// </summary>
        private Setup usedSetup = null;

        private PeldaRa.Document.Document newDoc = null;

        /// <summary>
        /// Index of the current analyzer position. It is reset to 0 at start and incremented after
        /// each frame, so 0 means crossed and 1 means parallel.
        /// </summary>
        private int posCnt = 0;
        private bool doLoop = false;

        //-------------------------------------------------------------------

        public PlugInControl(IAcquisitionControl docWindow) : base()
        {
            // Must run before any named control is touched.
            InitializeComponent();

            this.docWindow = docWindow;
            // The as-cast yields null for hosts that are not an AcquisitionControl.
            if (docWindow != null)
                acqControl = docWindow as Controls.Acquisition.AcquisitionControl;

            // A null host or null settings control throws inside the try; the exception is
            // swallowed and usedSetup stays null until a Search method or a setup change fills it.
            try
            {
                usedSetup = acqControl.SettingsControl.SelectedSetup;
            }
            catch (System.Exception) { }
        }

        //-------------------------------------------------------------------

        private void InitControls()
        {
			// Motors are sorted by name: a name containing "pol" in any case goes to the polarizer
			// list and "ana" goes to the analyzer list. A name with both goes to both lists, and a
			// name with neither is not listed.
			ctrlPolarizerSelection.Items.Clear();
            // Only polarizer-type motors come back, including polarizers reached through a motor
            // controller in the setup.
            List<Hardware.ArduinoHardware.Motor> polarizersArduino = SearchPolarizers();
            foreach (Motor motor in polarizersArduino)
            {
                if (motor.Name.ToLower().Contains("pol"))
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = motor.Name;
                    // The Tag carries the motor object itself; the selection handlers copy it into
                    // MotorPolarizer or MotorAnalyzer.
                    item.Tag = motor;
                    ctrlPolarizerSelection.Items.Add(item);
                }
                if (motor.Name.ToLower().Contains("ana"))
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = motor.Name;
                    item.Tag = motor;
                    ctrAnalyzerSelection.Items.Add(item);
                }
            }
            // PowerBoard motors are appended after the ArduinoHardware ones, so the saved
            // selection indices refer to this combined order.
            List<BRARARIO.Hardware.PowerBoard.Devices.Motor> polarizersPowerBoard = SearchPolarizersPowerBoard();
            foreach (BRARARIO.Hardware.PowerBoard.Devices.Motor motor in polarizersPowerBoard)
            {
                if (motor.Name.ToLower().Contains("pol"))
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = motor.Name;
                    item.Tag = motor;
                    ctrlPolarizerSelection.Items.Add(item);
                }
                if (motor.Name.ToLower().Contains("ana"))
                {
                    ComboBoxItem item = new ComboBoxItem();
                    item.Content = motor.Name;
                    item.Tag = motor;
                    ctrAnalyzerSelection.Items.Add(item);
                }
            }
          
            //restore selections
            try
            {
                // Setting SelectedIndex raises SelectionChanged when the index changes, which sets
                // MotorPolarizer and writes the index back to settings. If the assignment throws,
                // the first entry is chosen when the list has any.
                ctrlPolarizerSelection.SelectedIndex = Global.Settings.ScanningPolAna.SelectedPolarizerIndex;
            }
            catch (Exception)
            {
                if (ctrlPolarizerSelection.Items.Count > 0)
                    ctrlPolarizerSelection.SelectedIndex = 0;

            }
            try
            {
                // Same restore for the analyzer; its selection handler also resolves the linked
                // linear stage.
                ctrAnalyzerSelection.SelectedIndex = Global.Settings.ScanningPolAna.SelectedAnalyzerIndex;
            }
            catch (Exception)
            {
                if (ctrAnalyzerSelection.Items.Count > 0)
                    ctrAnalyzerSelection.SelectedIndex = 0;
            }
        }


        //-------------------------------------------------------------------

        private void UpdateControls()
        {
            // The filename is restored even when no definition exists; the three angles are loaded
            // only when the current setup has a stored definition.
            if (acqControl == null)
                return;
            ctrlFileSelection.Filename = Global.Settings.XII.Filename;
            XIIDefinition def = GetDefinition();
            if (def == null)
                return;
            ctrlPolarizerValue.Value = def.PolarizerValue;
            ctrlAnalyzerCrossedValue.Value = def.AnalyzerValueCrossed;
            ctrlAnalyzerParallelValue.Value = def.AnalyzerValueParallel;
        }

        //-------------------------------------------------------------------

        private XIIDefinition GetDefinition()
        {
            // Looks up the stored angles for the current setup. The key joins each used stage's
            // grating index with ';', so stages with indices 2 and 0 give "2;0". It must also
            // match LaserName to the setup's LightSource, and the first match is returned.
            XIIDefinition def = null;
            if (usedSetup == null)
                return null;
            //build grating string
            string gs = "";
            foreach (Stage stage in usedSetup.UsedStages)
            {
                gs += stage.GratingIndex.ToString() + ";";
            }
            // Drops the trailing separator: "2;0;" becomes "2;0". With no stages the key stays "".
            gs = gs.TrimEnd(';');
            //get laser
            string laser = usedSetup.LightSource;
            //search
            try
            {
                // If the definitions list is missing, the exception is swallowed and null is
                // returned, just as for no match.
                foreach (XIIDefinition d in Global.Settings.XII.XIIDefinitions)
                {
                    if (d.GratingCombination == gs && d.LaserName == laser)
                        return d;
                }
            }
            catch (Exception) { }
            // Null here sends btnSaveValues_Click to CreateNewXIIDefinitionFromCurrentSetup.
            return null;
        }

        //-------------------------------------------------------------------

        private XIIDefinition CreateNewXIIDefinitionFromCurrentSetup()
        {
            // Builds the same key as GetDefinition, so a definition added here is found by later
            // lookups for the same setup. It is added to the global list but not saved; the caller
            // saves.
            XIIDefinition def = null;
            if (usedSetup == null)
                return null;
            //build grating string
            string gs = "";
            foreach (Stage stage in usedSetup.UsedStages)
            {
                gs += stage.GratingIndex.ToString() + ";";
            }
            gs = gs.TrimEnd(';');
            //get laser
            string laser = usedSetup.LightSource;
            //create new
            def = new XIIDefinition { GratingCombination=gs, LaserName=laser };
            Global.Settings.XII.XIIDefinitions.Add(def);
            return def;
        }

        //-------------------------------------------------------------------

        private List<Motor> SearchPolarizers()
        {
            // Returns an empty list when no setup is selected; otherwise it also refreshes
            // usedSetup as a side effect.
            if (acqControl == null || acqControl.SettingsControl == null || acqControl.SettingsControl.SelectedSetup == null)
                return new List<Motor>();

            usedSetup = acqControl.SettingsControl.SelectedSetup;
            List<Motor> found = usedSetup.GetMotorsByType(eMotorType.Polarizer, true);
            //add other controllers
            List<Motor> controllers = usedSetup.GetMotorsByType(eMotorType.MotorController, true);

            // A motor controller can point to another motor through ConnectedMotorID. That motor
            // is added when it is a polarizer and the controller's own hardware ID resolves to an
            // object in the setup.
            foreach (Motor motor in controllers)
            {
                if (!string.IsNullOrEmpty(motor.ConnectedMotorID))
                {
                    Motor connectedMotor = ArduinoHardware.GetMotorByHardwareID(motor.ConnectedMotorID);
                    if (connectedMotor.Type == eMotorType.Polarizer)
                    {
                        PeldaRa.Hardware.Setup.Object obj=usedSetup.GetObjectByID(motor.GetHardwareID());
                        if (obj != null)
                            found.Add(connectedMotor);
                    }
                }
            }
            return found;
        }

        //-------------------------------------------------------------------

        private List<BRARARIO.Hardware.PowerBoard.Devices.Motor> SearchPolarizersPowerBoard()
        {
            // Returns an empty list when no setup is selected. Otherwise it takes every
            // polarizer-type motor from the global PowerBoard registry, with no filter by setup,
            // and refreshes usedSetup.
            if (acqControl == null || acqControl.SettingsControl == null || acqControl.SettingsControl.SelectedSetup == null)
                return new List<BRARARIO.Hardware.PowerBoard.Devices.Motor>();

            usedSetup = acqControl.SettingsControl.SelectedSetup;
            List<BRARARIO.Hardware.PowerBoard.Devices.Motor> found = new List<BRARARIO.Hardware.PowerBoard.Devices.Motor>();
            // The typed foreach casts each returned element to MotorPolarizer.
            foreach (BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer o in Library.Global.Hardware.PowerBoards.GetMotorsByType(BRARARIO.Hardware.PowerBoard.Classes.MotorType.Polarizer))
            {
                found.Add((BRARARIO.Hardware.PowerBoard.Devices.Motor)o);
            }
            return found;
        }

        //-------------------------------------------------------------------

        private bool PolarizerOpen(object motor)
        {
            // An ArduinoHardware motor opens its parent hardware connection and returns that
            // result. A PowerBoard polarizer needs no open step and gives true. Null or any other
            // type gives false, which the start path reports as a controller error.
            if (motor != null)
            {
                if (motor is Motor)
                {
                    return ((ArduinoHardware)((PeldaRa.Hardware.ArduinoHardware.Motor)motor).parent).Open();
                }
                if (motor is BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer)
                {
                    return true;
                }
            }
            return false;
        }

        //-------------------------------------------------------------------

        private bool LinearstageOpen()
        {
            // Same scheme for the linked linear stage: ArduinoHardware opens its parent, a
            // PowerBoard MotorLinearStage gives true, and anything else gives false.
            if (MotorAnalyzerLin != null)
            {
                if (MotorAnalyzerLin is Motor)
                {
                    return ((ArduinoHardware)((PeldaRa.Hardware.ArduinoHardware.Motor)MotorAnalyzerLin).parent).Open();
                }
                if (MotorAnalyzerLin is BRARARIO.Hardware.PowerBoard.Devices.MotorLinearStage)
                {
                    return true;
                }
            }
            return false;
        }

        //-------------------------------------------------------------------

        private string GetPolarizerName(object motor)
        {
            // Used for the document metadata; gives "" for null or unknown types.
            if (motor != null)
            {
                if (motor is Motor)
                {
                    return ((Motor)motor).Name;
                }
                if (motor is BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer)
                {
                    return ((BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer)motor).Name;
                }
            }
            return "";
        }

        //-------------------------------------------------------------------

        private bool PolarizerHome(object motor)
        {
            // Returns the driver's success flag, or false for null and other types.
            if (motor != null)
            {
                if (motor is Motor)
                {
                    return ((Motor)motor).Home();
                }
                if (motor is BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer)
                {
                    return ((BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer)motor).Home(true);
                }
            }
            return false;
        }
        //-------------------------------------------------------------------

        private bool PolarizerDisable(object motor)
        {
            // ArduinoHardware motors are disabled; PowerBoard polarizers are powered off.
            if (motor != null)
            {
                if (motor is Motor)
                {
                    return ((Motor)motor).Disable();
                }
                if (motor is BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer)
                {
                    return ((BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer)motor).SetPowerOff();
                }
            }
            return false;
        }

        //-------------------------------------------------------------------

        private bool PolarizerSetPosition(object motor, double angle)
        {
            // Moves to the given angle in the units of the value controls. The false returned for
            // null or a failed move makes OnBeginAcquire cancel the step.
            if (motor != null)
            {
                if (motor is Motor)
                {
                    return ((Motor)motor).SetPolarizerPosition(angle);
                }
                if (motor is BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer)
                {
                    return ((BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer)motor).MoveToAngle(angle, true);
                }
            }
            return false;
        }

        //-------------------------------------------------------------------

        private bool LinearstageMoveToPosition(string positionName)
        {
            // Sends the stage to its "in" position: by the name "in" on ArduinoHardware motors and
            // "*in" on PowerBoard stages.
            if (MotorAnalyzerLin != null)
            {
                if (MotorAnalyzerLin is Motor)
                {
                    return ((Motor)MotorAnalyzerLin).MoveToPosition("in");
                }
                if (MotorAnalyzerLin is BRARARIO.Hardware.PowerBoard.Devices.MotorLinearStage)
                {
                    return ((BRARARIO.Hardware.PowerBoard.Devices.MotorLinearStage)MotorAnalyzerLin).MoveTo("*in", true);
                }
            }
            return false;
        }
        //-------------------------------------------------------------------

        public override string Identifier
        {
            // SetSettingsFromString compares this identifier before it accepts stored settings.
            get { return Global.Settings.Scanning.Identifier; }
        }

        //-------------------------------------------------------------------
        public override string GetSettingsString()
        {
            // Serializes Global.Settings.Scanning to an XML string; any failure gives "".
            try
            {
                XmlSerializer xs = new XmlSerializer(typeof(SettingsScanning));
                TextWriter tw = new StringWriter();
                xs.Serialize(tw, Global.Settings.Scanning);
                // Closing a StringWriter keeps its buffer, so ToString still returns the text.
                tw.Close();
                return tw.ToString();
            }
            catch
            {
                return "";
            }
        }

        //-------------------------------------------------------------------
        public override bool SetSettingsFromString(string settings)
        {
            // Null or empty input means there is nothing to restore, and it counts as success.
            if (string.IsNullOrEmpty(settings))
                return true;
            try
            {
                XmlSerializer xd = new XmlSerializer(typeof(SettingsScanning));
                TextReader tw = new StringReader(settings);
                SettingsScanning temp=(SettingsScanning)xd.Deserialize(tw);
                tw.Close();
                // Stored settings are applied only when the identifiers match; a mismatch is
                // ignored but still returns true. False comes only from a failed deserialization.
                if (Global.Settings.Scanning.Identifier == temp.Identifier)
                {
                    Global.Settings.Scanning=temp;
                    UpdateControls();
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

		//-------------------------------------------------------------------

		private void UserControl_Loaded(object sender, RoutedEventArgs e)
		{
			// Settings are loaded before UpdateControls reads them.
			Global.LoadSettings();
			UpdateControls();
			if (acqControl != null && acqControl.SettingsControl != null)
			{
				acqControl.SettingsControl.SetupChanged += new SetupChangedEventHandler(SettingsControl_SetupChanged);
				// Cleared here and set back to true in UserControl_Unloaded.
				acqControl.CanClose = false;
			}
            //find polarizer
            InitControls();
        }

        //-------------------------------------------------------------------

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {
            if (acqControl != null)
            {
               // Unsubscribing with a new delegate instance works because delegates compare equal
               // by target and method.
               acqControl.SettingsControl.SetupChanged -= new SetupChangedEventHandler(SettingsControl_SetupChanged);
               acqControl.CanClose = true;
            }
            // The filename is saved on unload so the next load can restore it.
            Global.Settings.XII.Filename = ctrlFileSelection.Filename;
            Global.SaveSettings();
        }

        //-------------------------------------------------------------------

        void SettingsControl_SetupChanged(SetupChangedEventArgs e)
        {
            // Switches to the new setup and rebuilds the motor lists. It loads that setup's stored
            // angles, and when none exist the controls keep their old values.
            usedSetup = e.SelectedSetup;
            InitControls();
            XIIDefinition def = GetDefinition();
            if (def != null)
            {
                ctrlPolarizerValue.Value = def.PolarizerValue;
                ctrlAnalyzerCrossedValue.Value = def.AnalyzerValueCrossed;
                ctrlAnalyzerParallelValue.Value = def.AnalyzerValueParallel;
            }
        }

        //-------------------------------------------------------------------

        private void btnExperiment_Click(object sender, RoutedEventArgs e)
        {
            // The start and stop buttons share this handler; their Tag string picks the branch.
            Control ctrl = sender as Control;
            if (ctrl != null && ctrl.Tag != null)
            {
                //first check whether acquisition control and selected detector exist
                if (acqControl == null || acqControl.SelectedDetector == null)
                    return;
                
                string tag=(string)ctrl.Tag;
                switch (tag)
                {
                    case "start":
                        //save settings
                        Global.Settings.XII.Filename=ctrlFileSelection.Filename;
                        // Snapshot of the user's values for the whole run.
                        polarizerValue=ctrlPolarizerValue.Value;
                        analyzerCrossedValue=ctrlAnalyzerCrossedValue.Value;
                        analyzerParallelValue=ctrlAnalyzerParallelValue.Value;
                        useBackgroundSubtraction = ctrlUseBackgroundSubtraction.IsChecked.Value;

                        //set up position info
                        posArray = new List<double>();
                        // Frame 0 is crossed and frame 1 is parallel. For example, crossed 90 and
                        // parallel 0 give [90, 0].
                        posArray.Add(analyzerCrossedValue);
                        posArray.Add(analyzerParallelValue);

                        //save settings
                        acqControl.SelectedDetector.SaveSettings();


						//check polarizer
						if (MotorPolarizer != null)
						{
							// Both motors are checked before anything moves or any event is
							// hooked. Each failure posts a message and aborts.
							if (!PolarizerOpen(MotorPolarizer))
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
						//check analyzer
						if (MotorAnalyzer != null)
						{
							if (!PolarizerOpen(MotorAnalyzer))
							{
								Application.UserInterface.AddMessage(System.Drawing.SystemIcons.Error, "Analyzer error.", "An error occured in opening the controller!", "Polarisation");
								return;
							}
							// When the linked stage cannot be opened, the run continues without
							// moving it.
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

                        //check file
                        if (string.IsNullOrEmpty(Global.Settings.XII.Filename))
                        {
                            // A missing filename aborts the run; an existing file needs the user's
                            // consent to overwrite.
                            System.Windows.MessageBox.Show("Select a filename for acquisition data before starting!", "Error", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Hand);
                            return;
                        }
                        if (System.IO.File.Exists(Global.Settings.XII.Filename))
                        {
                            if (System.Windows.MessageBox.Show("The file '" + Global.Settings.XII.Filename + "' exists. Should it be overwritten?", "Overwrite file?", System.Windows.MessageBoxButton.YesNo, System.Windows.MessageBoxImage.Exclamation) == MessageBoxResult.No)
                                return;
                        }

						// steps equals the number of analyzer positions, 2, and becomes the
						// accumulation count below.
						statusProgressBar.Value=0;
                        int steps = posArray.Count;

                        // Clears the previous ratio preview.
                        docControl.Documents.Clear();
                        docControl.Document = null;
                        docControl.Update(false);
                        // Removing before adding keeps repeated starts from attaching each handler
                        // twice; removing a handler that is not attached has no effect.
                        acqControl.OnBeginAcquire -= new AcquireBeginEventHandler(SelectedCamera_OnBeginAcquire);
                        acqControl.OnEndAcquire -= new AcquireEndEventHandler(SelectedDetector_OnEndAcquire);
                        acqControl.OnExitAcquire -= new DefaultEventHandler(SelectedCamera_OnExitAcquire);
                        acqControl.OnBeginAcquire += new AcquireBeginEventHandler(SelectedCamera_OnBeginAcquire);
                        acqControl.OnEndAcquire += new AcquireEndEventHandler(SelectedDetector_OnEndAcquire);
                        acqControl.OnExitAcquire += new DefaultEventHandler(SelectedCamera_OnExitAcquire);
                        // The polarizer is homed and then parked at its fixed angle. The analyzer
                        // is only homed here; its first move happens in OnBeginAcquire.
                        PolarizerHome(MotorPolarizer);
                        PolarizerHome(MotorPolarizer);
                        PolarizerSetPosition(MotorPolarizer, polarizerValue);
                        PolarizerHome(MotorAnalyzer);
                        // posCnt must be 0 so the first begin event uses posArray[0], the crossed
                        // angle.
                        posCnt = 0;
                        doLoop = true;
                        // Only when the start call succeeds are the accumulations set, the
                        // settings panel locked, the thread started and the buttons swapped.
                        if (acqControl.AcquireStartRunFocus(true, true, false))
                        {
                            //set accumulation
                            acqControl.SelectedDetector.SetParameterValue(eParameters.ExposureNoOfAccumulations, steps, true);
                            //set use all frames
                            acqControl.SelectedDetector.SetParameterValue(eParameters.ADVANCED_TVB_ALL_FRAMES, true, true);
                            //disable settings
                            acqControl.SettingsControl.IsEnabled=false;
                            //start
                            acqControl.StartThread();
                            
                            btnStartExperiment.IsEnabled = false;
                            btnStopExperiment.IsEnabled = true;
                        }
                        else
                        {
                            // On a failed start the handlers are removed again and the buttons
                            // stay unchanged.
                            acqControl.OnBeginAcquire -= new AcquireBeginEventHandler(SelectedCamera_OnBeginAcquire);
                            acqControl.OnEndAcquire -= new AcquireEndEventHandler(SelectedDetector_OnEndAcquire);
                            acqControl.OnExitAcquire -= new DefaultEventHandler(SelectedCamera_OnExitAcquire);
                        }
                        break;

                    case "stop":
                        // The buttons and handlers are restored in SelectedCamera_OnExitAcquire,
                        // not here.
                        doLoop = false;
                        acqControl.AcquireStop();
                        acqControl.SettingsControl.IsEnabled = true;
                        break;
                }
            }
        }

        //-------------------------------------------------------------------

        private void SelectedCamera_OnBeginAcquire(AcquireBeginEventArgs e)
        {
            // Runs before each acquisition step and moves the analyzer to posArray[posCnt]. With
            // no analyzer, or when the move fails, e.Cancel stops the step.
            if (MotorAnalyzer == null)
            {
                e.Cancel = true;
            }
            else
            {
                if (!PolarizerSetPosition(MotorAnalyzer, posArray[posCnt]))
                    e.Cancel = true;
                if (!e.Cancel)
                {
                    System.Windows.Application.Current.Dispatcher.Invoke(() =>
                    {
                    });
                }
            }
        }

        //-------------------------------------------------------------------

        private void SelectedDetector_OnEndAcquire(AcquireEventArgs e)
        {
            //set Frame Parameter
            PeldaRa.Document.Document doc = acqControl.Document;
            // On the first end event every frame is labelled with its analyzer angle. This needs
            // the document to already hold posArray.Count frames.
            if (posCnt == 0)
            {
                for (int i=0;i<posArray.Count;i++)
                {
                    doc.Frames[i].Type = FrameType.Angle;
                    doc.Frames[i].ValueAngle = posArray[i];
                }
            }
            // When posCnt reaches 2, both positions are done: e.Cancel ends the run, and both
            // motors are homed and disabled.
            posCnt++;
            //last one?
            if (posCnt >= 2)
            {
                e.Cancel = true;
                if (MotorPolarizer != null)
                {
                    PolarizerHome(MotorPolarizer);
                    PolarizerDisable(MotorPolarizer);
                }
                if (MotorAnalyzer != null)
                {
                    PolarizerHome(MotorAnalyzer);
                    PolarizerDisable(MotorAnalyzer);
                }
            }
            Dispatcher.BeginInvoke(new Hardware.Spectrometer.VoidDelegate(delegate
            {
            }), DispatcherPriority.Background);
        }

        //-------------------------------------------------------------------

        void SelectedCamera_OnExitAcquire()
        {
            // All work is queued onto the control's dispatcher, so the button and document updates
            // run on the UI thread.
            Dispatcher.BeginInvoke(new VoidDelegate(() =>
            {
                btnStartExperiment.IsEnabled = true;
                btnStopExperiment.IsEnabled = false;
                btnFileSave.IsEnabled = true;
                // The handlers are removed so later acquisitions started elsewhere in the host do
                // not reach this plug-in.
                acqControl.OnBeginAcquire -= new AcquireBeginEventHandler(SelectedCamera_OnBeginAcquire);
                acqControl.OnEndAcquire -= new AcquireEndEventHandler(SelectedDetector_OnEndAcquire);
                acqControl.OnExitAcquire -= new DefaultEventHandler(SelectedCamera_OnExitAcquire);
                acqControl.SettingsControl.IsEnabled = true;
                if (acqControl != null && acqControl.Document != null)
                {
                    // Background subtraction is applied to every frame only when it was chosen at
                    // start.
                    if (useBackgroundSubtraction)
                    {
                        foreach (PeldaRa.Document.Frame frame in acqControl.Document.Frames)
                        {
                            frame.SubtractBackground(50, false, false);
                        }
                        docControl.Update(false);


                    }
                    // The z axis maps frame 1 to the crossed angle and frame zDim to the parallel
                    // angle, and the value array is derived from these two points. With two frames
                    // and angles 90 and 0, frame 1 reads 90 and frame 2 reads 0.
                    acqControl.Document.zCalibration.DisplayUnit=PeldaRa.Library.Math.Unit.None;
                    acqControl.Document.zCalibration.InterpolationPointArray = new List<Point>();
                    acqControl.Document.zCalibration.InterpolationPointArray.Add(new Point(1, analyzerCrossedValue));
                    acqControl.Document.zCalibration.InterpolationPointArray.Add(new Point(acqControl.Document.zDim, analyzerParallelValue));
                    acqControl.Document.zCalibration.ValueArray = acqControl.Document.zCalibration.GetLinearArray(true);
                    acqControl.Document.zCalibration.Label = "Angle in °";
                    // Adds an "Experiment" group with motor names and angles at one decimal; 45
                    // becomes "45.0".
                    PeldaRa.Document.Serializable.Group custominfo = acqControl.Document.Info.AddGroup("Experiment");
                    if (custominfo != null)
                    {
                        custominfo.AddItem("Mode:", "Polarization-Scan", true);
                        custominfo.AddItem("Polarizer", GetPolarizerName(MotorPolarizer), true);
                        custominfo.AddItem("Position", polarizerValue.ToString("#0.0"), true);
                        custominfo.AddItem("Analyzer", GetPolarizerName(MotorAnalyzer), true);
                        custominfo.AddItem("Position Crossed", analyzerCrossedValue.ToString("#0.0"), true);
                        custominfo.AddItem("Position Parallel", analyzerParallelValue.ToString("#0.0"), true);
                    }
                    //save
                    if (acqControl.Document.WriteBinaryFile(Global.Settings.XII.Filename))
                    {
                        Application.Document.OpenFile(Global.Settings.XII.Filename, true, true);
                    }
                    //do calculation
                    PeldaRa.Document.Document temp = acqControl.Document.Clone();
                    temp.FirstFrame.DivideFrame(temp.Frames[1], double.NaN);
                    temp.Frames.RemoveAt(1);
                    string filename = Library.Tools.File.GetFilenameWithoutExtension(Global.Settings.XII.Filename, true);
                    filename += "_ratio.tvb";
                    temp.WriteBinaryFile(filename);
                    docControl.Document = temp;
                }
            }));
        }

        //-------------------------------------------------------------------

        private void btnFile_Click(object sender, RoutedEventArgs e)
        {
            // Only the save button is handled; it offers save-as for the preview, which holds the
            // ratio document, when that has data.
            if (sender == btnFileSave)
            {
                if (docControl.Document != null && docControl.Document.HasData)
                {
                    Application.Document.SaveFileAs(docControl.Document, true);
                }
            }
        }

        //-------------------------------------------------------------------

        private void CtrlPolarizerSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Skips events with nothing added, such as those raised while items are cleared. The
            // index is stored before the Tag is read, which is what InitControls later restores.
            if (e.AddedItems.Count == 0)
                return;
            Global.Settings.ScanningPolAna.SelectedPolarizerIndex = ctrlPolarizerSelection.SelectedIndex;
            ComboBoxItem item = e.AddedItems[0] as ComboBoxItem;
            if (item != null)
            {
                MotorPolarizer = item.Tag;
            }
        }
        //-------------------------------------------------------------------

        private void CtrAnalyzerSelection_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
                return;
            // Besides storing the analyzer, this resolves its linked linear stage through
            // ConnectedMotorID: from the ArduinoHardware registry or, for PowerBoard polarizers,
            // by complete ID. The link is cleared when there is no ID and left unchanged for other
            // Tag types.
            Global.Settings.ScanningPolAna.SelectedAnalyzerIndex = ctrAnalyzerSelection.SelectedIndex;
            ComboBoxItem item = e.AddedItems[0] as ComboBoxItem;
            if (item != null)
            {
                MotorAnalyzer = item.Tag;
                if(item.Tag is PeldaRa.Hardware.ArduinoHardware.Motor)
                {
                    PeldaRa.Hardware.ArduinoHardware.Motor motor = item.Tag as PeldaRa.Hardware.ArduinoHardware.Motor;
                    if (!string.IsNullOrEmpty(motor.ConnectedMotorID))
                    {
                        MotorAnalyzerLin = ArduinoHardware.GetMotorByHardwareID(motor.ConnectedMotorID);
                    }
                    else
                        MotorAnalyzerLin = null;
                }
                else if(item.Tag is BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer)
                {
                    BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer motor=item.Tag as BRARARIO.Hardware.PowerBoard.Devices.MotorPolarizer;
                    if (!string.IsNullOrEmpty(motor.Settings.ConnectedMotorID))
                    {
                        MotorAnalyzerLin = Library.Global.Hardware.PowerBoards.GetMotorByCompleteID(motor.Settings.ConnectedMotorID);
                    }
                    else
                        MotorAnalyzerLin = null;

                }

            }
        }

        //-------------------------------------------------------------------

        private void btnSaveValues_Click(object sender, RoutedEventArgs e)
        {
            // Updates the stored definition for the current setup, or creates one when none
            // exists, then saves the settings. Without a selected setup nothing is stored.
            XIIDefinition def = GetDefinition();
            if (def != null)
            {
                def.PolarizerValue = ctrlPolarizerValue.Value;
                def.AnalyzerValueCrossed = ctrlAnalyzerCrossedValue.Value;
                def.AnalyzerValueParallel = ctrlAnalyzerParallelValue.Value;
                Global.SaveSettings();
            }
            else
            {
                XIIDefinition xiidef=CreateNewXIIDefinitionFromCurrentSetup();
                if (xiidef != null)
                {
                    xiidef.PolarizerValue = ctrlPolarizerValue.Value;
                    xiidef.AnalyzerValueCrossed = ctrlAnalyzerCrossedValue.Value;
                    xiidef.AnalyzerValueParallel = ctrlAnalyzerParallelValue.Value;
                    Global.SaveSettings();

                }
            }

        }
    }
}
