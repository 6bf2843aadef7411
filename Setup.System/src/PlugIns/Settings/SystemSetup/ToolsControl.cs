using System.Windows;
using System.Windows.Controls;
using Setup = PeldaRa.Hardware.Setup.Setup;

namespace PeldaRa.PlugIns.Settings.SystemSetup
{
    /// <summary>
    /// Tools pane of the system setup ("Setups"): the setups of the setup file; selecting one shows it
    /// in the designer and the settings pane.
    /// </summary>
    public class ToolsControl : UserControl
    {
        private TreeView tree = new TreeView();
        private bool isUpdating = false;

        public ToolsControl()
        {
            Content = tree;
            tree.SelectedItemChanged += tree_SelectedItemChanged;
        }

        public void Init()
        {
            isUpdating = true;
            tree.Items.Clear();
            if (PeldaRa.Library.Global.SetupFile != null)
            {
                foreach (Setup setup in PeldaRa.Library.Global.SetupFile.Setups)
                {
                    TreeViewItem item = new TreeViewItem() { Header = setup.Name, Tag = setup };
                    tree.Items.Add(item);
                    if (setup == Global.SystemSetup.settingsControl.Setup) item.IsSelected = true;
                }
            }
            isUpdating = false;
        }

        /// <summary>
        /// Shows the current names, after a setup was saved.
        /// </summary>
        public void UpdateTreeViewItemHeaders()
        {
            foreach (TreeViewItem item in tree.Items)
                item.Header = ((Setup)item.Tag).Name;
        }

        private void tree_SelectedItemChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            TreeViewItem item = e.NewValue as TreeViewItem;
            if (isUpdating || item == null || Global.SystemSetup.mainControl == null) return;
            Global.SystemSetup.mainControl.Update((Setup)item.Tag);
        }
    }
}
