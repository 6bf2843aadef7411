using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace PeldaRa.Controls.General
{
    /// <summary>
    /// Standard text box that takes the Actipro text box style when it is found.
    /// </summary>
    public class TextBox: System.Windows.Controls.TextBox
    {

        public TextBox()
        {
            // Application.Current may be null, so it is checked here as TextBlock does.
            Style style = Application.Current == null ? null : Application.Current.FindResource(ActiproSoftware.Windows.Themes.SharedResourceKeys.TextBoxBaseStyleKey) as Style;
            if (style != null)
            {
                base.Style = style;
            }
        }


    }
}
