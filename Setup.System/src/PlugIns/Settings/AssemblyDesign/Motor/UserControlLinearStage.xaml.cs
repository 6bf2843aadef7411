/*
 * Editor for one motor identified by HardwareID. Init copies the motor's name, home-before-move
 * flag and four named preset positions into the form, and AcceptChanges copies them back. The
 * button handler can home the motor. HardwareID must be set before Init, which also hands it to
 * the four position controls so they address the same motor. Every method looks the motor up again
 * instead of keeping it.
 */
using System.Windows.Controls;

namespace PeldaRa.PlugIns.Settings.AssemblyDesign.Motor
{
    /// <summary>
    /// Interaction logic for UserControlLinearStage.xaml
    /// </summary>
    public partial class UserControlLinearStage : UserControl
    {
        /// <summary>
        /// Key passed to GetMotorByHardwareID. Init only proceeds when it splits on ';' into
        /// exactly two parts.
        /// </summary>
        public string HardwareID = "";
        public UserControlLinearStage()
        {
            InitializeComponent();
        }

        public void Init()
        {
            Hardware.ArduinoHardware.Motor obj = Hardware.ArduinoHardware.ArduinoHardware.GetMotorByHardwareID(HardwareID);

            string[] parts = HardwareID.Split(';');
            // An ID like "a;b" passes. "a" or "a;b;c" leaves the whole form untouched, including
            // the position controls' IDs.
            if (parts.Length != 2) return;

            // Assigned before the positions are loaded, so the position controls already know the
            // motor if loading a value raises their change handler.
            ctrlStagePosition1.HardwareID = HardwareID;
            ctrlStagePosition2.HardwareID = HardwareID;
            ctrlStagePosition3.HardwareID = HardwareID;
            ctrlStagePosition4.HardwareID = HardwareID;

            // If no motor matches, the position controls get the ID but keep their defaults.
            if (obj != null)
            {
                ctrlNameRotaryStage.Text = obj.Name;
                ctrlHomeBeforeMoving.IsChecked = obj.HomeBeforeMovement;

                ctrlStagePosition1.IsAvailable = obj.Position1IsAvailable;
                ctrlStagePosition1.NameString = obj.NamePosition1;
                ctrlStagePosition1.Position = obj.Position1;

                ctrlStagePosition2.IsAvailable = obj.Position2IsAvailable;
                ctrlStagePosition2.NameString = obj.NamePosition2;
                ctrlStagePosition2.Position = obj.Position2;

                ctrlStagePosition3.IsAvailable = obj.Position3IsAvailable;
                ctrlStagePosition3.NameString = obj.NamePosition3;
                ctrlStagePosition3.Position = obj.Position3;

                ctrlStagePosition4.IsAvailable = obj.Position4IsAvailable;
                ctrlStagePosition4.NameString = obj.NamePosition4;
                ctrlStagePosition4.Position = obj.Position4;
            }
        }

        public void AcceptChanges()
        {
            Hardware.ArduinoHardware.Motor obj = Hardware.ArduinoHardware.ArduinoHardware.GetMotorByHardwareID(HardwareID);

            // Unlike Init, this does not check the ID format, only that a motor was found. It
            // changes the motor object and saves nothing itself.
            if (obj != null)
            {
                obj.Name = ctrlNameRotaryStage.Text;
                obj.HomeBeforeMovement = ctrlHomeBeforeMoving.IsChecked.Value;

                obj.Position1IsAvailable = ctrlStagePosition1.IsAvailable;
                obj.Position1 = ctrlStagePosition1.Position;
                obj.NamePosition1 = ctrlStagePosition1.NameString;

                obj.Position2IsAvailable = ctrlStagePosition2.IsAvailable;
                obj.Position2 = ctrlStagePosition2.Position;
                obj.NamePosition2 = ctrlStagePosition2.NameString;

                obj.Position3IsAvailable = ctrlStagePosition3.IsAvailable;
                obj.Position3 = ctrlStagePosition3.Position;
                obj.NamePosition3 = ctrlStagePosition3.NameString;

                obj.Position4IsAvailable = ctrlStagePosition4.IsAvailable;
                obj.Position4 = ctrlStagePosition4.Position;
                obj.NamePosition4 = ctrlStagePosition4.NameString;
            }
        }

        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Hardware.ArduinoHardware.Motor obj = Hardware.ArduinoHardware.ArduinoHardware.GetMotorByHardwareID(HardwareID);
            if (obj == null) return;

            // Opens the motor's parent before any command is sent.
            obj.parent.Open();

            // The button's Tag picks the action. Only "home" is handled, and any other tag does
            // nothing after the open.
            switch((sender as Button).Tag.ToString())
            {
                case "home":
                    obj.Home();
                    break;
            }
        }
    }
}
