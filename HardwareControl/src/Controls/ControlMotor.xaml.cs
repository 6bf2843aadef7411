/*
 * A WPF user control that edits the stored parameters of one motor on a motor card and moves that
 * motor by hand. On its first Loaded event it reads the motor's parameters into the form. The Save
 * path copies the form back into the device's parameter object and writes it to the board under a
 * key built from motIndex. Two DispatcherTimers poll the hardware: one reads the limit switches
 * while the limit test runs, and the other watches a started move or homing until the motor is
 * idle, then re-enables the buttons. The fields card, device and motIndex must be set before the
 * control loads, because the Loaded handler calls device straight away.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;
using System;
using BRARARIO.Hardware.PowerBoard;
using BRARARIO.Hardware.PowerBoard.Devices;
using BRARARIO.Hardware.PowerBoard.Classes;


namespace HardwareControl.Controls
{
    public partial class ControlMotor : UserControl
    {
        /// <summary>
        /// Limit-test poller. Its interval and Tick handler are set only when the test is started
        /// in btnCommand_Click. Its IsEnabled value is what UpdateLimits and StopTimer use to tell
        /// whether the test is running.
        /// </summary>
        DispatcherTimer timer = new DispatcherTimer();
        /// <summary>
        /// Move-completion poller. It is configured in the constructor and started after a Move,
        /// MoveTo or Home call returns true. It stops itself once the motor reports neither moving
        /// nor homing, or it is stopped through StopTimer.
        /// </summary>
        DispatcherTimer timerMove = new DispatcherTimer();
        /// <summary>
        /// The owning card control. This control uses it only as the copy/paste buffer, through
        /// CopyParameters and ParametersToCopy.
        /// </summary>
        internal ControlMotorCard card;
        /// <summary>
        /// Every hardware call in this control goes through device.Motors[motIndex], so motIndex
        /// must be a valid index into that collection.
        /// </summary>
        internal DeviceMotorCard device;
        /// <summary>
        /// Holds the last parameter set that was read or pasted. UpdateControls does nothing while
        /// it is null. After a paste it refers to the same object as the motor's own Parameters;
        /// after a read it holds whatever ReadParameters returned.
        /// </summary>
        internal MotorParams Parameters;
        /// <summary>
        /// Zero-based motor index. SaveToMotor turns it into a one-based key, so index 0 is saved
        /// as "mot1" and index 2 as "mot3".
        /// </summary>
        public int motIndex = 0;

        /// <summary>
        /// Captured at load time so that StopTimer can restore the limit-test button's colour after
        /// the running test has painted it Lime.
        /// </summary>
        Brush buttonBackgroundBrush;

        /// <summary>
        /// The constructor only wires up events and the move timer interval. It never touches
        /// device, which is why the hardware fields can be assigned after construction as long as
        /// that happens before Loaded fires.
        /// </summary>
        public ControlMotor()
        {
            InitializeComponent();
            Loaded += MotorV6_Loaded;
            timerMove.Tick += timerMove_Tick;
            // Sets a 200 ms interval. The five-argument TimeSpan takes days, hours, minutes,
            // seconds and milliseconds, so only the last argument is non-zero.
            timerMove.Interval = new TimeSpan(0, 0, 0, 0, 200);
        }


        // Updates the controls on the User-Interface after reading from the IoD-Board.
        //
        public void UpdateControls()
        {
            // nothing to do without parameters
            //
            if (Parameters == null)
                return;

            // selected type
            //
            foreach (ComboBoxItem item in ctrlType.Items)
            {
                // The type is matched by comparing each item's Tag text with Parameters.Type. If
                // no item's Tag equals the stored type, ctrlType keeps its previous selection.
                // Every later control in this method is filled from
                // device.Motors[motIndex].Parameters rather than from the Parameters field.
                if ((string) item.Tag == Parameters.Type)
                {
                    // The first matching item wins, and break stops the search once it is
                    // selected.
                    ctrlType.SelectedItem = item;
                    break;
                }
            }

            // Name
            //
            ctrlName.Text = device.Motors[motIndex].Name;

            // Direction
            //
            if (device.Motors[motIndex].Parameters.Direction == 0)
                ctrlDirectionNormal.IsChecked = true;
            else
                ctrlDirectionReversed.IsChecked = true;

            // Auto Home
            //
            ctrlAutoHome.IsChecked = (device.Motors[motIndex].Parameters.AutoHome == 1);

            // Power Off
            //
            ctrlPowerOffAfterMovement.IsChecked = (device.Motors[motIndex].Parameters.PowerOffAfterMovement == 1);

            // Speed
            //
            ctrlSpeed.Text = device.Motors[motIndex].Parameters.Speed.ToString();
            // The numbers are shown with ToString in the current culture. SaveValues reads them
            // back with long.Parse, so an unedited form returns the same values.
            ctrlSpeedHome.Text = device.Motors[motIndex].Parameters.SpeedHome.ToString();

            // Acceleration 
            //
            ctrlAcceleration.Text = device.Motors[motIndex].Parameters.Acceleration.ToString();

            // StepsPerRevolution
            //
            ctrlStepsPerRevolution.Text = device.Motors[motIndex].Parameters.StepsPerRevolution.ToString();

            // Offset
            //
            ctrlOffset.Text = device.Motors[motIndex].Parameters.Offset.ToString();

            // Backlash
            //
            ctrlBacklash.Text = device.Motors[motIndex].Parameters.Backlash.ToString();

            // Limits
            //
            ctrlMin.Text = device.Motors[motIndex].Parameters.MinValue.ToString();
            // The limits are shown exactly as stored. The presets further down use values such as
            // -1 here, and these are passed through without any interpretation.
            ctrlMax.Text = device.Motors[motIndex].Parameters.MaxValue.ToString();

            // Switches
            //
            if (device.Motors[motIndex].Parameters.SwitchEnable == 0)
                ctrlSwitchEnableLow.IsChecked = true;
            else
                ctrlSwitchEnableHigh.IsChecked = true;

            // Each flag is stored as an int, and only the value 1 ticks its box. Any other value
            // shows the box unticked, and SaveValues would then write it back as 0. Direction and
            // SwitchEnable work the other way round: any non-zero value selects the second radio
            // button, which saves as 1.
            ctrlSwapSwitches.IsChecked = (device.Motors[motIndex].Parameters.SwapSwitches == 1);
        }



        // Saves the selected parameters to the device-class.
        //
        private void SaveValues()
        {
            // The name is written first, through SetName, before any text is parsed. If a later
            // parse throws, the name and every field set before the failure have already changed.
            // SaveToMotor snapshots the name and parameters beforehand so it can restore them.
            device.Motors[motIndex].SetName(ctrlName.Text);

            // This needs an item selected in ctrlType. The item's Tag string becomes the stored
            // type.
            device.Motors[motIndex].Parameters.Type = ((ComboBoxItem)ctrlType.SelectedItem).Tag as string;
            // IsChecked is a nullable bool, and .Value assumes it is set. Normal maps to 0 and
            // reversed maps to 1, the inverse of UpdateControls.
            device.Motors[motIndex].Parameters.Direction = ctrlDirectionNormal.IsChecked.Value ? 0 : 1;
            device.Motors[motIndex].Parameters.AutoHome = ctrlAutoHome.IsChecked.Value ? 1 : 0;
            device.Motors[motIndex].Parameters.PowerOffAfterMovement = ctrlPowerOffAfterMovement.IsChecked.Value ? 1 : 0;

            // Each long.Parse throws FormatException on text such as "" or "12a". The fields are
            // assigned one at a time, so a failure at Acceleration, for example, leaves Speed and
            // SpeedHome already updated.
            device.Motors[motIndex].Parameters.Speed = long.Parse(ctrlSpeed.Text);
            device.Motors[motIndex].Parameters.SpeedHome = long.Parse(ctrlSpeedHome.Text); 
            device.Motors[motIndex].Parameters.Acceleration = long.Parse(ctrlAcceleration.Text);
            device.Motors[motIndex].Parameters.StepsPerRevolution = long.Parse(ctrlStepsPerRevolution.Text);
            device.Motors[motIndex].Parameters.Offset = long.Parse(ctrlOffset.Text);
            device.Motors[motIndex].Parameters.Backlash = long.Parse(ctrlBacklash.Text);

            // Min and Max are parsed separately. Nothing here checks that Min is no greater than
            // Max.
            device.Motors[motIndex].Parameters.MinValue = long.Parse(ctrlMin.Text);
            device.Motors[motIndex].Parameters.MaxValue = long.Parse(ctrlMax.Text);

            // The low radio button maps to 0 and the high one to 1, mirroring how UpdateControls
            // selects them.
            device.Motors[motIndex].Parameters.SwitchEnable = ctrlSwitchEnableLow.IsChecked.Value ? 0 : 1;
            device.Motors[motIndex].Parameters.SwapSwitches = ctrlSwapSwitches.IsChecked.Value ? 1 : 0;
        }


        /// <summary>
        /// Colours the two limit indicators. They are transparent whenever the limit test is not
        /// running, and otherwise they show the switch states just read from the motor.
        /// </summary>
        private void UpdateLimits()
        {
            // A stopped timer means the test is off, so both indicators are cleared rather than
            // left showing a stale reading.
            if ((timer == null) || (timer.IsEnabled == false))
            {
                ctrlLimitHome.Fill = Brushes.Transparent;
                ctrlLimitMax.Fill = Brushes.Transparent;
            }
            else
            {
                try
                {
                    bool limitHome = false, limitMax = false;
                    // GetLimits reports both switch states through the ref arguments. Both start
                    // as false in case the call leaves one of them unset.
                    device.Motors[motIndex].GetLimits(ref limitHome, ref limitMax);
                    // A true flag is painted White and a false flag Lime. For example, limitHome
                    // true and limitMax false give a White home indicator and a Lime max
                    // indicator.
                    ctrlLimitHome.Fill = limitHome ? Brushes.White : Brushes.Lime;
                    ctrlLimitMax.Fill = limitMax ? Brushes.White : Brushes.Lime;
                }
                catch (Exception)
                {
                    // Any failure while reading clears both indicators, so an error does not
                    // propagate out of the 100 ms timer tick.
                    ctrlLimitHome.Fill = Brushes.Transparent;
                    ctrlLimitMax.Fill = Brushes.Transparent;   
                }
            }
        }        

        /// <summary>
        /// Reads the current position into ctrlPositionValue. A null position leaves the old text
        /// in place, and any exception is swallowed so that the timer tick and the button handlers
        /// that call this keep running.
        /// </summary>
        private void UpdatePosition()
        {
            try
            {
                double? pos = device.Motors[motIndex].GetPosition();
                if (pos.HasValue)
                {
                    // Invoke runs the update on the application's UI dispatcher. When the caller
                    // is already on that thread, as the handlers here are, the update runs
                    // immediately and synchronously.
                    Application.Current.Dispatcher.Invoke(new Action(delegate
                        {
                            // A nullable double's ToString gives the number's text in the current
                            // culture, possibly with decimals. The Move button later parses that
                            // text and rounds it.
                            ctrlPositionValue.Text = pos.ToString();
                        }));
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Enables or disables the motion and configuration buttons together while a hardware
        /// action is in progress. Buttons not listed here, such as power off, zero, copy and paste,
        /// are never switched.
        /// </summary>
        private void SetButtonsState(bool isEnabled)
        {
            Application.Current.Dispatcher.Invoke(new Action(delegate
            {
                // Stop is enabled in both states, so a move started with the other buttons
                // disabled can still be halted.
                btnPositionStop.IsEnabled = true;

                // The calls are synchronous, so callers can override individual buttons straight
                // afterwards, as the limit-test branch does.
                btnLimitsTest.IsEnabled = isEnabled;
                btnPositionMove.IsEnabled = isEnabled;
                btnPositionHome.IsEnabled = isEnabled;

                btnMoveLeft1.IsEnabled = isEnabled;
                btnMoveLeft2.IsEnabled = isEnabled;
                btnMoveLeft3.IsEnabled = isEnabled;
                btnMoveRight1.IsEnabled = isEnabled;
                btnMoveRight2.IsEnabled = isEnabled;
                btnMoveRight3.IsEnabled = isEnabled;

                btnRead.IsEnabled = isEnabled;
                btnSave.IsEnabled = isEnabled;
            }));
        }

        /// <summary>
        /// Ends the limit test if it is running and puts the test button's background back to the
        /// colour captured at load. Whether or not the test was running, the move watcher is always
        /// stopped too.
        /// </summary>
        private void StopTimer()
        {
            if ((timer != null) && (timer.IsEnabled))
            {
                // The background is restored only when the timer was actually running, which keeps
                // the captured brush from being reapplied needlessly.
                timer.Stop();
                btnLimitsTest.Background = buttonBackgroundBrush;
            }

            // Stopping the move watcher here means a later re-enable of the buttons is not undone
            // by a pending move tick.
            StopMoveTimer();
        }

        /// <summary>
        /// Stops the move poller only if it is running. A move already under way on the motor is
        /// not halted by this.
        /// </summary>
        private void StopMoveTimer()
        {
            if ((timerMove != null) && (timerMove.IsEnabled))
                timerMove.Stop();
        }


        /// <summary>
        /// Initial load: reads the parameters from the hardware, fills the form, shows the position
        /// and remembers the test button's default background.
        /// </summary>
        private void MotorV6_Loaded(object sender, RoutedEventArgs e)
        {
            // Unsubscribes first because WPF can raise Loaded again whenever the control re-enters
            // the visual tree. Without this, each re-entry would re-read the hardware and
            // overwrite unsaved edits.
            Loaded -= MotorV6_Loaded;

            // dont initialize in designmode!
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(this))
            {
                // The order matters. Parameters must be set before UpdateControls, because
                // UpdateControls returns early while Parameters is null.
                Parameters = device.Motors[motIndex].ReadParameters();
                UpdateControls();
                UpdatePosition();
                // The brush is captured only at runtime and after loading. Until then it is null,
                // and StopTimer would assign that null background.
                buttonBackgroundBrush = btnLimitsTest.Background;
            }
        }


        private void SaveToMotor()
        {
            // The buttons stay disabled while saving and are re-enabled whether or not the save
            // succeeds. A value that cannot be read restores the previous name and parameters.
            SetButtonsState(false);
            // Both snapshots are taken before SaveValues starts changing the motor's objects.
            // Clone gives a separate MotorParams, so the later edits do not reach the snapshot.
            string oldName = device.Motors[motIndex].Name;
            MotorParams oldParameters = (MotorParams)device.Motors[motIndex].Parameters.Clone();
            try
            {
                SaveValues();
            }
            catch (FormatException)
            {
                device.Motors[motIndex].SetName(oldName);
                // If the Parameters field refers to the same object as the motor's Parameters, as
                // it does after a paste, the field is moved to the snapshot as well. This keeps
                // the two as a single shared object after the rollback.
                if (Parameters == device.Motors[motIndex].Parameters)
                    Parameters = oldParameters;
                device.Motors[motIndex].Parameters = oldParameters;
                // A parse failure is reported through the board's error message, and nothing is
                // sent to the hardware.
                device.Motors[motIndex].ParentDevice.parentBoard.SendErrorMessage("Save Parameters failed");
                SetButtonsState(true);
                return;
            }

            // SaveParameters returns a success flag, which picks the message. For motIndex 1 the
            // key passed is "mot2".
            if (device.Motors[motIndex].Parameters.SaveParameters(device, "mot" + (motIndex + 1)))
                device.Motors[motIndex].ParentDevice.parentBoard.SendMessage("Save Parameters ok");
            else
                device.Motors[motIndex].ParentDevice.parentBoard.SendErrorMessage("Save Parameters failed"); 

            SetButtonsState(true);
        }

        /// <summary>
        /// Handles the Read, Save, limit-test, Copy and Paste buttons in one place, using an
        /// if/else chain on sender.
        /// </summary>
        private void btnCommand_Click(object sender, RoutedEventArgs e)
        {

            // Any button other than the limit test first stops both pollers and re-enables the
            // buttons. Read, Save, Copy and Paste therefore end a running limit test or move watch
            // before doing their own work.
            if (sender != btnLimitsTest)
            {
                StopTimer();
                SetButtonsState(true);
            }

            if (sender == btnRead)
            {
                SetButtonsState(false);
                // Reading replaces the Parameters field with a fresh result from the hardware and
                // redraws the form, discarding any unsaved edits.
                Parameters = device.Motors[motIndex].ReadParameters();
                UpdateControls();
                SetButtonsState(true);
            }
            else

            if (sender == btnSave)
            {
                SaveToMotor();
            }
            else

            if (sender == btnLimitsTest)
            {
                // The limit test toggles. A running test is stopped and the buttons re-enabled;
                // otherwise polling starts.
                if ((timer != null) && (timer.IsEnabled))
                {
                    StopTimer();
                    SetButtonsState(true);
                }
                else
                {
                    timer.Tick += timer_Tick;
                    // Sets a 100 ms poll, so the indicators refresh about ten times a second while
                    // the test is on.
                    timer.Interval = new TimeSpan(0, 0, 0, 0, 100);
                    timer.Start();

                    btnLimitsTest.Background = Brushes.Lime;

                    // Disabling everything leaves Stop enabled. The next two lines then flip that,
                    // so during the test only the test button itself can be used, to end it.
                    SetButtonsState(false);
                    btnLimitsTest.IsEnabled = true;
                    btnPositionStop.IsEnabled = false;
                }
            }
            else
            if (sender == btnCopy)
                // copy
                card.CopyParameters((MotorParams) device.Motors[motIndex].Parameters.Clone());
            else
            if (sender == btnPaste)
            {
                // paste
                device.Motors[motIndex].Parameters = (MotorParams)card.ParametersToCopy.Clone();
                // After a paste, Parameters and the motor's Parameters are the same object, which
                // the rollback in SaveToMotor checks for. The Clone on the line above keeps later
                // edits from changing the card's copy buffer.
                Parameters = device.Motors[motIndex].Parameters;
                UpdateControls();
            }

            // Runs for every button. Just after the test starts it shows the first reading
            // immediately; after any stop it clears the indicators.
            UpdateLimits();
        }

        /// <summary>
        /// Each limit-test tick only re-reads and repaints the switch indicators.
        /// </summary>
        private void timer_Tick(object sender, EventArgs e)
        {
            UpdateLimits();
        }

        /// <summary>
        /// A relative jog: the pressed button's Tag text is the signed step offset. For example, a
        /// Tag of "-100" calls Move(-100, false). A missing or non-numeric Tag makes int.Parse
        /// throw.
        /// </summary>
        private void btnMove_Click(object sender, RoutedEventArgs e)
        {
            int offset = int.Parse((sender as Button).Tag as string);

            // The buttons are disabled, and the watcher started, only when Move reports that the
            // command was accepted. A false result leaves the form unchanged.
            if (device.Motors[motIndex].Move(offset, false))
            {
                SetButtonsState(false);
                timerMove.Start();
            }
        }

        private void btnPosition_Click(object sender, RoutedEventArgs e)
        {
            // Discards any bytes already waiting in the device's input buffer before each position
            // command, so a stale reply is not taken as the answer to this one.
            device.DiscardInBuffer();

            if (sender == btnPositionMove)
            {
                // The position box may hold a decimal such as the text from GetPosition; it is
                // rounded to a whole step. Text that is not a number is ignored.
                double typedPosition;
                if (!double.TryParse(ctrlPositionValue.Text, out typedPosition))
                    return;
                // Math.Round uses banker's rounding by default, so 2.5 becomes 2, 3.5 becomes 4
                // and 7.4 becomes 7.
                int moveToPosition = (int)Math.Round(typedPosition);

                // This is an absolute move. As with a jog, the buttons stay disabled until
                // timerMove sees the motor idle.
                if (device.Motors[motIndex].MoveTo(moveToPosition, false))
                {
                    SetButtonsState(false);
                    timerMove.Start();
                }
            }
            else
            if (sender == btnPositionStop)
            {
                // The buttons come back at once, but timerMove is not stopped here. It keeps
                // polling and re-enables the buttons and refreshes the position once the motor
                // reports idle.
                device.Motors[motIndex].Stop();
                SetButtonsState(true);
            }
            else
            if (sender == btnPositionHome)
            {
                // HOME
                if (device.Motors[motIndex].Home(false))
                {
                    // Homing is watched the same way as a move: timerMove waits until IsHoming and
                    // IsMoving are both false.
                    SetButtonsState(false);
                    timerMove.Start();
                }
            }
            else
            if (sender == btnPowerOff)
                // power off
                device.Motors[motIndex].SetPowerOff();
            else
            if (sender == btnSetZero)
            {
                // set position zero in software
                device.Motors[motIndex].SetCurrentPosition(0);
                // Re-reads the position so the box shows the new zero, provided GetPosition
                // returns a value.
                UpdatePosition();
            }
        }

        /// <summary>
        /// Polls the motor state every 200 ms after a move or homing starts.
        /// </summary>
        private void timerMove_Tick(object sender, EventArgs e)
        {
            MotorState? state = device.Motors[motIndex].GetState();
            // A null state, meaning the read failed, keeps the timer running so it retries on the
            // next tick. Only a state read as neither homing nor moving ends the watch.
            if ((state.HasValue) && (!state.Value.IsHoming) && (!state.Value.IsMoving))
            {
                timerMove.Stop();
                SetButtonsState(true);
                // The position is refreshed only after the motor has stopped, so the box shows the
                // final value rather than an intermediate one.
                UpdatePosition();
            }
        }

        private void btnSetName_Click(object sender, RoutedEventArgs e)
        {
            // Changes only the name on the motor object. The parameters and the form's other
            // fields are untouched.
            device.Motors[motIndex].SetName(ctrlName.Text);
        }


        /// <summary>
        /// Fills the form's controls with default values for the motor type currently chosen in
        /// ctrlType. Nothing is written to the device until Save is used. The name and the
        /// power-off box are left as they are.
        /// </summary>
        private void btnFillInFromPreset_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // With no type selected, or a type that matches none of the cases, no control
                // changes. The catch below swallows any failure, such as a missing selection.
                string sType = ((ComboBoxItem)ctrlType.SelectedItem).Tag as string;

                // Every case below sets the same twelve controls, so whichever type is chosen, all
                // of them are overwritten together.
                switch (MotorParams.GetMotorTypeByString(sType))
                {
                    // For rotary stages, Min and Max are both filled with -1, and steps per
                    // revolution is also -1.
                    case MotorType.Rotarystage:
                        ctrlDirectionNormal.IsChecked = true;
                        ctrlAutoHome.IsChecked = false;
                        ctrlSpeed.Text = "10000";
                        ctrlSpeedHome.Text = "2000";
                        ctrlAcceleration.Text = "7500";
                        ctrlStepsPerRevolution.Text = "-1";
                        ctrlOffset.Text = "0";
                        ctrlBacklash.Text = "0";
                        ctrlMin.Text = "-1";
                        ctrlMax.Text = "-1";
                        ctrlSwitchEnableLow.IsChecked = true;
                        ctrlSwapSwitches.IsChecked = false;
                        break;

                    // Linear-stage defaults differ from the rotary ones only in the limits, 0 to
                    // 100000.
                    case MotorType.Linearstage:
                        ctrlDirectionNormal.IsChecked = true;
                        ctrlAutoHome.IsChecked = false;
                        ctrlSpeed.Text = "10000";
                        ctrlSpeedHome.Text = "2000";
                        ctrlAcceleration.Text = "7500";
                        ctrlStepsPerRevolution.Text = "-1";
                        ctrlOffset.Text = "0";
                        ctrlBacklash.Text = "0";
                        ctrlMin.Text = "0";
                        ctrlMax.Text = "100000";
                        ctrlSwitchEnableLow.IsChecked = true;
                        ctrlSwapSwitches.IsChecked = false;
                        break;
                    

                    // Polarizer
                    //
                    case MotorType.Polarizer:
                        // The polarizer defaults use a slower speed of 3000, a higher acceleration
                        // of 10000 and a fixed 28800 steps per revolution.
                        ctrlDirectionNormal.IsChecked = true;
                        ctrlAutoHome.IsChecked = false;
                        ctrlSpeed.Text = "3000";
                        ctrlSpeedHome.Text = "2000";
                        ctrlAcceleration.Text = "10000";
                        ctrlStepsPerRevolution.Text = "28800";
                        ctrlOffset.Text = "0";
                        ctrlBacklash.Text = "0";
                        ctrlMin.Text = "-1";
                        ctrlMax.Text = "-1";
                        ctrlSwitchEnableLow.IsChecked = true;
                        ctrlSwapSwitches.IsChecked = false;
                        break;                   
                        
                    // Image Mode
                    //
                    case MotorType.LinearStageImage1:
                    // Both image-mode types share one case through stacked labels, and so get
                    // identical defaults with a maximum of 25000.
                    case MotorType.LinearStageImage2:
                        ctrlDirectionNormal.IsChecked = true;
                        ctrlAutoHome.IsChecked = false;
                        ctrlSpeed.Text = "10000";
                        ctrlSpeedHome.Text = "2000";
                        ctrlAcceleration.Text = "7500";
                        ctrlStepsPerRevolution.Text = "-1";
                        ctrlOffset.Text = "0";
                        ctrlBacklash.Text = "0";
                        ctrlMin.Text = "0";
                        ctrlMax.Text = "25000";
                        ctrlSwitchEnableLow.IsChecked = true;
                        ctrlSwapSwitches.IsChecked = false;
                        break;

                    // ND-Filter
                    //
                    case MotorType.ND_Linear1:
                    // Both ND linear types share these defaults. This is the only preset here with
                    // a negative minimum, -10000.
                    case MotorType.ND_Linear2:
                        ctrlDirectionNormal.IsChecked = true;
                        ctrlAutoHome.IsChecked = false;
                        ctrlSpeed.Text = "10000";
                        ctrlSpeedHome.Text = "2000";
                        ctrlAcceleration.Text = "7500";
                        ctrlStepsPerRevolution.Text = "17600";
                        ctrlOffset.Text = "0";
                        ctrlBacklash.Text = "0";
                        ctrlMin.Text = "-10000";
                        ctrlMax.Text = "100000";
                        ctrlSwitchEnableLow.IsChecked = true;
                        ctrlSwapSwitches.IsChecked = false;
                        break;
                    

                    // AAS-Filter
                    //
                    case MotorType.AASFilter:

                        // The AAS filter defaults run at 1000 for both travel and homing speed,
                        // with 800 steps per revolution.
                        ctrlDirectionNormal.IsChecked = true;
                        ctrlAutoHome.IsChecked = false;
                        ctrlSpeed.Text = "1000";
                        ctrlSpeedHome.Text = "1000";
                        ctrlAcceleration.Text = "7500";
                        ctrlStepsPerRevolution.Text = "800";
                        ctrlOffset.Text = "0";
                        ctrlBacklash.Text = "0";
                        ctrlMin.Text = "-1";
                        ctrlMax.Text = "-1";
                        ctrlSwitchEnableLow.IsChecked = true;
                        ctrlSwapSwitches.IsChecked = false;
                        break;
                }
                             
               
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Applies a named preset directly to the motor's name and parameter object, then shows it
        /// in the form and copies the form back into the device. Nothing is sent to the board here;
        /// btnType_Click follows with SaveToMotor.
        /// </summary>
        private void ctrlPreset_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // The selected item's Tag names the preset. An unknown tag falls to default and
                // returns before the form is touched.
                string sName = ((ComboBoxItem)ctrlPreset.SelectedItem).Tag as string;

                switch (sName)
                {
                    // The test preset is a complete rotary-stage configuration. Like every full
                    // preset below, it sets PowerOffAfterMovement to 1.
                    case "test":
                        device.Motors[motIndex].SetName("Test");
                        device.Motors[motIndex].Parameters.Type = "rotarystage";
                        device.Motors[motIndex].Parameters.Direction = 0;
                        device.Motors[motIndex].Parameters.AutoHome = 0;
                        device.Motors[motIndex].Parameters.PowerOffAfterMovement = 1;
                        device.Motors[motIndex].Parameters.Speed = 10000;
                        device.Motors[motIndex].Parameters.SpeedHome = 2000;
                        device.Motors[motIndex].Parameters.Acceleration = 7500;
                        device.Motors[motIndex].Parameters.StepsPerRevolution = -1;
                        device.Motors[motIndex].Parameters.Offset = 0;
                        device.Motors[motIndex].Parameters.Backlash = 0;
                        device.Motors[motIndex].Parameters.MinValue = -1;
                        device.Motors[motIndex].Parameters.MaxValue = -1;
                        device.Motors[motIndex].Parameters.SwitchEnable = 0;
                        device.Motors[motIndex].Parameters.SwapSwitches = 0;
                        break;
                    
                    // The disabled preset changes only the name and the type, so all other stored
                    // parameters keep their earlier values.
                    case "disabled":
                        device.Motors[motIndex].SetName("");
                        device.Motors[motIndex].Parameters.Type = "disabled";
                        break;

                    // The two in/out linear presets differ only in name and in MaxValue: 100000
                    // here and 89000 in the next case.
                    case "lin_pol":
                        device.Motors[motIndex].SetName("Polarizer In/Out");
                        device.Motors[motIndex].Parameters.Type = "linearstage";
                        device.Motors[motIndex].Parameters.Direction = 1;
                        device.Motors[motIndex].Parameters.AutoHome = 0;
                        device.Motors[motIndex].Parameters.PowerOffAfterMovement = 1;
                        device.Motors[motIndex].Parameters.Speed = 10000;
                        device.Motors[motIndex].Parameters.SpeedHome = 10000;
                        device.Motors[motIndex].Parameters.Acceleration = 7500;
                        device.Motors[motIndex].Parameters.StepsPerRevolution = -1;
                        device.Motors[motIndex].Parameters.Offset = 0;
                        device.Motors[motIndex].Parameters.Backlash = 0;
                        device.Motors[motIndex].Parameters.MinValue = 0;
                        device.Motors[motIndex].Parameters.MaxValue = 100000;
                        device.Motors[motIndex].Parameters.SwitchEnable = 1;
                        device.Motors[motIndex].Parameters.SwapSwitches = 0;
                        break;

                    case "lin_ana":
                        device.Motors[motIndex].SetName("Analyzer In/Out");
                        device.Motors[motIndex].Parameters.Type = "linearstage";
                        device.Motors[motIndex].Parameters.Direction = 1;
                        device.Motors[motIndex].Parameters.AutoHome = 0;
                        device.Motors[motIndex].Parameters.PowerOffAfterMovement = 1;
                        device.Motors[motIndex].Parameters.Speed = 10000;
                        device.Motors[motIndex].Parameters.SpeedHome = 10000;
                        device.Motors[motIndex].Parameters.Acceleration = 7500;
                        device.Motors[motIndex].Parameters.StepsPerRevolution = -1;
                        device.Motors[motIndex].Parameters.Offset = 0;
                        device.Motors[motIndex].Parameters.Backlash = 0;
                        device.Motors[motIndex].Parameters.MinValue = 0;
                        device.Motors[motIndex].Parameters.MaxValue = 89000;
                        device.Motors[motIndex].Parameters.SwitchEnable = 1;
                        device.Motors[motIndex].Parameters.SwapSwitches = 0;
                        break;


                    // The polarizer and analyzer presets are identical apart from the name,
                    // including 115200 steps per revolution.
                    case "pol":
                        device.Motors[motIndex].SetName("Polarizer");
                        device.Motors[motIndex].Parameters.Type = "polarizer";
                        device.Motors[motIndex].Parameters.Direction = 1;
                        device.Motors[motIndex].Parameters.AutoHome = 0;
                        device.Motors[motIndex].Parameters.PowerOffAfterMovement = 1;
                        device.Motors[motIndex].Parameters.Speed = 3000;
                        device.Motors[motIndex].Parameters.SpeedHome = 10000;
                        device.Motors[motIndex].Parameters.Acceleration = 10000;
                        device.Motors[motIndex].Parameters.StepsPerRevolution = 115200;
                        device.Motors[motIndex].Parameters.Offset = 0;
                        device.Motors[motIndex].Parameters.Backlash = 0;
                        device.Motors[motIndex].Parameters.MinValue = -1;
                        device.Motors[motIndex].Parameters.MaxValue = -1;
                        device.Motors[motIndex].Parameters.SwitchEnable = 0;
                        device.Motors[motIndex].Parameters.SwapSwitches = 0;
                        break;
                                                
                    case "ana":
                        device.Motors[motIndex].SetName("Analyzer");
                        device.Motors[motIndex].Parameters.Type = "polarizer";
                        device.Motors[motIndex].Parameters.Direction = 1;
                        device.Motors[motIndex].Parameters.AutoHome = 0;
                        device.Motors[motIndex].Parameters.PowerOffAfterMovement = 1;
                        device.Motors[motIndex].Parameters.Speed = 3000;
                        device.Motors[motIndex].Parameters.SpeedHome = 10000;
                        device.Motors[motIndex].Parameters.Acceleration = 10000;
                        device.Motors[motIndex].Parameters.StepsPerRevolution = 115200;
                        device.Motors[motIndex].Parameters.Offset = 0;
                        device.Motors[motIndex].Parameters.Backlash = 0;
                        device.Motors[motIndex].Parameters.MinValue = -1;
                        device.Motors[motIndex].Parameters.MaxValue = -1;
                        device.Motors[motIndex].Parameters.SwitchEnable = 0;
                        device.Motors[motIndex].Parameters.SwapSwitches = 0;
                        break;


                    // The two ND presets differ only in the type string, nd_linear1 versus
                    // nd_linear2.
                    case "lin_nd1":
                        device.Motors[motIndex].SetName("ND-Filter");
                        device.Motors[motIndex].Parameters.Type = "nd_linear1";
                        device.Motors[motIndex].Parameters.Direction = 1;
                        device.Motors[motIndex].Parameters.AutoHome = 0;
                        device.Motors[motIndex].Parameters.PowerOffAfterMovement = 1;
                        device.Motors[motIndex].Parameters.Speed = 10000;
                        device.Motors[motIndex].Parameters.SpeedHome = 10000;
                        device.Motors[motIndex].Parameters.Acceleration = 7500;
                        device.Motors[motIndex].Parameters.StepsPerRevolution = 17600;
                        device.Motors[motIndex].Parameters.Offset = 0;
                        device.Motors[motIndex].Parameters.Backlash = 0;
                        device.Motors[motIndex].Parameters.MinValue = -10000;
                        device.Motors[motIndex].Parameters.MaxValue = 100000;
                        device.Motors[motIndex].Parameters.SwitchEnable = 1;
                        device.Motors[motIndex].Parameters.SwapSwitches = 0;
                        break;

                    case "lin_nd2":
                        device.Motors[motIndex].SetName("ND-Filter");
                        device.Motors[motIndex].Parameters.Type = "nd_linear2";
                        device.Motors[motIndex].Parameters.Direction = 1;
                        device.Motors[motIndex].Parameters.AutoHome = 0;
                        device.Motors[motIndex].Parameters.PowerOffAfterMovement = 1;
                        device.Motors[motIndex].Parameters.Speed = 10000;
                        device.Motors[motIndex].Parameters.SpeedHome = 10000;
                        device.Motors[motIndex].Parameters.Acceleration = 7500;
                        device.Motors[motIndex].Parameters.StepsPerRevolution = 17600;
                        device.Motors[motIndex].Parameters.Offset = 0;
                        device.Motors[motIndex].Parameters.Backlash = 0;
                        device.Motors[motIndex].Parameters.MinValue = -10000;
                        device.Motors[motIndex].Parameters.MaxValue = 100000;
                        device.Motors[motIndex].Parameters.SwitchEnable = 1;
                        device.Motors[motIndex].Parameters.SwapSwitches = 0;
                        break;


                    // The cleanline and edge-filter presets are rotary stages with the high switch
                    // level. They differ only in the name and the travel speed, 2000 here and
                    // 10000 in the next case.
                    case "cleanline":
                        device.Motors[motIndex].SetName("Cleanline-Filter");
                        device.Motors[motIndex].Parameters.Type = "rotarystage";
                        device.Motors[motIndex].Parameters.Direction = 0;
                        device.Motors[motIndex].Parameters.AutoHome = 0;
                        device.Motors[motIndex].Parameters.PowerOffAfterMovement = 1;
                        device.Motors[motIndex].Parameters.Speed = 2000;
                        device.Motors[motIndex].Parameters.SpeedHome = 10000;
                        device.Motors[motIndex].Parameters.Acceleration = 7500;
                        device.Motors[motIndex].Parameters.StepsPerRevolution = -1;
                        device.Motors[motIndex].Parameters.Offset = 0;
                        device.Motors[motIndex].Parameters.Backlash = 0;
                        device.Motors[motIndex].Parameters.MinValue = -1;
                        device.Motors[motIndex].Parameters.MaxValue = -1;
                        device.Motors[motIndex].Parameters.SwitchEnable = 1;
                        device.Motors[motIndex].Parameters.SwapSwitches = 0;
                        break;

                       

                    case "edgefilter":
                        device.Motors[motIndex].SetName("Edge-Filter");
                        device.Motors[motIndex].Parameters.Type = "rotarystage";
                        device.Motors[motIndex].Parameters.Direction = 0;
                        device.Motors[motIndex].Parameters.AutoHome = 0;
                        device.Motors[motIndex].Parameters.PowerOffAfterMovement = 1;
                        device.Motors[motIndex].Parameters.Speed = 10000;
                        device.Motors[motIndex].Parameters.SpeedHome = 10000;
                        device.Motors[motIndex].Parameters.Acceleration = 7500;
                        device.Motors[motIndex].Parameters.StepsPerRevolution = -1;
                        device.Motors[motIndex].Parameters.Offset = 0;
                        device.Motors[motIndex].Parameters.Backlash = 0;
                        device.Motors[motIndex].Parameters.MinValue = -1;
                        device.Motors[motIndex].Parameters.MaxValue = -1;
                        device.Motors[motIndex].Parameters.SwitchEnable = 1;
                        device.Motors[motIndex].Parameters.SwapSwitches = 0;
                        break;
                        

                    // The image-mode preset has the largest travel range of the linear presets, 0
                    // to 127500.
                    case "lin_img_mode":
                        device.Motors[motIndex].SetName("Image-Mode");
                        device.Motors[motIndex].Parameters.Type = "linearstage";
                        device.Motors[motIndex].Parameters.Direction = 1;
                        device.Motors[motIndex].Parameters.AutoHome = 0;
                        device.Motors[motIndex].Parameters.PowerOffAfterMovement = 1;
                        device.Motors[motIndex].Parameters.Speed = 10000;
                        device.Motors[motIndex].Parameters.SpeedHome = 10000;
                        device.Motors[motIndex].Parameters.Acceleration = 7500;
                        device.Motors[motIndex].Parameters.StepsPerRevolution = -1;
                        device.Motors[motIndex].Parameters.Offset = 0;
                        device.Motors[motIndex].Parameters.Backlash = 0;
                        device.Motors[motIndex].Parameters.MinValue = 0;
                        device.Motors[motIndex].Parameters.MaxValue = 127500;
                        device.Motors[motIndex].Parameters.SwitchEnable = 1;
                        device.Motors[motIndex].Parameters.SwapSwitches = 0;
                        break;

                    // The Bragg preset is a linear stage with normal direction and both speeds at
                    // 2000.
                    case "lin_bragg":
                        device.Motors[motIndex].SetName("Bragg-Filter");
                        device.Motors[motIndex].Parameters.Type = "linearstage";
                        device.Motors[motIndex].Parameters.Direction = 0;
                        device.Motors[motIndex].Parameters.AutoHome = 0;
                        device.Motors[motIndex].Parameters.PowerOffAfterMovement = 1;
                        device.Motors[motIndex].Parameters.Speed = 2000;
                        device.Motors[motIndex].Parameters.SpeedHome = 2000;
                        device.Motors[motIndex].Parameters.Acceleration = 7500;
                        device.Motors[motIndex].Parameters.StepsPerRevolution = -1;
                        device.Motors[motIndex].Parameters.Offset = 0;
                        device.Motors[motIndex].Parameters.Backlash = 0;
                        device.Motors[motIndex].Parameters.MinValue = 0;
                        device.Motors[motIndex].Parameters.MaxValue = 60000;
                        device.Motors[motIndex].Parameters.SwitchEnable = 1;
                        device.Motors[motIndex].Parameters.SwapSwitches = 0;
                        break;

                        
                    // All of the alignment presets from here down share the same values: direction
                    // 0, limits 0 to 15000, high switch level and swapped switches. Each differs
                    // only in its name and in alignx versus aligny.
                    case "align_edge_x":
                        device.Motors[motIndex].SetName("Edge-Align");
                        device.Motors[motIndex].Parameters.Type = "alignx";
                        device.Motors[motIndex].Parameters.Direction = 0;
                        device.Motors[motIndex].Parameters.AutoHome = 0;
                        device.Motors[motIndex].Parameters.PowerOffAfterMovement = 1;
                        device.Motors[motIndex].Parameters.Speed = 10000;
                        device.Motors[motIndex].Parameters.SpeedHome = 10000;
                        device.Motors[motIndex].Parameters.Acceleration = 7500;
                        device.Motors[motIndex].Parameters.StepsPerRevolution = -1;
                        device.Motors[motIndex].Parameters.Offset = 0;
                        device.Motors[motIndex].Parameters.Backlash = 0;
                        device.Motors[motIndex].Parameters.MinValue = 0;
                        device.Motors[motIndex].Parameters.MaxValue = 15000;
                        device.Motors[motIndex].Parameters.SwitchEnable = 1;
                        device.Motors[motIndex].Parameters.SwapSwitches = 1;
                        break;

                    case "align_edge_y":
                        device.Motors[motIndex].SetName("Edge-Align");
                        device.Motors[motIndex].Parameters.Type = "aligny";
                        device.Motors[motIndex].Parameters.Direction = 0;
                        device.Motors[motIndex].Parameters.AutoHome = 0;
                        device.Motors[motIndex].Parameters.PowerOffAfterMovement = 1;
                        device.Motors[motIndex].Parameters.Speed = 10000;
                        device.Motors[motIndex].Parameters.SpeedHome = 10000;
                        device.Motors[motIndex].Parameters.Acceleration = 7500;
                        device.Motors[motIndex].Parameters.StepsPerRevolution = -1;
                        device.Motors[motIndex].Parameters.Offset = 0;
                        device.Motors[motIndex].Parameters.Backlash = 0;
                        device.Motors[motIndex].Parameters.MinValue = 0;
                        device.Motors[motIndex].Parameters.MaxValue = 15000;
                        device.Motors[motIndex].Parameters.SwitchEnable = 1;
                        device.Motors[motIndex].Parameters.SwapSwitches = 1;
                        break;
                        

                    // The same alignment values are used here, under the Raman-Align name.
                    case "align_ent_x":
                        device.Motors[motIndex].SetName("Raman-Align");
                        device.Motors[motIndex].Parameters.Type = "alignx";
                        device.Motors[motIndex].Parameters.Direction = 0;
                        device.Motors[motIndex].Parameters.AutoHome = 0;
                        device.Motors[motIndex].Parameters.PowerOffAfterMovement = 1;
                        device.Motors[motIndex].Parameters.Speed = 10000;
                        device.Motors[motIndex].Parameters.SpeedHome = 10000;
                        device.Motors[motIndex].Parameters.Acceleration = 7500;
                        device.Motors[motIndex].Parameters.StepsPerRevolution = -1;
                        device.Motors[motIndex].Parameters.Offset = 0;
                        device.Motors[motIndex].Parameters.Backlash = 0;
                        device.Motors[motIndex].Parameters.MinValue = 0;
                        device.Motors[motIndex].Parameters.MaxValue = 15000;
                        device.Motors[motIndex].Parameters.SwitchEnable = 1;
                        device.Motors[motIndex].Parameters.SwapSwitches = 1;
                        break;

                    case "align_ent_y":
                        device.Motors[motIndex].SetName("Raman-Align");
                        device.Motors[motIndex].Parameters.Type = "aligny";
                        device.Motors[motIndex].Parameters.Direction = 0;
                        device.Motors[motIndex].Parameters.AutoHome = 0;
                        device.Motors[motIndex].Parameters.PowerOffAfterMovement = 1;
                        device.Motors[motIndex].Parameters.Speed = 10000;
                        device.Motors[motIndex].Parameters.SpeedHome = 10000;
                        device.Motors[motIndex].Parameters.Acceleration = 7500;
                        device.Motors[motIndex].Parameters.StepsPerRevolution = -1;
                        device.Motors[motIndex].Parameters.Offset = 0;
                        device.Motors[motIndex].Parameters.Backlash = 0;
                        device.Motors[motIndex].Parameters.MinValue = 0;
                        device.Motors[motIndex].Parameters.MaxValue = 15000;
                        device.Motors[motIndex].Parameters.SwitchEnable = 1;
                        device.Motors[motIndex].Parameters.SwapSwitches = 1;
                        break;

                        
                    // The same alignment values are used here, under the Laser-Align name.
                    case "align_laser_x":
                        device.Motors[motIndex].SetName("Laser-Align");
                        device.Motors[motIndex].Parameters.Type = "alignx";
                        device.Motors[motIndex].Parameters.Direction = 0;
                        device.Motors[motIndex].Parameters.AutoHome = 0;
                        device.Motors[motIndex].Parameters.PowerOffAfterMovement = 1;
                        device.Motors[motIndex].Parameters.Speed = 10000;
                        device.Motors[motIndex].Parameters.SpeedHome = 10000;
                        device.Motors[motIndex].Parameters.Acceleration = 7500;
                        device.Motors[motIndex].Parameters.StepsPerRevolution = -1;
                        device.Motors[motIndex].Parameters.Offset = 0;
                        device.Motors[motIndex].Parameters.Backlash = 0;
                        device.Motors[motIndex].Parameters.MinValue = 0;
                        device.Motors[motIndex].Parameters.MaxValue = 15000;
                        device.Motors[motIndex].Parameters.SwitchEnable = 1;
                        device.Motors[motIndex].Parameters.SwapSwitches = 1;
                        break;

                    case "align_laser_y":
                        device.Motors[motIndex].SetName("Laser-Align");
                        device.Motors[motIndex].Parameters.Type = "aligny";
                        device.Motors[motIndex].Parameters.Direction = 0;
                        device.Motors[motIndex].Parameters.AutoHome = 0;
                        device.Motors[motIndex].Parameters.PowerOffAfterMovement = 1;
                        device.Motors[motIndex].Parameters.Speed = 10000;
                        device.Motors[motIndex].Parameters.SpeedHome = 10000;
                        device.Motors[motIndex].Parameters.Acceleration = 7500;
                        device.Motors[motIndex].Parameters.StepsPerRevolution = -1;
                        device.Motors[motIndex].Parameters.Offset = 0;
                        device.Motors[motIndex].Parameters.Backlash = 0;
                        device.Motors[motIndex].Parameters.MinValue = 0;
                        device.Motors[motIndex].Parameters.MaxValue = 15000;
                        device.Motors[motIndex].Parameters.SwitchEnable = 1;
                        device.Motors[motIndex].Parameters.SwapSwitches = 1;
                        break;

                   
                    // The same alignment values are used here, under the Auto-Align1 name.
                    case "align_auto1_x":
                        device.Motors[motIndex].SetName("Auto-Align1");
                        device.Motors[motIndex].Parameters.Type = "alignx";
                        device.Motors[motIndex].Parameters.Direction = 0;
                        device.Motors[motIndex].Parameters.AutoHome = 0;
                        device.Motors[motIndex].Parameters.PowerOffAfterMovement = 1;
                        device.Motors[motIndex].Parameters.Speed = 10000;
                        device.Motors[motIndex].Parameters.SpeedHome = 10000;
                        device.Motors[motIndex].Parameters.Acceleration = 7500;
                        device.Motors[motIndex].Parameters.StepsPerRevolution = -1;
                        device.Motors[motIndex].Parameters.Offset = 0;
                        device.Motors[motIndex].Parameters.Backlash = 0;
                        device.Motors[motIndex].Parameters.MinValue = 0;
                        device.Motors[motIndex].Parameters.MaxValue = 15000;
                        device.Motors[motIndex].Parameters.SwitchEnable = 1;
                        device.Motors[motIndex].Parameters.SwapSwitches = 1;
                        break;

                    case "align_auto1_y":
                        device.Motors[motIndex].SetName("Auto-Align1");
                        device.Motors[motIndex].Parameters.Type = "aligny";
                        device.Motors[motIndex].Parameters.Direction = 0;
                        device.Motors[motIndex].Parameters.AutoHome = 0;
                        device.Motors[motIndex].Parameters.PowerOffAfterMovement = 1;
                        device.Motors[motIndex].Parameters.Speed = 10000;
                        device.Motors[motIndex].Parameters.SpeedHome = 10000;
                        device.Motors[motIndex].Parameters.Acceleration = 7500;
                        device.Motors[motIndex].Parameters.StepsPerRevolution = -1;
                        device.Motors[motIndex].Parameters.Offset = 0;
                        device.Motors[motIndex].Parameters.Backlash = 0;
                        device.Motors[motIndex].Parameters.MinValue = 0;
                        device.Motors[motIndex].Parameters.MaxValue = 15000;
                        device.Motors[motIndex].Parameters.SwitchEnable = 1;
                        device.Motors[motIndex].Parameters.SwapSwitches = 1;
                        break;

                    
                    // The same alignment values are used here, under the Auto-Align2 name.
                    case "align_auto2_x":
                        device.Motors[motIndex].SetName("Auto-Align2");
                        device.Motors[motIndex].Parameters.Type = "alignx";
                        device.Motors[motIndex].Parameters.Direction = 0;
                        device.Motors[motIndex].Parameters.AutoHome = 0;
                        device.Motors[motIndex].Parameters.PowerOffAfterMovement = 1;
                        device.Motors[motIndex].Parameters.Speed = 10000;
                        device.Motors[motIndex].Parameters.SpeedHome = 10000;
                        device.Motors[motIndex].Parameters.Acceleration = 7500;
                        device.Motors[motIndex].Parameters.StepsPerRevolution = -1;
                        device.Motors[motIndex].Parameters.Offset = 0;
                        device.Motors[motIndex].Parameters.Backlash = 0;
                        device.Motors[motIndex].Parameters.MinValue = 0;
                        device.Motors[motIndex].Parameters.MaxValue = 15000;
                        device.Motors[motIndex].Parameters.SwitchEnable = 1;
                        device.Motors[motIndex].Parameters.SwapSwitches = 1;
                        break;

                    case "align_auto2_y":
                        device.Motors[motIndex].SetName("Auto-Align2");
                        device.Motors[motIndex].Parameters.Type = "aligny";
                        device.Motors[motIndex].Parameters.Direction = 0;
                        device.Motors[motIndex].Parameters.AutoHome = 0;
                        device.Motors[motIndex].Parameters.PowerOffAfterMovement = 1;
                        device.Motors[motIndex].Parameters.Speed = 10000;
                        device.Motors[motIndex].Parameters.SpeedHome = 10000;
                        device.Motors[motIndex].Parameters.Acceleration = 7500;
                        device.Motors[motIndex].Parameters.StepsPerRevolution = -1;
                        device.Motors[motIndex].Parameters.Offset = 0;
                        device.Motors[motIndex].Parameters.Backlash = 0;
                        device.Motors[motIndex].Parameters.MinValue = 0;
                        device.Motors[motIndex].Parameters.MaxValue = 15000;
                        device.Motors[motIndex].Parameters.SwitchEnable = 1;
                        device.Motors[motIndex].Parameters.SwapSwitches = 1;
                        break;

                    default:
                        // Returning here skips the UpdateControls and SaveValues round trip below
                        // for any unrecognised tag.
                        return;
                }

                // The form is redrawn from the preset first, and then SaveValues copies the
                // displayed values back into the device. The device therefore ends up holding
                // exactly what the form shows, including the type that UpdateControls chose in
                // ctrlType.
                UpdateControls();
                SaveValues();
            }
            catch (Exception)
            {
            }
        }
        
        /// <summary>
        /// Quick-select buttons. Setting SelectedIndex raises SelectionChanged synchronously when
        /// the index actually changes, which applies that preset, and SaveToMotor then writes the
        /// result to the board. If the index is already selected, no event fires and the form is
        /// saved as it stands.
        /// </summary>
        private void btnType_Click(object sender, RoutedEventArgs e)
        {
            if (sender == btnDisabled)
                ctrlPreset.SelectedIndex = 1;

            if (sender == btnTest)
                ctrlPreset.SelectedIndex = 0;

            // This runs for either button, so the board receives the form's current values even
            // when no preset was applied.
            SaveToMotor();
        }
    }
}
