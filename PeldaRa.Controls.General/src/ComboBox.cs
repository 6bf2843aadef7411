/*
 * Combo box that applies the application's shared combo box style and, only when that style
 * exists, centers itself and its content vertically; the item type adds a settable object property
 * with no behavior of its own.
 */
using System.Windows;
using System.Windows.Markup;
using System.Windows.Controls;

using ActiproSoftware.Windows.Themes;
using ActiproSoftware.Windows.Controls;

namespace PeldaRa.Controls.General
{
    public class ComboBox : System.Windows.Controls.ComboBox
    {
        public ComboBox() : base()
        {
            var style = System.Windows.Application.Current == null ? null : System.Windows.Application.Current.FindResource(SharedResourceKeys.ComboBoxStyleKey) as Style;
            if (style != null)
            {
                Style = style;
                VerticalAlignment = VerticalAlignment.Center;
                VerticalContentAlignment = VerticalAlignment.Center;
            }
        }
    }

    public class ComboBoxItem : System.Windows.Controls.ComboBoxItem
    {
        public ComboBoxItem() : base() { }

        public object ComboBoxControl { get; set; }
    }
}
