using System.Windows;
using System.Windows.Controls;

using ActiproSoftware.Windows.Themes;

namespace PeldaRa.Controls.General.Editors
{
    /// <summary>
    /// generic text box with the shared theme text box style
    /// </summary>
    public class TextEditBox : TextBox
    {
        /// <summary>
        /// initializes the <see cref="TextBox"/> object of type editbox of text
        /// </summary>
        public TextEditBox()
        {
            // FindResource throws when the key is missing; with no running application, or a
            // resource of another type, the default style stays.
            var style = Application.Current == null ? null : Application.Current.FindResource(SharedResourceKeys.TextBoxBaseStyleKey) as Style;
            if (style != null)
            {
                Style = style;
            }
        }
    }
}
