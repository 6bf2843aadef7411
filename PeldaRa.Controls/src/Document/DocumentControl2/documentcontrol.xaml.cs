/*
 * Code-behind for a document user control that builds its XAML layout on construction and hands
 * out its toolbar tray to outside code.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using PeldaRa;
using PeldaRa.Library;

namespace PeldaRa.Controls.Document.DocumentControl2
{
	/// <summary>
	/// Interaction logic for DocumentControl.xaml
	/// </summary>
	public partial class DocumentControl : UserControl
	{

		#region CTOR

		public DocumentControl()
		{
			this.InitializeComponent();

		}


		#endregion // CTOR

		#region Properties

		/// <summary>
		/// Returns the toolBarTray element from the XAML so callers can add their own toolbars; it
		/// is null until InitializeComponent has run.
		/// </summary>
		public ToolBarTray ToolBarContainer
		{
			get
			{
				return this.toolBarTray;
			}
		}

		#endregion // Properties

		#region Event Handlers

		private void btnFrame_Click(object sender, RoutedEventArgs e)
		{


		}

		private void ctrlFrameSlider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
		{

		}

		#endregion // Event Handlers

	}
}
