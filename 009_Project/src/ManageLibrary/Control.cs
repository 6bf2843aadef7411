using System.Windows;
using System.Windows.Controls;
using Project.library;

namespace Project.ManageLibrary
{
    /// <summary>
    /// Builds a spectrum library: New starts a library file, Import/Remove (ToolsControl) choose its
    /// spectra and Export writes the library files.
    /// </summary>
    public class Control : PeldaRa.Library.PlugInSystem.PlugInBase
    {
        Library library = null;
        readonly ToolsControl tools = new ToolsControl();
        readonly TextBlock textLibrary = new TextBlock { Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center };

        public Control()
        {
            Button buttonNew = new Button { Content = "New Library", Margin = new Thickness(2) };
            Button buttonExport = new Button { Content = "Export", Margin = new Thickness(2) };
            buttonNew.Click += (s, e) => NewLibrary();
            buttonExport.Click += (s, e) => { if (library != null) library.ExportLibrary(); };
            tools.ItemsAdded += items => { if (library != null) foreach (LibraryItem item in items) library.AddDocument(item); };
            tools.ItemsRemoved += items => { if (library != null) foreach (LibraryItem item in items) library.LibraryFile.Documents.Remove(item); };

            StackPanel bar = new StackPanel { Orientation = Orientation.Horizontal };
            bar.Children.Add(buttonNew);
            bar.Children.Add(buttonExport);
            bar.Children.Add(textLibrary);
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(bar, Dock.Top);
            panel.Children.Add(bar);
            panel.Children.Add(tools);
            Content = panel;
        }

        void NewLibrary()
        {
            Global.LoadSettings();
            string filename = PeldaRa.Library.Tools.FileDialogs.SaveFileDialog(Global.Settings.Manage.LastLibrary, "*.sii", "Spectrum library", null);
            if (string.IsNullOrEmpty(filename)) return;
            library = new Library();
            if (!library.Create(System.IO.Path.ChangeExtension(filename, null))) { library = null; return; }
            tools.ClearItems();
            textLibrary.Text = filename;
            Global.Settings.Manage.LastLibrary = filename;
            Global.SaveSettings();
        }
    }
}
