/*
 * Lists the saved hardware configurations in the settings folder and lets the user create, copy,
 * rename, delete and activate them. Each configuration is a group of files sharing one base name
 * with the extensions .hardware, .assembly and .setups, and only names with a .hardware file
 * appear in the list. Selecting a list entry stores its name in selectedConfiguration and copies
 * it into the name box; the button handlers then act on that stored name. Activating writes the
 * name into the application settings as the active configuration and reloads the hardware and
 * setups from it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.IO;
using PeldaRa.Hardware;
using PeldaRa.Library.PlugInSystem;

namespace PeldaRa.PlugIns.Settings.Configurations
{
    /// <summary>
    /// Interaction logic for Control.xaml
    /// </summary>
    public partial class Control : PlugInBase
    {
        /// <summary>
        /// Name of the configuration last picked in the list; an empty string means none has been
        /// picked yet, which OnNew checks for.
        /// </summary>
        private string selectedConfiguration = "";
        private bool newConfig = false;

        public Control()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds the list from the file names, with the extension stripped, so "lab.hardware"
        /// becomes "lab". If the folder is missing, the old entries stay. A matching selection
        /// reselects its entry, which runs ctrlList_SelectionChanged and refills the name box.
        /// </summary>
        private void UpdateList(string selection = null)
        {
            string path = PeldaRa.Library.Global.SettingsPath;

            if (!Directory.Exists(path)) return;

            ctrlList.Items.Clear();
            foreach (string f in Directory.GetFiles(path, "*.hardware"))
            {
                System.IO.FileInfo fi = new System.IO.FileInfo(f);

                ListBoxLibraryItem item = new ListBoxLibraryItem(
                    fi.Name.Substring(0, fi.Name.Length - fi.Extension.Length))
                {
                    Padding = new Thickness(2)
                };

                ctrlList.Items.Add(item);
            }
            if (null != selection)
            {
                foreach (ListBoxLibraryItem item in ctrlList.Items)
                {
                    // Plain string equality, so the match is case-sensitive.
                    if ((string)item.Content == selection) ctrlList.SelectedItem = item;
                }
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            Global.application = this.Application;
            UpdateList(this.Application.ApplicationSettings.Settings.ActiveConfiguration);


            // Users below the admin level only see the list and can activate entries, because the
            // buttons that change files are collapsed.
            if (!this.Application.CheckUserLevel(UserLevels.Admin, false))
            {
                btnRemove.Visibility = Visibility.Collapsed;
                btnNew.Visibility = Visibility.Collapsed;
                btnAcceptChanges.Visibility = Visibility.Collapsed;
            }
        }

        private void UserControl_Unloaded(object sender, RoutedEventArgs e)
        {

        }

        public override void Closing()
        {
            // Runs the same cleanup as the Unloaded event before the base class finishes closing.
            UserControl_Unloaded(null, null);

            base.Closing();
        }

        /// <summary>
        /// Picks the first free name of the form "new", "new 1", "new 2", and so on. After each
        /// rename the whole list is scanned again. With entries "new" and "new 1", the first pass
        /// gives "new 1", the second gives "new 2" and the third finds no clash.
        /// </summary>
        private void OnNew(object sender, RoutedEventArgs e)
        {
            string name = "new";

            int count = 1;
            bool found = true;
            do
            {
                bool b = false;
                foreach (ListBoxLibraryItem item in ctrlList.Items)
                {
                    if ((string)item.Content == name)
                    {
                        name = "new " + count;
                        count++;
                        b = true;
                        break;
                    }
                }
                if (!b) found = false;
            } while (found);


            ListBoxLibraryItem currItem = ctrlList.SelectedItem as ListBoxLibraryItem;
            if (currItem != null)
            {
                string content = (string)currItem.Content;
                selectedConfiguration = content;
            }

            // With no configuration picked and a name typed, the current hardware and setups are
            // saved under the typed name as the active configuration. Otherwise the picked
            // configuration's .assembly and .hardware files are copied to the generated name,
            // overwriting any existing targets, and the copy is selected.
            if (selectedConfiguration == "" && !string.IsNullOrEmpty(ctrlSettingsName.Text))
            {
                this.Application.ApplicationSettings.Settings.ActiveConfiguration = ctrlSettingsName.Text;
                Hardware.Hardware.SaveHardware();
                Hardware.Hardware.SaveSetups();
            }
            else
            {
                string folder = PeldaRa.Library.Global.SettingsPath;
                string n = folder + selectedConfiguration + ".";
                string p = folder + name + ".";

                if (System.IO.File.Exists(n + "assembly")) System.IO.File.Copy(n + "assembly", p + "assembly", true);
                if (System.IO.File.Exists(n + "hardware")) System.IO.File.Copy(n + "hardware", p + "hardware", true);

                UpdateList(name);
            }
        }

        private void OnRemove(object sender, RoutedEventArgs e)
        {
            ListBoxLibraryItem item = ctrlList.SelectedItem as ListBoxLibraryItem;
            if (item != null)
            {
                // Files are deleted only after a Yes answer. The active configuration is then
                // reset to the literal name "configuration", even when a different one was
                // removed.
                if (MessageBox.Show("Do you really want to remove the selected configuration? The settings-files will be deleted from Harddrive!",
                    "Remove Configuration", MessageBoxButton.YesNo, MessageBoxImage.Exclamation) == MessageBoxResult.Yes)
                {
                    string content = (string)item.Content;
                    string p = PeldaRa.Library.Global.SettingsPath + content + ".";
                    if (File.Exists(p + "hardware")) File.Delete(p + "hardware");
                    if (File.Exists(p + "assembly")) File.Delete(p + "assembly");
                    if (File.Exists(p + "setups")) File.Delete(p + "setups");

                    ctrlList.Items.Remove(item);
                    selectedConfiguration = "";
                    ctrlSettingsName.Text = "";

                    this.Application.ApplicationSettings.Settings.ActiveConfiguration = "configuration";
                }
            }
        }

        /// <summary>
        /// The active name is set before the hardware and setups are read. Open assembly-design and
        /// system-setup views are re-initialized only after both reads have finished.
        /// </summary>
        private void OnActivate(object sender, RoutedEventArgs e)
        {
            ListBoxLibraryItem currItem = ctrlList.SelectedItem as ListBoxLibraryItem;
            if (currItem != null)
            {
                string content = (string)currItem.Content;
                selectedConfiguration = content;
                this.Application.ApplicationSettings.Settings.ActiveConfiguration = selectedConfiguration;

                PeldaRa.Hardware.Hardware.ReadHardware();
                PeldaRa.Hardware.Hardware.ReadSetups();

                if (Global.IsAssemblyDesignOpen) Global.AssemblyDesign.mainControl.Init();
                if (Global.IsSystemSetupOpen) Global.SystemSetup.mainControl.Init();
            }
        }
        
        /// <summary>
        /// Renames the selected configuration's files to the typed name; a name whose files
        /// already exist is refused with a message and nothing is renamed.
        /// </summary>
        private void OnAcceptChanges(object sender, RoutedEventArgs e)
        {
            string folder = PeldaRa.Library.Global.SettingsPath;
            string n = folder + selectedConfiguration + ".";
            string p = folder + ctrlSettingsName.Text + ".";

            // The existence check is skipped when the typed name differs from the stored one only
            // in letter case, so renaming "Lab" to "lab" goes ahead.
            if (!string.Equals(ctrlSettingsName.Text, selectedConfiguration, System.StringComparison.OrdinalIgnoreCase) &&
                (File.Exists(p + "assembly") || File.Exists(p + "hardware") || File.Exists(p + "setups")))
            {
                MessageBox.Show("A configuration with this name already exists.",
                    "Rename Configuration", MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            // Each of the three files is moved only if it exists, so a configuration that lacks
            // some files still renames the ones it has.
            if (System.IO.File.Exists(n + "assembly")) System.IO.File.Move(n + "assembly", p + "assembly");
            if (System.IO.File.Exists(n + "hardware")) System.IO.File.Move(n + "hardware", p + "hardware");
            if (System.IO.File.Exists(n + "setups")) System.IO.File.Move(n + "setups", p + "setups");

            // The active-configuration setting follows the rename only when the renamed
            // configuration was the active one.
            if (selectedConfiguration == this.Application.ApplicationSettings.Settings.ActiveConfiguration)
                this.Application.ApplicationSettings.Settings.ActiveConfiguration = ctrlSettingsName.Text;

            // Reloads the list without a selection, so the renamed entry comes back unselected.
            UpdateList();
        }

        private void ctrlList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ListBoxLibraryItem currItem = ctrlList.SelectedItem as ListBoxLibraryItem;

            if (currItem != null)
            {
                string content = (string)currItem.Content;
                selectedConfiguration = content;
                ctrlSettingsName.Text = content;
                // The whole name is selected and the box focused, so typing replaces the old name
                // for a rename.
                ctrlSettingsName.SelectAll();
                ctrlSettingsName.Focus();
            }
        }

        /// <summary>
        /// A double-click activates the entry and, when this control sits directly in a Window,
        /// closes that window.
        /// </summary>
        private void ctrlList_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            OnActivate(null, null);

            Window w = this.Parent as Window;
            if (w != null) w.Close();
        }
    }

    /// <summary>
    /// A list entry whose Content is the configuration name as a string; the handlers above cast
    /// Content back to string.
    /// </summary>
    public class ListBoxLibraryItem : ListBoxItem
    {
        public ListBoxLibraryItem(string name)
            : base()
        {
            // The shared item style is applied only when the resource can be found from this
            // element.
            var res = this.TryFindResource("ListBoxItemKey");
            if (res != null)
                this.Style = (Style)res;

            this.Content = name;
        }
    }
}
