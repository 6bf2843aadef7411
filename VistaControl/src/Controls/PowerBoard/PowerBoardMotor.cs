/*
 * Shows and drives one power-board device in a WPF user control: either a motor of one of several
 * kinds or a laser-safety shutter. Init receives the device object and, for a motor, opens the
 * motor's parent device. It shows the one panel for that motor type, fills its lists and editors
 * from the motor's settings and current position, and keeps a typed reference in one of the device
 * fields. Button clicks and editor changes then send move, home, stop and save commands through
 * that reference, disable the inputs through SetButtonsState, and start a 200 ms timer that polls
 * the moving motor until it reports idle. When the control loads, it checks the board's lock ID
 * and disables itself if the lock belongs to another computer.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Windows.Threading;
using PeldaRa.Library;
using PeldaRa.Library.Tools;
using PeldaRa.Hardware.Setup;
using PeldaRa.Hardware.LightSource;
using PeldaRa.Windows;
using BRARARIO.Hardware.PowerBoard;
using BRARARIO.Hardware.PowerBoard.Classes;
using BRARARIO.Hardware.PowerBoard.Devices;
using PeldaRa.Controls.General.Editors;


namespace PeldaRa.Controls.PowerBoard
{
    public partial class PowerBoardMotor : UserControl
    {
        /// <summary>
        /// Owning window. SetButtonsState passes every enable or disable on to it, so it has to be
        /// assigned before any move or home starts.
        /// </summary>
        internal WindowPowerBoardMotorCollection parentWindow = null;
        /// <summary>
        /// Polls the motor held in _motorForUpdate while a move or home runs. Its interval and Tick
        /// handler are set in the Loaded handler.
        /// </summary>
        DispatcherTimer timerMove = new DispatcherTimer();
        /// <summary>
        /// Active setup, looked up by name on load. The save button fetches it again before
        /// writing, so here it only decides whether the save panel stays visible.
        /// </summary>
        private Setup selectedSetup;
        /// <summary>
        /// Motor passed to Init; it stays null when the control shows the laser-safety shutter
        /// instead.
        /// </summary>
        internal Motor _motor = null;
        /// <summary>
        /// Motor the timer polls. StartMoveTimer replaces it, so only the most recently started
        /// move is tracked.
        /// </summary>
        private Motor _motorForUpdate = null;
        /// <summary>
        /// Typed views of _motor. Init sets at most one of them, matching the motor type, and the
        /// handlers test them in a fixed order to decide which device a button acts on.
        /// </summary>
        private MotorFilterwheel _filterwheel;
        private MotorRotaryStage _rotarystage;
        private MotorLinearStage _linearstage;
        private MotorPolarizer _polarizer;
        private BRARARIO.Hardware.PowerBoard.Devices.MotorAlignment _alignmentX;
        private MotorND_Linear _ndlinear1;
        /// <summary>
        /// Set by Init for the shutter view; the Loaded handler also checks its lock.
        /// </summary>
        internal DeviceLaserSafety _laserSafety;

        public PowerBoardMotor()
        {
            InitializeComponent();

            // Each direct child of stackMain is cast to GroupBox and hidden, and Init then makes
            // the single panel for the device visible. A child of any other type would make this
            // loop throw.
            foreach (GroupBox child in stackMain.Children)
                child.Visibility = Visibility.Collapsed;

            Loaded += new RoutedEventHandler(WindowPowerBoardMotor_Loaded);
            Unloaded += new RoutedEventHandler(WindowPowerBoardMotor_Unloaded);
        }

        private void WindowPowerBoardMotor_Loaded(object sender, RoutedEventArgs e)
        {
            // The handler removes itself, so the lock check and timer wiring run once even if the
            // control is loaded again. Without this, the Tick handler would be attached a second
            // time.
            Loaded -= new RoutedEventHandler(WindowPowerBoardMotor_Loaded);

            // Without an active setup there is nothing to save to, so the save panel is hidden.
            selectedSetup = Setup.ByName(Global.application.ApplicationSettings.Settings.General.ActiveSetup);
            if (selectedSetup == null)
                stackSaveToSetup.Visibility = Visibility.Collapsed;
            
            timerMove.Tick += new EventHandler(TimerMove_Tick);
            timerMove.Interval = new TimeSpan(0, 0, 0, 0, 200);

            // Lock check for a motor, run only on boards with the lock feature. A lock ID other
            // than 0 that differs from the board's own LockByte shows a message and disables the
            // whole control.
            if (_motor != null)
            {
                if (_motor.ParentDevice.parentBoard.IsLockFeatureAvailable)
                {
                    int lockID = _motor.GetLockID();
                    if ((lockID != 0) && (lockID != _motor.ParentDevice.parentBoard.LockByte))
                    {
                        MessageBox.Show("Motor is locked from other computer!");
                        IsEnabled = false;
                    }
                }
            }
            // The shutter check also ignores a lock ID of -1, and it needs a parent board because
            // LockByte is read from it.
            if (_laserSafety != null && _laserSafety.parentBoard != null)
            {
                if (_laserSafety.parentBoard.IsLockFeatureAvailable)
                {
                    int lockID = _laserSafety.GetLockID();
                    if ((lockID != -1) && (lockID != 0) && (lockID != _laserSafety.parentBoard.LockByte))
                    {
                        MessageBox.Show("System-Shutter is locked from other computer!");
                        IsEnabled = false;
                    }
                }
            }

        }

        /// <summary>
        /// Stops polling when the control leaves the tree and reads the position once more.
        /// </summary>
        private void WindowPowerBoardMotor_Unloaded(object sender, RoutedEventArgs e)
        {
            StopMoveTimer();
        }

        /// <summary>
        /// Returns false only when the shutter is locked by another computer or the object is
        /// neither a Motor nor a DeviceLaserSafety. Every motor returns true, including a type this
        /// control has no panel for, which leaves all panels hidden.
        /// </summary>
        public bool Init(object obj)
        {
            if (obj is Motor)
            {
                _motor = (Motor)obj;
                if (_motor == null)
                {
                    MessageBox.Show("No Motor object");
                    IsEnabled = false;
                }

                // The parent device is opened with its own ID before the reads below, which query
                // the hardware for positions and values.
                _motor.ParentDevice.Open(_motor.ParentDevice.ID);

                // The Move button is hidden by default. It is shown only for the filterwheel and
                // the segmented ND type, whose targets come from a combo box rather than from an
                // editor that moves on change.
                btnMove.Visibility = Visibility.Collapsed;
                switch (_motor.Parameters.GetMotorType())
                {
                    case MotorType.ND_Filterwheel:
                        stackFilterwheel.Visibility = Visibility.Visible;
                        btnMove.Visibility = Visibility.Visible;

                        _filterwheel = _motor as MotorFilterwheel;
                        // The combinations are computed before they are read. Each combo item
                        // keeps its combination in Tag, so the Move handler can read its Value.
                        _filterwheel.Settings.CalcPossibleCombinations();

                        foreach (var item in _filterwheel.Settings.PossibleCombinations)
                        {
                            ctrlFilterwheelPos.Items.Add(new ComboBoxItem() { Content = item.Name, Tag = item });
                        }

                        // With no readable ND value the first combination is preselected;
                        // otherwise the combination nearest to the current value is chosen.
                        double? value = _filterwheel.GetCurrentNDvalue();
                        if (!value.HasValue)
                            ctrlFilterwheelPos.SelectedIndex = 0;
                        else
                            ctrlFilterwheelPos.SelectedIndex = _filterwheel.Settings.GetNearestIndexByNDvalue((double)value);

                        break;

                    case MotorType.Linearstage:
                        stackLinearstage.Visibility = Visibility.Visible;
                        _linearstage = _motor as MotorLinearStage;

                        ctrlLinearstageName.Text = _linearstage.Name;
                        // A limit of -1 means no range is applied, and both limits must be set for
                        // either to be used. Each limit is converted to int before it goes to the
                        // editor.
                        if (_linearstage.Parameters.MinValue != -1 && _linearstage.Parameters.MaxValue != -1)
                        {
                            String tooltiptext = "";
                            ctrlLinearstageValue.MinValue = (double)(int)_linearstage.Parameters.MinValue;
                            ctrlLinearstageValue.MaxValue = (double)(int)_linearstage.Parameters.MaxValue;
                            tooltiptext = "Possible Range: " + _linearstage.Parameters.MinValue.ToString() + " - " + _linearstage.Parameters.MaxValue.ToString();
                            ctrlLinearstageValue.ToolTip = tooltiptext;
                        }


                        // Preset names and Settings.Positions share indexes, and the combo's index
                        // is used later to read and write Positions.
                        for (int i = 0; i < _linearstage.Settings.Names.Count; i++)
                        {
                            ctrlLinearstagePos.Items.Add(_linearstage.Settings.Names[i]);
                        }

                        // The preset combo gets a selection only when a stored position equals the
                        // read position exactly; otherwise it has none.
                        double? posLinear = _linearstage.GetPosition();
                        if (posLinear != null)
                        {
                            ctrlLinearstageValue.Value = (double)posLinear;
                            for (int i = 0; i < _linearstage.Settings.Positions.Count; i++)
                            {
                                if (_linearstage.Settings.Positions[i] == posLinear)
                                {
                                    ctrlLinearstagePos.SelectedIndex = i;
                                    break;
                                }
                            }
                        }
                        break;

                    // Same steps as the linear stage, but the editor gets no range limits.
                    case MotorType.Rotarystage:
                        stackRotarystage.Visibility = Visibility.Visible;
                        _rotarystage = _motor as MotorRotaryStage;

                        ctrlRotarystageName.Text = _rotarystage.Name;
                        for (int i = 0; i < _rotarystage.Settings.Names.Count; i++)
                        {
                            ctrlRotarystagePos.Items.Add(_rotarystage.Settings.Names[i]);
                        }

                        double? posRotary = _rotarystage.GetPosition();
                        if (posRotary != null)
                        {
                            ctrlRotarystageValue.Value = (double)posRotary;
                            for (int i = 0; i < _rotarystage.Settings.Positions.Count; i++)
                            {
                                if (_rotarystage.Settings.Positions[i] == posRotary)
                                {
                                    ctrlRotarystagePos.SelectedIndex = i;
                                    break;
                                }
                            }
                        }
                        break;

                    case MotorType.Polarizer:
                        stackPolarizer.Visibility = Visibility.Visible;

                        _polarizer = _motor as MotorPolarizer;
                        ctrlPolarizerName.Text = _polarizer.Name;
                        // The polarizer shows its current angle directly and has no presets.
                        ctrlPolarizerPos.Value = _polarizer.GetCurrentAngle();
                        break;

                    case MotorType.AlignX:
                        stackAlignment.Visibility = Visibility.Visible;

                        _alignmentX = _motor as BRARARIO.Hardware.PowerBoard.Devices.MotorAlignment;
                        ctrlAlignmentName.Text = _alignmentX.Name;

                        // The two motors behind the alignment are fetched for their own limits;
                        // the null test below decides whether those limits are used.
                        BRARARIO.Hardware.PowerBoard.Devices.MotorAlignment motor1 = null;
                        BRARARIO.Hardware.PowerBoard.Devices.MotorAlignment motor2 = null;
                        _alignmentX.GetBothMotors(ref motor1, ref motor2);

                        long pos1 = 0;
                        long pos2 = 0;
                        // The alignment panel is left unfilled if the positions can't be read.
                        if (_alignmentX.GetPositions(ref pos1, ref pos2))
                        {
                            // Position 1 first takes the alignment's own limits. If both motors
                            // exist and motor1 has both limits set, those overwrite them below.
                            // Position 2 only ever gets motor2's limits.
                            if (_alignmentX.Parameters.MinValue != -1)
                                ctrlAlignmentPos1.MinValue = (int)_alignmentX.Parameters.MinValue;
                            if (_alignmentX.Parameters.MaxValue != -1)
                                ctrlAlignmentPos1.MaxValue = (int)_alignmentX.Parameters.MaxValue;

                            if (motor1 != null && motor2 != null)
                            {
                                if (motor1.Parameters.MinValue != -1 && motor1.Parameters.MaxValue != -1)
                                {
                                    String tooltiptext = "";
                                    ctrlAlignmentPos1.MinValue = (int)motor1.Parameters.MinValue;
                                    ctrlAlignmentPos1.MaxValue = (int)motor1.Parameters.MaxValue;
                                    tooltiptext = "Possible Range: " + motor1.Parameters.MinValue.ToString() + " - " + motor1.Parameters.MaxValue.ToString();
                                    ctrlAlignmentPos1.ToolTip = tooltiptext;
                                }
                                if (motor2.Parameters.MinValue != -1 && motor2.Parameters.MaxValue != -1)
                                {
                                    String tooltiptext = "";
                                    ctrlAlignmentPos2.MinValue = (int)motor2.Parameters.MinValue;
                                    ctrlAlignmentPos2.MaxValue = (int)motor2.Parameters.MaxValue;
                                    tooltiptext = "Possible Range: " + motor2.Parameters.MinValue.ToString() + " - " + motor2.Parameters.MaxValue.ToString();
                                    ctrlAlignmentPos2.ToolTip = tooltiptext;
                                }
                            }

                            // Positions are read as long and narrowed to int for the integer
                            // editors.
                            ctrlAlignmentPos1.Value = (int)pos1;
                            ctrlAlignmentPos2.Value = (int)pos2;
                        }

                        break;

                    case MotorType.ND_Linear1:

                        // The ND linear device shows one of two sub-panels depending on its
                        // configured type, so both are hidden first.
                        _ndlinear1 = _motor as MotorND_Linear;
                        
                        stackND_Linear.Visibility = Visibility.Visible;
                        stackND_TypeLinear.Visibility = Visibility.Collapsed;
                        stackND_TypeSegments.Visibility = Visibility.Collapsed;

                        switch(_ndlinear1.Settings.Type)
                        {
                            case MotorND_LinearType.Linear:
                                stackND_TypeLinear.Visibility = Visibility.Visible;
                                
                                // The Linear type edits the ND value directly in a number editor.
                                ctrlNdLinearValue.Value = _ndlinear1.GetCurrentNDvalue();
                                break;

                            case MotorND_LinearType.Segments:
                                btnMove.Visibility = Visibility.Visible;
                                stackND_TypeSegments.Visibility = Visibility.Visible;

                                // The Segments type works like the filterwheel: fixed combinations
                                // are picked in a combo box and sent with the Move button.
                                _ndlinear1.Settings.CalcPossibleCombinations();

                                foreach (var item in _ndlinear1.Settings.SegmentsPossibleCombinations)
                                {
                                    ctrlNdLinearPos.Items.Add(new ComboBoxItem() { Content = item.Name, Tag = item });
                                }

                                double? ndvalue = _ndlinear1.GetCurrentNDvalue();
                                if (!ndvalue.HasValue)
                                    ctrlNdLinearPos.SelectedIndex = 0;
                                else
                                    ctrlNdLinearPos.SelectedIndex = _ndlinear1.Settings.GetNearestIndexByNDvalue((double)ndvalue);

                                break;
                        }

                        // Berechnung der Leistung am Sample
                        UpdateLaserPower();

                        break;

                    default:
                        // Unknown motor types leave every panel hidden but still count as
                        // initialized.
                        return true;
                }
            }
            else
            {
                if (obj is DeviceLaserSafety)
                {
                    _laserSafety = (DeviceLaserSafety)obj;
                    if (_laserSafety == null)
                    {
                        MessageBox.Show("No lasersafety device");
                        return false;
                    }

                    // Unlike the motor case, a locked shutter makes Init return false instead of
                    // disabling the control.
                    if (_laserSafety.IsLockFeatureAvailable)
                    {
                        int lockID = _laserSafety.GetLockID();
                        if ((lockID != -1) && (lockID != 0) && (lockID != _laserSafety.parentBoard.LockByte))
                        {
                            MessageBox.Show("Device is locked from other computer!");
                            return false;
                        }
                    }

                    stackSystemShutter.Visibility = Visibility.Visible;
                    // The shutter view hides stackBottom, which the motor views keep visible.
                    stackBottom.Visibility = Visibility.Collapsed;
                }
                else return false;
            }
            return true;
        }

        /// <summary>
        /// Refreshes the editor of the first device field that is set, in the same order the
        /// handlers use. The filterwheel returns without reading, because its combo shows a chosen
        /// combination rather than a live position. A position read that returns null leaves the
        /// editor unchanged.
        /// </summary>
        private void UpdatePosition()
        {
            if (_alignmentX != null)
            {
                long pos1 = 0;
                long pos2 = 0;

                if (_alignmentX.GetPositions(ref pos1, ref pos2))
                {
                    ctrlAlignmentPos1.Value = (int)pos1;
                    ctrlAlignmentPos2.Value = (int)pos2;
                }
            }
            else if (_filterwheel != null)
            {
                return;
            }
            else if (_linearstage != null)
            {
                double? position = _linearstage.GetPosition();
                if (position != null)
                {
                    ctrlLinearstageValue.Value = (double)position;
                }
            }
            else if (_ndlinear1 != null)
            {
                ctrlNdLinearValue.Value = _ndlinear1.GetCurrentNDvalue();
            }
            else if (_polarizer != null)
            {
                ctrlPolarizerPos.Value = _polarizer.GetCurrentAngle();
            }
            else if (_rotarystage != null)
            {
                double? position = _rotarystage.GetPosition();
                if (position != null)
                {
                    ctrlRotarystageValue.Value = (double)position;
                }
            }
        }

        /// <summary>
        /// Shows transmission and resulting power for the ND linear device only. Transmission is
        /// 10^(-ND) in percent: ND 2 gives 10^-2 * 100 = 1, shown as 'Transmission: 1.00000%'. The
        /// power uses the light source's entry for the microscope's active objective, or entry 0
        /// when the setup has no microscope. With 10 in that entry and ND 2, the text becomes
        /// 'Laser-Power: 0.100mW'. Any exception, such as an objective index outside LaserPower, is
        /// caught and the texts keep their old values.
        /// </summary>
        private void UpdateLaserPower()
        {
            try
            {
                if(_ndlinear1 != null)
                {
                    double ndValue = _ndlinear1.GetCurrentNDvalue();
                    double transmission = Math.Pow(10.0, ndValue * -1) * 100;
                    totalTransmission.Text = "Transmission: " + transmission.ToString("#0.00000") + "%";

                    // The setup is looked up again on each call, so a change of active setup is
                    // picked up.
                    Setup setup = Setup.ByName(Global.application.ApplicationSettings.Settings.General.ActiveSetup);
                    if (setup != null)
                    {
                        LightSource lightsource = LightSource.ByName(setup.LightSource);
                        PeldaRa.Hardware.Microscope.Microscope microscope = setup.GetUsedMicroscope();
                        if (microscope != null && lightsource != null)
                        {
                            double lpower = lightsource.LaserPower[microscope.ActiveObjectiveIndex];
                            // Replace swaps the only '0' in the template for the formatted power.
                            laserPower.Text = "Laser-Power: 0mW".Replace("0", (lpower * transmission / 100).ToString("#0.000"));
                        }
                        else if (microscope == null && lightsource != null)
                        {
                            double lpower = lightsource.LaserPower[0];
                            laserPower.Text = "Laser-Power: 0mW".Replace("0", (lpower * transmission / 100).ToString("#0.000"));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                
            }

            
        }

        /// <summary>
        /// Enables or disables every motor input together and tells the parent window. It is called
        /// with false when a move starts and with true when the move ends or is stopped.
        /// </summary>
        private void SetButtonsState(bool state)
        {
            btnHome.IsEnabled = state;
            btnMove.IsEnabled = state;
            btnSaveToSetup.IsEnabled = state;
            ctrlAlignmentPos1.IsEnabled = state;
            ctrlAlignmentPos2.IsEnabled = state;
            ctrlLinearstageValue.IsEnabled = state;
            ctrlNdLinearValue.IsEnabled = state;
            ctrlPolarizerPos.IsEnabled = state;
            ctrlRotarystageValue.IsEnabled = state;
            parentWindow.SetState(this, state);
        }

        private void OnButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Returns at once in the shutter view, where _motor is null.
                if (_motor == null) return;

                if (sender == btnMove)
                {
                    if (_filterwheel != null)
                    {
                        // With no combo selection, the Tag access throws and the catch below
                        // discards the exception, so nothing moves.
                        MotorFilterwheelCombination motorfwc = ((ComboBoxItem)ctrlFilterwheelPos.SelectedItem).Tag as MotorFilterwheelCombination;
                        if (motorfwc != null)
                            _filterwheel.MoveToTotalNDvalue(motorfwc.Value, false);
                    }
                    else if (_ndlinear1 != null)
                    {
                        MotorFilterwheelCombination motorfc = ((ComboBoxItem)ctrlNdLinearPos.SelectedItem).Tag as MotorFilterwheelCombination;
                        if (motorfc != null)
                        {
                            _ndlinear1.MoveToTotalNDvalue(motorfc.Value, false);
                            UpdateLaserPower();
                        }
                    }
                }
                else if (sender == btnHome)
                {
                    // Home goes to the first device field that is set. The alignment and ND linear
                    // devices home through HomeComplete and are not polled. The others start the
                    // timer before Home, so the inputs come back once the motor reports idle.
                    if (_alignmentX != null)
                    {
                        _alignmentX.HomeComplete(false);
                        ctrlAlignmentPos1.Value = 0;
                        ctrlAlignmentPos2.Value = 0;
                    }
                    else if (_filterwheel != null)
                    {
                        StartMoveTimer(_filterwheel);
                        SetButtonsState(false);
                        _filterwheel.Home(false);
                    }
                    else if (_linearstage != null)
                    {
                        StartMoveTimer(_linearstage);
                        SetButtonsState(false);
                        _linearstage.Home(false);
                        // The editor and preset combo are set to 0 at once, before the motor
                        // reaches home. The preset whose stored position is 0, if any, is
                        // selected.
                        ctrlLinearstageValue.Value = 0.0;
                        for (int i = 0; i < _linearstage.Settings.Positions.Count; i++)
                        {
                            if (_linearstage.Settings.Positions[i] == 0)
                            {
                                ctrlLinearstagePos.SelectedIndex = i;
                                break;
                            }
                        }
                    }
                    else if (_ndlinear1 != null)
                    {
                        // After ND linear homing, the ND value is read back into the editor.
                        _ndlinear1.HomeComplete(true);
                        ctrlNdLinearValue.Value = 0.0;
                        UpdatePosition();
                    }
                    else if (_polarizer != null)
                    {
                        StartMoveTimer(_polarizer);
                        SetButtonsState(false);
                        _polarizer.Home(false);
                        ctrlPolarizerPos.Value = 0.0;
                    }
                    else if (_rotarystage != null)
                    {
                        StartMoveTimer(_rotarystage);
                        SetButtonsState(false);
                        _rotarystage.Home(false);
                        ctrlRotarystageValue.Value = 0.0;
                    }
                }
                else if (sender == btnStop)
                {
                    // The ND linear device stops through StopComplete and any other motor through
                    // Stop. After a 50 ms pause the position is read back and the inputs are
                    // re-enabled; a running timer keeps polling until the motor reports idle.
                    if (_ndlinear1 != null)
                        _ndlinear1.StopComplete();
                    else
                        _motor.Stop();

                    Thread.Sleep(50);
                    UpdatePosition();
                    SetButtonsState(true);
                }
                else if (sender == btnSaveToSetup)
                {
                    // Values go into the setup object found by the motor's complete ID, and then
                    // all setups are saved. Each type stores its own form in Position1: the
                    // filterwheel stores the combination name, the linear and rotary stages the
                    // preset index, and the ND linear device and polarizer the number through
                    // XML.DoubleToString. The alignment stores both positions.
                    selectedSetup = Setup.ByName(Global.application.ApplicationSettings.Settings.General.ActiveSetup);

                    PeldaRa.Hardware.Setup.Object setupObj = selectedSetup.GetObjectByID(_motor.GetCompleteID());
                    if (_alignmentX != null)
                    {
                        setupObj.SetValue("Position1", ctrlAlignmentPos1.Value.ToString());
                        setupObj.SetValue("Position2", ctrlAlignmentPos2.Value.ToString());

                        PeldaRa.Hardware.Hardware.SaveSetups();
                    }
                    else if (_filterwheel != null)
                    {
                        ComboBoxItem selectedItem = ctrlFilterwheelPos.SelectedItem as ComboBoxItem;

                        setupObj.SetValue("Position1", selectedItem.Content as String);

                        PeldaRa.Hardware.Hardware.SaveSetups();
                    }
                    else if (_linearstage != null)
                    {
                        setupObj.SetValue("Position1", ctrlLinearstagePos.SelectedIndex.ToString());

                        PeldaRa.Hardware.Hardware.SaveSetups();
                    }
                    else if (_ndlinear1 != null)
                    {
                        setupObj.SetValue("Position1", XML.DoubleToString(ctrlNdLinearValue.Value, false));

                        PeldaRa.Hardware.Hardware.SaveSetups();
                    }
                    else if (_polarizer != null)
                    {
                        setupObj.SetValue("Position1", XML.DoubleToString(ctrlPolarizerPos.Value, false));

                        PeldaRa.Hardware.Hardware.SaveSetups();
                    }
                    else if (_rotarystage != null)
                    {
                        setupObj.SetValue("Position1", ctrlRotarystagePos.SelectedIndex.ToString());

                        PeldaRa.Hardware.Hardware.SaveSetups();
                    }
                }
                else if (sender == btnLinearStageSave)
                {
                    // Overwrites the selected preset with the editor's value narrowed to int, then
                    // writes the settings file. With no preset selected, index -1 throws and the
                    // catch discards the exception.
                    _linearstage.Settings.Positions[ctrlLinearstagePos.SelectedIndex] = (int)ctrlLinearstageValue.Value;
                    _linearstage.WriteSettingsToFile();
                }
                else if (sender == btnRotaryStageSave)
                {
                    // Same for the rotary stage's selected preset.
                    _rotarystage.Settings.Positions[ctrlRotarystagePos.SelectedIndex] = (int)ctrlRotarystageValue.Value;
                    _rotarystage.WriteSettingsToFile();
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// On each tick the tracked motor is asked for its state, and a null state keeps the timer
        /// running. Once the motor is neither homing nor moving, the timer stops, the inputs are
        /// enabled and the displayed position is refreshed.
        /// </summary>
        private void TimerMove_Tick(object sender, EventArgs e)
        {
            if (_motorForUpdate == null) return;

            MotorState? state = _motorForUpdate.GetState();
            if ((state != null) && (!state.Value.IsHoming) && (!state.Value.IsMoving))
            {
                timerMove.Stop();
                SetButtonsState(true);
                UpdatePosition();
            }
        }

        /// <summary>
        /// Only one motor is tracked, so starting a new move replaces the previous one.
        /// </summary>
        private void StartMoveTimer(Motor motor)
        {
            _motorForUpdate = motor;
            timerMove.Start();
        }

        /// <summary>
        /// Also refreshes the displayed position, even when no timer was running.
        /// </summary>
        private void StopMoveTimer()
        {
            if (timerMove != null && timerMove.IsEnabled)
            {
                timerMove.Stop();
            }
            UpdatePosition();
        }

        /// <summary>
        /// Choosing a preset copies its stored position into the value editor. A selection index of
        /// -1 throws and is caught, so clearing the selection leaves the value as it is.
        /// </summary>
        private void ctrlComboPos_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (sender == ctrlLinearstagePos)
                    ctrlLinearstageValue.Value = (double)_linearstage.Settings.Positions[ctrlLinearstagePos.SelectedIndex];
                else if (sender == ctrlRotarystagePos)
                    ctrlRotarystageValue.Value = (double)_rotarystage.Settings.Positions[ctrlRotarystagePos.SelectedIndex];
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Each editor change moves its device at once. The stages get the value converted to long,
        /// the polarizer gets the angle and the ND linear device gets the ND value. The inputs are
        /// then disabled and the timer polls until the motor is idle.
        /// </summary>
        private void ctrl_ValueChanged(object sender, DoubleValueChangedEventArgs e)
        {
            if (sender == ctrlLinearstageValue)
            {
                // With HomeBeforeMoving set, the stage calls Home(true) before MoveTo.
                if(_linearstage.Settings.HomeBeforeMoving)
                {
                    _linearstage.Home(true);
                }
                _linearstage.MoveTo((long)e.Value, false);

                StartMoveTimer(_linearstage);
                SetButtonsState(false);
            }
            else if (sender == ctrlRotarystageValue)
            {
                _rotarystage.MoveTo((long)e.Value, false);

                StartMoveTimer(_rotarystage);
                SetButtonsState(false);
            }
            else if (sender == ctrlPolarizerPos)
            {
                _polarizer.MoveToAngle(ctrlPolarizerPos.Value, false);

                StartMoveTimer(_polarizer);
                SetButtonsState(false);
            }
            else if (sender == ctrlNdLinearValue)
            {
                _ndlinear1.MoveToTotalNDvalue(ctrlNdLinearValue.Value, true);

                StartMoveTimer(_ndlinear1);
                SetButtonsState(false);

                // The power text is recomputed from the ND value read right after the move
                // command.
                UpdateLaserPower();
            }
        }

        /// <summary>
        /// Each alignment editor moves only its own motor, which the timer then polls. Nothing
        /// moves if GetBothMotors fails.
        /// </summary>
        private void ctrlAlignmentPos_ValueChanged(object sender, IntegerValueChangedEventArgs e)
        {
            if (_alignmentX == null) return;

            BRARARIO.Hardware.PowerBoard.Devices.MotorAlignment motor1 = null;
            BRARARIO.Hardware.PowerBoard.Devices.MotorAlignment motor2 = null;
            if (_alignmentX.GetBothMotors(ref motor1, ref motor2))
            {
                if (sender == ctrlAlignmentPos1)
                {
                    motor1.MoveTo((long)ctrlAlignmentPos1.Value, false);

                    StartMoveTimer(motor1);
                    SetButtonsState(false);
                }
                else if (sender == ctrlAlignmentPos2)
                {
                    motor2.MoveTo((long)ctrlAlignmentPos2.Value, false);

                    StartMoveTimer(motor2);
                    SetButtonsState(false);
                }
            }
        }

        /// <summary>
        /// The shutter device is opened with its own ID before every command; a click from any
        /// other sender only opens it.
        /// </summary>
        private void btnSystemShutter_Click(object sender, RoutedEventArgs e)
        {
            if (_laserSafety == null) return;
            _laserSafety.Open(_laserSafety.ID);
            if (sender == btnSystemShutterOpen)
            {
                _laserSafety.SetShutter(eShutterState.Open);
            }
            else if (sender == btnSystemShutterClose)
            {
                _laserSafety.SetShutter(eShutterState.Close);
            }
        }
    }

}
