/*
 * Lets the user view and edit application settings, plugin lists and theme colors. Window_Loaded
 * copies values from Library.Global.application.ApplicationSettings and Global.Settings into the
 * controls and builds two checkbox lists of plugins. OnAcceptChanges writes the controls back,
 * saves the settings and plugin lists, refreshes the main window and closes. Color edits work
 * differently: choosing a tree item loads color pickers from Library.Global.ApplicationColors, and
 * changing a picker writes straight into that shared object right away. OnAcceptChanges then
 * stores those colors for the current theme, and it depends on the checkbox lists that
 * Window_Loaded builds.
 */
using System;
using System.ServiceModel;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library;

using PeldaRa.Controls.Selection;
using PeldaRa.Controls.General.Selection;

namespace PeldaRa
{
    /// <summary>
    /// Interaction logic for WindowOptions.xaml
    /// </summary>
    public partial class WindowOptions : PeldaRa.Controls.General.Windows.Window
    {
        #region Variables
        public IApplication application = null;

        private SettingsColorFilter SettingsColorFilter = new SettingsColorFilter();
        #endregion

        #region Constructor
        public WindowOptions()
        {
            this.InitializeComponent();
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Builds a horizontal StackPanel whose only child is a TextBlock showing name, so a caller
        /// can add further controls beside the label.
        /// </summary>
        StackPanel GetPluginStackPanel(string name)
        {
            StackPanel stackPanelProperty = new StackPanel();
            stackPanelProperty.Orientation = Orientation.Horizontal;

            TextBlock textBlockLabel = new TextBlock();
            textBlockLabel.Text = name;

            stackPanelProperty.Children.Add(textBlockLabel);

            return stackPanelProperty;
        }
        #endregion

        #region Window Events

        /// <summary>
        /// Copies each stored setting into its control and fills both plugin lists, which
        /// OnAcceptChanges later reads back in the same shape.
        /// </summary>
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            this.cbDefaultUnit.SelectedUnit = Library.Global.application.ApplicationSettings.DefaultUnit;

            this.ctrlStartupHardwarePowerBoardSearchUSB.IsChecked = Library.Global.application.ApplicationSettings.Settings.Startup.StartupHardwareSearchForUSBDevices;

            this.ctrlRemotingName.Text = Library.Global.application.ApplicationSettings.RemotingCommunicationName;
            this.ctrlRemotingPort.Value = Library.Global.application.ApplicationSettings.RemotingCommunicationPort;
            this.ctrlRemotingEnabled.IsChecked = Library.Global.application.ApplicationSettings.RemotingIsEnabled;

            this.ctrlRemotingTCPIPPort.Value = Library.Global.application.ApplicationSettings.RemotingIPCommunicationPort;
            this.ctrlRemotingPipeEnabled.IsChecked = Library.Global.application.ApplicationSettings.RemotingIPIsEnabled;

            this.ctrlLaserPowerCalculationIsEnabled.IsChecked = Library.Global.application.ApplicationSettings.LaserPowerCalculationIsEnabled;
            this.ctrlSpectrometerSpecialMode.IsChecked = Library.Global.application.ApplicationSettings.AcquisitionSpectrometerSpecialMode;
            this.ctrlImagingButtonIsEnabled.IsChecked = Library.Global.application.ApplicationSettings.AcquisitionImagingButtonIsEnabled;

            // The color editors stay collapsed until tvColors_SelectedItemChanged_1 shows the ones
            // that match a selected tree item.
            stackColorSelection.Visibility = Visibility.Collapsed;
            ctrlColor.Visibility = Visibility.Collapsed;
            stackColorChildren.Visibility = Visibility.Collapsed;

            // Fill list of available plugins
            ctrlPluginsListBox.Items.Clear();
            // Sorts the shared PlugIns.AllPlugins list in place by name, ignoring case, so "alpha"
            // comes before "Beta". The checkboxes added below, and the list that OnAcceptChanges
            // rebuilds from them, keep this order.
            PlugIns.AllPlugins.Sort(delegate (PluginToCheck x, PluginToCheck y)
            {
                if (x == null && y == null) return 0;
                else return String.Compare(x.Name, y.Name, true);
            }
                );
            foreach (PluginToCheck pi in PlugIns.AllPlugins)
            {
                CheckBox cb = new CheckBox();
                // Dots in the name are shown as spaces, so "Foo.Bar" reads "Foo Bar". The Tag
                // keeps the original PluginToCheck so OnAcceptChanges can copy the unchanged Name
                // and Filename.
                cb.Content = pi.Name.Replace(".", " ");
                cb.IsChecked = pi.IsEnabled;
                cb.Tag = pi;

                ctrlPluginsListBox.Items.Add(cb);
            }

            ctrlUseBeginnerExpertMode.IsChecked = Global.Settings.General.UseBeginnerExpertMode;
            ctrlUseBeginnerModeAsDefault.IsChecked = Global.Settings.General.UseBeginnerModeAsDefault;

            // Maps the stored factor to a combo index: 0, 1 and 2 map to the same index, and 4
            // maps to index 3. Any other value leaves the combo's selection as it was.
            switch (Library.Global.application.ApplicationSettings.Settings.DocControlView.AntialiasingFactor)
            {
                case 0:
                    this.cbDefaultAntialiasing.SelectedIndex = 0;
                    break;
                case 1:
                    this.cbDefaultAntialiasing.SelectedIndex = 1;
                    break;
                case 2:
                    this.cbDefaultAntialiasing.SelectedIndex = 2;
                    break;
                case 4:
                    this.cbDefaultAntialiasing.SelectedIndex = 3;
                    break;
            }

            CbUseSoftwareRenderer.IsChecked = Library.Global.application.ApplicationSettings.Settings.DocControlView.UseSoftwareRenderer;

            // Fill list of registered plugins shown in user mode
            ctrlUserAdvancedListBox.Items.Clear();
            // Only ribbon buttons whose Tag is a RegisteredPlugIn get a checkbox; any other button
            // is skipped.
            foreach (ActiproSoftware.Windows.Controls.Ribbon.Controls.Button but in Global.mainWindow.RegisteredPlugInsUIButtons)
            {
                RegisteredPlugIn pi = but.Tag as RegisteredPlugIn;
                if (pi != null)
                {
                    // Looks up the saved entry by name and group. If one is found, its IsEnabled
                    // overwrites ShowInUserMode on the live RegisteredPlugIn itself, not only on
                    // the checkbox.
                    RegisteredPlugInToCheck rpi = PlugIns.SearchRegisteredPluginToCheck(pi.Name,
                        pi.Group);
                    if (rpi != null)
                        pi.ShowInUserMode = rpi.IsEnabled;

                    CheckBox cb = new CheckBox();
                    // Adding the group to the label tells apart plugins that have the same name in
                    // different groups.
                    cb.Content = pi.Name + " (" + pi.Group + ")";
                    cb.IsChecked = pi.ShowInUserMode;
                    cb.Tag = pi;
                    
                    ctrlUserAdvancedListBox.Items.Add(cb);
                }
            }
        }
        
