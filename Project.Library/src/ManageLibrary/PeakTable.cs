/*
 * Declares callback signatures for a changed set of library items and for a single selected
 * library item.
 */
using System.Windows;
using System.Windows.Controls;

using Project.library;
using PeldaRa.Library.Math;

namespace Project.ManageLibrary
{
    public delegate void ToolsControlItemsChangedHandler(LibraryItem[] items);
    public delegate void ToolsControlSelectionChangedHandler(LibraryItem item);
}
