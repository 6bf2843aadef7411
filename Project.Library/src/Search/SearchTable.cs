/*
 * Lists the three ways a search can match entries, and declares callbacks for a changed set of
 * search results and for one selected result.
 */
using System.Windows;
using System.Windows.Controls;

using Project.library;
using PeldaRa.Library.Math;

namespace Project.Search
{
    public enum SearchByItems
    {
        NameStartsWith, NameContains, FormularContains
    }

    public delegate void ToolsControlItemsChangedHandler(SearchResult[] items);
    public delegate void ToolsControlSelectionChangedHandler(SearchResult item);
}
