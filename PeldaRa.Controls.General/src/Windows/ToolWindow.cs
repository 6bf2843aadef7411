/*
 * Code-only window with no XAML that takes the shared application style when available. It shows a
 * resizable tool-window frame with a grip, stays above other windows and opens centered on its
 * Owner.
 */
using ActiproSoftware.Windows.Themes;
using System.Windows;

namespace PeldaRa.Controls.General.Windows
{
    /// <summary>
    /// ToolWindow Class
    /// </summary>
    public class ToolWindow : System.Windows.Window
    {
        public ToolWindow()
        {
            Style style = Application.Current == null ? null : Application.Current.FindResource(SharedResourceKeys.WindowStyleKey) as Style;
            if (style != null) Style = style;
            this.ResizeMode = ResizeMode.CanResizeWithGrip;
            this.WindowStyle = WindowStyle.ToolWindow;
            this.Topmost = true;
            this.WindowStartupLocation = WindowStartupLocation.CenterOwner;
        }
    }
}
