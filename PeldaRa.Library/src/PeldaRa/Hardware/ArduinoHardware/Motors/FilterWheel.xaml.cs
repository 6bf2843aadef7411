/*
 * Builds a two-wheel filter picker for one motor: one button per filter label in each of two
 * stacks. Each button's state shows either the wheel's current hardware position (Active) or a
 * chosen position that has not been sent yet (Selected). The motor constructor reads the current
 * wheel positions and the beam-path input from the active setup. Filter-button clicks change only
 * the pending choice and refresh the summed ND, transmission and laser-power text. The move, home
 * and infinite buttons reach the hardware through the motor and an optional separate shutter
 * motor.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

using PeldaRa.Hardware.Microscope;
using PeldaRa.Hardware.ArduinoHardware.Motors.Controls;
using PeldaRa.Hardware.LightSource;
using PeldaRa.Hardware.Setup;

using PeldaRa.Library.Tools;

namespace PeldaRa.Hardware.ArduinoHardware.Motors
{
    /// <summary>
    /// Interaction logic for FilterWheel.xaml
    /// </summary>
    public partial class FilterWheel : UserControl
    {
        /// <summary>
        /// Supplies the label arrays, the port and the filter commands used throughout; it stays
        /// null when the parameterless constructor is used.
        /// </summary>
        public Motor motor = null;
        /// <summary>
        /// Filled by ReadFilterPosition and then used as a zero-based child index; it stays 0 if
        /// the port does not open, so the first button of each wheel is then marked active.
        /// </summary>
        public int Wheel1Position = 0;
        public int Wheel2Position = 0;

        /// <summary>
        /// The button last clicked or marked active on each wheel; its Text feeds the ND sum and
        /// its one-based Position is what gets sent to the hardware.
        /// </summary>
        private FilterWheelButton Filter1Selected = null;
        private FilterWheelButton Filter2Selected = null;

        /// <summary>
        /// Shutter motor resolved from the filter motor's UsedShutterForInfinite ID; it stays null
        /// when no motor has that ID.
        /// </summary>
        private Motor ShutterForInfinite = null;

        public FilterWheel()
        {
            InitializeComponent();

            // Only this constructor hides the laser-power text when laser-power calculation is
            // disabled; the motor constructor leaves it as defined in XAML.
            if (!Library.Global.application.ApplicationSettings.LaserPowerCalculationIsEnabled)
                this.laserPower.Visibility = Visibility.Collapsed;
        }
        public FilterWheel(Motor motor)
        {
            InitializeComponent();
            this.motor = motor;

            StackWheel1.Children.Clear();
            StackWheel2.Children.Clear();

            // Filter2Strings is read with the same index, so it must be at least as long as
            // Filter1Strings; Position is one-based, so the third label gets "3".
            for (int i = 0; i < motor.Filter1Strings.Length; i++)
            {
                FilterWheelButton FWButton1 = new FilterWheelButton()
                {
                    Text = motor.Filter1Strings[i],
                    Position = (i + 1).ToString(),
                    State = State.None
                };
                FWButton1.Click += FilterWheelButton1_Click;
                StackWheel1.Children.Add(FWButton1);

                FilterWheelButton FWButton2 = new FilterWheelButton()
                {
                    Text = motor.Filter2Strings[i],
                    Position = (i + 1).ToString(),
                    State = State.None
                };
                FWButton2.Click += FilterWheelButton2_Click;
                StackWheel2.Children.Add(FWButton2);
            }

            if (motor.parent.Open())
            {
                // The return value is not acted on; whatever the call leaves in the two fields is
                // used below.
                if (motor.ReadFilterPosition(ref Wheel1Position, ref Wheel2Position))
                {
                }
            }                

            // These are zero-based child indices, unlike the one-based Position text; a value at
            // or beyond the button count throws here.
            Filter1Selected = (FilterWheelButton)StackWheel1.Children[Wheel1Position];
            Filter2Selected = (FilterWheelButton)StackWheel2.Children[Wheel2Position];
            Filter1Selected.State = State.Active;
            Filter2Selected.State = State.Active;

            ShutterForInfinite = ArduinoHardware.GetMotorByHardwareID(motor.UsedShutterForInfinite);
            if (ShutterForInfinite != null) btnInfinite.Visibility = Visibility.Visible;
            else btnInfinite.Visibility = Visibility.Collapsed;

            UpdateTotalND();
            
            this.groupBeamPath.Visibility = motor.FilterwheelUseLeftOrRightEntrance ? Visibility.Visible : Visibility.Collapsed;
            if (motor.FilterwheelUseLeftOrRightEntrance)
            {
                this.ctrlBeampath1.Content = motor.FilterPath1Name;
                this.ctrlBeampath2.Content = motor.FilterPath2Name;
            }
            // Path 1 is the default. A "UsedInput" parameter of "in1" keeps it, and any other
            // value switches to path 2. With no setup, object or parameter, path 1 stays checked.
            this.ctrlBeampath1.IsChecked = true;
            Setup.Setup setup = Setup.Setup.ByName(Library.Global.application.ApplicationSettings.Settings.General.ActiveSetup);
            if (setup != null)
            {
                PeldaRa.Hardware.Setup.Object hwObj = setup.GetObjectByID(this.motor.GetHardwareID());
                if (hwObj != null) 
                {
                    PeldaRa.Hardware.Setup.Parameter hwParam = hwObj.GetParameter("UsedInput");
                    if (hwParam != null)
                    {
                        if (hwParam.Value == "in1") this.ctrlBeampath1.IsChecked = true;
                        else this.ctrlBeampath2.IsChecked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Treats each selected label as an ND value and adds the two. Transmission is 10^-ND
        /// percent, and laser power is the source power scaled by that percentage.
        /// </summary>
        public void UpdateTotalND()
        {
            try
            {
                double nd1 = XML.StringToDouble(Filter1Selected.Text);
                double nd2 = XML.StringToDouble(Filter2Selected.Text);

                double totalND = nd1 + nd2;
                this.totalND.Text = "Total ND: " + totalND.ToString("#0.00");
                // Example: ND 1.0 + 0.5 = 1.5 gives 10^-1.5 × 100 ≈ 3.16228, shown as
                // "Transmission: 3.16228%".
                double transmission = (Math.Pow(10, totalND * -1) * 100);
                this.totalND.Text += "   Transmission: " + transmission.ToString("#0.00000") + "%";

                Setup.Setup setup = Setup.Setup.ByName(Library.Global.application.ApplicationSettings.Settings.General.ActiveSetup);
                if (setup != null)
                {
                    PeldaRa.Hardware.LightSource.LightSource laser = PeldaRa.Hardware.LightSource.LightSource.ByName(setup.LightSource);
                    PeldaRa.Hardware.Microscope.Microscope microscope = setup.GetUsedMicroscope();
                    if (microscope != null && laser != null)
                    {
                        // Power is looked up by the active objective index; without a microscope,
                        // entry 0 is used; without a light source, the laser-power text is left
                        // unchanged.
                        double power = laser.LaserPower[microscope.ActiveObjectiveIndex];
                        // The template holds a single "0", replaced by the computed milliwatts: 20
                        // mW × 3.16228 / 100 shows "Laser-Power: 0.632mW".
                        this.laserPower.Text = "Laser-Power: 0mW".Replace("0", ((power * transmission) / 100).ToString("#0.000"));
                    }
                    else if(microscope == null && laser != null)
                    {
                        double power = laser.LaserPower[0];
                        this.laserPower.Text = "Laser-Power: 0mW".Replace("0", ((power * transmission) / 100).ToString("#0.000"));
                    }
                }                
            }
            catch
            {
                // Reached when any step throws, for example a null selected button or a failure
                // while parsing or looking up the setup.
                this.totalND.Text = "Total ND: infinite";
                this.laserPower.Text = "Laser-Power: 0mW";
            }
        }

        /// <summary>
        /// Leaves both selections null and no button marked, so "move" will not send positions
        /// until new buttons are clicked.
        /// </summary>
        private void ClearButtonStates()
        {
            Filter1Selected = null;
            Filter2Selected = null;

            foreach (FilterWheelButton fbutton in StackWheel1.Children) fbutton.State = State.None;
            foreach (FilterWheelButton fbutton in StackWheel2.Children) fbutton.State = State.None;
        }

        /// <summary>
        /// The clicked button becomes Selected and every other button becomes None, except the
        /// Active one, which keeps marking the hardware position; nothing is sent until "move".
        /// </summary>
        private void FilterWheelButton1_Click(object sender, RoutedEventArgs e)
        {
            Filter1Selected = sender as FilterWheelButton;

            foreach (FilterWheelButton fbutton in StackWheel1.Children) 
            {
                if (Filter1Selected == fbutton)
                {
                    if (fbutton.State == State.Active) continue;
                    fbutton.State = State.Selected;
                }
                else 
                {
                    if (fbutton.State == State.Active) continue;
                    fbutton.State = State.None; 
                }
            }

            UpdateTotalND();
        }

        private void FilterWheelButton2_Click(object sender, RoutedEventArgs e)
        {
            Filter2Selected = sender as FilterWheelButton;

            foreach (FilterWheelButton fbutton in StackWheel2.Children) 
            {
                if (Filter2Selected == fbutton)
                {
                    if (fbutton.State == State.Active) continue;
                    fbutton.State = State.Selected;
                }
                else
                {
                    if (fbutton.State == State.Active) continue;
                    fbutton.State = State.None;
                }
            }

            UpdateTotalND();
        }

        /// <summary>
        /// Dispatches on the button's Tag string; tags other than "infinite", "move" and "home" do
        /// nothing.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            string tag = (string)button.Tag;

            switch (tag)
            {
                case "infinite":
                    // Closes the shutter through whichever controller type owns the shutter motor;
                    // if the owner is neither a MultiControl nor an AlignmentControl, nothing
                    // happens.
                    if (ShutterForInfinite != null)
                    {
                        MultiControl multi = ShutterForInfinite.parent as MultiControl;
                        if (multi != null)
                        {
                            multi.CloseShutter();
                        }
                        else
                        {
                            AlignmentControl alignment = ShutterForInfinite.parent as AlignmentControl;
                            if (alignment != null)
                            {
                                alignment.CloseShutter();
                            }
                        }
                    }
                    break;
                case "move":
                    // Needs both selections, which are non-null after construction unless
                    // ClearButtonStates has run.
                    if (Filter1Selected != null && Filter2Selected != null) 
                    {
                        if (motor.parent.Open())
                        {
                            // Path 1 is sent as the right path and path 2 as the left, with both
                            // one-based positions parsed from the buttons.
                            if (ctrlBeampath1.IsChecked.GetValueOrDefault()) motor.SetFilterWheelPosition(eFilterWheelPath.right, int.Parse(Filter1Selected.Position), int.Parse(Filter2Selected.Position));
                            else motor.SetFilterWheelPosition(eFilterWheelPath.left, int.Parse(Filter1Selected.Position), int.Parse(Filter2Selected.Position));
                        }
                        // Button states are updated whether or not Open succeeded; the loop
                        // indexes both stacks by the first stack's count, so they must have equal
                        // lengths.
                        for (int i = 0; i < StackWheel1.Children.Count; i++) 
                        {
                            ((FilterWheelButton)StackWheel1.Children[i]).State = State.None;
                            ((FilterWheelButton)StackWheel2.Children[i]).State = State.None;
                        }

                        ((FilterWheelButton)StackWheel1.Children[int.Parse(Filter1Selected.Position) - 1]).State = State.Active;
                        ((FilterWheelButton)StackWheel2.Children[int.Parse(Filter2Selected.Position) - 1]).State = State.Active;
                    }

                    // Any move reopens the shutter, ending an earlier "infinite" state.
                    if (btnInfinite.Visibility == Visibility.Visible && ShutterForInfinite != null) 
                    {                        
                        MultiControl multi = ShutterForInfinite.parent as MultiControl;
                        AlignmentControl alignment = ShutterForInfinite.parent as AlignmentControl;
                        if (multi != null)
                        {
                            multi.OpenShutter();
                        }
                        else if (alignment != null)
                        {
                            alignment.OpenShutter();
                        }
                    }

                    break;
                case "home":
                    // Sends the offset for the checked path and then homes the wheel.
                    if (motor.parent.Open())
                    {
                        if (ctrlBeampath1.IsChecked.GetValueOrDefault()) motor.SetOffset((int)motor.FilterOffset1);
                        else motor.SetOffset((int)motor.FilterOffset2);

                        motor.Home();                    

                        for (int i = 0; i < StackWheel1.Children.Count; i++)
                        {
                            ((FilterWheelButton)StackWheel1.Children[i]).State = State.None;
                            ((FilterWheelButton)StackWheel2.Children[i]).State = State.None;
                        }
                        // After homing, the last button of each wheel is marked Active and the ND
                        // text is recomputed for it.
                        Filter1Selected = (FilterWheelButton)StackWheel1.Children[StackWheel1.Children.Count - 1];
                        Filter2Selected = (FilterWheelButton)StackWheel2.Children[StackWheel2.Children.Count - 1];
                        Filter1Selected.State = State.Active;
                        Filter2Selected.State = State.Active;
                        UpdateTotalND();
                    }
                    break;
            }
        }
    }
}
