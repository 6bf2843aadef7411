/*
 * Modal prompt showing a caption, a label and a double value box bounded by MinValue and MaxValue,
 * reporting the user's choice through DialogResult. The caller sets these properties, calls
 * ShowDialog and reads Value when the result is true.
 */
using ActiproSoftware.Windows.Themes;
using System.Windows;

namespace PeldaRa.Controls.General.Windows
{
	public partial class InputWindowDouble : System.Windows.Window
	{
		#region Public Constructors

		public InputWindowDouble()
        {
            InitializeComponent();
            Style style = Application.Current == null ? null : Application.Current.FindResource(SharedResourceKeys.WindowStyleKey) as Style;
            if (style != null) Style = style;
            this.Loaded += new RoutedEventHandler(InputWindowDouble_Loaded);
        }

		private void InputWindowDouble_Loaded(object sender, RoutedEventArgs e)
		{
			// Moving focus to the value box once the window has loaded lets the user type a number
			// straight away.
			this.ctrlValue.Focus();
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

		public double Value
		{
			get { return this.ctrlValue.Value; }
			set { this.ctrlValue.Value = value; }
		}

		public double MinValue
		{
			get { return this.ctrlValue.Minimum; }
			set { this.ctrlValue.Minimum = value; }
		}

		public double MaxValue
		{
			get { return this.ctrlValue.Maximum; }
			set { this.ctrlValue.Maximum = value; }
		}

		#endregion Public Properties

		#region Private Methods

		private void btn_OK_Click(object sender, RoutedEventArgs e)
		{
			// Setting DialogResult is only allowed on a window opened with ShowDialog; otherwise
			// WPF throws InvalidOperationException.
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
