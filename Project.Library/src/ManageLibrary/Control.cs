/*
 * Builds a WPF panel with a button bar above a ToolsControl and keeps one current library in the
 * library field. The New and Open handlers replace that library. Save, Export and the add/remove
 * events act on it only while it is set. Both New and Open reload the settings before the file
 * dialog and save them after a successful change, so LastLibrary follows the most recent library.
 */
using System.Windows;
using System.Windows.Controls;
using Project.library;

namespace Project.ManageLibrary
{
    /// <summary>
    /// Builds a spectrum library: New starts a library file, Open and Save read and write the list of its
    /// spectra (an .xml file beside the library files), Import/Remove (ToolsControl) choose its spectra
    /// and Export writes the library files.
    /// </summary>
    public class Control : PeldaRa.Library.PlugInSystem.PlugInBase
    {
        /// <summary>
        /// Null until New or Open succeeds, so until then Save, Export and item changes do nothing.
        /// </summary>
        Library library = null;
        readonly ToolsControl tools = new ToolsControl();
        readonly TextBlock textLibrary = new TextBlock { Margin = new Thickness(4), VerticalAlignment = VerticalAlignment.Center };

        public Control()
        {
            Button buttonNew = new Button { Content = "New Library", Margin = new Thickness(2) };
            Button buttonOpen = new Button { Content = "Open", Margin = new Thickness(2) };
            Button buttonSave = new Button { Content = "Save", Margin = new Thickness(2) };
            Button buttonExport = new Button { Content = "Export", Margin = new Thickness(2) };
            buttonNew.Click += (s, e) => NewLibrary();
            buttonOpen.Click += (s, e) => OpenLibrary();
            buttonSave.Click += (s, e) => { if (library != null) library.WriteDocumentList(library.Filename + ".xml"); };
            buttonExport.Click += (s, e) => { if (library != null) library.ExportLibrary(); };
            tools.ItemsAdded += items => { if (library != null) foreach (LibraryItem item in items) library.AddDocument(item); };
            // Removal goes through Documents.Remove, so it matches the items that were added or
            // loaded into the list.
            tools.ItemsRemoved += items => { if (library != null) foreach (LibraryItem item in items) library.LibraryFile.Documents.Remove(item); };

            StackPanel bar = new StackPanel { Orientation = Orientation.Horizontal };
            bar.Children.Add(buttonNew);
            bar.Children.Add(buttonOpen);
            bar.Children.Add(buttonSave);
            bar.Children.Add(buttonExport);
            bar.Children.Add(textLibrary);
            DockPanel panel = new DockPanel();
            DockPanel.SetDock(bar, Dock.Top);
            // The bar is docked to the top and tools is added last, so tools fills the rest of the
            // panel.
            panel.Children.Add(bar);
            panel.Children.Add(tools);
            Content = panel;
        }

        void NewLibrary()
        {
            Global.LoadSettings();
            string filename = PeldaRa.Library.Tools.FileDialogs.SaveFileDialog(Global.Settings.Manage.LastLibrary, "*.sii", "Spectrum library", null);
            // A cancelled dialog returns an empty name and leaves the current library unchanged.
            if (string.IsNullOrEmpty(filename)) return;
            library = new Library();
            // Create gets the path without its extension, e.g. "lib.sii" becomes "lib". A failed
            // Create leaves no library open, even if one was open before.
            if (!library.Create(System.IO.Path.ChangeExtension(filename, null))) { library = null; return; }
            tools.ClearItems();
            textLibrary.Text = filename;
            Global.Settings.Manage.LastLibrary = filename;
            Global.SaveSettings();
        }

        void OpenLibrary()
        {
            Global.LoadSettings();
            string filename = PeldaRa.Library.Tools.FileDialogs.OpenFileDialog(System.IO.Path.ChangeExtension(Global.Settings.Manage.LastLibrary, ".xml"), "*.xml", "Spectrum library list", null);
            if (string.IsNullOrEmpty(filename)) return;
            Library opened = new Library();
            // The library is built in a local and assigned only after both Create and
            // ReadDocumentList succeed, so a failed open keeps the current library.
            if (!opened.Create(System.IO.Path.ChangeExtension(filename, null)) || !opened.ReadDocumentList(filename)) return;
            library = opened;
            tools.ClearItems();
            tools.AddItems(library.LibraryFile.Documents.ToArray());
            textLibrary.Text = filename;
            // The setting is stored with the .sii extension, so opening "lib.xml" stores "lib.sii"
            // and New and Open share it.
            Global.Settings.Manage.LastLibrary = System.IO.Path.ChangeExtension(filename, ".sii");
            Global.SaveSettings();
        }
    }
}
