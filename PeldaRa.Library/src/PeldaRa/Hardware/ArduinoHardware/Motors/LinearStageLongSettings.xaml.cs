/*
 * Editor for a motor's display name and its eight preset slots, each holding an enabled flag, a
 * name and an integer position. The constructor copies the motor's current values into controls
 * numbered by slot. Nothing is written back until that slot's OK button is pressed, which writes
 * only that slot to the motor and then calls Hardware.SaveHardware. The name has its own OK
 * button, while the eight stop buttons and the move control act on the motor directly.
 */
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using PeldaRa.Controls.General.Editors;

namespace PeldaRa.Hardware.ArduinoHardware.Motors
{
    /// <summary>
    /// Interaction logic for LinearStageLongSettings.xaml
    /// </summary>
    public partial class LinearStageLongSettings : UserControl
    {
        /// <summary>
        /// Back reference to the LinearStageLong that opened this editor; JsonIgnore keeps
        /// Newtonsoft.Json from serializing it.
        /// </summary>
        [JsonIgnore]
        public LinearStageLong Parent = null;

        /// <summary>
        /// Taken from Parent.motor, so edits here change the same Motor object that the preset list
        /// reads from.
        /// </summary>
        public Motor motor = null;

        public LinearStageLongSettings(LinearStageLong parent)
        {
            InitializeComponent();

            Parent = parent;
            // With a null parent or motor, the constructor returns early and leaves the controls
            // unfilled; Button_Click then ignores every click because motor is null.
            if (Parent == null) return;
            motor = Parent.motor;
            if (motor == null) return;
            ctrlName.Text = motor.Name;
            ctrlCheck1.IsChecked = motor.Position1IsAvailable;
            ctrlName1.Text = motor.NamePosition1;
            ctrlPosition1.Value = motor.Position1;
            ctrlCheck2.IsChecked = motor.Position2IsAvailable;
            ctrlName2.Text = motor.NamePosition2;
            ctrlPosition2.Value = motor.Position2;
            ctrlCheck3.IsChecked = motor.Position3IsAvailable;
            ctrlName3.Text = motor.NamePosition3;
            ctrlPosition3.Value = motor.Position3;
            ctrlCheck4.IsChecked = motor.Position4IsAvailable;
            ctrlName4.Text = motor.NamePosition4;
            ctrlPosition4.Value = motor.Position4;
            ctrlCheck5.IsChecked = motor.Position5IsAvailable;
            ctrlName5.Text = motor.NamePosition5;
            ctrlPosition5.Value = motor.Position5;
            ctrlCheck6.IsChecked = motor.Position6IsAvailable;
            ctrlName6.Text = motor.NamePosition6;
            ctrlPosition6.Value = motor.Position6;
            ctrlCheck7.IsChecked = motor.Position7IsAvailable;
            ctrlName7.Text = motor.NamePosition7;
            ctrlPosition7.Value = motor.Position7;
            ctrlCheck8.IsChecked = motor.Position8IsAvailable;
            ctrlName8.Text = motor.NamePosition8;
            ctrlPosition8.Value = motor.Position8;
        }

        // Events

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Each button is found by reference comparison against the named XAML controls, and
            // the first match handles the click and returns.
            if (motor == null) return;

            // Save name
            if (sender == okNameMain) 
            {
                // Only the in-memory name changes here; unlike the slot buttons, no
                // Hardware.SaveHardware call follows.
                motor.Name = ctrlName.Text;
                return;
            }

            // Save Position 1
            if (sender == ok1)
            {
                // IsChecked is a nullable bool, and .Value needs the check box to hold true or
                // false, not the indeterminate null state.
                motor.Position1IsAvailable = ctrlCheck1.IsChecked.Value;
                motor.NamePosition1 = ctrlName1.Text;
                motor.Position1 = ctrlPosition1.Value;
                // Runs only after all three fields of this slot are set, so the save sees the
                // whole slot updated together; unsaved edits in other slots are not applied.
                Hardware.SaveHardware();
                return;
            }

            // Save Position 2
            if (sender == ok2)
            {
                motor.Position2IsAvailable = ctrlCheck2.IsChecked.Value;
                motor.NamePosition2 = ctrlName2.Text;
                motor.Position2 = ctrlPosition2.Value;
                Hardware.SaveHardware();
                return;
            }

            // Save Position 3
            if (sender == ok3)
            {
                motor.Position3IsAvailable = ctrlCheck3.IsChecked.Value;
                motor.NamePosition3 = ctrlName3.Text;
                motor.Position3 = ctrlPosition3.Value;
                Hardware.SaveHardware();
                return;
            }

            // Save Position 4
            if (sender == ok4)
            {
                motor.Position4IsAvailable = ctrlCheck4.IsChecked.Value;
                motor.NamePosition4 = ctrlName4.Text;
                motor.Position4 = ctrlPosition4.Value;
                Hardware.SaveHardware();
                return;
            }

            // Save Position 5
            if (sender == ok5)
            {
                motor.Position5IsAvailable = ctrlCheck5.IsChecked.Value;
                motor.NamePosition5 = ctrlName5.Text;
                motor.Position5 = ctrlPosition5.Value;
                Hardware.SaveHardware();
                return;
            }

            // Save Position 6
            if (sender == ok6)
            {
                motor.Position6IsAvailable = ctrlCheck6.IsChecked.Value;
                motor.NamePosition6 = ctrlName6.Text;
                motor.Position6 = ctrlPosition6.Value;
                Hardware.SaveHardware();
                return;
            }

            // Save Position 7
            if (sender == ok7)
            {
                motor.Position7IsAvailable = ctrlCheck7.IsChecked.Value;
                motor.NamePosition7 = ctrlName7.Text;
                motor.Position7 = ctrlPosition7.Value;
                Hardware.SaveHardware();
                return;
            }

            // Save Position 8
            if (sender == ok8)
            {
                motor.Position8IsAvailable = ctrlCheck8.IsChecked.Value;
                motor.NamePosition8 = ctrlName8.Text;
                motor.Position8 = ctrlPosition8.Value;
                Hardware.SaveHardware();
                return;
            }

            // Stop
            if (sender == stop1 || sender == stop2 || sender == stop3 || sender == stop4 || sender == stop5 || sender == stop6 || sender == stop7 || sender == stop8)
            {
                // All eight stop buttons do the same thing: they stop the motor, passing true to
                // Stop.
                motor.Stop(true);
                return;
            }

        }
        /// <summary>
        /// Moves the motor straight to the integer from the move control as soon as it changes,
        /// without touching any preset.
        /// </summary>
        private void MoveControl_ValueChanged(object sender, IntegerValueChangedEventArgs e)
        {
            var result = motor.SetPosition(e.Value);
        }

    }
}
