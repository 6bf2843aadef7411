using System.Windows.Controls;

namespace Project.Search
{
    /// <summary>
    /// The list of search results, best first as they are added; it reports the selected result.
    /// </summary>
    public class ToolsControl : UserControl
    {
        readonly ListBox listMain = new ListBox();
        public event ToolsControlSelectionChangedHandler SelectionChanged;

        public ToolsControl()
        {
            Content = listMain;
            listMain.SelectionChanged += (s, e) =>
            {
                // Reports null when the selection is cleared, including by ClearItems.
                if (SelectionChanged != null) SelectionChanged((listMain.SelectedItem as ListBoxItem)?.Tag as SearchResult);
            };
        }

        public void ClearItems()
        {
            listMain.Items.Clear();
        }

        /// <summary>
        /// Items are shown in the given order; the caller sorts them.
        /// </summary>
        public void AddItems(SearchResult[] items)
        {
            foreach (SearchResult item in items)
            {
                // Results without info are labelled by index, e.g. "#12".
                string name = item.info != null ? item.info.ChemicalName : "#" + item.index;
                // One decimal with a leading zero, e.g. "Name (87.3 %)" or "#3 (0.5 %)".
                listMain.Items.Add(new ListBoxItem { Content = string.Format("{0} ({1:#0.0} %)", name, item.percent), Tag = item });
            }
        }
    }
}
