/*
 * Edits the name and eight named preset positions of the motor belonging to a RotaryStage. The
 * constructor copies the motor's current values into the matching check box, name box and position
 * control of each row. Each row's OK button writes that one row back to the motor and calls
 * Hardware.SaveHardware. The stop buttons stop the motor, and the move control sends a new
 * position to it directly.
 */
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls.General.Editors;

namespace PeldaRa.Hardware.ArduinoHardware.Motors
{
    /// <summary>
    /// Interaktionslogik für RotaryStageSettings.xaml
    /// </summary>
    public partial class RotaryStageSettings : UserControl
    {
        /// <summary>
        /// Json.NET skips Parent when serializing, but it does not skip motor.
        /// </summary>
        [JsonIgnore]
        public RotaryStage Parent = null;
        public Motor motor = null;

        /// <summary>
        /// If parent or its motor is null, the controls keep their XAML defaults and motor stays
        /// null, so Button_Click then returns without doing anything.
        /// </summary>
        public RotaryStageSettings(RotaryStage parent)
        {
            InitializeComponent();

            Parent = parent;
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

        /// <summary>
        /// The sender is compared by reference with the named buttons, and only the first matching
        /// branch runs.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (motor == null) return;
            if (sender == okNameMain)
            {
                // The main name is only assigned to the motor, and this branch does not call
                // SaveHardware.
                motor.Name = ctrlName.Text;
            }
            else if (sender == ok1)
            {
                // IsChecked is a bool?, so .Value throws InvalidOperationException when the check
                // box is in the indeterminate state.
                motor.Position1IsAvailable = ctrlCheck1.IsChecked.Value;
                motor.NamePosition1 = ctrlName1.Text;
                motor.Position1 = ctrlPosition1.Value;
                // Saving after each row means that rows the user has not confirmed are not stored.
                Hardware.SaveHardware();
            }
            else if (sender == ok2)
            {
                motor.Position2IsAvailable = ctrlCheck2.IsChecked.Value;
                motor.NamePosition2 = ctrlName2.Text;
                motor.Position2 = ctrlPosition2.Value;
                Hardware.SaveHardware();
            }
            else if (sender == ok3)
            {
                motor.Position3IsAvailable = ctrlCheck3.IsChecked.Value;
                motor.NamePosition3 = ctrlName3.Text;
                motor.Position3 = ctrlPosition3.Value;
                Hardware.SaveHardware();
            }
            else if (sender == ok4)
            {
                motor.Position4IsAvailable = ctrlCheck4.IsChecked.Value;
                motor.NamePosition4 = ctrlName4.Text;
                motor.Position4 = ctrlPosition4.Value;
                Hardware.SaveHardware();
            }
            else if (sender == ok5)
            {
                motor.Position5IsAvailable = ctrlCheck5.IsChecked.Value;
                motor.NamePosition5 = ctrlName5.Text;
                motor.Position5 = ctrlPosition5.Value;
                Hardware.SaveHardware();
            }
            else if (sender == ok6)
            {
                motor.Position6IsAvailable = ctrlCheck6.IsChecked.Value;
                motor.NamePosition6 = ctrlName6.Text;
                motor.Position6 = ctrlPosition6.Value;
                Hardware.SaveHardware();
            }
            else if (sender == ok7)
            {
                motor.Position7IsAvailable = ctrlCheck7.IsChecked.Value;
                motor.NamePosition7 = ctrlName7.Text;
                motor.Position7 = ctrlPosition7.Value;
                Hardware.SaveHardware();
            }
            else if (sender == ok8)
            {
                motor.Position8IsAvailable = ctrlCheck8.IsChecked.Value;
                motor.NamePosition8 = ctrlName8.Text;
                motor.Position8 = ctrlPosition8.Value;
                Hardware.SaveHardware();
            }
            else if (sender == stop1 || sender == stop2 || sender == stop3 || sender == stop4 || sender == stop5 || sender == stop6 || sender ==  stop7 || sender == stop8)
            {
                // All eight stop buttons issue the same call, whichever row they belong to.
                motor.Stop(true);
            }
        }

        private void MoveControl_ValueChanged(object sender, IntegerValueChangedEventArgs e)
        {
            // Each value change is passed to the motor at once, with no OK step.
            var moved = motor.SetPosition(e.Value);
        }
    }
}
