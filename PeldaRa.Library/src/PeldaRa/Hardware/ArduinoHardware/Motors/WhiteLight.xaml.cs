/*
 * Drives white-light illumination through up to two Arduino motors, one of type UDP and one of
 * type OlympusWheel, found when the control loads. Each device has its own buttons, and a combined
 * on/off pair sets both at once. Every command first opens the motor's parent port, and a device
 * is skipped when it is absent or its port does not open.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using PeldaRa.Hardware.Microscope;
using PeldaRa.Hardware.Setup;

namespace PeldaRa.Hardware.ArduinoHardware.Motors
{
    /// <summary>
    /// Interaction logic for WhiteLight.xaml
    /// </summary>
    public partial class WhiteLight : UserControl
    {
        /// <summary>
        /// Set in the Loaded handler only when exactly one motor of the type exists; otherwise it
        /// stays null and that device's handlers return early.
        /// </summary>
        public Motor motorUDP = null;
        public Motor motorOlympusWheel = null;

        public WhiteLight()
        {
            InitializeComponent();

            this.Loaded += WhiteLight_Loaded;
        }

        private void WhiteLight_Loaded(object sender, RoutedEventArgs e)
        {
            // The title is set only when this control is the direct content of a Window.
            Window window = this.Parent as Window;
            if(window != null) window.Title = "Whitelight";

            List<Motor> udp = ArduinoHardware.GetMotorsByType(eMotorType.UDP);
            // With zero motors or several, the group is hidden and no motor is picked.
            if (udp.Count == 1) 
            {
                motorUDP = udp[0];
                this.groupUDP.Visibility = Visibility.Visible;
            }
            else this.groupUDP.Visibility = Visibility.Collapsed;

            List<Motor> olympuswheel = ArduinoHardware.GetMotorsByType(eMotorType.OlympusWheel);
            if (olympuswheel.Count == 1)
            {
                motorOlympusWheel = olympuswheel[0];
                this.groupOW.Visibility = Visibility.Visible;
            }
            else this.groupOW.Visibility = Visibility.Collapsed;
        }

        private void btnUDP_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button == null) return;
            if (motorUDP == null) return;

            // The port is opened on every click; if Open returns false, nothing is sent.
            if (motorUDP.parent.Open())
            {
                switch ((string)button.Tag)
                {
                    case "on":
                        // "on" moves to the fixed position 60000, and "off" moves to the motor's
                        // own Position2.
                        motorUDP.SetPosition(60000);
                        break;
                    case "off":
                        motorUDP.SetPosition(motorUDP.Position2);
                        break;
                }
            }
        }

        private void btnOW_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button == null) return;
            if (motorOlympusWheel == null) return;

            if (motorOlympusWheel.parent.Open())
            {
                switch ((string)button.Tag)
                {
                    case "home":
                        // Commands go to the port as plain text lines; each is followed by
                        // ReadToOk(true) to read the device's reply. Tags "1" to "6" map to the
                        // same wheel positions.
                        motorOlympusWheel.parent.Port.WriteLine("olympuswheel.home");
                        motorOlympusWheel.parent.Port.ReadToOk(true);
                        break;
                    case "1":
                        motorOlympusWheel.parent.Port.WriteLine("olympuswheel.position 1");
                        motorOlympusWheel.parent.Port.ReadToOk(true);
                        break;
                    case "2":
                        motorOlympusWheel.parent.Port.WriteLine("olympuswheel.position 2");
                        motorOlympusWheel.parent.Port.ReadToOk(true);
                        break;
                    case "3":
                        motorOlympusWheel.parent.Port.WriteLine("olympuswheel.position 3");
                        motorOlympusWheel.parent.Port.ReadToOk(true);
                        break;
                    case "4":
                        motorOlympusWheel.parent.Port.WriteLine("olympuswheel.position 4");
                        motorOlympusWheel.parent.Port.ReadToOk(true);
                        break;
                    case "5":
                        motorOlympusWheel.parent.Port.WriteLine("olympuswheel.position 5");
                        motorOlympusWheel.parent.Port.ReadToOk(true);
                        break;
                    case "6":
                        motorOlympusWheel.parent.Port.WriteLine("olympuswheel.position 6");
                        motorOlympusWheel.parent.Port.ReadToOk(true);
                        break;
                }
            }
        }

        /// <summary>
        /// Both devices are switched independently, so a missing or unopened one does not stop the
        /// other. "on" sends UDP 60000 and wheel position 1; "off" sends UDP Position2 and wheel
        /// position 6.
        /// </summary>
        private void btnWhitelight_Click(object sender, RoutedEventArgs e)
        {
            Button button = sender as Button;
            if (button == null) return;

            switch ((string)button.Tag)
            {
                case "on":
                    if (motorUDP != null && motorUDP.parent.Open()) motorUDP.SetPosition(60000);
                    if (motorOlympusWheel != null && motorOlympusWheel.parent.Open())
                    {
                        motorOlympusWheel.parent.Port.WriteLine("olympuswheel.position 1");
                        motorOlympusWheel.parent.Port.ReadToOk(true);
                    }
                    break;
                case "off":
                    if (motorUDP != null && motorUDP.parent.Open()) motorUDP.SetPosition(motorUDP.Position2);
                    if (motorOlympusWheel != null && motorOlympusWheel.parent.Open())
                    {
                        motorOlympusWheel.parent.Port.WriteLine("olympuswheel.position 6");
                        motorOlympusWheel.parent.Port.ReadToOk(true);
                    }
                    break;
            }
        }
    }
}
