#region Using Directives

using System.Windows;
using System.Windows.Controls;

using ActiproSoftware.Windows.Themes;

#endregion

namespace PeldaRa.Controls.Document.Views
{
	/// <summary>   A view image 3D tool bar.   </summary>
	public partial class ViewImage3DToolBar : ToolBar
	{
		#region Construction and Destruction

		/// <summary>   Constructor.   </summary>
		public ViewImage3DToolBar()
		{
			InitializeComponent();
			// TryFindResource gives null when the key is missing, and the cast gives null for a
			// non-Style resource.
			Style style = Application.Current.TryFindResource(SharedResourceKeys.ToolBarStyleKey) as Style;
			if (style != null)
				Style = style;
		}

		#endregion

		#region Events

		#region ctrlMultiMode_SelectionChanged

		/// <summary>   Event handler. Called by ctrlMultiMode for selection changed events.   </summary>
		/// <param name="sender">           Source of the event. </param>
		/// <param name="e">    Selection changed event information. </param>
		private void ctrlMultiMode_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// The handler can run during InitializeComponent, before the overlay elements declared
			// after the combo box are connected, so both fields may still be null.
			if (sepMultiOverlay == null || stackMultiOverlay == null)
				return;

			// The index is read as a MultiMode; only Overlay shows the overlay option.
			if (ctrlMultiMode.SelectedIndex == (int)MultiMode.Overlay)
			{
				sepMultiOverlay.Visibility = Visibility.Visible;
				stackMultiOverlay.Visibility = Visibility.Visible;
			}
			else
			{
				sepMultiOverlay.Visibility = Visibility.Collapsed;
				stackMultiOverlay.Visibility = Visibility.Collapsed;
			}
		}

		#endregion

		#endregion
	}
}
