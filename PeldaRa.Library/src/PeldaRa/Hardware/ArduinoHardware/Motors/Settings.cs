/*
 * Shows the settings panel for one Arduino motor by choosing a child control from the motor's type
 * and adding it to panelMain. The parameterless Init, Exit and the settings-string methods do no
 * work and only report success or an empty value.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Document;
using PeldaRa.Hardware.ArduinoHardware;
using PeldaRa.Hardware.ArduinoHardware.Motors;

namespace PeldaRa.Hardware.ArduinoHardware.Motors
{
    public partial class Settings : UserControl
    {
        /// <summary>
        /// The setter discards its value and there is no getter, so no activation state is kept.
        /// </summary>
        public bool IsActivated { set { } }
        public bool DocumentAvail => false;
        public Document.Document Document { get; set; }

        public Settings()
        {
            InitializeComponent();
        }

        public bool Init()
        {
            return true;
        }

        public bool Init(Motor motor)
        {
            // A null motor returns false and leaves the panel unchanged.
            if (motor == null) return false;

            // Each successful call adds one more child without clearing panelMain, so calling Init
            // twice shows two panels.
            switch (motor.Type)
            {
                case eMotorType.FilterWheel:
                    panelMain.Children.Add(new FilterWheel(motor));
                    break;

                // FilterWheel2 gets the same FilterWheel control as FilterWheel.
                case eMotorType.FilterWheel2:
                    panelMain.Children.Add(new FilterWheel(motor));
                    break;

                case eMotorType.FilterWheel3:
                    panelMain.Children.Add(new FilterWheel3(motor));
                    break;

                case eMotorType.RotaryStage:
                    panelMain.Children.Add(new RotaryStage(motor));
                    break;

                case eMotorType.Polarizer:
                    panelMain.Children.Add(new Polarizer(motor));
                    break;

                case eMotorType.LinearStage:
                    panelMain.Children.Add(new RotaryStage(motor)); // LinearStage is handled like RotaryStage
                    break;

                case eMotorType.LinearStageLong:
                    panelMain.Children.Add(new LinearStageLong(motor));
                    break;

                case eMotorType.Shutter:
                    panelMain.Children.Add(new Shutter(motor));
                    break;

                // Both types get a WhiteLight control, which receives no motor.
                case eMotorType.UDP:
                case eMotorType.OlympusWheel:
                    panelMain.Children.Add(new WhiteLight());
                    break;

                // Any unlisted type returns false with nothing added.
                default:
                    return false;
            }
            return true;
        }


        public bool Exit()
        {
            return true;
        }

        public string GetSettingsString()
        {
            // SetSettingsString below ignores its input, so this round trip carries no settings.
            return "";

        }

        public void SetSettingsString(string settings)
        {

        }


    }
}
