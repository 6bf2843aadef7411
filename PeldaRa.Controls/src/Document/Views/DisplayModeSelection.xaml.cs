/*
 * Provides a combo box that lists the display modes a DocumentControl can show and reports the
 * user's choice. Assigning DocumentControl rebuilds the list. Each mode the control allows becomes
 * a DisplayModeSelectionItem built from the ViewAttribute on the matching view class, which
 * supplies the mode, the label and the icon. Selection changes are forwarded through the
 * SelectionChanged event as DisplayModeChangedEventArgs. SelectedItem lets code read or set the
 * selection by mode rather than by item.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using PeldaRa.Resources;

namespace PeldaRa.Controls.Document.Views
{
    /// <summary>
    /// Interaction logic for DisplayModeSelection.xaml
    /// </summary>
    public partial class DisplayModeSelection : UserControl
    {
        /// <summary>
        /// This is the source of the available modes; while it is null the list stays empty.
        /// </summary>
        DocumentControl documentControl;

        public DisplayModeSelection()
        {
            InitializeComponent();
            // In the designer the selection handler is not attached, so no events are raised
            // there.
            if (DesignerProperties.GetIsInDesignMode(this)) return;
            comboBox.SelectionChanged += comboBox_SelectionChanged;
        }

        public DocumentControl DocumentControl
        {
            get => documentControl;
            set
            {
                documentControl = value;
                UpdateItems();
            }
        }
        public DisplayMode SelectedItem
        {
            get
            {
                // Returns DisplayMode.None when nothing is selected or when the selected entry is
                // not a DisplayModeSelectionItem.
                if (comboBox.SelectedItem as DisplayModeSelectionItem is DisplayModeSelectionItem) return (comboBox.SelectedItem as DisplayModeSelectionItem).DisplayMode;
                else return DisplayMode.None;
            }
            set
            {
                if (comboBox == null) return;
                try
                {
                    // Selects the item whose mode matches. If none matches, the current selection
                    // stays; if several match, the last one wins. An entry that is not a
                    // DisplayModeSelectionItem makes the typed foreach throw, and the empty catch
                    // swallows that, ending the search.
                    foreach (DisplayModeSelectionItem item in comboBox.Items)
                    {
                        if (item.DisplayMode == value) comboBox.SelectedItem = item;
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// Rebuilds the list from documentControl and restores the previous selection if that mode
        /// is still offered. Clearing the items drops the selection, which the handler ignores
        /// because SelectedItem is then null. Restoring the selection through SelectedIndex raises
        /// SelectionChanged again.
        /// </summary>
        public void UpdateItems()
        {
            var saved = SelectedItem;
            comboBox.Items.Clear();
            if (documentControl == null) return;

            int itemIndex = -1;
            // Modes are added in the order DisplayModes yields them. Modes the control rejects are
            // skipped, as is any mode without a case below.
            foreach (var mode in documentControl.DisplayModes)
            {
                if (documentControl.IsDisplayModePossible(mode))
                { 
                    switch (mode)
                    {
                        case DisplayMode.Graph:
                            itemIndex = comboBox.Items.Add(new DisplayModeSelectionItem(typeof(ViewGraph)));
                            if (mode == saved)
                            {
                                comboBox.SelectedIndex = itemIndex;
                            }
                            break;
                        case DisplayMode.ImageXY:
                            itemIndex = comboBox.Items.Add(new DisplayModeSelectionItem(typeof(ViewImage)));
                            if (mode == saved) comboBox.SelectedIndex = itemIndex;
                            break;
                        case DisplayMode.ImageXZ:
                            itemIndex = comboBox.Items.Add(new DisplayModeSelectionItem(typeof(ViewImageXZ)));
                            if (mode == saved) comboBox.SelectedIndex = itemIndex;
                            break;
                        case DisplayMode.Image3DXY:
                            itemIndex = comboBox.Items.Add(new DisplayModeSelectionItem(typeof(View3DXY)));
                            if (mode == saved) comboBox.SelectedIndex = itemIndex;
                            break;
                        case DisplayMode.Image3DXZ:
                            itemIndex = comboBox.Items.Add(new DisplayModeSelectionItem(typeof(View3DXZ)));
                            if (mode == saved) comboBox.SelectedIndex = itemIndex;
                            break;
                        case DisplayMode.XYZ3D:
                            itemIndex = comboBox.Items.Add(new DisplayModeSelectionItem(typeof(View3DXYZ)));
                            if (mode == saved) comboBox.SelectedIndex = itemIndex;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Raised with the newly selected mode, including selections made from code.
        /// </summary>
        public event DisplayModeChangedEventHandler SelectionChanged;
        private void comboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (comboBox == null || comboBox.SelectedItem == null) return;
            var item = comboBox.SelectedItem as DisplayModeSelectionItem;
            if (item == null) return;
            SelectionChanged?.Invoke(new DisplayModeChangedEventArgs(item.DisplayMode));
        }
    }
    public class DisplayModeChangedEventArgs : EventArgs
    {
        public DisplayMode NewDisplayMode;
        public DisplayModeChangedEventArgs(DisplayMode newDisplayMode)
        {
            NewDisplayMode = newDisplayMode;
        }
    }
    class DisplayModeSelectionItem : ComboBoxItem
    {
        public DisplayMode DisplayMode = DisplayMode.None;
        public string ModeName = "name";
        public string IconResourceString = "";

        public DisplayModeSelectionItem()
        {
            // FindResource throws if the key is missing, so the shared combo box item style must
            // be present in the application resources.
            if (Application.Current.FindResource(ActiproSoftware.Windows.Themes.SharedResourceKeys.ComboBoxItemStyleKey) is Style style)
                this.Style = style;
        }
        /// <summary>
        /// Reads the first ViewAttribute on the view type. If the type has none, the item keeps its
        /// default None mode and placeholder name and gets no content.
        /// </summary>
        public DisplayModeSelectionItem(Type type) {
            if (Application.Current.FindResource(ActiproSoftware.Windows.Themes.SharedResourceKeys.ComboBoxItemStyleKey) is Style style)
                this.Style = style;

            Attribute[] attributes = Attribute.GetCustomAttributes(type);
            List<Attribute> attrs = attributes.Where(attr => attr is ViewAttribute).ToList();
            if (attrs.Count > 0)
            {
                var attr = attrs.First() as ViewAttribute;
                DisplayMode = attr.DisplayMode;
                ModeName = attr.ModeName;
                IconResourceString = attr.IconResourceString;

                // The content is the icon followed by the mode name, with a 6-pixel gap between
                // them.
                StackPanel panel = new StackPanel() { Orientation = System.Windows.Controls.Orientation.Horizontal };
                var image = Global.GetImageFromURI(IconResourceString);
                panel.Children.Add(image);
                panel.Children.Add(new Label() { Content = ModeName, VerticalAlignment = System.Windows.VerticalAlignment.Center,VerticalContentAlignment = System.Windows.VerticalAlignment.Center, 
                    Margin = new Thickness(6, 0, 0, 0), Padding = new Thickness(0)});
                Content = panel;
            }
        }
    }
}
