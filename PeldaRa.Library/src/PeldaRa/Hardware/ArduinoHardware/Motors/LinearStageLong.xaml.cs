/*
 * WPF control that lets a user drive a motor between up to eight named preset positions. Building
 * it with a motor fills a combo box from the motor's enabled presets and preselects the one
 * matching the motor's reported position. One shared button handler acts on each button's Tag
 * string: it moves to the selected preset, homes the motor, or opens the settings editor modally
 * and then rebuilds the list so that edited presets appear.
 */
using System.Windows;
using System.Windows.Controls;

namespace PeldaRa.Hardware.ArduinoHardware.Motors
{
    /// <summary>
    /// Interaction logic for LinearStageLong.xaml
    /// </summary>

    public partial class LinearStageLong : UserControl
    {
        /// <summary>
        /// ReadItems and Button_Click dereference this field, so they need the constructor that
        /// takes a motor.
        /// </summary>
        public Motor motor = null;

        /// <summary>
        /// Builds only the visual tree; motor stays null and ReadItems is not called.
        /// </summary>
        public LinearStageLong()
        {
            InitializeComponent();
        }

        public LinearStageLong(Motor motor)
        {
            InitializeComponent();
            this.motor = motor;
            // Must come after the motor is assigned, since ReadItems reads the presets from it.
            ReadItems();
        }

        /// <summary>
        /// Rebuilds ctrlPositions with one ComboBoxItem per enabled preset, in slot order 1 to 8,
        /// with the preset name as Content and its integer position as Tag. An item is selected
        /// when its Tag equals the reported position, and each match overwrites SelectedIndex, so a
        /// later slot wins a tie. Example: slots 2 and 5 are enabled with positions 100 and 400,
        /// and the motor reports 400; this gives two items, and index 1 is selected.
        /// </summary>
        private void ReadItems()
        {
            // Starts at 0 rather than null, so when the controller cannot be opened, a preset
            // whose position is 0 is still preselected.
            int? position = 0;
            if (motor.parent.Open())
            {
                // ReadPosition can return null, and then no item is selected.
                position = motor.ReadPosition();
            }
            // Clearing first lets the method run again after the settings dialog without
            // duplicating items.
            ctrlPositions.Items.Clear();
            int i;
            ComboBoxItem w = new ComboBoxItem();
            if (motor.Position1IsAvailable)
            {
                w = new ComboBoxItem();
                w.Content = motor.NamePosition1;
                w.Tag = motor.Position1;
                i = ctrlPositions.Items.Add(w);
                // The cast unboxes the Tag, which holds the int stored just above.
                if (position.HasValue && position.Value == (int)w.Tag) ctrlPositions.SelectedIndex = i;
            }
            if (motor.Position2IsAvailable)
            {
                w = new ComboBoxItem();
                w.Content = motor.NamePosition2;
                w.Tag = motor.Position2;
                i = ctrlPositions.Items.Add(w);
                if (position.HasValue && position.Value == (int)w.Tag) ctrlPositions.SelectedIndex = i;
            }
            if (motor.Position3IsAvailable)
            {
                w = new ComboBoxItem();
                w.Content = motor.NamePosition3;
                w.Tag = motor.Position3;
                i = ctrlPositions.Items.Add(w);
                if (position.HasValue && position.Value == (int)w.Tag) ctrlPositions.SelectedIndex = i;
            }
            if (motor.Position4IsAvailable)
            {
                w = new ComboBoxItem();
                w.Content = motor.NamePosition4;
                w.Tag = motor.Position4;
                i = ctrlPositions.Items.Add(w);
                if (position.HasValue && position.Value == (int)w.Tag) ctrlPositions.SelectedIndex = i;
            }
            if (motor.Position5IsAvailable)
            {
                w = new ComboBoxItem();
                w.Content = motor.NamePosition5;
                w.Tag = motor.Position5;
                i = ctrlPositions.Items.Add(w);
                if (position.HasValue && position.Value == (int)w.Tag) ctrlPositions.SelectedIndex = i;
            }
            if (motor.Position6IsAvailable)
            {
                w = new ComboBoxItem();
                w.Content = motor.NamePosition6;
                w.Tag = motor.Position6;
                i = ctrlPositions.Items.Add(w);
                if (position.HasValue && position.Value == (int)w.Tag) ctrlPositions.SelectedIndex = i;
            }
            if (motor.Position7IsAvailable)
            {
                w = new ComboBoxItem();
                w.Content = motor.NamePosition7;
                w.Tag = motor.Position7;
                i = ctrlPositions.Items.Add(w);
                if (position.HasValue && position.Value == (int)w.Tag) ctrlPositions.SelectedIndex = i;
            }
            if (motor.Position8IsAvailable)
            {
                w = new ComboBoxItem();
                w.Content = motor.NamePosition8;
                w.Tag = motor.Position8;
                i = ctrlPositions.Items.Add(w);
                if (position.HasValue && position.Value == (int)w.Tag) ctrlPositions.SelectedIndex = i;
            }
        }

        /// <summary>
        /// Handles every button in the XAML, and the button's Tag string picks the action; a Tag
        /// that matches no case does nothing.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button btn = sender as Button;

            switch ((string)btn.Tag)
            {
                case ("move"):
                    var w = ctrlPositions.SelectedItem as ComboBoxItem;
                    // With no preset selected, there is nothing to move to.
                    if (w == null) return;
                    motor.SetPosition((int)w.Tag);
                    return;

                case ("home"):
                    motor.Home();
                    return;

                case ("settings"):

                    // The settings editor is hosted in a new window sized to its content and shown
                    // modally. ReadItems therefore runs only after the user closes it, and picks
                    // up changed names, positions or enabled flags.
                    var w1 = new Window();
                    w1.SizeToContent = SizeToContent.WidthAndHeight;
                    w1.Content = new LinearStageLongSettings(this);
                    w1.Title = motor.Name;
                    w1.ShowDialog();
                    ReadItems();
                    return;
            }
        }
    }
}
