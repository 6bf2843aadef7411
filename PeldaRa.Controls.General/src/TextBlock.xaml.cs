/*
 * A Label that stands in for a text block: it takes the theme's label style when a WPF Application
 * is running, and exposes its content as a Text string.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace PeldaRa.Controls.General
{
    public class TextBlock : Label
    {

        public TextBlock()
        {
            if (Application.Current == null) return; // In Winforms?!

            Style style = Application.Current.FindResource(ActiproSoftware.Windows.Themes.SharedResourceKeys.LabelStyleKey) as Style;
            if (style != null)
            {
                base.Style = style;
                base.VerticalContentAlignment = VerticalAlignment.Center;
                base.HorizontalContentAlignment = HorizontalAlignment.Left;
                
            }
        }

        public string Text
        {
            // Returns null whenever Content holds something other than a string.
            get { return base.Content as string; }
            set { base.Content = value; }
        }
    }
}
