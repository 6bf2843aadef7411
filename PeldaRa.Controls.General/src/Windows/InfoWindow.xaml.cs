/*
 * Simple message window whose Text property sets the shown text. After InitializeComponent it
 * adopts the application's shared window style, but only when an Application exists and the
 * resource is a Style.
 */
using ActiproSoftware.Windows.Themes;
using System.Windows;

namespace PeldaRa.Controls.General.Windows
{
	public partial class InfoWindow : System.Windows.Window
	{
		#region Public Constructors

		public InfoWindow()
        {
            InitializeComponent();
            Style style = Application.Current == null ? null : Application.Current.FindResource(SharedResourceKeys.WindowStyleKey) as Style;
            if (style != null) Style = style;
        }

		#endregion Public Constructors

		#region Public Properties

		public string Text
		{
			get { return ctrlText.Text; }
			set { ctrlText.Text = value; }
		}

		#endregion Public Properties
	}
}
