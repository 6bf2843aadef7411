/*
 * Drives a two-wheel ND filter panel in which each wheel is a stack of eight buttons: Active marks
 * the slot the hardware holds and Selected marks a pending choice. The motor constructor labels
 * the buttons, reads the current position from the hardware and restores the beam-path choice from
 * the active setup. Clicks on filter buttons only change the pending selection and the shown ND,
 * transmission and laser power. The move, home and infinite buttons then act on the motor or on
 * the shutter motor's parent control, and move and home repaint the Active states afterwards.
 * Filter1Selected and Filter2Selected are shared by all handlers and feed UpdateTotalND.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Hardware.ArduinoHardware.Motors.Controls;
using PeldaRa.Library;
using Tools = PeldaRa.Library.Tools;

namespace PeldaRa.Hardware.ArduinoHardware.Motors
{
    /// <summary>
    /// Interaction logic for FilterWheel2.xaml
    /// </summary>
    public partial class FilterWheel2 : UserControl
    {
        public Motor motor = null;
        /// <summary>
        /// Zero-based indices into StackWheel1 and StackWheel2; they stay 0 when no position can be
        /// read.
        /// </summary>
        public int Wheel1Position = 0;
        public int Wheel2Position = 0;
        /// <summary>
        /// Chosen button on each wheel; UpdateTotalND reads its Text as an ND value and "move"
        /// reads its Position as a one-based slot number.
        /// </summary>
        FilterWheelButton Filter1Selected = null;
        FilterWheelButton Filter2Selected = null;
        /// <summary>
        /// Motor whose parent control owns the shutter used for "infinite"; when null the infinite
        /// button is collapsed.
        /// </summary>
        private Motor ShutterForInfinite = null;

        public FilterWheel2()
        {
            InitializeComponent();
            // This constructor hides the laser-power text when laser-power calculation is disabled
            // in the settings.
            if (!Global.application.ApplicationSettings.LaserPowerCalculationIsEnabled)
                laserPower.Visibility = System.Windows.Visibility.Collapsed;
        }

        public FilterWheel2(Motor motor)
        {
            InitializeComponent();
            this.motor = motor;
            // Expects at least eight buttons per stack and eight strings per wheel in the motor's
            // filter arrays; every button starts in the None state.
            for (int x = 0; x < 8; x++)
            {
                (StackWheel1.Children[x] as FilterWheelButton).Text = motor.Filter1Strings[x];
                (StackWheel2.Children[x] as FilterWheelButton).Text = motor.Filter2Strings[x];
                (StackWheel1.Children[x] as FilterWheelButton).State = PeldaRa.Hardware.ArduinoHardware.Motors.Controls.State.None;
                (StackWheel2.Children[x] as FilterWheelButton).State = PeldaRa.Hardware.ArduinoHardware.Motors.Controls.State.None;
            }
            // The hardware is queried only when the port opens; otherwise both wheels show slot
            // index 0.
            if (motor.parent.Open())
            {
                int? pos = motor.ReadPosition();
                if (pos != null && pos >= 0)
                {
                    if (pos == 0)
                    {
                        Wheel1Position = 0;
                        Wheel2Position = 0;
                    }
                    else
                    {
                        
                        // The reported position packs both wheels into decimal digits: the first
                        // digit is wheel 2 and the second is wheel 1, both one-based. For example,
                        // 35 gives Wheel2Position 2 and Wheel1Position 4.
                        char[] c = pos.ToString().ToCharArray();
                        Wheel1Position = int.Parse(c[1].ToString()) - 1;
                        Wheel2Position = int.Parse(c[0].ToString()) - 1;
                    }
                }
            }
            // The initial selection is the reported slot, marked Active so later clicks cannot
            // demote it.
            Filter1Selected = StackWheel1.Children[Wheel1Position] as FilterWheelButton;
            Filter2Selected = StackWheel2.Children[Wheel2Position] as FilterWheelButton;
            Filter1Selected.State = PeldaRa.Hardware.ArduinoHardware.Motors.Controls.State.Active;
            Filter2Selected.State = PeldaRa.Hardware.ArduinoHardware.Motors.Controls.State.Active;
            ShutterForInfinite = ArduinoHardware.GetMotorByHardwareID(motor.UsedShutterForInfinite);

            if (ShutterForInfinite != null)
                btnInfinite.Visibility = System.Windows.Visibility.Visible;
            else
                btnInfinite.Visibility = System.Windows.Visibility.Collapsed;

            UpdateTotalND();

            // The beam-path choice is shown only for motors using a left or right entrance, and
            // only then are the names taken from the motor.
            groupBeamPath.Visibility = motor.FilterwheelUseLeftOrRightEntrance ? Visibility.Visible : Visibility.Collapsed;

            if (motor.FilterwheelUseLeftOrRightEntrance)
            {
                ctrlBeampath1.Content = motor.FilterPath1Name;
                ctrlBeampath2.Content = motor.FilterPath2Name;
            }

            // Path 1 is the default; a "UsedInput" parameter on this motor in the active setup
            // overrides it.
            ctrlBeampath1.IsChecked = true;
            var setup = PeldaRa.Hardware.Setup.Setup.ByName(Global.application.ApplicationSettings.Settings.General.ActiveSetup);
            if (setup != null)
            {
                var ow = setup.GetObjectByID(motor.GetHardwareID());
                if (ow != null)
                {
                    var p = ow.GetParameter("UsedInput");
                    if (p != null)
                    {
                        // Any value other than "in1" selects path 2.
                        if (p.Value == "in1")
                            ctrlBeampath1.IsChecked = true;
                        else
                            ctrlBeampath2.IsChecked = true;
                    }
                }
            }
        }

        /// <summary>
        /// Sums the ND values written on the two selected buttons and shows the total with its
        /// transmission, then derives the laser power from the active setup's light source.
        /// </summary>
        public void UpdateTotalND()
        {
            try
            {
                double nd = Tools.XML.StringToDouble(Filter1Selected.Text);
                nd += Tools.XML.StringToDouble(Filter2Selected.Text);
                totalND.Text = "Total ND: " + nd.ToString("#0.00");
                // Transmission in percent is 10^-ND times 100. For example, ND 1.0 plus ND 0.5
                // gives 1.5, so about 3.16228%.
                double tr = Math.Pow(10, nd * -1) * 100;
                totalND.Text += "   Transmission: " + tr.ToString("#0.00000") + "%";

                var setup = Setup.Setup.ByName(Global.application.ApplicationSettings.Settings.General.ActiveSetup);
                if (setup != null)
                {
                    var ls = PeldaRa.Hardware.LightSource.LightSource.ByName(setup.LightSource);
                    var ms = setup.GetUsedMicroscope();
                    if (ms != null && ls != null)
                    {
                        // The light source's power for the active objective is scaled by the
                        // transmission: 50 mW at 3.16228% shows 1.581 mW. Without a microscope,
                        // entry 0 is used.
                        double lp = ls.LaserPower[ms.ActiveObjectiveIndex];
                        laserPower.Text = "Laser-Power: 0mW".Replace("0", ((lp * tr) / 100).ToString("#0.000"));
                    }
                    else if (ms == null && ls != null)
                    {
                        double lp = ls.LaserPower[0];
                        laserPower.Text = "Laser-Power: 0mW".Replace("0", ((lp * tr) / 100).ToString("#0.000"));
                    }
                }
            }
            catch
            {
                // Any failure, such as a button text that is not a number or no selection, is
                // shown as infinite ND with zero laser power.
                totalND.Text = "Total ND: infinite";
                laserPower.Text = "Laser-Power: 0mW";
            }
        }

        /// <summary>
        /// Drops both selections, so "move" does nothing until both wheels get a new click, and
        /// sets every button to None.
        /// </summary>
        private void ClearButtonStates()
        {
            Filter1Selected = null;
            Filter2Selected = null;
            foreach (FilterWheelButton button in StackWheel1.Children)
            {
                button.State = PeldaRa.Hardware.ArduinoHardware.Motors.Controls.State.None;
            }
            foreach (FilterWheelButton button in StackWheel2.Children)
            {
                button.State = PeldaRa.Hardware.ArduinoHardware.Motors.Controls.State.None;
            }
        }

        /// <summary>
        /// A click makes the sender the pending choice for wheel 1; every other button that is not
        /// Active is reset to None.
        /// </summary>
        private void FilterWheelButton1_Click(object sender, RoutedEventArgs e)
        {
            Filter1Selected = sender as FilterWheelButton;
            foreach (FilterWheelButton button in StackWheel1.Children)
            {
                if (Filter1Selected == button)
                {
                    // The Active button, which marks the hardware position, keeps that state even
                    // when clicked or when another button is picked.
                    if (button.State != PeldaRa.Hardware.ArduinoHardware.Motors.Controls.State.Active)
                        button.State = PeldaRa.Hardware.ArduinoHardware.Motors.Controls.State.Selected;
                }
                else
                {
                    if (button.State != PeldaRa.Hardware.ArduinoHardware.Motors.Controls.State.Active)
                        button.State = PeldaRa.Hardware.ArduinoHardware.Motors.Controls.State.None;
                }
            }
            UpdateTotalND();
        }

        /// <summary>
        /// Same logic as wheel 1, applied to wheel 2's stack and selection.
        /// </summary>
        private void FilterWheelButton2_Click(object sender, RoutedEventArgs e)
        {
            Filter2Selected = sender as FilterWheelButton;
            foreach (FilterWheelButton button in StackWheel2.Children)
            {
                if (Filter2Selected == button)
                {
                    if (button.State != PeldaRa.Hardware.ArduinoHardware.Motors.Controls.State.Active)
                        button.State = PeldaRa.Hardware.ArduinoHardware.Motors.Controls.State.Selected;
                }
                else
                {
                    if (button.State != PeldaRa.Hardware.ArduinoHardware.Motors.Controls.State.Active)
                        button.State = PeldaRa.Hardware.ArduinoHardware.Motors.Controls.State.None;
                }
            }
            UpdateTotalND();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            string tag = (string)button.Tag;
            switch (tag)
            {
                case "infinite":
                    // "infinite" blocks the beam by closing the shutter on whichever parent
                    // control type owns the shutter motor.
                    if (ShutterForInfinite != null)
                    {
                        MultiControl multi = ShutterForInfinite.parent as MultiControl;
                        AlignmentControl align = ShutterForInfinite.parent as AlignmentControl;
                        if (multi != null)
                        {
                            multi.CloseShutter();
                        }
                        else if (align != null)
                        {
                            align.CloseShutter();
                        }
                    }
                    break;
                case "move":
                    // A move needs a selection on both wheels; the Position strings are one-based
                    // slot numbers.
                    if (Filter1Selected != null && Filter2Selected != null)
                    {
                        if (motor.parent.Open())
                        {
                            // Path 1 checked sends the move with the right path and path 2 with
                            // the left one.
                            if (ctrlBeampath1.IsChecked.GetValueOrDefault())
                                motor.SetFilterWheelPosition(eFilterWheelPath.right, int.Parse(Filter1Selected.Position), int.Parse(Filter2Selected.Position));
                            else
                                motor.SetFilterWheelPosition(eFilterWheelPath.left, int.Parse(Filter1Selected.Position), int.Parse(Filter2Selected.Position));
                        }
                        // After the move, only the two selected slots are marked Active; Position
                        // minus one gives the child index.
                        for (int x = 0; x < 8; x++)
                        {
                            (StackWheel1.Children[x] as FilterWheelButton).State = PeldaRa.Hardware.ArduinoHardware.Motors.Controls.State.None;
                            (StackWheel2.Children[x] as FilterWheelButton).State = PeldaRa.Hardware.ArduinoHardware.Motors.Controls.State.None;
                        }
                        (StackWheel1.Children[int.Parse(Filter1Selected.Position)-1] as FilterWheelButton).State = PeldaRa.Hardware.ArduinoHardware.Motors.Controls.State.Active;
                        (StackWheel2.Children[int.Parse(Filter2Selected.Position)-1] as FilterWheelButton).State = PeldaRa.Hardware.ArduinoHardware.Motors.Controls.State.Active;
                    }
                    // The shutter is reopened after a move, which undoes an earlier "infinite".
                    if (btnInfinite.Visibility == Visibility.Visible && ShutterForInfinite != null)
                    {
                        MultiControl multi = ShutterForInfinite.parent as MultiControl;
                        AlignmentControl align = ShutterForInfinite.parent as AlignmentControl;
                        if (multi != null)
                        {
                            multi.OpenShutter();
                        }
                        else if (align != null)
                        {
                            align.OpenShutter();
                        }
                    }
                    break;
                case "home":
                    // Before homing, the offset for the checked beam path is applied, so the
                    // offset must be set before Home is called.
                    if (motor.parent.Open())
                    {
                        if (ctrlBeampath1.IsChecked.GetValueOrDefault())
                            motor.SetOffset((int)motor.FilterOffset1);
                        else
                            motor.SetOffset((int)motor.FilterOffset2);
                        motor.Home();
                        for (int x = 0; x < 8; x++)
                        {
                            (StackWheel1.Children[x] as FilterWheelButton).State = PeldaRa.Hardware.ArduinoHardware.Motors.Controls.State.None;
                            (StackWheel2.Children[x] as FilterWheelButton).State = PeldaRa.Hardware.ArduinoHardware.Motors.Controls.State.None;
                        }

                        // After homing, the eighth button on both wheels, index 7, is shown as the
                        // Active slot.
                        Filter1Selected = StackWheel1.Children[7] as FilterWheelButton;
                        Filter2Selected = StackWheel2.Children[7] as FilterWheelButton;
                        Filter1Selected.State = PeldaRa.Hardware.ArduinoHardware.Motors.Controls.State.Active;
                        Filter2Selected.State = PeldaRa.Hardware.ArduinoHardware.Motors.Controls.State.Active;
                        UpdateTotalND();
                    }
                    break;
                default:
                    break;
            }
        }
    }
}
