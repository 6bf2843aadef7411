/*
 * Defines a window whose inner control's text can be set, but not read, through the Text property.
 */
using System.Windows;
using System.Windows.Controls;

namespace PeldaRa
{
    /// <summary>
    /// Interaction logic for WindowBusy.xaml
    /// </summary>
	public partial class WindowBusy : Window
	{
		public WindowBusy()
		{
			this.InitializeComponent();
		}

		public string Text
		{
			set
			{
				this.ctrl.Text = value;
			}
		}
	}

}
