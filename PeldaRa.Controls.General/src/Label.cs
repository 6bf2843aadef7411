/*
 * A label that takes the theme's shared label style when an application is running and that style
 * resource is found.
 */
using System.Windows;
using System.Windows.Controls;

namespace PeldaRa.Controls.General
{
    public class Label : System.Windows.Controls.Label
    {
        public Label()
        {
            Style style = Application.Current == null ? null : Application.Current.FindResource(ActiproSoftware.Windows.Themes.SharedResourceKeys.LabelStyleKey) as Style;

            if (style != null)
            {
                this.Style = style;
                this.VerticalContentAlignment = VerticalAlignment.Center;
                this.HorizontalContentAlignment = HorizontalAlignment.Left;

            }
            // Zero padding applies whether or not the style was found.
            this.Padding = new Thickness(0);

        }

    }
}
