/*
 * Shows a modal dialog for ticking setups from the application's setup file, and can tick every
 * setup whose name contains all the checked search strings. The caller fills Items, SelectedSetup
 * and SearchItems, then calls Init, which builds one row control per entry in the two list boxes.
 * Closing the search popup copies its check states back into SearchItems. OK replaces Items with
 * the main list's current check states and closes with DialogResult true.
 */
namespace PeldaRa.PlugIns.Settings.EdgeAdjust
{
    using System.Collections.Generic;
    using System.Windows;
    using System.Windows.Controls;
    using PeldaRa.Hardware.Setup;
    using PeldaRa.Library;

    public partial class WindowSetupSelection : Window
    {
        /// <summary>
        /// When this is null or empty, Init fills it with one unselected entry for each setup in
        /// the global setup file.
        /// </summary>
        public List<SetupItem> Items = null;
        /// <summary>
        /// Only tested against null: when it is null, the select-similar button is disabled and the
        /// search list is left unfilled.
        /// </summary>
        public Setup SelectedSetup = null;
        public List<SelectableStringItem> SearchItems = new List<SelectableStringItem>();

        public WindowSetupSelection()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Call this after setting the public fields and before showing the window, because the
        /// rows are built from those fields only here.
        /// </summary>
        public void Init()
        {
            // search list box
            if (SelectedSetup == null)
            {
                btnSelectSimilar.IsEnabled = false;
            }
            else
            {
                listBoxSearchStrings.Items.Clear();
                foreach (SelectableStringItem item in SearchItems)
                {
                    SetupItemControl control = new SetupItemControl() { IsSelected = item.IsSelected, Header = item.Header };
                    listBoxSearchStrings.Items.Add(control);
                }
            }

            if (Items == null || Items.Count == 0)
            {
                Items = new List<SetupItem>();
                foreach (Setup setup in Global.application.SetupFile.Setups)
                {
                    SetupItem item = new SetupItem() { Setup = setup, IsSelected = false };
                    Items.Add(item);
                }
            }
            listMain.Items.Clear();
            foreach (SetupItem item in Items)
            {
                listMain.Items.Add(new SetupItemControl() { Item = item, IsSelected = item.IsSelected, Header = item.Setup.Name });
            }
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            string tag = (sender as Button).Tag as string;
            switch (tag)
            {
                case "ok":
                    // Builds new SetupItem objects from the rows, so cancelling leaves the
                    // caller's Items list and its entries untouched.
                    Items = new List<SetupItem>();
                    foreach (SetupItemControl item in listMain.Items)
                    {
                        SetupItem newItem = new SetupItem() { Setup = item.Item.Setup, IsSelected = item.IsSelected };
                        Items.Add(newItem);
                    }
                    DialogResult = true;
                    Close();
                    break;
                case "cancel":
                    DialogResult = false;
                    Close();
                    break;
            }
        }

        private void btnSelectSimilar_Click(object sender, RoutedEventArgs e)
        {
            if (SelectedSetup == null)
                return;
            // Sets every row's check state, so a row that was ticked by hand but does not match is
            // unticked.
            foreach (SetupItemControl item in listMain.Items)
            {
                if (ContainsStrings(item.Item.Setup.Name))
                {
                    item.IsSelected = true;
                }
                else
                {
                    item.IsSelected = false;
                }
            }
        }

        /// <summary>
        /// A name matches only if it contains every checked search string, using a case-sensitive
        /// Contains. If no string is checked, every name matches. For example, with "Left" checked
        /// and "Front" unchecked, "Left Wall" matches.
        /// </summary>
        private bool ContainsStrings(string value)
        {
            foreach (SelectableStringItem item in SearchItems)
            {
                if (item.IsSelected && !value.Contains(item.Header))
                {
                    return false;
                }
            }
            return true;
        }

        private void popup_PopupOpened(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// Rebuilds SearchItems from the popup's rows, so the next select-similar click uses the
        /// latest ticks.
        /// </summary>
        private void popup_PopupClosed(object sender, RoutedEventArgs e)
        {
            List<SelectableStringItem> searchItems = new List<SelectableStringItem>();
            foreach (SetupItemControl item in listBoxSearchStrings.Items)
            {
                searchItems.Add(new SelectableStringItem() { Header = item.Header, IsSelected = item.IsSelected });
            }
            SearchItems = searchItems;
        }
    }

    public class SetupItem
    {
        public Setup Setup;
        public bool IsSelected;
    }

    public class SelectableStringItem
    {
        public string Header;
        public bool IsSelected;
    }
}
