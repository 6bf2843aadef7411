/*
 * Shows library items in a list box and lets the user import spectrum files into it or remove the
 * selected entries, reporting each change through its three events. Import opens each chosen file
 * through the host application and reads the name, ID, locality and sum formula from its "Library"
 * info group. It takes the laser wavelength from the first document, runs an automatic peak search
 * on a copy of that document's first frame, and keeps the peak pixel positions in a new
 * LibraryItem. Listeners get ItemsAdded before the new items appear in the list, and ItemsRemoved
 * before the selected items are taken out. Every list entry is a ListBoxLibraryItem wrapping one
 * LibraryItem, which the selection handler relies on when it casts.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using Project.library;

namespace Project.ManageLibrary
{
    /// <summary>
    /// Interaction logic for ToolsControl.xaml
    /// </summary>
    public partial class ToolsControl : UserControl
    {
        public event ToolsControlSelectionChangedHandler SelectionChanged;
        public event ToolsControlItemsChangedHandler ItemsAdded;
        public event ToolsControlItemsChangedHandler ItemsRemoved;
        public ToolsControl()
        {
            InitializeComponent();

            // Forwarded to SelectionChanged as the wrapped LibraryItem; the remove branch detaches
            // this handler while it edits the list.
            listMain.SelectionChanged += listMain_SelectionChanged;
        }

        public void ClearItems()
        {
            listMain.Items.Clear();
        }

        /// <summary>
        /// Wraps each item in a ListBoxLibraryItem so the cast in the selection handler holds;
        /// items are appended after those already shown, with no duplicate check.
        /// </summary>
        public void AddItems(LibraryItem[] items)
        {
            foreach (LibraryItem item in items)
                listMain.Items.Add(new ListBoxLibraryItem(item));
        }
        private void buttonClick(object sender, RoutedEventArgs e)
        {
            Button b = sender as Button;
            if (b == null)
            {
                return;
            }
            if (b.Tag == null)
            {
                return;
            }

            // The button's Tag selects the action; tags other than "import" and "remove" do
            // nothing.
            switch ((string)b.Tag)
            {
                case "import":
                    string[] filenames = PeldaRa.Library.Global.application.Document.OpenFilesFilenamesOnly();
                    if (filenames != null)
                    {
                        List<LibraryItem> list = new List<LibraryItem>(filenames.Length);
                        Manage_Library.WindowProcess wp = new Manage_Library.WindowProcess();
                        // The progress value runs from 0 to Length - 1, one step per file; for 3
                        // files Maximum is 2.
                        wp.Maximum = filenames.Length - 1;

                        wp.Owner = (System.Windows.Window)PeldaRa.Library.Global.application;
                        wp.Show();
                        

                        int counter = 0;
                        foreach (string s in filenames)
                        {
                            if (wp.Cancel)
                            {
                                break;
                            }
                            wp.Value = counter;
                            wp.Text = "Import: " + s;
                            // Lets the progress window repaint and its Cancel flag be set between
                            // files, since this loop runs inside the click handler on the UI
                            // thread.
                            PeldaRa.Library.Global.application.DoEvents();


                            // Files that fail to open or hold no documents add no item, but the
                            // counter still advances.
                            PeldaRa.Document.DocumentFile dF = PeldaRa.Library.Global.application.Document.OpenFile(s, false, false);

                            if (dF != null)
                            {
                                if (dF.HasDocuments)
                                {
                                    LibraryItem item = new LibraryItem();

                                    item.Filename = s;

                                    //update info
                                    item.LaserWavelength = dF.Documents[0].xCalibration.LaserWave;
                                    var dataGroup = dF.FileInfo.ByName("Library", false);
                                    if (dataGroup != null)
                                    {
                                        item.Name = dataGroup.GetItemValue("Chemical_Name");
                                        item.ID = dataGroup.GetItemValue("ID");
                                        item.Locality = dataGroup.GetItemValue("Reference_To_Origin");
                                        item.SumFormula = dataGroup.GetItemValue("SUM_Formula");
                                    }

                                    //Find all peaks with peaksearch and store positions
                                    PeldaRa.Document.Frame frame = dF.Documents[0].Frames[0].Clone();

                                    PeldaRa.SettingsPeakSearch settings = PeldaRa.Library.Global.application.ApplicationSettings.Settings.PeakSearch;

                                    // Only pixel positions are kept; the library export later maps
                                    // them to wavenumbers and reads their heights from the
                                    // spectrum.
                                    List<PeldaRa.Document.Peak> peaks = frame.SearchPeaksAutomatic(0, 25);
                                    List<int> peakPositions = new List<int>();

                                    foreach (PeldaRa.Document.Peak peak in peaks)
                                    {
                                        peakPositions.Add(peak.PixelPosition);
                                    }

                                    item.PeakPositions = peakPositions;

                                    list.Add(item);
                                }
                            }
                            counter++;
                        }
                        wp.Close();

                        // Listeners are told first, then the same items are shown; a cancelled
                        // import still reports the files processed before the cancel.
                        if (ItemsAdded != null) ItemsAdded(list.ToArray());
                        AddItems(list.ToArray());
                    }
                    break;
                case "remove":

                    // Detached so that taking out selected items raises no per-item selection
                    // events; one SelectionChanged(null) follows at the end.
                    listMain.SelectionChanged -= listMain_SelectionChanged;

                    if (listMain.SelectedItems.Count > 0)
                    {

                        if (ItemsRemoved != null)
                        {
                            List<LibraryItem> items = new List<LibraryItem>();
                            foreach (ListBoxLibraryItem i in listMain.SelectedItems)
                                items.Add(i.item);

                            ItemsRemoved(items.ToArray());
                        }

                        // The selected items are copied first because removing them changes
                        // SelectedItems, and a loop over a collection that changes under it fails.
                        List<ListBoxLibraryItem> items1 = new List<ListBoxLibraryItem>();
                        //remove from listbox
                        foreach (ListBoxLibraryItem i in listMain.SelectedItems)
                            items1.Add(i);
                        foreach (ListBoxLibraryItem i in items1)
                            listMain.Items.Remove(i);
                    }

                    listMain.SelectionChanged += listMain_SelectionChanged;

                    if (SelectionChanged != null) SelectionChanged(null);
                    break;

            }


        }

        /// <summary>
        /// Reports only the first selected item, or null when nothing is selected.
        /// </summary>
        private void listMain_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (SelectionChanged != null)
            {
                if (listMain.SelectedItem != null)
                    SelectionChanged(((ListBoxLibraryItem)listMain.SelectedItem).item);
                else SelectionChanged(null);
            }
        }
    }


    /// <summary>
    /// List entry that keeps its LibraryItem and shows only the file name, without folder, in a
    /// zero-margin label; it takes the "ListBoxItemKey" style when that resource is found.
    /// </summary>
    public class ListBoxLibraryItem : ListBoxItem
    {
        public LibraryItem item = null;

        public string filename = null;

        public ListBoxLibraryItem(LibraryItem item)
        {
            object o = TryFindResource("ListBoxItemKey");
            if (o != null)
                Style = o as System.Windows.Style;

            this.item = item;
            filename = item.Filename;
            // FileInfo only yields the display name here; an empty Filename makes its constructor
            // throw.
            System.IO.FileInfo fI = new System.IO.FileInfo(filename);

            System.Windows.Controls.Label l = new Label();

            l.Margin = new Thickness(0);
            l.Padding = new Thickness(0);
            l.Content = fI.Name;

            this.Content = l;

        }
    }
}
