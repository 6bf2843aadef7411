/*
 * Builds the settings page for a twelve-position rotary stage from the motor found under
 * HardwareID, and writes the edited values back to that motor object. Every method looks the motor
 * up again by HardwareID instead of keeping a reference, so that string is the only state shared
 * between calls. The expected order is to set HardwareID, call Init to fill the name box, the home
 * checkbox and the twelve position rows, and later call AcceptChanges to copy them back. The Home
 * button opens the connection and homes the motor.
 */
using System.Windows.Controls;

namespace PeldaRa.PlugIns.Settings.AssemblyDesign.Motor
{
    /// <summary>
    /// Interaction logic for UserControlRotaryStage.xaml
    /// </summary>
    public partial class UserControlRotaryStage : UserControl
    {
        /// <summary>
        /// Key used to look up the motor; set it before calling Init.
        /// </summary>
        public string HardwareID = "";

        public UserControlRotaryStage()
        {
            // InitializeComponent creates the named controls from the XAML, so the fields used
            // below are null until the constructor has run.
            InitializeComponent();
        }

        /// <summary>
        /// Same loading rules as the linear stage, with twelve positions instead of four. An ID
        /// that does not split into two ';' parts leaves the page unfilled.
        /// </summary>
        public void Init()
        {
            // The lookup comes before the ID check and may return null; a valid ID with no
            // matching motor still gets through to the row setup below.
            Hardware.ArduinoHardware.Motor obj = Hardware.ArduinoHardware.ArduinoHardware.GetMotorByHardwareID(HardwareID);
            // For example, "x;y" splits into two parts and loading goes on, while "xy" gives one
            // part and "x;y;z" gives three, and both return before any row is touched.
            string[] parts = HardwareID.Split(';');
            if(parts.Length != 2) return;

            // Each row gets the ID so that changing its value moves this stage.
            ctrlRotaryStagePosition1.HardwareID = HardwareID;
            ctrlRotaryStagePosition2.HardwareID = HardwareID;
            ctrlRotaryStagePosition3.HardwareID = HardwareID;
            ctrlRotaryStagePosition4.HardwareID = HardwareID;
            ctrlRotaryStagePosition5.HardwareID = HardwareID;
            ctrlRotaryStagePosition6.HardwareID = HardwareID;
            ctrlRotaryStagePosition7.HardwareID = HardwareID;
            ctrlRotaryStagePosition8.HardwareID = HardwareID;
            ctrlRotaryStagePosition9.HardwareID = HardwareID;
            ctrlRotaryStagePosition10.HardwareID = HardwareID;
            ctrlRotaryStagePosition11.HardwareID = HardwareID;
            ctrlRotaryStagePosition12.HardwareID = HardwareID;

            // When no motor is found, the rows keep their ID but also keep whatever the XAML gave
            // them, and the name box and checkbox stay unchanged.
            if (obj != null)
            {
                ctrlNameRotaryStage.Text = obj.Name;
                ctrlHomeBeforeMoving.IsChecked = obj.HomeBeforeMovement;

                // Within each row, availability and name are set before the position, and the ID
                // was handed out earlier, so if assigning the position raises the row's
                // ValueChanged handler, it finds the motor and sends it to that stored value.
                ctrlRotaryStagePosition1.IsAvailable = obj.Position1IsAvailable;
                ctrlRotaryStagePosition1.NameString = obj.NamePosition1;
                ctrlRotaryStagePosition1.Position = obj.Position1;

                ctrlRotaryStagePosition2.IsAvailable = obj.Position2IsAvailable;
                ctrlRotaryStagePosition2.NameString = obj.NamePosition2;
                ctrlRotaryStagePosition2.Position = obj.Position2;

                ctrlRotaryStagePosition3.IsAvailable = obj.Position3IsAvailable;
                ctrlRotaryStagePosition3.NameString = obj.NamePosition3;
                ctrlRotaryStagePosition3.Position = obj.Position3;

                ctrlRotaryStagePosition4.IsAvailable = obj.Position4IsAvailable;
                ctrlRotaryStagePosition4.NameString = obj.NamePosition4;
                ctrlRotaryStagePosition4.Position = obj.Position4;

                ctrlRotaryStagePosition5.IsAvailable = obj.Position5IsAvailable;
                ctrlRotaryStagePosition5.NameString = obj.NamePosition5;
                ctrlRotaryStagePosition5.Position = obj.Position5;

                ctrlRotaryStagePosition6.IsAvailable = obj.Position6IsAvailable;
                ctrlRotaryStagePosition6.NameString = obj.NamePosition6;
                ctrlRotaryStagePosition6.Position = obj.Position6;

                ctrlRotaryStagePosition7.IsAvailable = obj.Position7IsAvailable;
                ctrlRotaryStagePosition7.NameString = obj.NamePosition7;
                ctrlRotaryStagePosition7.Position = obj.Position7;

                ctrlRotaryStagePosition8.IsAvailable = obj.Position8IsAvailable;
                ctrlRotaryStagePosition8.NameString = obj.NamePosition8;
                ctrlRotaryStagePosition8.Position = obj.Position8;

                ctrlRotaryStagePosition9.IsAvailable = obj.Position9IsAvailable;
                ctrlRotaryStagePosition9.NameString = obj.NamePosition9;
                ctrlRotaryStagePosition9.Position = obj.Position9;

                ctrlRotaryStagePosition10.IsAvailable = obj.Position10IsAvailable;
                ctrlRotaryStagePosition10.NameString = obj.NamePosition10;
                ctrlRotaryStagePosition10.Position = obj.Position10;

                ctrlRotaryStagePosition11.IsAvailable = obj.Position11IsAvailable;
                ctrlRotaryStagePosition11.NameString = obj.NamePosition11;
                ctrlRotaryStagePosition11.Position = obj.Position11;

                ctrlRotaryStagePosition12.IsAvailable = obj.Position12IsAvailable;
                ctrlRotaryStagePosition12.NameString = obj.NamePosition12;
                ctrlRotaryStagePosition12.Position = obj.Position12;
            }
        }

