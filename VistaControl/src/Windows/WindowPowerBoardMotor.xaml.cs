/*
 * Shows a control window for one hardware device handed to Init: a motor of one of several kinds,
 * a laser-safety device that drives a system shutter, or a plain shutter. Init checks the object's
 * runtime type, stores it in a matching typed field and makes visible only the group for that
 * kind, since the constructor collapses every group. The button and value-change handlers then
 * branch on which typed field is non-null. They start hardware moves without waiting, disable the
 * inputs, and let a 200 ms timer poll the moving motor until it is idle; positions are then read
 * back into the editors. For ND motors the shown transmission and laser power are recomputed from
 * the ND value and the active setup's light source.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

using BRARARIO.Hardware.PowerBoard;
using BRARARIO.Hardware.PowerBoard.Classes;
using BRARARIO.Hardware.PowerBoard.Devices;
using PeldaRa.Hardware.Microscope;
using PeldaRa.Library;
using PeldaRa.Controls.General.Editors;
using PeldaRa.Hardware.Setup;
using Window = PeldaRa.Controls.General.Windows.Window;

namespace PeldaRa.Windows
{
	/// <summary>
	/// Interaction logic for WindowPowerBoardMotor.xaml
	/// </summary>
	public partial class WindowPowerBoardMotor : Window
	{
        #region internals
        /// <summary>
        /// Active setup, looked up when the window loads; if there is none the save-to-setup panel
        /// is hidden. The save handler looks the setup up again instead of trusting this value.
        /// </summary>
        private Setup selectedSetup = null;
        /// <summary>
        /// Polls _motorForUpdate while a move or homing run is in progress; its Tick handler and
        /// interval are attached in the Loaded handler, not here.
        /// </summary>
        private DispatcherTimer   timerMove = new DispatcherTimer();
        #endregion

        #region fields
        /// <summary>
        /// Device passed to Init, held as the base motor type. The typed fields below refer to the
        /// same object, and Init sets one of them according to the motor type reported by the
        /// parameters.
        /// </summary>
        private Motor               _motor = null;   
        /// <summary>
        /// Motor the move timer polls. For alignment moves this is the X or Y sub-motor returned by
        /// GetBothMotors, not _motor itself.
        /// </summary>
        private Motor               _motorForUpdate = null;   
        /// <summary>
        /// Most handlers test these typed fields in a fixed order (alignment, filterwheel, linear
        /// stage, ND linear, polarizer, rotary stage) and act on the first one that is non-null.
        /// </summary>
        private MotorFilterwheel    _filterwheel = null;
        private MotorRotaryStage    _rotarystage = null;
        private MotorLinearStage    _linearstage = null;
        private MotorPolarizer      _polarizer = null;
        private MotorAlignment      _alignmentX = null;
        private MotorND_Linear      _ndlinear1 = null;

        //for laser safety
        private DeviceLaserSafety   _laserSafety = null;
        /// <summary>
        /// Set only when Init receives a Shutter. The window then shows just the shutter group and
        /// hides the bottom bar.
        /// </summary>
        private Shutter _shutter = null;
        #endregion
        #region constructor


        /// <summary>
        /// Collapses every child of stackMain so that Init can reveal just the one group it needs.
        /// The typed foreach casts each child to GroupBox, so any other element type in stackMain
        /// would throw here.
        /// </summary>
        public WindowPowerBoardMotor()
        {
            this.InitializeComponent();
            foreach(GroupBox gb in this.stackMain.Children)
                gb.Visibility = Visibility.Collapsed;

         

            // The lock checks and timer wiring are deferred to Loaded, so they see whatever device
            // fields Init has stored by then.
            this.Loaded += WindowPowerBoardMotor_Loaded;
            this.Unloaded += WindowPowerBoardMotor_Unloaded;
        }

        

        void WindowPowerBoardMotor_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes first, so the setup lookup, Tick subscription and lock checks run only
            // once even if the window is loaded again. A second Tick subscription would run the
            // poll twice per interval.
            this.Loaded -= WindowPowerBoardMotor_Loaded;

            selectedSetup = Setup.ByName(Global.application.ApplicationSettings.Settings.General.ActiveSetup);
            if (selectedSetup == null)
                this.stackSaveToSetup.Visibility = Visibility.Collapsed;

            timerMove.Tick += TimerMove_Tick;
            // 200 ms between two polls of the moving motor's state.
            timerMove.Interval = new TimeSpan(0,0,0,0,200);
            if (this._motor != null)
            {
                // The lock ID read from the motor is compared with the board's own LockByte. A
                // value of 0 counts as unlocked; any other value that differs from LockByte closes
                // the window.
                if (this._motor.ParentDevice.parentBoard.IsLockFeatureAvailable)
                {
                    int lock_id = this._motor.GetLockID();
                    if (lock_id != 0 && lock_id != this._motor.ParentDevice.parentBoard.LockByte)
                    {
                        MessageBox.Show("Motor is locked from other computer!");
                        this.Close();
                    }
                }
            }

            // parentBoard is checked for null here before its lock feature is queried.
            if(this._laserSafety != null && this._laserSafety.parentBoard != null)
            {
                if (this._laserSafety.parentBoard.IsLockFeatureAvailable)
                {
                    int lock_id = this._laserSafety.GetLockID();
                    // Unlike the motor check above, a lock ID of -1 is also accepted as not locked
                    // here.
                    if (lock_id != -1 && lock_id != 0 && lock_id != this._laserSafety.parentBoard.LockByte)
                    {
                        MessageBox.Show("System-Shutter is locked from other computer!");
                        this.Close();
                    }
                }
            }

        }
        void WindowPowerBoardMotor_Unloaded(object sender, RoutedEventArgs e)
        {
            // StopMoveTimer also reads the position back once if a move was still being polled
            // when the window unloaded.
            this.StopMoveTimer();

        }

        /// <summary>
        /// Returns false only on the laser-safety and shutter paths. The motor path returns true,
        /// and so does the unknown-object path, after the window is closed.
        /// </summary>
        public bool Init(object obj)
        {

            // Motor branch: opens the parent device by its ID, then switches on the motor type.
            // Each case casts _motor to its subclass, shows that group and fills its controls from
            // the hardware.
            if (obj is BRARARIO.Hardware.PowerBoard.Devices.Motor)
            {
                //For each PowerBoard Component (Motor,Dectector,Shutter)
                _motor = obj as BRARARIO.Hardware.PowerBoard.Devices.Motor;
                if (_motor == null)
                {
                    MessageBox.Show("No Motor object");
                    this.Close();
                }
                // Open Device
                _motor.ParentDevice.Open(_motor.ParentDevice.ID);

                this.ApplicationName = _motor.Name ;
                // Move is hidden by default. Only the filterwheel and segmented ND cases show it,
                // because they move to a chosen combination on demand. The other types move as
                // soon as their editor value changes.
                btnMove.Visibility = Visibility.Collapsed;

                //enable the controls for the control type
                switch (_motor.Parameters.GetMotorType())
                {
                    case MotorType.ND_Filterwheel:
                        stackFilterwheel.Visibility = Visibility.Visible;
                        btnMove.Visibility = Visibility.Visible;
                        _filterwheel = _motor as MotorFilterwheel;
                
                        //create all combinations
                        //fill combobox with possible combinations
                        _filterwheel.Settings.CalcPossibleCombinations();
                        // Each combobox item keeps its combination in Tag. OnButton_Click reads
                        // the Tag back to get the ND value to move to.
                        foreach (MotorFilterwheelCombination c in _filterwheel.Settings.PossibleCombinations)
                        {
                            ctrlFilterwheelPos.Items.Add(new ComboBoxItem() { Content = c.Name, Tag = c });
                        }

                        //select the combination nearest to the current ndvalue, if there is no current value then select first index in combobox
                        double? value = _filterwheel.GetCurrentNDvalue();
                        // With no current ND value the first item is selected. Otherwise the
                        // settings return the index of the combination whose ND value is nearest
                        // to the reading.
                        if (value == null)
                            ctrlFilterwheelPos.SelectedIndex = 0;
                        else
                            ctrlFilterwheelPos.SelectedIndex = _filterwheel.Settings.GetNearestIndexByNDvalue(value.Value);
                        break;
                    case MotorType.Linearstage:
                        stackLinearstage.Visibility = Visibility.Visible;
                        _linearstage = _motor as MotorLinearStage;
                        ctrlLinearstageName.Text = _linearstage.Name;

                        
                        // A value of -1 on either limit means no range is applied, so the editor
                        // keeps its own limits and gets no tooltip. The limits are truncated to
                        // int for the integer editor.
                        if (_linearstage.Parameters.MinValue != -1 && _linearstage.Parameters.MaxValue != -1)
                        {
                            string theName = "";
                            ctrlLinearstageValue.MinValue = (int)_linearstage.Parameters.MinValue;
                            ctrlLinearstageValue.MaxValue = (int)_linearstage.Parameters.MaxValue;
                            theName = "Possible Range: " + _linearstage.Parameters.MinValue.ToString() + " - " + _linearstage.Parameters.MaxValue.ToString();
                            this.ctrlLinearstageValue.ToolTip = theName;
                        }

                        //fill positions in combobox
                        for (int i = 0;i < _linearstage.Settings.Names.Count;i++)
                        {
                            // Names and Positions are read as parallel lists: combobox item i
                            // stands for Positions[i].
                            ctrlLinearstagePos.Items.Add(_linearstage.Settings.Names[i]);
                        }
                        //select current position
                        double? pos = _linearstage.GetPosition();
                        // A list entry is selected only when a stored position equals the reading
                        // exactly. A stage between stored points shows its value with no item
                        // selected.
                        if (pos != null)
                        {
                            ctrlLinearstageValue.Value = pos.Value;
                            for(int i = 0;i < _linearstage.Settings.Positions.Count;i++)
                            {
                                if(_linearstage.Settings.Positions[i] == pos)
                                {
                                    ctrlLinearstagePos.SelectedIndex = i;
                                    break;
                                }
                            }
                        }
                        break;
                    // Same pattern as the linear stage, except that no range limits are applied to
                    // the editor.
                    case MotorType.Rotarystage:
                        stackRotarystage.Visibility = Visibility.Visible;
                        _rotarystage = _motor as MotorRotaryStage;
                        ctrlRotarystageName.Text = _rotarystage.Name;
                        //fill positions in combobox
                        for (int i = 0; i < _rotarystage.Settings.Names.Count; i++)
                        {
                            ctrlRotarystagePos.Items.Add(_rotarystage.Settings.Names[i]);
                        }
                        //select current position and set control to that position
                        double? posRotary = _rotarystage.GetPosition();
                        if (posRotary != null)
                        {
                            ctrlRotarystageValue.Value = posRotary.Value;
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
                        // The polarizer has no named positions; its editor shows the current angle
                        // read from the motor.
                        ctrlPolarizerPos.Value = _polarizer.GetCurrentAngle();
                        break;
                    case MotorType.AlignX:
                        stackAlignment.Visibility = Visibility.Visible;
                        // GetBothMotors fills in the X and Y motor objects. Their own limits can
                        // then override the limits just taken from _alignmentX for the first
                        // editor.
                        _alignmentX = _motor as MotorAlignment;
                        ctrlAlignmentName.Text = _alignmentX.Name;


                        MotorAlignment posX = null;
                        MotorAlignment posY = null;
                        _alignmentX.GetBothMotors(ref posX, ref posY);

                        //read positions and set controls
                        long id1 = 0L;
                        long id2 = 0L;
                        // The editors are filled only when both positions can be read. The long
                        // positions are truncated to int for the integer editors.
                        if(_alignmentX.GetPositions(ref id1, ref id2))
                        {
                            //set page1 properties
                            if (_alignmentX.Parameters.MinValue != -1)
                                ctrlAlignmentPos1.MinValue = (int)_alignmentX.Parameters.MinValue;
                            // The limits from _alignmentX go to the first editor only. When posX
                            // has a full range, the code below overwrites them.
                            if (_alignmentX.Parameters.MaxValue != -1)
                                ctrlAlignmentPos1.MaxValue = (int)_alignmentX.Parameters.MaxValue;

                            //set page2 properties
                            if (posX != null && posY != null)
                            {
                                // Each axis gets its own range and tooltip, but only if both of
                                // its limits differ from -1.
                                if (posX.Parameters.MinValue != -1 && posX.Parameters.MaxValue != -1)
                                {
                                    string toolTipString = "";
                                    ctrlAlignmentPos1.MinValue = (int)posX.Parameters.MinValue;
                                    ctrlAlignmentPos1.MaxValue = (int)posX.Parameters.MaxValue;
                                    toolTipString = "Possible Range: " + posX.Parameters.MinValue.ToString() + " - " + posX.Parameters.MaxValue.ToString();
                                    ctrlAlignmentPos1.ToolTip = toolTipString;

                                }

                                if (posY.Parameters.MinValue != -1 && posY.Parameters.MaxValue != -1)
                                {
                                    string toolTipString = "";
                                    ctrlAlignmentPos2.MinValue = (int)posY.Parameters.MinValue;
                                    ctrlAlignmentPos2.MaxValue = (int)posY.Parameters.MaxValue;
                                    toolTipString = "Possible Range: " + posY.Parameters.MinValue.ToString() + " - " + posY.Parameters.MaxValue.ToString();
                                    ctrlAlignmentPos2.ToolTip = toolTipString;

                                }
                            }

                            ctrlAlignmentPos1.Value = (int)id1;
                            ctrlAlignmentPos2.Value = (int)id2;
                        }
                        break;
                    // Both ND sub-panels are collapsed first, and only the one for the configured
                    // type is shown.
                    case MotorType.ND_Linear1:
                        _ndlinear1 = _motor as MotorND_Linear;
                        stackND_Linear.Visibility = Visibility.Visible;
                        stackND_TypeLinear.Visibility = Visibility.Collapsed;
                        stackND_TypeSegments.Visibility = Visibility.Collapsed;

                        switch (_ndlinear1.Settings.Type)
                        {
                            case MotorND_LinearType.Linear:
                                stackND_TypeLinear.Visibility = Visibility.Visible;
                                // Linear type: the editor shows the continuous ND value read from
                                // the motor.
                                ctrlNdLinearValue.Value = _ndlinear1.GetCurrentNDvalue();
                                break;

                             // Segments type works like the filterwheel, but uses the segment
                             // combinations and its own combobox.
                             case MotorND_LinearType.Segments:
                                btnMove.Visibility = Visibility.Visible;
                                stackND_TypeSegments.Visibility = Visibility.Visible;
                                //create all combinations
                                //fill combobox with possible combinations
                                _ndlinear1.Settings.CalcPossibleCombinations();
                                foreach (MotorFilterwheelCombination c in _ndlinear1.Settings.SegmentsPossibleCombinations)
                                {
                                    ctrlNdLinearPos.Items.Add(new ComboBoxItem() { Content = c.Name, Tag = c });
                                }

                                //select the combination nearest to the current ndvalue, if there is no current value then select first index in combobox
                                double? ndvalue = _ndlinear1.GetCurrentNDvalue();
                                if (ndvalue == null)
                                    ctrlNdLinearPos.SelectedIndex = 0;
                                else
                                    ctrlNdLinearPos.SelectedIndex = _ndlinear1.Settings.GetNearestIndexByNDvalue(ndvalue.Value);
                                break;
                        }
                        // Runs for both ND types, so the transmission and laser power text match
                        // the current ND value when the window opens.
                        UpdateLaserPower();
                        break;
                    default:
                        break;    
                }
            }
            else if (obj is BRARARIO.Hardware.PowerBoard.Devices.DeviceLaserSafety)
            {
                this._laserSafety = obj as DeviceLaserSafety;
                if (this._laserSafety == null)
                {
                    MessageBox.Show("No lasersafety device");
                    return false;
                }
                // The system shutter is labelled with the device's complete ID.
                this.ctrlSystemShutterName.Text = this._laserSafety.GetCompleteID();
                if (this._laserSafety.IsLockFeatureAvailable)
                {
                    int lock_id = this._laserSafety.GetLockID();
                    // Same lock rule as in the Loaded handler: -1 and 0 count as unlocked. Here
                    // the failure returns false instead of closing the window.
                    if (lock_id != -1 && lock_id != 0 && lock_id != this._laserSafety.parentBoard.LockByte)
                    {
                        MessageBox.Show("Device is locked from other computer!");
                        return false;
                    }
                }
                this.stackSystemShutter.Visibility = Visibility.Visible;
                // The bottom bar is hidden, because the motor button handler returns at once when
                // no motor is set.
                this.stackBottom.Visibility = Visibility.Collapsed;
            }
            else if (obj is Shutter)
            {
                this._shutter = obj as Shutter;
                if (this._shutter == null)
                {
                    MessageBox.Show("No shutter device");
                    return false;
                }
                this.ctrlShutterName.Text = this._shutter.Settings.Name;
                this.stackShutter.Visibility = Visibility.Visible;
                this.stackBottom.Visibility = Visibility.Collapsed;


            }
            else
            {
                // Any other object type closes the window.
                MessageBox.Show("No object");
                this.Close();
            }



            return true;
        }
        /// <summary>
        /// Reads the live position from the active motor back into its editor. The first non-null
        /// typed field decides which one. The filterwheel branch returns without changing anything.
        /// </summary>
        void UpdatePosition()
        {
            if (_alignmentX != null)
            {
                long id1 = 0L;
                long id2 = 0L;
                if (_alignmentX.GetPositions(ref id1, ref id2))
                {
                    ctrlAlignmentPos1.Value = (int)id1;
                    ctrlAlignmentPos2.Value = (int)id2;
                }
            }
            else if (_filterwheel != null)
            {
                return;
                //not possible
                
            }
            else if (_linearstage != null)
            {
                double? pos = _linearstage.GetPosition();
                if (pos != null)
                {
                    ctrlLinearstageValue.Value = pos.Value;
                }
            }
            else if (_ndlinear1 != null)
            {
                // For ND linear the editor shows the ND value, not a raw position.
                ctrlNdLinearValue.Value = _ndlinear1.GetCurrentNDvalue();
            }
            else if (_polarizer != null)
            {
                ctrlPolarizerPos.Value = _polarizer.GetCurrentAngle();
            }
            else if (_rotarystage != null)
            {
                double? pos = _rotarystage.GetPosition();
                if (pos != null)
                {
                    ctrlRotarystageValue.Value = pos.Value;
                }

            }
        }


        /// <summary>
        /// Reads the ND value from the ND linear motor and passes it on. Other motors are ignored,
        /// and any exception is caught and dropped.
        /// </summary>
        void UpdateLaserPower()
        {
            try
            {
                if (this._ndlinear1 != null)
                {
                    double ndValue = this._ndlinear1.GetCurrentNDvalue();
                    UpdateLaserPower(ndValue);
                }

            }
            catch (System.Exception)
            {
            }
        }
        /// <summary>
        /// Transmission in percent is 10^(-ND) × 100. For example, ND 0 gives 100%, ND 1 gives 10%,
        /// and ND 2.5 gives 0.31623% with the five-decimal format.
        /// </summary>
        void UpdateLaserPower(double ndValue)
        {
            try
            {
                //TotalTransmission Ratio
                double totalND = ndValue;
                double laserTransmission = Math.Pow(10, totalND * (-1)) * 100; //0-100 %
                this.totalTransmission.Text = "Transmission: " + laserTransmission.ToString("#0.00000") + "%";

                //Check active setup
                Setup selectedSetup = Setup.ByName(Global.application.ApplicationSettings.Settings.General.ActiveSetup);
                if (selectedSetup != null)
                {
                    //Source laser power
                    PeldaRa.Hardware.LightSource.LightSource lightsource = PeldaRa.Hardware.LightSource.LightSource.ByName(selectedSetup.LightSource);
                    Microscope microscope = selectedSetup.GetUsedMicroscope();
                    if (microscope != null && lightsource != null)
                    {
                        // Source power is indexed by the microscope's active objective; without a
                        // microscope the first entry is used. The text is built by replacing the
                        // single '0' in the template with the formatted power. For example, 50 mW
                        // at 10% transmission shows "Laser-Power: 5.000mW".
                        double laserpow = lightsource.LaserPower[microscope.ActiveObjectiveIndex];
                        //calculate
                        laserPower.Text = "Laser-Power: 0mW".Replace("0", ((double)laserpow * laserTransmission / 100).ToString("#0.000"));
                    }
                    else if (microscope == null && lightsource != null)
                    {
                        double laserpow = lightsource.LaserPower[0];
                        //calculate
                        laserPower.Text = "Laser-Power: 0mW".Replace("0", ((double)laserpow * laserTransmission / 100).ToString("#0.000"));
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }


        /// <summary>
        /// Enables or disables home, move and every value editor, including editors in hidden
        /// groups. Moves disable them, and the timer tick or Stop enables them again.
        /// </summary>
        void SetButtonsState(bool state)
        {
            this.btnHome.IsEnabled = state;
            this.btnMove.IsEnabled = state;
            this.ctrlAlignmentPos1.IsEnabled = state;
            this.ctrlAlignmentPos2.IsEnabled = state;
            this.ctrlLinearstageValue.IsEnabled = state;
            this.ctrlNdLinearValue.IsEnabled = state;
            this.ctrlPolarizerPos.IsEnabled = state;
            this.ctrlRotarystageValue.IsEnabled = state;
        }
		#endregion

        #region Events
        /// <summary>
        /// Shared click handler for all motor buttons, branching on sender. It returns at once when
        /// there is no motor, and any exception silently ends the handler.
        /// </summary>
        void OnButton_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                if (_motor == null) return;

                if (sender == btnMove)
                {
                    if (_filterwheel != null)
                    {
                        // The selected item's Tag holds the combination. The move is issued
                        // without waiting, and no timer polling is started for it.
                        MotorFilterwheelCombination combi = ((ctrlFilterwheelPos.SelectedItem as ComboBoxItem).Tag as MotorFilterwheelCombination);
                        if (combi != null)
                            _filterwheel.MoveToTotalNDvalue(combi.Value, false);
                    }
                    else if (_ndlinear1 != null)
                    {
                        MotorFilterwheelCombination combi = ((ctrlNdLinearPos.SelectedItem as ComboBoxItem).Tag as MotorFilterwheelCombination);
                        if (combi != null)
                        {
                            _ndlinear1.MoveToTotalNDvalue(combi.Value, false);
                            // Laser power is recomputed right after the move is issued, from the
                            // ND value the motor reports at that moment.
                            this.UpdateLaserPower();
                        }
                    }
                }
                else if (sender == btnHome)
                {
                    if (_alignmentX != null)
                    {
                        // Alignment homing is not polled by the timer; both editors are simply set
                        // to 0.
                        _alignmentX.HomeComplete(false);
                        ctrlAlignmentPos1.Value = 0;
                        ctrlAlignmentPos2.Value = 0;
                    }
                    else
                        if (_filterwheel != null)
                        {
                            // For these motors the timer starts and the controls are disabled
                            // before Home is called. The controls come back when the motor reports
                            // neither homing nor moving.
                            StartMoveTimer(_filterwheel);
                            SetButtonsState(false);
                            _filterwheel.Home(false);
                        }
                    else
                        if (_linearstage != null)
                        {
                            StartMoveTimer(_linearstage);
                            SetButtonsState(false);
                            _linearstage.Home(false);
                            ctrlLinearstageValue.Value = 0;
                            //select pos 0 position
                            for (int i = 0; i < _linearstage.Settings.Positions.Count; i++)
                            {
                                // Selects the stored position that equals 0, to match the editor
                                // value set just above.
                                if (_linearstage.Settings.Positions[i] == 0)
                                {
                                    ctrlLinearstagePos.SelectedIndex = i;
                                    break;
                                }
                            }
                        }
                    else
                            if (_ndlinear1 != null)
                        {
                            // ND linear homing is called with true and is not polled. The editor
                            // is set to 0 and then read back from the motor through
                            // UpdatePosition.
                            _ndlinear1.HomeComplete(true);
                            ctrlNdLinearValue.Value = 0;
                            UpdatePosition();
                        }
                    else
                                if (_polarizer != null)
                        {
                            StartMoveTimer(_polarizer);
                            SetButtonsState(false);
                            _polarizer.Home(false);
                            ctrlPolarizerPos.Value = 0;
                        }
                    else
                                    if (_rotarystage != null)
                        {
                            StartMoveTimer(_rotarystage);
                            SetButtonsState(false);
                            _rotarystage.Home(false);
                            ctrlRotarystageValue.Value = 0;
                        }

                }
                else if (sender == btnStop)
                {
                    //In case of the alignment, it moves the motors in a thread
                    //so we need this special stop
                    if (_alignmentX != null)
                        _alignmentX.StopComplete();
                    else if (_ndlinear1 != null)
                        _ndlinear1.StopComplete();
                    else
                        _motor.Stop();

                    // Short pause after the stop call before positions are read back and the
                    // controls are enabled again.
                    System.Threading.Thread.Sleep(50);
                    UpdatePosition();
                    SetButtonsState(true);
                }
                else if (sender == btnSaveToSetup)
                {
                    // The motor's object in the active setup is found by its complete ID.
                    // Filterwheel stores the combination name, the stages store the selected
                    // index, and ND linear and polarizer store their value through the XML double
                    // formatter; alignment also stores Position2. All setups are then saved.
                    selectedSetup = Setup.ByName(Global.application.ApplicationSettings.Settings.General.ActiveSetup);
                    PeldaRa.Hardware.Setup.Object selectedObject = selectedSetup.GetObjectByID(_motor.GetCompleteID());
                    if (_alignmentX != null)
                    {
                        selectedObject.SetValue("Position1", ctrlAlignmentPos1.Value.ToString());
                        selectedObject.SetValue("Position2", ctrlAlignmentPos2.Value.ToString());
                        PeldaRa.Hardware.Hardware.SaveSetups();
                    }
                    else
                        if (_filterwheel != null)
                        {
                            var item =  ctrlFilterwheelPos.SelectedItem as ComboBoxItem;
                            selectedObject.SetValue("Position1", item.Content as string);
                            PeldaRa.Hardware.Hardware.SaveSetups();
                        }
                    else
                            if (_linearstage != null)
                        {
                            selectedObject.SetValue("Position1", ctrlLinearstagePos.SelectedIndex.ToString());
                            PeldaRa.Hardware.Hardware.SaveSetups();

                        }
                    else
                                if (_ndlinear1 != null)
                        {
                            selectedObject.SetValue("Position1", PeldaRa.Library.Tools.XML.DoubleToString(ctrlNdLinearValue.Value, false));
                            PeldaRa.Hardware.Hardware.SaveSetups();
                        }
                    else
                                    if (_polarizer != null)
                        {
                            selectedObject.SetValue("Position1", PeldaRa.Library.Tools.XML.DoubleToString(ctrlPolarizerPos.Value,false));
                            PeldaRa.Hardware.Hardware.SaveSetups();
                        }
                    else
                                        if (_rotarystage != null)
                        {
                            selectedObject.SetValue("Position1", ctrlRotarystagePos.SelectedIndex.ToString());
                            PeldaRa.Hardware.Hardware.SaveSetups();
                        }

                }
                else if (sender == btnLinearStageSave)
                {
                    //change selected position to the current position
                    _linearstage.Settings.Positions[ctrlLinearstagePos.SelectedIndex] = (int)ctrlLinearstageValue.Value;
                    // Overwrites the selected stored position with the editor value truncated to
                    // int, then writes the stage settings. With no selection the index is -1,
                    // which throws and ends in the catch below.
                    _linearstage.WriteSettingsToFile();
                }
                else if (sender == btnRotaryStageSave)
                {
                    //change selected position to the current position
                    _rotarystage.Settings.Positions[ctrlRotarystagePos.SelectedIndex] = (int)ctrlRotarystageValue.Value;
                    // Same as the linear stage save, applied to the rotary stage's positions.
                    _rotarystage.WriteSettingsToFile();
                }
                

            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Polling ends only when the state can be read and shows neither homing nor moving. A null
        /// state leaves the timer running, so it is checked again on the next tick.
        /// </summary>
        void TimerMove_Tick(object sender, EventArgs e)
        {
            if (_motorForUpdate == null) return;
            MotorState? stateMotor = _motorForUpdate.GetState();
            if (stateMotor != null)
                if (!(stateMotor.Value.IsHoming || stateMotor.Value.IsMoving))
                {
                    timerMove.Stop();
                    SetButtonsState(true);
                    UpdatePosition();
                }

        }

        /// <summary>
        /// Only one motor is tracked at a time; a new move replaces the previous target.
        /// </summary>
        private void StartMoveTimer(Motor motor)
        {
            _motorForUpdate = motor;
            timerMove.Start();
        }
        private void StopMoveTimer()
        {
            // Acts only while polling is active, stopping it and giving one final position
            // read-back.
            if (timerMove != null && timerMove.IsEnabled == true)
            {
                timerMove.Stop();
                UpdatePosition();
            }
        }



		/// <summary>
		/// Picking a named position writes its stored value into that stage's editor. An index
		/// outside the list, such as -1 when the selection is cleared, throws and is ignored by the
		/// catch.
		/// </summary>
		void ctrlComboPos_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			try
			{
				if (sender == ctrlLinearstagePos)
					ctrlLinearstageValue.Value = _linearstage.Settings.Positions[ctrlLinearstagePos.SelectedIndex];
				else
					if (sender == ctrlRotarystagePos)
						ctrlRotarystageValue.Value = _rotarystage.Settings.Positions[ctrlRotarystagePos.SelectedIndex];

			}
			catch (System.Exception)
			{
			}
		}

       /// <summary>
       /// While the ND editor is still changing, only the shown transmission and laser power follow
       /// it. The motor moves on ValueChanged.
       /// </summary>
       void ctrlNdLinearValue_ValueIsChanging(object sender, DoubleValueChangedEventArgs e)
        {
            this.UpdateLaserPower(e.Value);
        }
        /// <summary>
        /// Moves the matching motor to the new value without waiting, then polls it with the timer
        /// and disables the controls. Linear and rotary values are truncated to long steps, so 12.7
        /// becomes 12.
        /// </summary>
        void ctrl_ValueChanged(object sender, DoubleValueChangedEventArgs e)
        {
            if (sender == ctrlLinearstageValue)
            {
                // When HomeBeforeMoving is set, a homing run is started before every move of this
                // stage.
                if(this._linearstage.Settings.HomeBeforeMoving)
                {
                    //needed, because of Z-Stage. It needs the encoder for each movement, else a drift is notable
                    this._linearstage.Home(true);
                }
                this._linearstage.MoveTo((long)e.Value, false);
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
                // The polarizer reads the angle from its editor rather than from the event
                // arguments.
                _polarizer.MoveToAngle(ctrlPolarizerPos.Value, false);
                StartMoveTimer(_polarizer);
                SetButtonsState(false);
            }
            else if (sender == ctrlNdLinearValue)
            {
                // Unlike the other moves here, the ND move passes true. Laser power is recomputed
                // right after the move is started.
                _ndlinear1.MoveToTotalNDvalue(ctrlNdLinearValue.Value,true);

                StartMoveTimer(_ndlinear1);
                SetButtonsState(false);
                UpdateLaserPower();
            }
        }

        /// <summary>
        /// Each alignment editor moves only its own axis motor, and that sub-motor becomes the one
        /// the timer polls. Nothing moves when GetBothMotors returns false.
        /// </summary>
        void ctrlAlignmentPos_ValueChanged(object sender, IntegerValueChangedEventArgs e)
        {
            if (_alignmentX == null)
                return;
            MotorAlignment posX = null;
            MotorAlignment posY = null;
            //Get Position Objects
            if (_alignmentX.GetBothMotors(ref posX, ref posY ) == true)
            {
                if (sender == ctrlAlignmentPos1)
                {
                    posX.MoveTo((long)ctrlAlignmentPos1.Value, false);
                    StartMoveTimer(posX);
                    SetButtonsState(false);
                }
                else
                    if (sender == ctrlAlignmentPos2)
                    {
                        posY.MoveTo((long)ctrlAlignmentPos2.Value, false);
                        StartMoveTimer(posY);
                        SetButtonsState(false);
                    }
            }
        }

        void btnSystemShutter_Click(object sender, RoutedEventArgs e)
        {
            if (this._laserSafety == null)
                return;

            // The laser-safety device is opened by its ID on every click, before the system
            // shutter state is set.
            this._laserSafety.Open(this._laserSafety.ID);

            if (sender == btnSystemShutterOpen)
            {
                  this._laserSafety.SetShutter(eShutterState.Open);
            }
            else if (sender == btnSystemShutterClose)
            {
                this._laserSafety.SetShutter(eShutterState.Close);
            }
        }

        /// <summary>
        /// Sets the plain shutter to open or closed; unlike the laser-safety device, nothing is
        /// opened first.
        /// </summary>
        void btnShutter_Click(object sender, RoutedEventArgs e)
        {
            if (this._shutter == null)
                return;

            if (sender == btnShutterOpen)
            {
                this._shutter.SetPosition(eShutterState.Open);
            }
            else if (sender == btnShutterClose)
            {
                this._shutter.SetPosition(eShutterState.Close);
            }
        }


        #endregion

    }
}
