/*
 * Configures two stepper motors on a serial motor controller through a WPF panel, reading the
 * controller's settings into the form or writing the form back to it. Init opens a fresh Port on
 * PortName at 19200 baud and checks that the first line read contains "Motor-Control". Exit
 * re-enables the panel and closes the port. Every button runs Init first and Exit last, so the
 * port is open only for one readout or write. The type combo boxes show or hide each motor's
 * settings and filter-wheel panels, and the write step uses that visibility to decide whether to
 * send a filter offset.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library.IO.ArduinoPort;

namespace PeldaRa.Hardware.ArduinoHardware.Motors
{
    /// <summary>
    /// Interaktionslogik für Configuration.xaml
    /// </summary>
    public partial class Configuration : UserControl
    {
        /// <summary>
        /// Must be set before Init runs, because Init passes it to the Port constructor.
        /// </summary>
        public string PortName = null;
        /// <summary>
        /// Replaced with a new Port on every Init and left assigned after Exit closes it.
        /// </summary>
        public Port port = null;

        public Configuration()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns true only when the port opened and the first line identified the controller. On
        /// any failure, Exit has already run, so callers just return.
        /// </summary>
        public bool Init()
        {
            // The panel stays disabled until Exit, so the user cannot click again during blocking
            // serial I/O on the UI thread.
            IsEnabled = false;
            InvalidateArrange();
            // Forces a layout pass before the thread blocks in Sleep and the port calls below.
            UpdateLayout();
            Thread.Sleep(200);
            try
            {
                port = new Port(PortName);
                port.BaudRate = 19200;
                port.NewLine = "\r";

                port.Open();
                var id = port.ReadLine();
                // A reply without "Motor-Control", or a ReadLine that throws, ends the same way:
                // the port is closed and Init returns false. Only the first case shows a message
                // box.
                if (!id.Contains("Motor-Control")) 
                { 
                    MessageBox.Show("There is no Raman-Interface-Box on port: " + PortName, "Error Hardware", MessageBoxButton.OK, MessageBoxImage.Error);
                    Exit();
                    return false;
                }
                return true;
            }
            catch
            {
                Exit();
                return false;
            }
        }

        /// <summary>
        /// Runs even when no port was ever created, so it also undoes the IsEnabled = false from a
        /// failed Init.
        /// </summary>
        public void Exit()
        {
            IsEnabled = true;
            if (port == null) return;
            if (port.IsOpen) 
                port.Close();
        }

        private void Type1_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The handler can fire while InitializeComponent is still building the XAML, before
            // stackFilterWheel1 exists, and this check skips that call.
            if (stackFilterWheel1 == null) return;
            // The panels are reset to their default state first, and the switch then overrides
            // them. "Disabled" hides the whole motor panel, and only "FilterWheel" shows the
            // offset panel.
            stack1.Visibility = Visibility.Visible;
            stackFilterWheel1.Visibility = Visibility.Collapsed;
            switch ((string)((ComboBoxItem)Type1.SelectedItem).Content)
            {
                case "Disabled":
                    stack1.Visibility = Visibility.Collapsed;
                    break;
                case "FilterWheel":
                    stackFilterWheel1.Visibility = Visibility.Visible;
                    break;
                case "LinearStage":
                    break;
                case "RotaryStage":
                    break;
            }
        }

        private void Type2_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Same logic as Type1_SelectionChanged, applied to motor 2's controls.
            if (stackFilterWheel2 == null) return;
            stack2.Visibility = Visibility.Visible;
            stackFilterWheel2.Visibility = Visibility.Collapsed;
            switch ((string)((ComboBoxItem)Type2.SelectedItem).Content)
            {
                case "Disabled":
                    stack2.Visibility = Visibility.Collapsed;
                    break;
                case "FilterWheel":
                    stackFilterWheel2.Visibility = Visibility.Visible;
                    break;
                case "LinearStage":
                    break;
                case "RotaryStage":
                    break;
            }
        }

        /// <summary>
        /// Selects the first item whose Content equals search exactly. If nothing matches, the
        /// current selection stays as it is. Every item must be a ComboBoxItem or the cast throws.
        /// </summary>
        private void SelectComboBoxItem(ComboBox combo, string search)
        {
            foreach (ComboBoxItem item in combo.Items)
            {
                if ((string)item.Content == search)
                {
                    combo.SelectedItem = item;
                    return;
                }
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var ctrl = sender as Control;
            if (ctrl == null) return;

            // Dispatches on the clicked control's Tag string. A Tag with no matching case does
            // nothing.
            switch ((string) ctrl.Tag)
            {
                case "readout":
                    if (!Init()) return;
                    try
                    {
                        // Each query's reply has its label prefix stripped, and the rest is
                        // matched against the combo items. For example, a reply "Type =
                        // FilterWheel" selects the "FilterWheel" item, which also triggers
                        // Type1_SelectionChanged.
                        SelectComboBoxItem(Type1, port.Command("motor1.type ?", "ok", 500).Replace("Type = ", ""));
                        SelectComboBoxItem(Mode1, port.Command("motor1.mode ?", "ok", 500).Replace("Mode = ", ""));
                        SelectComboBoxItem(Direction1, port.Command("motor1.direction ?", "ok", 500).Replace("Direction = ", ""));
                        StepsPerRevolution1.Text = port.Command("motor1.stepsperrevolution ?", "ok", 500).Replace("StepsPerRevolution = ", "");
                        Speed1.Text = port.Command("motor1.speed ?", "ok", 500).Replace("Speed = ", "");
                        Offset1.Text = port.Command("motor1.filteroffset ?", "ok", 500).Replace("Filter-Offset = ", "");
                        SelectComboBoxItem(Type2, port.Command("motor2.type ?", "\r", 500).Replace("Type = ", ""));
                        SelectComboBoxItem(Mode2, port.Command("motor2.mode ?", "ok", 500).Replace("Mode = ", ""));
                        SelectComboBoxItem(Direction2, port.Command("motor2.direction ?", "ok", 500).Replace("Direction = ", ""));
                        StepsPerRevolution2.Text = port.Command("motor2.stepsperrevolution ?", "ok", 500).Replace("StepsPerRevolution = ", "");
                        Speed2.Text = port.Command("motor2.speed ?", "ok", 500).Replace("Speed = ", "");
                        Offset2.Text = port.Command("motor2.filteroffset ?", "ok", 500).Replace("Filter-Offset = ", "");
                    }
                    catch (Exception p)
                    {
                        // The first failing query stops the readout, so fields after it keep their
                        // old values.
                        MessageBox.Show(p.Message, "Error Communication", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    // Exit runs after both success and a caught error, which re-enables the panel
                    // and closes the port.
                    Exit();
                    break;
                case "ok":
                    if (!Init()) return;
                    try
                    {
                        // A write counts as successful only if its reply contains "ok". Otherwise
                        // an exception carries the motor and setting name to the message box, and
                        // every later write, including all of motor 2's, is skipped.
                        if (!port.Command("motor1.type " + (string)((ComboBoxItem)Type1.SelectedItem).Content, "\r", 500).Contains("ok")) throw new Exception("Motor1 write 'type' error");
                        // At index 0 only the type is sent, and the other motor 1 settings are not
                        // written.
                        if (Type1.SelectedIndex != 0)
                        {
                            if (!port.Command("motor1.mode " + (string)((ComboBoxItem)Mode1.SelectedItem).Content, "\r", 500).Contains("ok")) throw new Exception("Motor1 write 'mode' error");
                            if (!port.Command("motor1.direction " + (string)((ComboBoxItem)Direction1.SelectedItem).Content, "\r", 500).Contains("ok")) throw new Exception("Motor1 write 'direction' error");
                            if (!port.Command("motor1.stepsperrevolution " + StepsPerRevolution1.Text, "\r", 1000).Contains("ok")) throw new Exception("Motor1 write 'stepsperrevolution' error");
                            // A fixed 500 ms pause separates the steps-per-revolution write from
                            // the speed write.
                            Thread.Sleep(500);
                            if (!port.Command("motor1.speed " + Speed1.Text, "\r", 1000).Contains("ok")) throw new Exception("Motor1 write 'speed' error");
                            // Visibility stands in for the chosen type here. Only "FilterWheel"
                            // makes this panel visible, so only filter wheels get an offset
                            // written.
                            if (stackFilterWheel1.Visibility == Visibility.Visible)
                            {
                                if (!port.Command("motor1.filteroffset " + Offset1.Text, "\r", 500).Contains("ok")) throw new Exception("Motor1 write 'offset' error");
                            }
                        }
                        // Motor 2 follows the same order as motor 1: type, then mode, direction,
                        // steps, pause, speed and optional offset.
                        if (!port.Command("motor2.type " + (string)((ComboBoxItem)Type2.SelectedItem).Content, "\r", 500).Contains("ok")) throw new Exception("Motor2 write 'type' error");
                        if (Type2.SelectedIndex != 0)
                        {
                            if (!port.Command("motor2.mode " + (string)((ComboBoxItem)Mode2.SelectedItem).Content, "\r", 500).Contains("ok")) throw new Exception("Motor2 write 'mode' error");
                            if (!port.Command("motor2.direction " + (string)((ComboBoxItem)Direction2.SelectedItem).Content, "\r", 500).Contains("ok")) throw new Exception("Motor2 write 'direction' error");
                            if (!port.Command("motor2.stepsperrevolution " + StepsPerRevolution2.Text, "\r", 500).Contains("ok")) throw new Exception("Motor2 write 'stepsperrevolution' error");
                            Thread.Sleep(500);
                            if (!port.Command("motor2.speed " + Speed2.Text, "\r", 1000).Contains("ok")) throw new Exception("Motor2 write 'speed' error");
                            if (stackFilterWheel2.Visibility == Visibility.Visible)
                            {
                                if (!port.Command("motor2.filteroffset " + Offset2.Text, "\r", 500).Contains("ok")) throw new Exception("Motor2 write 'offset' error");
                            }
                        }
                    }
                    catch (Exception p)
                    {
                        MessageBox.Show(p.Message, "Error Communication", MessageBoxButton.OK, MessageBoxImage.Error);
                    }
                    Exit();
                    break;
                // Fills motor 1's form with preset values for its selected type, without touching
                // the hardware; "ok" must still be pressed to write them. For example,
                // "LinearStage" gives mode index 3, direction index 0, 200 steps and speed 300.
                // "Disabled" leaves the fields as they are.
                case "default1":
                    switch ((string)((ComboBoxItem)Type1.SelectedItem).Content)
                    {
                        case "Disabled":
                            break;
                        case "FilterWheel":
                            Mode1.SelectedIndex = 1;
                            Direction1.SelectedIndex = 0;
                            StepsPerRevolution1.Text = "200";
                            Speed1.Text = "20";
                            break;
                        case "LinearStage":
                            Mode1.SelectedIndex = 3;
                            Direction1.SelectedIndex = 0;
                            StepsPerRevolution1.Text = "200";
                            Speed1.Text = "300";
                            break;
                        case "RotaryStage":
                            Mode1.SelectedIndex = 0;
                            Direction1.SelectedIndex = 0;
                            StepsPerRevolution1.Text = "200";
                            Speed1.Text = "2000";
                            break;
                    }
                    break;
                case "default2":
                    // Same presets as default1, applied to motor 2's controls.
                    switch ((string)((ComboBoxItem)Type2.SelectedItem).Content)
                    {
                        case "Disabled":
                            break;
                        case "FilterWheel":
                            Mode2.SelectedIndex = 1;
                            Direction2.SelectedIndex = 0;
                            StepsPerRevolution2.Text = "200";
                            Speed2.Text = "20";
                            break;
                        case "LinearStage":
                            Mode2.SelectedIndex = 3;
                            Direction2.SelectedIndex = 0;
                            StepsPerRevolution2.Text = "200";
                            Speed2.Text = "300";
                            break;
                        case "RotaryStage":
                            Mode2.SelectedIndex = 0;
                            Direction2.SelectedIndex = 0;
                            StepsPerRevolution2.Text = "200";
                            Speed2.Text = "2000";
                            break;
                    }
                    break;
            }
        }
    }
}
