/*
 * Scroll viewer that applies the application's shared scroll viewer style when available and
 * ignores arrow keys.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

using ActiproSoftware.Windows;
using ActiproSoftware.Windows.Themes;
using ActiproSoftware.Windows.Controls;

namespace PeldaRa.Controls.General
{
    public class ScrollViewer : System.Windows.Controls.ScrollViewer
    {
        public ScrollViewer() : base() 
        {
            var style = System.Windows.Application.Current == null ? null : System.Windows.Application.Current.FindResource(SharedResourceKeys.ScrollViewerStyleKey) as Style;
            if (style != null)
                Style = style;
        }
        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            // Arrow keys return before the base handler, so they never scroll this viewer; the
            // event is not marked handled and keeps routing to ancestors.
            if(e.Key == System.Windows.Input.Key.Left ||
               e.Key == System.Windows.Input.Key.Right ||
               e.Key == System.Windows.Input.Key.Up ||
               e.Key == System.Windows.Input.Key.Down)
                return;

            base.OnKeyDown(e);
        }
    }
}
