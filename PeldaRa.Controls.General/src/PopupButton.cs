/*
 * Configures a themed popup button with split display, centred vertical content and left-aligned
 * content, but only when the embedded popup button style resource resolves to a Style.
 */
using System.Windows;

namespace PeldaRa.Controls.General
{
    public class PopupButton : ActiproSoftware.Windows.Controls.PopupButton
    {
        public PopupButton()
        {
            // The looked-up style serves only as a presence check; it is never assigned to Style.
            System.Windows.Style style = Application.Current == null ? null : Application.Current.FindResource(ActiproSoftware.Windows.Themes.SharedResourceKeys.EmbeddedPopupButtonStyleKey) as System.Windows.Style;
            if (style != null)
            {
                VerticalContentAlignment = VerticalAlignment.Center;
                HorizontalContentAlignment = HorizontalAlignment.Left;
                DisplayMode = ActiproSoftware.Windows.Controls.PopupButtonDisplayMode.Split;
            }
        }
    }    
}
