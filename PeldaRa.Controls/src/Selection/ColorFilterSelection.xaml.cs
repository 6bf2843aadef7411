/*
 * A drop-down for choosing one of the colour filters held in Global.Settings.SettingsColorFilters,
 * with the chosen filter's icon shown in popupFilters. Update rebuilds the list from settings. On
 * Loaded the control builds the list, restores Global.Settings.SelectedColorFilterName through
 * SelectedItemName and raises SelectionChanged. A mouse-up on a filter entry updates the icon,
 * stores the name back in settings and raises SelectionChanged again. A mouse-up on the "edit"
 * entry opens the filter editor instead, then rebuilds the list and reselects the cached name.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.ComponentModel;

using PeldaRa.Controls.Classes;

namespace PeldaRa.Controls.Selection
{
    public partial class ColorFilterSelection : UserControl
    {
        /// <summary>
        /// Cached name of the last selected filter. It survives Update clearing the list, so the
        /// same filter can be reselected after the editor dialog closes.
        /// </summary>
        string selectedItemName;

        /// <summary>
        /// Raised with listBox as sender and null arguments, so handlers must read the selection
        /// from the control rather than from the event arguments.
        /// </summary>
        public SelectionChangedEventHandler SelectionChanged;

        public ColorFilterSelection()
        {
            InitializeComponent();

            if (!DesignerProperties.GetIsInDesignMode(this))
            {
                this.Loaded += new RoutedEventHandler(Control_Loaded);
            }
        }

        private void UpdatePopupContent()
        {
            ColorFilterListBoxItem item = listBox.SelectedItem as ColorFilterListBoxItem;
            if (item != null)
            {
                // The "None" filter gets a fixed icon instead of the entry's own image.
                if (item.ColorFilter.Name == "None")
                    popupFilters.Content = Global.GetImageFromURI("/PeldaRa.Controls;component/Resources/Images/DocumentControl/Filters/FilterNone.png", 16, 16);
                else
                    popupFilters.Content = item.Image;
            }
        }

        public SettingsColorFilter SelectedColorFilter
        {
            get
            {
                ColorFilterListBoxItem item = listBox.SelectedItem as ColorFilterListBoxItem;
                // Separators and the "Edit Filters" entry carry no ColorFilter, so selecting them
                // reads as no filter.
                if (item == null || item.ColorFilter == null)
                    return null;
                else
                    return item.ColorFilter;
            }
        }

        public string SelectedItemName
        {
            get
            {
                ColorFilterListBoxItem item = listBox.SelectedItem as ColorFilterListBoxItem;
                if (item == null || item.ColorFilter == null)
                    return null;
                else
                {
                    // Reading the name also refreshes the cache.
                    selectedItemName = item.ColorFilter.Name;
                    return selectedItemName;
                }
            }

            set
            {
                // Builds the list on demand, so a name assigned before Loaded can still be
                // matched.
                if (listBox.Items.Count == 0)
                    Update();
                // Matching is by exact filter name and the loop does not stop at the first hit. If
                // two filters share a name, the later one ends up selected. If no name matches,
                // the current selection is left unchanged.
                foreach (UIElement element in listBox.Items)
                {
                    if (element is ColorFilterListBoxItem)
                    {
                        ColorFilterListBoxItem item = element as ColorFilterListBoxItem;
                        if (item != null && item.ColorFilter != null && item.ColorFilter.Name == value)
                        {
                            selectedItemName = value;
                            listBox.SelectedItem = item;
                            UpdatePopupContent();                            
                        }
                   }
                }              
            }
        }

        public void Update()
        {            
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            List<SettingsColorFilter> colorFilters = Global.Settings.SettingsColorFilters;
            
            ListBoxItem item = null;
            StackPanel panel = null;
            Image img = null;

            // Clearing drops the current selection. Callers reselect through SelectedItemName
            // afterwards.
            listBox.Items.Clear();

            if (colorFilters != null && colorFilters.Count > 0)
            {
                foreach(SettingsColorFilter colorFilter in colorFilters)
                {
                    // Null entries in the settings list act as group breaks. For example, filters
                    // [A, null, B] give the layout A, separator, B, separator, Edit Filters.
                    if (colorFilter == null)
                        listBox.Items.Add(new Separator());
                    else
                        listBox.Items.Add(new ColorFilterListBoxItem(colorFilter, colorFilter.Name));
                }
                // Only added when there are filters. With a null or empty list, the "Edit Filters"
                // entry is the only item.
                listBox.Items.Add(new Separator());
            }

            panel = new StackPanel() { Orientation = Orientation.Horizontal };
            img = new Image() { Width = 16, Height = 16 };
            panel.Children.Add(img);
            panel.Children.Add(new Label { Content = "Edit Filters" });
            // The "edit" identifier is how listBox_PreviewMouseUp tells this entry apart from the
            // filter entries.
            item = new ColorFilterListBoxItem() { Content = panel, Identifier = "edit" };
            listBox.Items.Add(item);
        }

        private void Control_Loaded(object sender, RoutedEventArgs e)
        {
            if (DesignerProperties.GetIsInDesignMode(this))
                return;

            // With no filter list in settings, the control stays empty and no SelectionChanged is
            // raised.
            if (Global.Settings.SettingsColorFilters == null)
                return;

            Update();

            SelectedItemName = Global.Settings.SelectedColorFilterName;

            if (SelectionChanged != null)
                SelectionChanged(listBox, null);
        }

        /// <summary>
        /// Acting on mouse-up rather than on selection change means clicking the already selected
        /// entry, such as "Edit Filters" a second time, still takes effect. The popup is closed
        /// before any branch runs.
        /// </summary>
        private void listBox_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            ColorFilterListBoxItem item = listBox.SelectedItem as ColorFilterListBoxItem;
            popupFilters.IsPopupOpen = false;

            if (item == null)
                return;

            if (item.Identifier == "edit")
            {               
                Windows.WindowColorFilters wnd = new Windows.WindowColorFilters();

                ColorFilterListBoxItem coloritem = listBox.SelectedItem as ColorFilterListBoxItem;
                // Hands the current choice to the editor's own selector so it opens on the same
                // filter.
                wnd.colorFilters.SelectedItemName = selectedItemName;

                wnd.ShowDialog();

                // The editor may have added, removed or renamed filters, so the list is rebuilt.
                // If the cached name no longer exists, nothing ends up selected.
                Update();
                SelectedItemName = selectedItemName;
            }
            else
            {
                if (item.ColorFilter != null)
                {
                    if (item.ColorFilter.Name == "None")
                        popupFilters.Content = Global.GetImageFromURI("/PeldaRa.Controls;component/Resources/Images/DocumentControl/Filters/FilterNone.png", 16, 16);
                    else
                        popupFilters.Content = item.Image;
                    // Stores the choice in settings so the next Loaded restores it.
                    selectedItemName = item.Identifier;
                    Global.Settings.SelectedColorFilterName = selectedItemName;
                    if (SelectionChanged != null)
                        SelectionChanged(listBox, null);
                }
            }
        }

        private void popupFilters_PopupOpened(object sender, RoutedEventArgs e)
        {
            // Gives the list keyboard focus as soon as the popup appears.
            listBox.Focus();
        }
    }
}
