/*
 * Dialog content for editing a linear stage's name and its four preset slots. The constructor
 * fills one row per slot from the parent's Items, which needs at least four entries, and reads the
 * stage name from string register 0. Each row's OK button copies that row into its LinearStageItem
 * and writes it to the controller. The stop buttons send an empty command and show the reply.
 * Changing a position editor moves the stage to that value at once, so a preset can be tried
 * before it is saved.
 */
using System.Windows.Controls;
using Newtonsoft.Json;
using Microsoft.Win32;
using System.Net.Sockets;

namespace PeldaRa.Hardware.ArduinoHardware.Motors
	{
	/// <summary>
	/// Interaction logic for LinearSettings.xaml
	/// </summary>
	public partial class LinearStageSettings : UserControl
		{
		[JsonIgnore]
		public LinearStage Parent = null;

		public LinearStageSettings(LinearStage parent)
			{
			this.InitializeComponent();
			Parent = parent;

			// Past these checks Parent.ParentControl and its port must be set, because the stage
			// name is queried directly.
			if (Parent == null) return;
			if (Parent.Items == null) return;

			ctrlName.Text = Parent.ParentControl.port.Command(Parent.Number + ".string 0 ?", "\r", 500, 0);
			ctrlCheck1.IsChecked = Parent.Items[0].IsAvailable;
			ctrlName1.Text = Parent.Items[0].Name;
			ctrlPosition1.Value = Parent.Items[0].Position;

			ctrlCheck2.IsChecked = Parent.Items[1].IsAvailable;
			ctrlName2.Text = Parent.Items[1].Name;
			ctrlPosition2.Value = Parent.Items[1].Position;

			ctrlCheck3.IsChecked = Parent.Items[2].IsAvailable;
			ctrlName3.Text = Parent.Items[2].Name;
			ctrlPosition3.Value = Parent.Items[2].Position;

			ctrlCheck4.IsChecked = Parent.Items[3].IsAvailable;
			ctrlName4.Text = Parent.Items[3].Name;
			ctrlPosition4.Value = Parent.Items[3].Position;
			}

		private void Button_Click(object sender, System.Windows.RoutedEventArgs e)
			{
			string result;

			if (sender == okNameMain)
				{
				// String register 0 holds the stage name; slots 0 to 3 use registers 1 to 8, so
				// this write does not overlap them.
				result = Parent.ParentControl.port.Command(Parent.Number + ".string 0 " + ctrlName.Text, "ok", 500, 0);
				}

			if (sender == ok1)
				{
				// Row values replace the in-memory slot before it is sent, so the parent keeps
				// them even if ToController returns false.
				Parent.Items[0].IsAvailable = ctrlCheck1.IsChecked.Value;
				Parent.Items[0].Name = ctrlName1.Text;
				Parent.Items[0].Position = ctrlPosition1.Value;
				Parent.Items[0].ToController(Parent);
				}
			if (sender == ok2)
				{
				Parent.Items[1].IsAvailable = ctrlCheck2.IsChecked.Value;
				Parent.Items[1].Name = ctrlName2.Text;
				Parent.Items[1].Position = ctrlPosition2.Value;
				Parent.Items[1].ToController(Parent);
				}
			if (sender == ok3)
				{
				Parent.Items[2].IsAvailable = ctrlCheck3.IsChecked.Value;
				Parent.Items[2].Name = ctrlName3.Text;
				Parent.Items[2].Position = ctrlPosition3.Value;
				Parent.Items[2].ToController(Parent);
				}
			if (sender == ok4)
				{
				Parent.Items[3].IsAvailable = ctrlCheck4.IsChecked.Value;
				Parent.Items[3].Name = ctrlName4.Text;
				Parent.Items[3].Position = ctrlPosition4.Value;
				Parent.Items[3].ToController(Parent);
				}
			if (sender == stop1 || sender == stop2 || sender == stop3 || sender == stop4)
				{
				// An empty command with a 1000 timeout; whatever comes back is reported as the
				// position where the stage stopped.
				result = Parent.ParentControl.port.Command("", "ok", 1000, 0);
				System.Windows.MessageBox.Show("Stopped at " + result, "Stopped moving", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Warning);
				}
			}

		private void MoveControl_ValueChanged(object sender, PeldaRa.Controls.General.Editors.IntegerValueChangedEventArgs e)
			{
			string result;
			// Each editor sends a .position command with the largest timeout used here, 30000, and
			// only the editor that raised the event triggers a move.
			if (sender == ctrlPosition1) result = Parent.ParentControl.port.Command(Parent.Number + ".position " + ctrlPosition1.Value.ToString(), "ok", 30000, 0);
			if (sender == ctrlPosition2) result = Parent.ParentControl.port.Command(Parent.Number + ".position " + ctrlPosition2.Value.ToString(), "ok", 30000, 0);
			if (sender == ctrlPosition3) result = Parent.ParentControl.port.Command(Parent.Number + ".position " + ctrlPosition3.Value.ToString(), "ok", 30000, 0);
			if (sender == ctrlPosition4) result = Parent.ParentControl.port.Command(Parent.Number + ".position " + ctrlPosition4.Value.ToString(), "ok", 30000, 0);
			}
		}
	}