        /// <summary>
        /// Writes every control back into the settings objects and then saves. It reads
        /// IsChecked.Value, so each checkbox must hold true or false at this point, not null.
        /// </summary>
        private void OnAcceptChanges(object sender, RoutedEventArgs e)
        {
            Library.Global.application.ApplicationSettings.DefaultUnit = cbDefaultUnit.SelectedUnit;
            Library.Global.application.ApplicationSettings.Settings.Startup.StartupHardwareSearchForUSBDevices = ctrlStartupHardwarePowerBoardSearchUSB.IsChecked.Value;

            Library.Global.application.ApplicationSettings.RemotingCommunicationName = ctrlRemotingName.Text;
            Library.Global.application.ApplicationSettings.RemotingCommunicationPort = ctrlRemotingPort.Value;
            Library.Global.application.ApplicationSettings.RemotingIsEnabled = ctrlRemotingEnabled.IsChecked.Value;

            Library.Global.application.ApplicationSettings.RemotingIPCommunicationPort = ctrlRemotingTCPIPPort.Value;
            Library.Global.application.ApplicationSettings.RemotingIPIsEnabled = ctrlRemotingPipeEnabled.IsChecked.Value;

            Library.Global.application.ApplicationSettings.LaserPowerCalculationIsEnabled = ctrlLaserPowerCalculationIsEnabled.IsChecked.Value;
            Library.Global.application.ApplicationSettings.AcquisitionImagingButtonIsEnabled = ctrlImagingButtonIsEnabled.IsChecked.Value;
            Library.Global.application.ApplicationSettings.AcquisitionSpectrometerSpecialMode = ctrlSpectrometerSpecialMode.IsChecked.Value;

            Global.Settings.General.UseBeginnerModeAsDefault = ctrlUseBeginnerModeAsDefault.IsChecked.Value;
            Global.Settings.General.UseBeginnerExpertMode = ctrlUseBeginnerExpertMode.IsChecked.Value;

            // Inverse of the mapping in Window_Loaded: indexes 0, 1 and 2 store the same factor,
            // and index 3 stores 4. With no selection (index -1) the stored factor is left
            // unchanged.
            switch (cbDefaultAntialiasing.SelectedIndex)
            {
                case 0:
                    Library.Global.application.ApplicationSettings.Settings.DocControlView.AntialiasingFactor = 0;
                    break;
                case 1:
                    Library.Global.application.ApplicationSettings.Settings.DocControlView.AntialiasingFactor = 1;
                    break;
                case 2:
                    Library.Global.application.ApplicationSettings.Settings.DocControlView.AntialiasingFactor = 2;
                    break;
                case 3:
                    Library.Global.application.ApplicationSettings.Settings.DocControlView.AntialiasingFactor = 4;
                    break;
            }

            Library.Global.application.ApplicationSettings.Settings.DocControlView.UseSoftwareRenderer = (bool)CbUseSoftwareRenderer.IsChecked;

            // The colors edited live in ctrlColor_SelectionChanged are stored in the slot for the
            // active theme only; the other theme's colors are not touched.
            if (Library.Global.CurrentTheme == Themes.Light)
            {
                Global.Settings.ColorsLightTheme = Library.Global.ApplicationColors;
            }
            else
            {
                Global.Settings.ColorsDarkTheme = Library.Global.ApplicationColors;
            }

            // Saves the general settings. The plugin lists rebuilt below are stored separately, by
            // SaveAllPluginsToCheck.
            Global.Settings.Save(Global.Settings);

            // Clearing first is fine, because each checkbox's Tag still holds its old
            // PluginToCheck. A new entry is built per checkbox in list order, with Name and
            // Filename copied from the Tag and IsEnabled taken from the checkbox.
            PlugIns.AllPlugins.Clear();
            foreach (CheckBox cb in ctrlPluginsListBox.Items)
            {
                PluginToCheck newToCheck;
                PluginToCheck cbToCheck;

                cbToCheck = cb.Tag as PluginToCheck;

                newToCheck = new PluginToCheck();
                newToCheck.Name = cbToCheck.Name;
                newToCheck.Filename = cbToCheck.Filename;
                newToCheck.IsEnabled = cb.IsChecked.Value;

                PlugIns.AllPlugins.Add(newToCheck);
            }

            // Rebuilds the user-mode list from the second listbox. It skips any item whose Tag is
            // not a RegisteredPlugIn and stores name, group and checkbox state.
            PlugIns.UserAdvancedPlugins.Clear();
            foreach (CheckBox cb in ctrlUserAdvancedListBox.Items)
            {
                RegisteredPlugIn rp = cb.Tag as RegisteredPlugIn;
                if (rp != null)
                {
                    RegisteredPlugInToCheck rpi = new RegisteredPlugInToCheck();
                    rpi.Name = rp.Name;
                    rpi.GroupName = rp.Group;
                    rpi.IsEnabled = cb.IsChecked.Value;

                    PlugIns.UserAdvancedPlugins.Add(rpi);
                }
            }

            // Save plugins
            PlugIns.SaveAllPluginsToCheck();

            // Refreshes the main window after all settings and plugin lists are saved, so it reads
            // the new values, and then closes this dialog.
            Global.mainWindow.UpdateUI();
            Global.mainWindow.UpdateRegisteredPlugInButtons();

            this.Close();
        }

