/*
 * Toolbar control that loads its XAML layout, then takes on the application's shared toolbar
 * style.
 */
using System.Windows;
using System.Windows.Controls;
using ActiproSoftware.Windows.Themes;

namespace PeldaRa.Controls.Document.Views
{
    /// <summary>
    /// ViewGraphToolBar
    /// </summary>
    public partial class ViewGraphToolBar : ToolBar
    {
        public ViewGraphToolBar()
        {
            InitializeComponent();
            // TryFindResource yields null when the key is absent, so the default toolbar style
            // stays.
            Style style = Application.Current.TryFindResource(SharedResourceKeys.ToolBarStyleKey) as Style;
            if (style != null)
                this.Style = style;
        }
    }
}
