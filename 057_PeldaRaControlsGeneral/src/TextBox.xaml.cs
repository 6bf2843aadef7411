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
            // Needs Application.Current to be non-null, unlike TextBlock which checks it.
            Style style = Application.Current.FindResource(ActiproSoftware.Windows.Themes.SharedResourceKeys.TextBoxBaseStyleKey) as Style;
            if (style != null)
            {
                base.Style = style;
            }
        }


    }
}
