/*
 * Drop-down control for a rotary stage whose up to eight named positions come from the Motor's own
 * properties rather than from controller queries. ReadItems lists each position flagged available
 * and preselects the one equal to the read motor position. The buttons move to the selected
 * entry's position, home the motor, or open a settings dialog titled with the motor's name, and
 * the list is rebuilt once that dialog closes.
 */
using System.Windows.Controls;

namespace PeldaRa.Hardware.ArduinoHardware.Motors
	{
	/// <summary>
	/// Interaction logic for RotaryStage.xaml
	/// </summary>
	public partial class RotaryStage : UserControl
		{
		public Motor motor = null;

		public RotaryStage()
			{
			this.InitializeComponent();
			}

		public RotaryStage(Motor motor)
			{
			this.InitializeComponent();
			this.motor = motor;
			ReadItems();
			}

		private void ReadItems()
			{
			// Starts at 0, so if the port does not open, an entry stored at position 0 is
			// preselected; a null reading from the motor selects nothing.
			int? pos = 0;
			if (motor.parent.Open())
				{
				pos = motor.ReadPosition();
				}
			ctrlPositions.Items.Clear();

			int index;
			ComboBoxItem cb = new ComboBoxItem();

			// Each block stores the position in Tag as a boxed int, which the move case unboxes.
			// When two entries share the current position, the later one stays selected.
			if (motor.Position1IsAvailable)
				{
				cb = new ComboBoxItem();
				cb.Content = motor.NamePosition1;
				cb.Tag = motor.Position1;
				index = ctrlPositions.Items.Add(cb);
				if (pos.HasValue && pos.Value == (int)cb.Tag) ctrlPositions.SelectedIndex = index;
				}
			if (motor.Position2IsAvailable)
				{
				cb = new ComboBoxItem();
				cb.Content = motor.NamePosition2;
				cb.Tag = motor.Position2;
				index = ctrlPositions.Items.Add(cb);
				if (pos.HasValue && pos.Value == (int)cb.Tag) ctrlPositions.SelectedIndex = index;
				}
			if (motor.Position3IsAvailable)
				{
				cb = new ComboBoxItem();
				cb.Content = motor.NamePosition3;
				cb.Tag = motor.Position3;
				index = ctrlPositions.Items.Add(cb);
				if (pos.HasValue && pos.Value == (int)cb.Tag) ctrlPositions.SelectedIndex = index;
				}
			if (motor.Position4IsAvailable)
				{
				cb = new ComboBoxItem();
				cb.Content = motor.NamePosition4;
				cb.Tag = motor.Position4;
				index = ctrlPositions.Items.Add(cb);
				if (pos.HasValue && pos.Value == (int)cb.Tag) ctrlPositions.SelectedIndex = index;
				}
			if (motor.Position5IsAvailable)
				{
				cb = new ComboBoxItem();
				cb.Content = motor.NamePosition5;
				cb.Tag = motor.Position5;
				index = ctrlPositions.Items.Add(cb);
				if (pos.HasValue && pos.Value == (int)cb.Tag) ctrlPositions.SelectedIndex = index;
				}
			if (motor.Position6IsAvailable)
				{
				cb = new ComboBoxItem();
				cb.Content = motor.NamePosition6;
				cb.Tag = motor.Position6;
				index = ctrlPositions.Items.Add(cb);
				if (pos.HasValue && pos.Value == (int)cb.Tag) ctrlPositions.SelectedIndex = index;
				}
			if (motor.Position7IsAvailable)
				{
				cb = new ComboBoxItem();
				cb.Content = motor.NamePosition7;
				cb.Tag = motor.Position7;
				index = ctrlPositions.Items.Add(cb);
				if (pos.HasValue && pos.Value == (int)cb.Tag) ctrlPositions.SelectedIndex = index;
				}
			if (motor.Position8IsAvailable)
				{
				cb = new ComboBoxItem();
				cb.Content = motor.NamePosition8;
				cb.Tag = motor.Position8;
				index = ctrlPositions.Items.Add(cb);
				if (pos.HasValue && pos.Value == (int)cb.Tag) ctrlPositions.SelectedIndex = index;
				}
			}

		private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
			{
			Button btn = sender as Button;
			string Operation = (string)btn.Tag;

			switch (Operation)
				{
				case "move":
					ComboBoxItem cb = ctrlPositions.SelectedItem as ComboBoxItem;
					if (cb == null) return;
					// Tag holds the position read when the list was built, so edits to the motor
					// take effect here only after ReadItems runs again.
					motor.SetPosition((int)cb.Tag);
					break;

				case "home":
					motor.Home();
					break;

				case "settings":
					System.Windows.Window SettingsDlg = new System.Windows.Window();
					SettingsDlg.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
					SettingsDlg.Content = new RotaryStageSettings(this);
					SettingsDlg.Title = motor.Name;
					// ShowDialog blocks until the window closes, so the ReadItems call that
					// follows sees the edited motor values.
					SettingsDlg.ShowDialog();
					ReadItems();
					break;
				}
			}
		}
	}
