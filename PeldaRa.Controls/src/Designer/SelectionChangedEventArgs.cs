/*
 * Event data that holds the list of selected designer items, stored by reference without being
 * copied.
 */
using System;
using System.Collections.Generic;

namespace PeldaRa.Designer
{
    public class SelectionChangedEventArgs : EventArgs
    {
        public List<DesignerItem> SelectedItems;

        public SelectionChangedEventArgs(List<DesignerItem> selectedItems)
        {
            SelectedItems = selectedItems;
        }
    }
}
