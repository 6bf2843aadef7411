/*
 * Defines a combo box item that carries a detector; when the shared combo box item style is found,
 * it is applied and the item and its content are centred vertically.
 */
using System.Windows;
using System.Windows.Controls;

using ActiproSoftware.Windows.Themes;
using PeldaRa.Hardware.Detector;
using PeldaRa.Controls.General;

namespace PeldaRa.Controls.Selection
{
	#region DetectorComboBoxItem class
	internal class DetectorComboBoxItem : PeldaRa.Controls.General.ComboBoxItem
	{
		/// <summary>
		/// Null until a caller assigns the detector this item stands for.
		/// </summary>
		public DetectorBase Detector = null;

		#region Constructors
		public DetectorComboBoxItem()
		{
			// Get the item style
			Style style = Application.Current.FindResource(SharedResourceKeys.ComboBoxItemStyleKey) as Style;
			if (style != null) {
				this.Style = style;
				this.VerticalAlignment = VerticalAlignment.Center;
				this.VerticalContentAlignment = VerticalAlignment.Center;
			}
		}
		#endregion
	}
	#endregion
}
