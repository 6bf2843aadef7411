/*
 * Integer counterpart of the double input dialog, with a caption, a label and an int value box
 * bounded by MinValue and MaxValue. The caller sets these, calls ShowDialog and reads Value when
 * it returns true, while Cancel returns false. Unlike the double dialog, this window does not move
 * focus to the value box on load.
 */
using ActiproSoftware.Windows.Themes;
using System.Windows;

namespace PeldaRa.Controls.General.Windows
{
	/// <summary>
	/// Interaction logic for InputWindowInteger.xaml
	/// </summary>
	public partial class InputWindowInteger : System.Windows.Window
	{
		#region Public Constructors

		public InputWindowInteger()
        {
            InitializeComponent();
            // FindResource throws when the key is missing, so the Application.Current check only
            // covers hosts that have no WPF Application.
            Style style = Application.Current == null ? null : Application.Current.FindResource(SharedResourceKeys.WindowStyleKey) as Style;
            if (style != null) Style = style;
        }

		#endregion Public Constructors

		#region Public Properties

		public string Text
		{
			get { return this.ctrlText1.Text; }
			set { this.ctrlText1.Text = value; }
		}

		public string TextInput
		{
			get { return this.ctrlText2.Text; }
			set { this.ctrlText2.Text = value; }
		}

		public int Value
		{
			get { return this.ctrlValue.Value; }
			set { this.ctrlValue.Value = value; }
		}

		public int MinValue
		{
			get { return this.ctrlValue.Minimum; }
			set { this.ctrlValue.Minimum = value; }
		}

		public int MaxValue
		{
			get { return this.ctrlValue.Maximum; }
			set { this.ctrlValue.Maximum = value; }
		}

		#endregion Public Properties

		#region Private Methods

		private void btn_OK_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = true;
			this.Close();
		}

		private void btn_Cancel_Click(object sender, RoutedEventArgs e)
		{
			this.DialogResult = false;
			this.Close();
		}

		#endregion Private Methods
	}
}
