/*
 * Edits the color filters stored in Global.Settings.SettingsColorFilters. listMain shows one
 * drag-drop item per filter, and listBoxColors shows one swatch per color of the selected filter.
 * The SettingsColorFilter field holds that selected filter and is shared by every handler: a
 * selection in listMain replaces it, and color edits write directly into its Colors list, after
 * which UpdatePreview renders a gradient from those colors. On Loaded the list is rebuilt and the
 * filter named by SelectedItemName is selected. SaveItems replaces the settings list with
 * listMain's items in display order.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using ActiproSoftware.Windows.Controls.Docking;
using PeldaRa.Controls.General;
using PeldaRa.Controls.General.Editors;
using PeldaRa.Controls.Classes;
using PeldaRa.Document;
using ActiproSoftware.Windows.Themes;
using Label = System.Windows.Controls.Label;
using Button = System.Windows.Controls.Button;

namespace PeldaRa.Controls.Editors
{
    /// <summary>
    /// Interaction logic for ColorFiltersEditBox.xaml
    /// </summary>
    public partial class ColorFiltersEditBox : UserControl
    {
        public ColorFiltersEditBox()
        {
            InitializeComponent();

            // Building the list on Loaded rather than in the constructor lets a caller set
            // SelectedItemName after construction and still have it applied.
            Loaded += OnLoaded;
        }

        /// <summary>
        /// The filter being edited, or null when listMain has no selection. It is the same object
        /// stored in the selected item's Data, so color handlers that mutate it also change what
        /// SaveItems later writes to settings.
        /// </summary>
        private SettingsColorFilter SettingsColorFilter = new SettingsColorFilter();
        /// <summary>
        /// OnLoaded selects the first filter whose Name equals this value, then resets it to null
        /// so it applies to a single load only.
        /// </summary>
        internal string SelectedItemName = null;

        // List Drag and Drop.
        public void MoveItem(ListBoxDragDrop listBox, int direction)
        {
            // direction is an index offset. For example, with three items and index 2 selected, +1
            // gives 3, which is out of range, so nothing moves; -1 gives 1, so the item is removed
            // and reinserted at 1 and stays selected.
            if (listBox.SelectedItem == null || listBox.SelectedIndex < 0)
                return; // No selected item - nothing to do
            // Calculate new index using move direction
            int newIndex = listBox.SelectedIndex + direction;
            // Checking bounds of the range
            if (newIndex < 0 || newIndex >= listBox.Items.Count)
                return; // Index out of range - nothing to do
            // Captured before Remove, because the list's selection no longer refers to the item
            // once it has been removed.
            object selected = listBox.SelectedItem;
            // Removing removable element
            listBox.Items.Remove(selected);
            // Insert it in new position
            listBox.Items.Insert(newIndex, selected);
            // Restore selection
            listBox.SelectedIndex = newIndex;
        }

        private void InitColorFilters()
        {
            ListBoxDragDrop listBox = listMain;

            // Clearing first means a repeated Loaded event rebuilds the list instead of appending
            // duplicates.
            listMain.Items.Clear();

            // Convert to drag/drop
            foreach (var filter in Global.Settings.SettingsColorFilters)
            {
                // Each item keeps the filter object itself, so later edits to that object show
                // through the list.
                ListBoxItemDragDrop item = CreateNewDragDropItem(filter);
                listMain.Items.Add(item);
            }
        }

        /// <summary>
        /// Rebuilds the swatches in Colors order, so a swatch's index in listBoxColors is the same
        /// index that other handlers use with SelectedIndex to write into Colors. A null filter
        /// leaves the list empty.
        /// </summary>
        private void UpdateColorFilter()
        {
            listBoxColors.Items.Clear();

            if (SettingsColorFilter == null) return;

            List<Color> colors = SettingsColorFilter.Colors;

            foreach (var filter in colors)
            {
                ListBoxItemDragDrop item = CreateNewDragDropItem(SettingsColorFilter, filter);
                listBoxColors.Items.Add(item);
            }
        }

        private void UpdatePreview()
        {
            ColorFilter filter = new ColorFilter();

            // Pads the color table to at least two entries: no filter or no colors gives black to
            // white, and a single color is doubled, so [red] becomes [red, red].
            if (SettingsColorFilter == null || SettingsColorFilter.Colors.Count == 0)
                filter.ColorTable = new Color[] { Colors.Black, Colors.White };
            else
            {
                if (SettingsColorFilter.Colors.Count == 1)
                    filter.ColorTable = new Color[] { SettingsColorFilter.Colors[0], SettingsColorFilter.Colors[0] };
                else
                    filter.ColorTable = SettingsColorFilter.Colors.ToArray();
            }

            filter.GenerateLookupTable(filter.ColorTable, 4096);

            var bitmapImage = filter.GenerateBitmap();

            colorFilterPreview.Source = bitmapImage;
        }

        /// <summary>
        /// Builds the item used by listMain: the Label shows the Name and tags the filter. A filter
        /// with CanEdit false gets the theme's disabled foreground as a resource reference, so the
        /// brush follows theme changes.
        /// </summary>
        private ListBoxItemDragDrop CreateNewDragDropItem(SettingsColorFilter filter)
        {
            Label content = new Label() { Content = filter.Name, Tag = filter };

            ListBoxItemDragDrop item = new ListBoxItemDragDrop() { Content = content, Data = filter };

            if (filter.CanEdit == false)
                content.SetResourceReference(Control.ForegroundProperty, AssetResourceKeys.ControlForegroundDisabledBrushKey);

            return item;
        }

        /// <summary>
        /// Builds a 32×16 swatch with a black border. Data holds the Color value, which other
        /// handlers cast back with (Color)item.Data.
        /// </summary>
        private ListBoxItemDragDrop CreateNewDragDropItem(SettingsColorFilter filter, Color color)
        {
            Label content = new Label() {
                Width = 32, Height = 16, Background = new SolidColorBrush(color), BorderThickness = new Thickness(1),
                BorderBrush = new SolidColorBrush(Colors.Black), 
                Tag = filter
            };

            ListBoxItemDragDrop item = new ListBoxItemDragDrop() { Content = content, Data = color };

            return item;
        }

        /// <summary>
        /// If a filter is selected, it first takes the name typed in ColorFilterName and its item
        /// gets a fresh label. The settings list is then cleared and refilled from listMain, so
        /// reordering and removals in listMain reach settings only here.
        /// </summary>
        public void SaveItems()
        {
            ListBox listBox = listBoxColors;

            if (listMain.SelectedItems.Count > 0)
            {
                ListBoxItemDragDrop dragItem = listMain.SelectedItem as ListBoxItemDragDrop;

                if (dragItem == null)
                    return;

                Label content = new Label() { Content = ColorFilterName.Text, Tag = SettingsColorFilter };

                dragItem.Content = content;

                SettingsColorFilter.Name = ColorFilterName.Text;
            }

            Global.Settings.SettingsColorFilters.Clear();

            // Save inner lists.
            foreach (ListBoxItemDragDrop dragItem in listMain.Items)
            {
                // The order of listMain's items becomes the order of the settings list.
                Global.Settings.SettingsColorFilters.Add(dragItem.Data as SettingsColorFilter);
            }
        }

        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            InitColorFilters();

            foreach (ListBoxItemDragDrop item in listMain.Items)
            {
                Label label = item.Content as Label;

                if (label != null)
                {
                    SettingsColorFilter col = label.Tag as SettingsColorFilter;

                    if (col != null && col.Name == SelectedItemName)
                    {
                        // Setting SelectedItem raises listMain_SelectionChanged, which loads the
                        // name, swatches and preview for this filter.
                        listMain.SelectedItem = item;
                        break;
                    }
                }
            }

            SelectedItemName = null;
        }

        private void listMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBoxDragDrop listBox = listMain;

            if (listMain.SelectedItems.Count > 0 && listBox.SelectedDragDropItem != null)
            {
                // The object is taken from the item's Data, so edits go to the instance that
                // listMain and SaveItems use.
                SettingsColorFilter = listBox.SelectedDragDropItem.Data as SettingsColorFilter;
                ColorFilterName.Text = SettingsColorFilter.Name;

                UpdateColorFilter();

                // Editing controls are enabled only for filters whose CanEdit is true.
                DockEdit.IsEnabled = SettingsColorFilter.CanEdit;
            }
            else
                SettingsColorFilter = null;

            // Runs in both branches; with no selection the preview falls back to black to white.
            UpdatePreview();
        }

        private void listMain_eDragEnter(object sender, DragDropListBoxEventArgs e)
        {
            // A drop is refused onto the item itself, and also when the source cannot be dragged
            // or the target does not accept drops.
            if (e.source == e.destination) e.Effects = DragDropEffects.None;
            if (!e.source.CanDrag || !e.destination.AllowDrop) e.Effects = DragDropEffects.None;
        }

        private void listMain_eDrop(object sender, DragDropListBoxEventArgs e)
        {
            ListBoxDragDrop listBox = sender as ListBoxDragDrop;

            if (listBox != null)
            {
                // The source is removed before IndexOf, so the destination index is measured
                // without it. For example, dropping A after C in A,B,C,D leaves B,C,D; C is at 1,
                // After makes it 2, and the result is B,C,A,D.
                listBox.Items.Remove(e.source);
                int dest = listBox.Items.IndexOf(e.destination);
                if (e.MoveDestination == eMoveDestination.After) dest++;
                listBox.Items.Insert(dest, e.source);
            }
        }

        private void listMain_Click(object sender, RoutedEventArgs e)
        {
            ListBoxDragDrop listBox = listMain;

            Button button = sender as Button;

            if (button != null)
            {
                // The buttons share this handler and are told apart by their Tag string.
                switch ((string)button.Tag)
                {
                    case "add":

                        SettingsColorFilter newFilter;

                        // A new filter copies the colors of the current one, or starts as black
                        // and white when nothing is selected.
                        if (SettingsColorFilter != null)
                        {
                            newFilter = new SettingsColorFilter();

                            foreach (var color in SettingsColorFilter.Colors)
                                newFilter.Colors.Add(color);
                        }
                        else
                        {
                            newFilter = new SettingsColorFilter();
                            newFilter.Colors.Add(Colors.Black);
                            newFilter.Colors.Add(Colors.White);
                        }

                        SettingsColorFilter = newFilter;

                        listBox.Items.Add(CreateNewDragDropItem(newFilter));
                        // Selecting the new item raises listMain_SelectionChanged, which reads the
                        // filter back from the item's Data.
                        listBox.SelectedIndex = listBox.Items.Count - 1;

                        ColorFilterName.Text = SettingsColorFilter.Name;

                        UpdateColorFilter();

                        // The typed name is applied to the filter only when SaveItems runs.
                        ColorFilterName.Focus();

                        break;

                    case "remove":
                        // Removal acts only when exactly one item is selected. The filter leaves
                        // settings only at the next SaveItems.
                        if (listBox.SelectedItems.Count == 1)
                        {
                            listBox.Items.RemoveAt(listBox.SelectedIndex);
                        }

                        break;
                }
            }
        }

        private void listBoxColors_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBoxDragDrop listBox = listBoxColors;

            if (listBox.SelectedItems.Count > 0)
            {
                ListBoxItemDragDrop item = listBox.SelectedItem as ListBoxItemDragDrop;

                if (item != null)
                {
                    // Data holds a Color for every swatch that CreateNewDragDropItem builds, so
                    // this unboxing cast relies on that.
                    Color selectedColor = (Color)item.Data;

                    IntegerColorAlpha.Value = (int)selectedColor.A;
                    IntegerColorRed.Value = (int)selectedColor.R;
                    IntegerColorGreen.Value = (int)selectedColor.G;
                    IntegerColorBlue.Value = (int)selectedColor.B;
                }
            }
        }

        private void ColorFilterListColors_Click(object sender, RoutedEventArgs e)
        {
            ListBox listBox = listBoxColors;
            Label label = null;

            Button button = sender as Button;

            if (button != null)
            {
                switch ((string)button.Tag)
                {
                    case "add":

                        if (SettingsColorFilter == null)
                            break;

                        // New colors start as black and are appended, so the swatch list is
                        // rebuilt and its last entry selected to line up with the new Colors
                        // entry.
                        SettingsColorFilter.Colors.Add(Colors.Black);

                        UpdateColorFilter();

                        listBox.SelectedIndex = listBox.Items.Count - 1;

                        break;

                    case "remove":
                        if (listBox.SelectedItems.Count == 1)
                        {
                            // SelectedIndex equals the Colors index because UpdateColorFilter
                            // builds the swatches in Colors order.
                            SettingsColorFilter.Colors.RemoveAt(listBox.SelectedIndex);
                        }

                        UpdateColorFilter();

                        break;

                    case "accept":
                        if (listBox.SelectedItems == null || listBox.SelectedItems.Count == 0)
                            return;

                        // Add edited color to list
                        ListBoxItemDragDrop selectedItem = listBox.SelectedItem as ListBoxItemDragDrop;
                        // Handles both a drag-drop item holding a Label and a bare Label as the
                        // selected entry.
                        label = selectedItem != null ? selectedItem.Content as Label : listBox.SelectedItem as Label;

                        if (label != null)
                            label.Background = new SolidColorBrush(ColorFilterColorSelector.SelectedColor);

                        SettingsColorFilter.Colors[listBox.SelectedIndex] = ColorFilterColorSelector.SelectedColor;

                        break;


                    case "save":
                        // Colors is rebuilt from the swatches' Data in display order before
                        // SaveItems copies listMain into settings.
                        SettingsColorFilter.Colors.Clear();

                        // Add edited color to list
                        foreach (ListBoxItemDragDrop item in listBox.Items)
                        {
                            Color color = (Color)item.Data;

                            SettingsColorFilter.Colors.Add(color);
                        }

                        SaveItems();

                        break;
                }

                // Runs for every Tag; only the early return in the accept case skips it.
                UpdatePreview();
            }
        }

        private void ColorFilterColorSelector_SelectedColorChanged(object sender, RoutedPropertyChangedEventArgs<Color> e)
        {
            ListBoxDragDrop listBox = listBoxColors;

            if (listBox.SelectedItems == null || listBox.SelectedItems.Count == 0)
                return;

            ListBoxItemDragDrop item = listBox.SelectedItem as ListBoxItemDragDrop;

            Label label = new Label()
            {
                Width = 32,
                Height = 16,
                Background = new SolidColorBrush(ColorFilterColorSelector.SelectedColor),
                BorderThickness = new Thickness(1),
                BorderBrush = new SolidColorBrush(Colors.Black),
                Tag = SettingsColorFilter
            };

            // The swatch gets a new Label and Data, and the matching Colors entry at the same
            // index is overwritten, keeping all three in step.
            item.Content = label;
            item.Data = ColorFilterColorSelector.SelectedColor;

            SettingsColorFilter.Colors[listBox.SelectedIndex] = ColorFilterColorSelector.SelectedColor; 

            // Each field is written only when it differs from the selector, so a change that
            // started in the fields through Integer_ColorChanged is not written back to them.
            if (ColorFilterColorSelector.SelectedColor.A != IntegerColorAlpha.Value)
                IntegerColorAlpha.Value = ColorFilterColorSelector.SelectedColor.A;

            if (ColorFilterColorSelector.SelectedColor.R != IntegerColorRed.Value)
                IntegerColorRed.Value = ColorFilterColorSelector.SelectedColor.R;

            if (ColorFilterColorSelector.SelectedColor.G != IntegerColorGreen.Value)
                IntegerColorGreen.Value = ColorFilterColorSelector.SelectedColor.G;

            if (ColorFilterColorSelector.SelectedColor.B != IntegerColorBlue.Value)
                IntegerColorBlue.Value = ColorFilterColorSelector.SelectedColor.B;

            UpdatePreview();
        }

        private void listBoxColors_eDragEnter(object sender, DragDropListBoxEventArgs e)
        {
            if (e.source == e.destination) e.Effects = DragDropEffects.None;
            if (!e.source.CanDrag || !e.destination.AllowDrop) e.Effects = DragDropEffects.None;
        }

        private void listBoxColors_eDrop(object sender, DragDropListBoxEventArgs e)
        {
            ListBoxDragDrop listBox = sender as ListBoxDragDrop;

            if (listBox != null)
            {
                // Same reordering as in listMain; Colors is then rebuilt from the swatches so its
                // indices match the list again.
                listBox.Items.Remove(e.source);
                int dest = listBox.Items.IndexOf(e.destination);
                if (e.MoveDestination == eMoveDestination.After) dest++;
                listBox.Items.Insert(dest, e.source);

                if (SettingsColorFilter != null)
                {
                    SettingsColorFilter.Colors.Clear();

                    foreach (ListBoxItemDragDrop item in listBox.Items)
                        SettingsColorFilter.Colors.Add((Color)item.Data);

                    UpdatePreview();
                }
            }
        }

        private void Integer_ColorChanged(object sender, IntegerValueChangedEventArgs e)
        {
            // The byte casts expect each field to stay within 0 to 255.
            ColorFilterColorSelector.SelectedColor =
                Color.FromArgb((byte)IntegerColorAlpha.Value, (byte)IntegerColorRed.Value, (byte)IntegerColorGreen.Value, (byte)IntegerColorBlue.Value);
        }
    }
}
