using PeldaRa.Controls.Editors;

namespace PeldaRa.Controls.Windows
{
    /// <summary>
    /// Dialog of the colour filter selection's "Edit Filters" entry: the filter editor, opened
    /// on the filter named in colorFilters.SelectedItemName.
    /// </summary>
    public class WindowColorFilters : PeldaRa.Controls.General.Windows.ToolWindow
    {
        public ColorFiltersEditBox colorFilters = new ColorFiltersEditBox();

        public WindowColorFilters()
        {
            Title = "Color Filters";
            Width = 640;
            Height = 420;
            Content = colorFilters;
        }
    }
}
