/*
 * A color edit box preset in its constructor to hide the alpha component and to end with both its
 * spinner and its default part group collapsed.
 */
using ActiproSoftware.Windows.Controls.Editors;
using System.Windows;

namespace PeldaRa.Controls.General.Selection
{
    /// <summary>
    /// ColorPicker Class
    /// </summary>
    public class ColorPicker : ColorEditBox
	{
		#region Public Constructors

		public ColorPicker()
		{
			this.Format = "r, g, b";
			this.IsAlphaComponentVisible = false;
			this.SpinnerVisibility = Visibility.Visible;
			this.DefaultPartGroupVisibility = Visibility.Collapsed;
			this.SpinnerVisibility = Visibility.Collapsed;
		}

		#endregion Public Constructors
	}
}
