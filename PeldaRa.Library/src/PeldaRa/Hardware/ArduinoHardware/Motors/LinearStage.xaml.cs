/*
 * Drop-down control for a linear stage that reads four preset slots. It lists the slots marked
 * available by name and preselects the one whose position matches the current motor position.
 * Buttons then move to the selected preset, home the motor, or open a settings dialog. After that
 * dialog closes, the list is rebuilt so that edits show at once.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Documents;

namespace PeldaRa.Hardware.ArduinoHardware.Motors
	{
	/// <summary>
	/// Interaction logic for LinearStage.xaml
	/// </summary>
	public partial class LinearStage : UserControl
		{
		public Motor motor = null;
		public Configuration ParentControl = null;
		public string Number = null;
		public List<LinearStageItem> Items = new List<LinearStageItem>(4);
		public int Position = 0;

		public LinearStage()
			{
			this.InitializeComponent();
			}

		public LinearStage(Motor motor)
			{
			this.InitializeComponent();
			this.motor = motor;
			ReadItems();
			}

		public LinearStage(Configuration parent, string name)
			{
			this.InitializeComponent();
			ParentControl = parent;
			Number = name;
			ReadItems();
			}

		/// <summary>
		/// Position keeps its previous value when motor is null or the port does not open, and
		/// falls back to 0 if the read throws. When several slots share that position, the last one
		/// listed stays selected.
		/// </summary>
		private void ReadItems()
			{
			if (motor != null && motor.parent.Open())
				{
				try
					{
					Position = motor.ReadPosition().Value;
					}
				catch (Exception) { Position = 0; }
				}
			ctrlPositions.Items.Clear();

			// Every slot goes into Items whether or not it is available, so slot i is always read,
			// but only the available ones reach the drop-down.
			for (int i = 0; i < 4; i++)
				{
				LinearStageItem item = new LinearStageItem(i);
				item.FromController(this);
				Items.Add(item);
				if (item.IsAvailable)
					{
					ComboBoxItem cbi = new ComboBoxItem();
					cbi.Content = item.Name;
					cbi.Tag = item;
					ctrlPositions.Items.Add(cbi);
					if (item.Position == Position) ctrlPositions.SelectedItem = cbi;
					}
				}
			}

		private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
			{
			Button btn = sender as Button;
			// The button's Tag string picks the operation; tags other than the three below do
			// nothing.
			string Operation = (string)btn.Tag;

			switch (Operation)
				{
				case "move":
					ComboBoxItem cb = ctrlPositions.SelectedItem as ComboBoxItem;
					if (cb == null) return;
					motor.SetPosition(((LinearStageItem)cb.Tag).Position);
					break;

				case "home":
					motor.Home();
					break;

				case "settings":
					System.Windows.Window SettingsDlg = new System.Windows.Window();
					SettingsDlg.SizeToContent = System.Windows.SizeToContent.WidthAndHeight;
					SettingsDlg.Content = new LinearStageSettings(this);
					SettingsDlg.ShowDialog();
					// ShowDialog blocks until the window closes, so this re-read picks up whatever
					// the dialog wrote to the controller.
					ReadItems();
					break;
				}
			}
		}
	}
