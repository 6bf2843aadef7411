/*
 * Lets the user export a document through one of the registered file-export plug-ins. On load it
 * fills the format list, takes the filename from the active document or the last export, and
 * reselects the last used format. Choosing a format swaps in that plug-in's own export control, if
 * it supplies one, and rewrites the filename's extension. "save" exports through that control when
 * present, and otherwise through the plug-in's export method. Closing stores the chosen format and
 * filename in the application settings.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Library;
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Library.Tools;
using Microsoft.Win32;

namespace PeldaRa.Windows
{
    // Interaction logic for WindowExportFile.xaml.
    public partial class WindowExportFile : PeldaRa.Controls.General.Windows.Window
    {
        /// <summary>
        /// The document handed to the export control's Init and to the plug-in's export method. The
        /// caller sets it before a format is chosen.
        /// </summary>
        public Document.DocumentFile docFile = null;
        PlugInBaseExportControl ui = null;
        /// <summary>
        /// The registered plug-in for the current selection. The extension-change handler does
        /// nothing until it is set.
        /// </summary>
        RegisteredPlugIn_FileExport plugin = null;

        public WindowExportFile()
        {
            InitializeComponent();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            ctrlFileFormat.Items.Clear();
            foreach (RegisteredPlugIn_FileExport plugin in PlugIns.PlugInsRegisteredFileExport)
            {
                ComboBoxItem item = new ComboBoxItem();

                string description = plugin.Description;
                description += "(*." + plugin.Extension + ")";

                item.Content = description;
                item.Tag = plugin;
                ctrlFileFormat.Items.Add(item);
            }

            if (ctrlFileFormat.Items.Count > 0)
                this.ctrlFileFormat.SelectedIndex = 0;

            if (Library.Global.application.Document.ActiveDocument != null &&
                Library.Global.application.Document.ActiveDocument.DocFile != null &&
                !string.IsNullOrEmpty(Library.Global.application.Document.ActiveDocument.DocFile.Filename))
            {
                this.textFilename.Text = Library.Global.application.Document.ActiveDocument.DocFile.Filename;
            }
            else
                this.textFilename.Text = Library.Global.application.ApplicationSettings.Settings.FileExport.Filename; 

            // If several plug-ins share the stored extension, the last one in the list ends up
            // selected.
            foreach (ComboBoxItem item in this.ctrlFileFormat.Items)
            {
                RegisteredPlugIn_FileExport p = (RegisteredPlugIn_FileExport)item.Tag;

                if (p.Extension == Library.Global.application.ApplicationSettings.Settings.FileExport.PluginExtension)
                    this.ctrlFileFormat.SelectedItem = item;
            }

            // Called directly so the export control and filename match the current selection even
            // if no change event fired during loading.
            ctrlFileFormat_SelectionChanged(null, null);
        }
        
        private void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            this.stackMain.Children.Clear();

            ComboBoxItem cmbBoxItem = ctrlFileFormat.SelectedItem as ComboBoxItem;
            RegisteredPlugIn_FileExport regItem = cmbBoxItem != null ? (RegisteredPlugIn_FileExport)cmbBoxItem.Tag : null;


            if (regItem != null)
                Library.Global.application.ApplicationSettings.Settings.FileExport.PluginExtension = regItem.Extension;
            // Settings are taken from the window as it closes, by save, cancel or otherwise, so
            // the next export starts with the same format and filename.
            Library.Global.application.ApplicationSettings.Settings.FileExport.Filename = this.textFilename.Text;        }

        private void btn_Click(object sender, RoutedEventArgs e)
        {
            Control c = sender as Control;
            if (c == null || c.Tag == null)
                return;

            ComboBoxItem cmbBoxItem = ctrlFileFormat.SelectedItem as ComboBoxItem;

            PlugInBaseExportControl plugin = null;

            RegisteredPlugIn_FileExport regItem = (RegisteredPlugIn_FileExport)cmbBoxItem.Tag;

            // This local plugin is the plug-in's export control, found as the first child of
            // stackMain, not the field of the same name. When such a control is present, it takes
            // over the export.
            if (stackMain.Children.Count > 0)
                plugin = stackMain.Children[0] as PlugInBaseExportControl;

            switch ((string)c.Tag)
            {

                case "save":

                    if (plugin != null)
                    {
                        if (!plugin.Export(this.textFilename.Text))
                            MessageBox.Show("A problem occured while saving the data!", "Error Save File", MessageBoxButton.OK, MessageBoxImage.Error);
                        else
                            this.Close();
                    }
                    else
                    {
                        // Without a custom control, the registered export method gets the filename
                        // and docFile. A false result keeps the window open and shows an error.
                        if (!regItem.MethodExport.Invoke(this.textFilename.Text, this.docFile))
                            MessageBox.Show("A problem occured while saving the data!", "Error Save File", MessageBoxButton.OK, MessageBoxImage.Error);
                        else
                            this.Close();
                    }

                    break;


                case "cancel":


                    this.Close();
                    break;
            }
        }

        private void btnFilenameSelect_Click(object sender, RoutedEventArgs e)
        {
            ComboBoxItem cmbBoxItem = ctrlFileFormat.SelectedItem as ComboBoxItem;
            RegisteredPlugIn_FileExport regItem = (RegisteredPlugIn_FileExport)cmbBoxItem.Tag;
            
            // The save dialog starts at the current text and filters on the selected plug-in's
            // extension. A null result leaves the text unchanged.
            string filename = FileDialogs.SaveFileDialog(textFilename.Text, "*." + regItem.Extension , regItem.Description, null);
            if (filename != null)
                this.textFilename.Text = filename;
        }

        private void ctrlFileFormat_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {          
            ComboBoxItem cmbBoxItem = ctrlFileFormat.SelectedItem as ComboBoxItem;
            if (cmbBoxItem == null)
                return;
            plugin = (RegisteredPlugIn_FileExport)cmbBoxItem.Tag;

            // The previous plug-in's control is dropped before the new one is created.
            stackMain.Children.Clear();

            ui = plugin.MethodGetExportControl.Invoke();
            if (ui != null)
            {
                stackMain.Children.Add(ui);

               // The control is initialised with docFile and subscribed for extension changes, so
               // it can later update the format label and the filename.
               ui.Init(docFile);

               ui.OnExtensionIsChanged += Ui_OnExtensionIsChanged;

            }

            try
            {
                // Replaces the extension and keeps the folder, so "C:\data\report.txt" with
                // extension "csv" gives "C:\data\report.csv". For a file in a drive root, the
                // directory already ends in a backslash, and the Replace turns the resulting
                // double backslash back into one. A path the Path methods reject leaves the text
                // as it was.
                this.textFilename.Text = (Path.GetDirectoryName(textFilename.Text) + "\\" + Path.GetFileNameWithoutExtension(textFilename.Text) + "." + plugin.Extension).Replace("\\\\", "\\");
            }
            catch
            {

            }
        }

        private void Ui_OnExtensionIsChanged()
        {
            if (plugin != null)
            {
                ComboBoxItem cmbBoxItem = ctrlFileFormat.SelectedItem as ComboBoxItem;
                // The plug-in is read again from the selected item. Its label and the filename
                // extension are rebuilt so both show the extension the plug-in reports now.
                plugin = (RegisteredPlugIn_FileExport)cmbBoxItem.Tag;

                string description = plugin.Description;
                description += "(*." + plugin.Extension + ")";

                cmbBoxItem.Content = description;

                this.textFilename.Text = Library.Tools.File.GetFilenameWithoutExtension(this.textFilename.Text, true)  + "." + plugin.Extension;

            }
        }
    }
}
