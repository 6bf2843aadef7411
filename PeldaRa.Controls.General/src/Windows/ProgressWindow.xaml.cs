/*
 * Window showing a message and a progress bar that the caller drives through Text, Maximum and
 * Value. It records a cancel request instead of stopping the work itself.
 */
using ActiproSoftware.Windows.Themes;
using System.Windows;

namespace PeldaRa.Controls.General.Windows
{
	/// <summary>
	/// Interaction logic for ProgressWindow.xaml
	/// </summary>
	public partial class ProgressWindow : System.Windows.Window
	{
		#region Public Fields

		/// <summary>
		/// Set by the button and never cleared here, so the running operation must poll this field
		/// and stop on its own.
		/// </summary>
		public bool IsCanceled = false;

		#endregion Public Fields

		#region Public Constructors

		public ProgressWindow()
        {
            InitializeComponent();
            Style style = Application.Current == null ? null : Application.Current.FindResource(SharedResourceKeys.WindowStyleKey) as Style;
            if (style != null) Style = style;
        }

		#endregion Public Constructors

		#region Public Properties

		public string Text
		{
			get { return this.ctrlText.Text; }
			set { this.ctrlText.Text = value; }
		}

		public double Maximum
		{
			get { return this.ctrlProgress.Maximum; }
			set { this.ctrlProgress.Maximum = value; }
		}

		/// <summary>
		/// For example, a Value of 25 with a Maximum of 100 fills a quarter of the bar when the
		/// bar's minimum is 0.
		/// </summary>
		public double Value
		{
			get { return this.ctrlProgress.Value; }
			set { this.ctrlProgress.Value = value; }
		}

		#endregion Public Properties

		#region Private Methods

		private void Button_Click(object sender, RoutedEventArgs e)
		{
			this.IsCanceled = true;
		}

		#endregion Private Methods
	}
}
