using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Document;
using PeldaRa.Library.PlugInSystem;

namespace PeldaRa.Converter
{
    /// <summary>
    /// Converts files between the formats of the file plug-ins: each file is read by the import
    /// plug-in of its extension and written beside it by the chosen export plug-in.
    /// </summary>
    public partial class MainWindow : PeldaRa.Controls.General.Windows.Window
    {
        private List<string> files = new List<string>();

        public MainWindow()
        {
            InitializeComponent();
            foreach (RegisteredPlugIn_FileExport plugin in PlugIns.PlugInsRegisteredFileExport)
                ctrlFormat.Items.Add(new ComboBoxItem() { Content = plugin.Description + " (*." + plugin.Extension + ")", Tag = plugin });
            ctrlFormat.SelectedIndex = 0;
        }

        private void OnAddFiles(object sender, RoutedEventArgs e)
        {
            string[] filenames = Library.Global.application.Document.OpenFilesFilenamesOnly();
            if (filenames == null)
                return;
            files.AddRange(filenames);
            foreach (string filename in filenames)
                ctrlFiles.Items.Add(filename);
        }

        /// <summary>
        /// The list then shows each file's result; converted files leave the list of files to do.
        /// </summary>
        private void OnConvert(object sender, RoutedEventArgs e)
        {
            ComboBoxItem item = ctrlFormat.SelectedItem as ComboBoxItem;
            if (item == null)
                return;
            RegisteredPlugIn_FileExport export = (RegisteredPlugIn_FileExport)item.Tag;

            ctrlFiles.Items.Clear();
            foreach (string filename in files)
            {
                string target = System.IO.Path.ChangeExtension(filename, export.Extension);
                bool ok = false;
                try
                {
                    DocumentFile docFile = Library.Global.application.Document.OpenFile(filename, false, false);
                    ok = docFile != null && export.MethodExport(target, docFile);
                }
                catch (Exception)
                {
                }
                ctrlFiles.Items.Add(filename + " -> " + target + (ok ? ": converted" : ": failed"));
            }
            files.Clear();
        }
    }
}
