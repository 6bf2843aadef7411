/*
 * Loads the toolbar's XAML layout and then applies the shared themed toolbar style when the
 * application resources provide one; if none is found, it keeps its default style.
 */
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Controls;
using PeldaRa.Document;
using PeldaRa.Resources;

namespace PeldaRa.Controls.Document.Views
{
    /// <summary>
    /// Interaktionslogik für ViewImageXZToolBar.xaml
    /// </summary>
    public partial class ViewImageXZToolBar : ToolBar
    {
        public ViewImageXZToolBar()
        {
            InitializeComponent();

            Style style = Application.Current.TryFindResource(ActiproSoftware.Windows.Themes.SharedResourceKeys.ToolBarStyleKey) as Style;
            if (style != null) this.Style = style;
        }
    }
}