        /// <summary>
        /// Copies all twelve rows back to the motor in memory without saving. Edits are lost if no
        /// motor matches HardwareID.
        /// </summary>
        public void AcceptChanges()
        {
            // The motor is found again rather than reused from Init, so edits go to whichever
            // motor matches HardwareID at the moment of the call.
            Hardware.ArduinoHardware.Motor obj = Hardware.ArduinoHardware.ArduinoHardware.GetMotorByHardwareID(HardwareID);

            if (obj != null)
            {
                // The edited name is copied as typed, with no trimming or check for an empty box.
                obj.Name = ctrlNameRotaryStage.Text;
                // Throws if the checkbox is indeterminate.
                obj.HomeBeforeMovement = ctrlHomeBeforeMoving.IsChecked.Value;

                // Each IsAvailable read goes through the row's nullable checkbox, so an
                // indeterminate row throws partway through, and any fields already assigned above
                // keep their new values.
                obj.Position1IsAvailable = ctrlRotaryStagePosition1.IsAvailable;
                obj.Position1 = ctrlRotaryStagePosition1.Position;
                obj.NamePosition1 = ctrlRotaryStagePosition1.NameString;

                obj.Position2IsAvailable = ctrlRotaryStagePosition2.IsAvailable;
                obj.Position2 = ctrlRotaryStagePosition2.Position;
                obj.NamePosition2 = ctrlRotaryStagePosition2.NameString;

                obj.Position3IsAvailable = ctrlRotaryStagePosition3.IsAvailable;
                obj.Position3 = ctrlRotaryStagePosition3.Position;
                obj.NamePosition3 = ctrlRotaryStagePosition3.NameString;

                obj.Position4IsAvailable = ctrlRotaryStagePosition4.IsAvailable;
                obj.Position4 = ctrlRotaryStagePosition4.Position;
                obj.NamePosition4 = ctrlRotaryStagePosition4.NameString;

                obj.Position5IsAvailable = ctrlRotaryStagePosition5.IsAvailable;
                obj.Position5 = ctrlRotaryStagePosition5.Position;
                obj.NamePosition5 = ctrlRotaryStagePosition5.NameString;

                obj.Position6IsAvailable = ctrlRotaryStagePosition6.IsAvailable;
                obj.Position6 = ctrlRotaryStagePosition6.Position;
                obj.NamePosition6 = ctrlRotaryStagePosition6.NameString;

                obj.Position7IsAvailable = ctrlRotaryStagePosition7.IsAvailable;
                obj.Position7 = ctrlRotaryStagePosition7.Position;
                obj.NamePosition7 = ctrlRotaryStagePosition7.NameString;

                obj.Position8IsAvailable = ctrlRotaryStagePosition8.IsAvailable;
                obj.Position8 = ctrlRotaryStagePosition8.Position;
                obj.NamePosition8 = ctrlRotaryStagePosition8.NameString;

                obj.Position9IsAvailable = ctrlRotaryStagePosition9.IsAvailable;
                obj.Position9 = ctrlRotaryStagePosition9.Position;
                obj.NamePosition9 = ctrlRotaryStagePosition9.NameString;

                obj.Position10IsAvailable = ctrlRotaryStagePosition10.IsAvailable;
                obj.Position10 = ctrlRotaryStagePosition10.Position;
                obj.NamePosition10 = ctrlRotaryStagePosition10.NameString;

                obj.Position11IsAvailable = ctrlRotaryStagePosition11.IsAvailable;
                obj.Position11 = ctrlRotaryStagePosition11.Position;
                obj.NamePosition11 = ctrlRotaryStagePosition11.NameString;

                // Row twelve ends the copy; the values stay in memory on the motor object and are
                // only as lasting as whatever later saves it.
                obj.Position12IsAvailable = ctrlRotaryStagePosition12.IsAvailable;
                obj.Position12 = ctrlRotaryStagePosition12.Position;
                obj.NamePosition12 = ctrlRotaryStagePosition12.NameString;
            }
        }

        /// <summary>
        /// Opens the connection first, then runs the command named by the button's Tag; only "home"
        /// is acted on.
        /// </summary>
        private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // Looked up per click, so a change to HardwareID after Init also changes which motor
            // the button drives.
            Hardware.ArduinoHardware.Motor obj = Hardware.ArduinoHardware.ArduinoHardware.GetMotorByHardwareID(HardwareID);
            // Without a matching motor the click does nothing, and no connection is opened.
            if (obj == null) return;

            // Open runs before the Tag is read, so a button with an unknown Tag still opens the
            // connection.
            obj.parent.Open();

            // This expects the sender to be a Button whose Tag is set; the cast uses "as" and the
            // result is used without a null check.
            switch ((sender as Button).Tag.ToString())
            {
                // String cases in a switch compare exactly, so a Tag of "Home" or "HOME" would not
                // match and nothing would be sent.
                case "home":
                    // Homing runs whatever the checkbox on this page shows; the home-before-moving
                    // flag is only stored by AcceptChanges and is not read here.
                    obj.Home();
                    break;
            }
        }
    }
}
