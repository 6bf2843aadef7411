/*
 * Group box that, when the application provides the shared group box style, applies it along with
 * a placeholder header of "Header" and small default margin and padding; without the style all
 * defaults are left alone.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Themes;
using ActiproSoftware.Windows.Controls;

namespace PeldaRa.Controls.General
{
    public class GroupBox : System.Windows.Controls.GroupBox
    {
        public GroupBox() : base() 
        {
            var style = System.Windows.Application.Current == null ? null : System.Windows.Application.Current.FindResource(SharedResourceKeys.GroupBoxStyleKey) as Style;
            if (style != null)
            {
                Style = style;
                Header = "Header";
                Margin = new Thickness(2);
                Padding = new Thickness(4);
            }
        }
    }
}