        /// <summary>
        /// Hides all three color editors, then shows only the ones for the selected tree item's
        /// Tag, loaded with the current color. A Tag that matches no case leaves them all hidden.
        /// Any exception, such as a selection that is not a TreeViewItem and leaves tvi null, ends
        /// with stackColorSelection hidden.
        /// </summary>
        private void tvColors_SelectedItemChanged_1(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            try
            {
                TreeViewItem tvi = tvColors.SelectedItem as TreeViewItem;

                stackColorSelection.Visibility = Visibility.Collapsed;
                ctrlColor.Visibility = Visibility.Collapsed;
                stackColorChildren.Visibility = Visibility.Collapsed;

                // These Tag strings must match the cases in ctrlColor_SelectionChanged, or a color
                // can be shown but not saved back.
                switch (tvi.Tag as string)
                {
                    case "graph_chartbackground":
                        stackColorSelection.Visibility = Visibility.Visible;
                        ctrlColor.Visibility = Visibility.Visible;
                        // Chart and background colors are arrays; only element 0 is shown and
                        // edited here.
                        ctrlColor.SelectedColor = Library.Global.ApplicationColors.GraphChartBackground[0];
                        break;

                    case "graph_background":
                        stackColorSelection.Visibility = Visibility.Visible;
                        ctrlColor.Visibility = Visibility.Visible;
                        ctrlColor.SelectedColor = Library.Global.ApplicationColors.GraphBackground[0];
                        break;

                    case "graph_crosshair":
                        stackColorSelection.Visibility = Visibility.Visible;
                        ctrlColor.Visibility = Visibility.Visible;
                        ctrlColor.SelectedColor = Library.Global.ApplicationColors.GraphCrosshair;
                        break;

                    case "graph_primary":
                        stackColorSelection.Visibility = Visibility.Visible;
                        ctrlColor.Visibility = Visibility.Visible;
                        ctrlColor.SelectedColor = Library.Global.ApplicationColors.GraphPrimaryDocument;
                        break;

                    // Shows the eight-picker panel instead of the single picker. Picker n shows
                    // GraphChildren[n-1], so the array needs at least eight entries.
                    case "graph_child":
                        stackColorSelection.Visibility = Visibility.Visible;
                        stackColorChildren.Visibility = Visibility.Visible;

                        ctrlColor1.SelectedColor = Library.Global.ApplicationColors.GraphChildren[0];
                        ctrlColor2.SelectedColor = Library.Global.ApplicationColors.GraphChildren[1];
                        ctrlColor3.SelectedColor = Library.Global.ApplicationColors.GraphChildren[2];
                        ctrlColor4.SelectedColor = Library.Global.ApplicationColors.GraphChildren[3];
                        ctrlColor5.SelectedColor = Library.Global.ApplicationColors.GraphChildren[4];
                        ctrlColor6.SelectedColor = Library.Global.ApplicationColors.GraphChildren[5];
                        ctrlColor7.SelectedColor = Library.Global.ApplicationColors.GraphChildren[6];
                        ctrlColor8.SelectedColor = Library.Global.ApplicationColors.GraphChildren[7];
                        break;

                    case "image_chartbackground":
                        stackColorSelection.Visibility = Visibility.Visible;
                        ctrlColor.Visibility = Visibility.Visible;
                        ctrlColor.SelectedColor = Library.Global.ApplicationColors.ImageChartBackground[0];
                        break;

                    case "image_background":
                        stackColorSelection.Visibility = Visibility.Visible;
                        ctrlColor.Visibility = Visibility.Visible;
                        ctrlColor.SelectedColor = Library.Global.ApplicationColors.ImageBackground[0];
                        break;

                    case "image_crosshair":
                        stackColorSelection.Visibility = Visibility.Visible;
                        ctrlColor.Visibility = Visibility.Visible;
                        ctrlColor.SelectedColor = Library.Global.ApplicationColors.ImageCrosshair;
                        break;
                }

            }
            catch (Exception ex)
            {
                stackColorSelection.Visibility = Visibility.Hidden;
            }
        }

        /// <summary>
        /// Writes the picker value for the selected tree item straight into the shared
        /// Library.Global.ApplicationColors, so the change is in place before OnAcceptChanges runs.
        /// Any exception, including a missing selection, is swallowed and nothing is written.
        /// </summary>
        private void ctrlColor_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                switch ((tvColors.SelectedItem as TreeViewItem).Tag as string)
                {
                    case "graph_chartbackground":
                        Library.Global.ApplicationColors.GraphChartBackground[0] = ctrlColor.SelectedColor;
                        break;

                    case "graph_background":
                        Library.Global.ApplicationColors.GraphBackground[0] = ctrlColor.SelectedColor;
                        break;

                    case "graph_crosshair":
                        Library.Global.ApplicationColors.GraphCrosshair = ctrlColor.SelectedColor;
                        break;

                    case "graph_primary":
                        Library.Global.ApplicationColors.GraphPrimaryDocument = ctrlColor.SelectedColor;
                        break;

                    // Writes all eight child colors at once, whichever picker raised the event, so
                    // the array always matches every picker on screen.
                    case "graph_child":
                        Library.Global.ApplicationColors.GraphChildren[0] = ctrlColor1.SelectedColor;
                        Library.Global.ApplicationColors.GraphChildren[1] = ctrlColor2.SelectedColor;
                        Library.Global.ApplicationColors.GraphChildren[2] = ctrlColor3.SelectedColor;
                        Library.Global.ApplicationColors.GraphChildren[3] = ctrlColor4.SelectedColor;
                        Library.Global.ApplicationColors.GraphChildren[4] = ctrlColor5.SelectedColor;
                        Library.Global.ApplicationColors.GraphChildren[5] = ctrlColor6.SelectedColor;
                        Library.Global.ApplicationColors.GraphChildren[6] = ctrlColor7.SelectedColor;
                        Library.Global.ApplicationColors.GraphChildren[7] = ctrlColor8.SelectedColor;
                        break;

                    case "image_chartbackground":
                        Library.Global.ApplicationColors.ImageChartBackground[0] = ctrlColor.SelectedColor;
                        break;

                    case "image_background":
                        Library.Global.ApplicationColors.ImageBackground[0] = ctrlColor.SelectedColor;
                        break;

                    case "image_crosshair":
                        Library.Global.ApplicationColors.ImageCrosshair = ctrlColor.SelectedColor;
                        break;
                }

            }
            catch (Exception ex)
            {
            }
        }

        #endregion
    }
}
