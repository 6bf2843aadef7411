/*
 * Shows open document files as top-level tree nodes, with their nested documents (spectra, images,
 * bitmaps, reports) as child nodes, and keeps the shared Global.DocumentFiles list in step with
 * the tree. Each node's Tag holds a NavigatorItemTag with a filename, a document type and the
 * backing Document or DocumentFile. Menus, double-clicks and lookups all read from that tag.
 * Double-clicking a selected document node raises the bubbling SelectedDocumentChanged routed
 * event, and menu commands are dispatched in item_Click on each menu item's string tag. The same
 * file holds SplashWindow, which positions itself from saved settings, then builds, initializes
 * and shows the main window before closing.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Windows.Input;
using System.IO;
using PeldaRa.Controls.General;
using TreeViewItem = PeldaRa.Controls.General.TreeViewItem;
using TextBlock = System.Windows.Controls.TextBlock;

namespace PeldaRa
{
    /// <summary>
    /// Interaction logic for Navigator.xaml
    /// </summary>
    public partial class Navigator : System.Windows.Controls.UserControl
    {
        /// <summary>
        /// Registered under the name SelectedDocumentChanged with bubble routing, so handlers on
        /// the navigator or its ancestors receive it. The SelectedDocumentChanged event accessors
        /// below attach handlers to this field.
        /// </summary>
        public static readonly RoutedEvent OnSelectedDocumentChangedEvent = EventManager.RegisterRoutedEvent("SelectedDocumentChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(TreeView));

        /// <summary>
        /// Document remembered by the "copy" command; "paste" clones it under the selected node.
        /// </summary>
        Document.Document docCopy = null;
        /// <summary>
        /// Gates right-click selection. It is cleared when a right-click selects a node and set
        /// again when either context menu closes, so only the first node reached by a right-button
        /// press changes the selection.
        /// </summary>
        bool check = true;

        /// <summary>
        /// One menu instance is shared by every document node, so enabling or disabling one of its
        /// items affects all of them.
        /// </summary>
        public ContextMenu ItemContextMenu = null;
        /// <summary>
        /// Shared by every top-level file node; it adds "Add Report" to the close and rename
        /// commands.
        /// </summary>
        public ContextMenu FileContextMenu = null;

        /// <summary>
        /// Builds both context menus and hooks the tree's drag events. Each menu item's tag string
        /// ("close", "rename", "addReport") is the key item_Click switches on.
        /// </summary>
        public Navigator()
        {
            InitializeComponent();
            FileContextMenu = new System.Windows.Controls.ContextMenu();
            FileContextMenu.Items.Add(GenerateMenuItem("Close", "close", PeldaRa.Resources.Images.Edit.Close, true));
            FileContextMenu.Items.Add(GenerateMenuItem("Rename", "rename", PeldaRa.Resources.Images.Edit.Rename, true));
            FileContextMenu.Items.Add(new System.Windows.Controls.Separator());
            FileContextMenu.Items.Add(GenerateMenuItem("Add Report", "addReport", PeldaRa.Resources.Images.Edit.New, true));
            // Reopens right-click selection once the menu is dismissed.
            FileContextMenu.Closed += delegate(object obj, RoutedEventArgs args)
            {
                check = true;
            };
            ItemContextMenu = new System.Windows.Controls.ContextMenu();
            ItemContextMenu.Items.Add(GenerateMenuItem("Close", "close", PeldaRa.Resources.Images.Edit.Close, true));
            ItemContextMenu.Items.Add(GenerateMenuItem("Rename", "rename", PeldaRa.Resources.Images.Edit.Rename, true));
            ItemContextMenu.Closed += delegate(object obj, RoutedEventArgs args)
            {
                check = true;
            };

            // The tree is the PeldaRa.Controls.General variant, which raises its own
            // eDragEnter/eDrop events with source and destination items.
            this.treeView.DragDropEffect = DragDropEffects.Move;
            this.treeView.eDragEnter += new DragDropEventHandler(treeview_eDragEnter);
            this.treeView.eDrop += new DragDropEventHandler(treeview_eDrop);
            this.treeView.AllowDrop = true;
        }

        /// <summary>
        /// Erstellt ein neues Item mit gewuenschter ImageURI und gewuenschtem Text
        /// </summary>
        /// <param name="text"></param>
        /// <param name="imageUri"></param>
        /// <returns></returns>
        private TreeViewItem CreateItem(string text, string imageUri)
        {
            // Builds a header made of a horizontal StackPanel holding the icon and then a
            // TextBlock. ChangeItemText, UpdateDocumentHeader and the rename command rely on
            // Children[1] being that TextBlock. Any exception while building, such as a URI that
            // cannot be parsed, makes the method return null.
            try
            {
                TreeViewItem item = new TreeViewItem();

                Image img = new Image();
                // RelativeOrAbsolute accepts both the pack URIs passed by AddChilds and the
                // relative path passed by AddDocumentFile.
                img.Source = new BitmapImage(new Uri(imageUri, UriKind.RelativeOrAbsolute));
                img.Stretch = System.Windows.Media.Stretch.None;
                img.SnapsToDevicePixels = true;

                TextBlock txt = new TextBlock();
                txt.Text = text;
                txt.Margin = new Thickness(2);


                StackPanel panel = new StackPanel();
                panel.Orientation = System.Windows.Controls.Orientation.Horizontal;
                panel.VerticalAlignment = VerticalAlignment.Center;

                panel.Children.Add(img);
                panel.Children.Add(txt);

                item.Header = panel;
                return item;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Fuegt dem NavigatorItem die Tochter-Documente hinzu
        /// </summary>
        /// <param name="node"></param>
        /// <param name="docs"></param>
        private void AddChilds(TreeViewItem node, List<Document.Document> docs)
        {
            // Recursively mirrors a document list under a tree node. Each non-null document gets a
            // node with a tag, double-click and right-click handlers and the shared item menu, and
            // then its ChildDocuments are added beneath it. A null or empty list adds nothing.
            // Documents of any type other than the four handled are skipped together with all
            // their children.
            TreeViewItem item = null;
            string label = "";

            if (docs != null)
            {
                if (docs.Count > 0)
                {
                    foreach (Document.Document d in docs)
                    {
                        if (d != null)
                        {
                            switch (d.Type)
                            {
                                case Document.DocType.Spectra:
                                    // Example: an unlabelled spectrum with dimensions 1024, 1, 1
                                    // shows "Spectra (1024, 1, 1)"; labelled "Raman" it shows
                                    // "Raman (1024, 1, 1)". Only this case accepts a null DocFile;
                                    // the tag then carries no filename.
                                    if (d.Label == "") label = "Spectra (" + d.xDim.ToString() + ", " + d.yDim.ToString() + ", " + d.zDim.ToString() + ")";
                                    else label = d.Label + " (" + d.xDim.ToString() + ", " + d.yDim.ToString() + ", " + d.zDim.ToString() + ")";
                                    item = CreateItem(label, "pack://application:,,,/VistaControl;component/images/navigator/treeview/spectra.png");
                                    item.Tag = CreateTag(d.DocFile != null ? d.DocFile.Filename : null, d.Type, d);
                                    item.MouseDoubleClick += new MouseButtonEventHandler(node_MouseDoubleClick);
                                    item.MouseRightButtonDown += new MouseButtonEventHandler(new_MouseRightButtonDown);
                                    item.ContextMenu = ItemContextMenu;
                                    node.Items.Add(item);
                                    // Recursion depth follows the nesting of ChildDocuments; a
                                    // document with no children ends it.
                                    AddChilds(item, d.ChildDocuments);
                                    break;
                                case Document.DocType.Image:
                                    if (d.Label == "") label = "Image (" + d.xDim.ToString() + ", " + d.yDim.ToString() + ", " + d.zDim.ToString() + ")";
                                    else label = d.Label + " (" + d.xDim.ToString() + ", " + d.yDim.ToString() + ", " + d.zDim.ToString() + ")";
                                    item = CreateItem(label, "pack://application:,,,/VistaControl;component/images/navigator/treeview/image.png");
                                    item.Tag = CreateTag(d.DocFile.Filename, d.Type, d);
                                    item.MouseDoubleClick += new MouseButtonEventHandler(node_MouseDoubleClick);
                                    item.MouseRightButtonDown += new MouseButtonEventHandler(new_MouseRightButtonDown);
                                    item.ContextMenu = ItemContextMenu;
                                    node.Items.Add(item);
                                    AddChilds(item, d.ChildDocuments);
                                    break;
                                case Document.DocType.Bitmap:
                                    // Label uses the first frame's size and the frame count. For
                                    // example, three 640 x 480 frames without a label show "Bitmap
                                    // (640 x 480, 3)". This needs at least one entry in Images.
                                    if (d.Label == "") label = "Bitmap (" + d.Images[0].Width.ToString() + " x " + d.Images[0].Height.ToString() + ", " + d.Images.Count.ToString() + ")";
                                    else label = d.Label + " (" + d.Images[0].Width.ToString() + " x " + d.Images[0].Height.ToString() + ", " + d.Images.Count.ToString() + ")"; ;
                                    item = CreateItem(label, "pack://application:,,,/VistaControl;component/images/navigator/treeview/image.png");
                                    item.Tag = CreateTag(d.DocFile.Filename, d.Type, d);
                                    item.MouseDoubleClick += new MouseButtonEventHandler(node_MouseDoubleClick);
                                    item.MouseRightButtonDown += new MouseButtonEventHandler(new_MouseRightButtonDown);
                                    item.ContextMenu = ItemContextMenu;
                                    node.Items.Add(item);
                                    AddChilds(item, d.ChildDocuments);
                                    break;
                                case Document.DocType.Report:
                                    // Report nodes are always titled "Report", whatever their
                                    // Label holds.
                                    item = CreateItem("Report", "pack://application:,,,/VistaControl;component/images/navigator/treeview/report.png");
                                    item.Tag = CreateTag(d.DocFile.Filename, d.Type, d);
                                    item.MouseDoubleClick += new MouseButtonEventHandler(node_MouseDoubleClick);
                                    item.MouseRightButtonDown += new MouseButtonEventHandler(new_MouseRightButtonDown);
                                    item.ContextMenu = ItemContextMenu;
                                    node.Items.Add(item);
                                    AddChilds(item, d.ChildDocuments);
                                    break;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Erstellt ein Tag passend fuer den Navigator (nicht selbst gebaut ;) )
        /// d.h. gibt dem Navigator alle benoetigten Infos fuer Items usw.
        /// </summary>
        /// <param name="fname"></param>
        /// <param name="type"></param>
        /// <param name="obj"></param>
        /// <returns></returns>
        private NavigatorItemTag CreateTag(string fname, Document.DocType type, object obj)
        {
            // The object is a Document for document nodes and a DocumentFile for file nodes;
            // readers tell the two apart by runtime type.
            NavigatorItemTag tag = new NavigatorItemTag();
            tag.Filename = fname;
            tag.Type = type;
            tag.Object = obj;
            return tag;
        }

        /// <summary>
        /// Generiert ein einfaches Menu fuer den Navigator
        /// </summary>
        /// <param name="text"></param>
        /// <param name="tag"></param>
        /// <param name="image"></param>
        /// <param name="isEnabled"></param>
        /// <returns></returns>
        private MenuItem GenerateMenuItem(string text, string tag, Image image, bool isEnabled = true)
        {
            // All generated items share item_Click, which reads the Tag string set below to choose
            // the command.
            MenuItem item = new MenuItem();
            item.Header = text;
            item.Tag = tag;
            item.Icon = image;
            item.IsEnabled = isEnabled;
            item.Click += new RoutedEventHandler(item_Click);
            return item;
        }

        /// <summary>
        /// Ueberprueft, ob eine Datei in der Documenten-Liste bereits vorhanden ist
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        private bool DocumentExists(string name)
        {
            // Exact, case-sensitive comparison against every entry of the global list. paste_Click
            // uses it to find an unused name.
            for (int i = 0; i < Global.DocumentFiles.Count; i++)
            {
                if (name == Global.DocumentFiles[i].Filename)
                    return true;
            }
            return false;
        }

        // =============
        // = Functions =
        // =============

        /// <summary>
        /// Gibt die im Navigator ausgewaehlte Document-Datei zurueck
        /// </summary>
        public Document.DocumentFile SelectedDocumentFile
        {
            get
            {
                Document.DocumentFile ret = null;
                // Reads only the current selection; nothing is cached, so each access looks at the
                // tree again.
                TreeViewItem selItem = (TreeViewItem)treeView.SelectedItem;
                if (selItem == null) return null;
                else
                {
                    NavigatorItemTag tag = (NavigatorItemTag)selItem.Tag;
                    if (tag.Object == null) return null;
                    else
                    {
                        // Dispatches on the runtime type's simple name. Selecting a spectrum under
                        // file A returns file A's DocumentFile, selecting file A's own node
                        // returns it directly, and any other object type yields null.
                        switch (tag.Object.GetType().Name)
                        {
                            case "Document":
                                ret = ((Document.Document)tag.Object).DocFile;
                                break;
                            case "DocumentFile":
                                ret = (Document.DocumentFile)tag.Object;
                                break;
                        }
                        return ret;
                    }
                }
            }

        }

        /// <summary>
        /// Only the top-level nodes, which are the file nodes; document nodes sit beneath them.
        /// </summary>
        public ItemCollection Items { get { return this.treeView.Items; } }

        public int AddItem(object item)
        {
            // Returns the index assigned by ItemCollection.Add, which is the new node's position
            // among the top-level items.
            return this.Items.Add(item);
        }

        public void RemoveItem(object item)
        {
            // A null item is ignored instead of being passed to Remove.
            if (item == null) return;
            this.Items.Remove(item);
        }

        /// <summary>
        /// Erstellt ein neues Item, wenn aber das media-File noch nicht in der internen Liste ist muss es NICHT geprueft werden
        /// </summary>
        /// <param name="docFile"></param>
        /// <param name="checkBefore"></param>
        public int AddDocumentFile(Document.DocumentFile docFile, bool checkBefore = true, bool openInWindow = true)
        {
            // With checkBefore, a filename already in the global list replaces that list entry
            // with the new object and only selects the existing node, returning its index; no node
            // is built. A new filename is appended to the list. With checkBefore false, as in
            // UpdateDocumentFile, the list is not touched.
            if (checkBefore)
            { 
                for (int i = 0; i < Global.DocumentFiles.Count; i++)
                {
                    if (docFile.Filename == Global.DocumentFiles[i].Filename)
                    {
                        Global.DocumentFiles[i] = docFile;
                        return this.SelectDocumentFile(Global.DocumentFiles[i].Filename);
                    }
                }
                Global.DocumentFiles.Add(docFile);
            }

            // The label is the file name without its directory or extension, so "C:\data\run1.spc"
            // shows "run1"; the tooltip keeps the full path.
            TreeViewItem item = CreateItem(System.IO.Path.GetFileNameWithoutExtension(docFile.Filename), "images/navigator/treeview/file.png");
            // NotDefined marks file nodes. node_MouseDoubleClick never raises the selection event
            // for that type.
            item.Tag = CreateTag(docFile.Filename, Document.DocType.NotDefined, docFile);
            item.ContextMenu = FileContextMenu;
            item.ToolTip = docFile.Filename;
            item.MouseRightButtonDown += new MouseButtonEventHandler(new_MouseRightButtonDown);
            // The file node is added before its children are built. The returned index is its
            // position among the top-level items.
            int index = AddItem(item);
            AddChilds(item, docFile.Documents);
            if (item != null)
            {
                // The first child document is selected and scrolled into view. With openInWindow,
                // a double-click is simulated with null args; the node was just selected, so its
                // IsSelected test passes and SelectedDocumentChanged is raised for it.
                if (item.Items.Count > 0)
                { 
                    TreeViewItem selItem = (TreeViewItem)item.Items[0];
                    selItem.BringIntoView();
                    selItem.IsSelected = true;
                    if (openInWindow)
                        this.node_MouseDoubleClick(selItem, null);
                }
            }
            return index;
        }

        /// <summary>
        /// Entfernt ein Item anhand des DocumentFiles
        /// </summary>
        /// <param name="docFile"></param>
        public void RemoveDocumentFile(Document.DocumentFile docFile, bool onlyFromList = false)
        {
            // Searches only the top-level nodes and matches on the DocumentFile's current
            // Filename. A null docFile returns at the first node whose tag has an object. After
            // the first match it returns, so the foreach never continues over the collection it
            // just changed.
            foreach (TreeViewItem item in this.Items)
            {
                NavigatorItemTag tag = (NavigatorItemTag)item.Tag;
                if (tag.Object != null)
                {
                    Document.DocumentFile file = tag.Object as Document.DocumentFile;
                    if (docFile == null) return;
                    if (file.Filename == docFile.Filename)
                    {
                        this.Items.Remove(item);
                        // onlyFromList true removes only the tree node and keeps the global entry.
                        // Otherwise the first global entry with the same filename is also removed.
                        if (!onlyFromList)
                        {
                            for (int i = 0; i < Global.DocumentFiles.Count; i++)
                            {
                                if (Global.DocumentFiles[i].Filename == docFile.Filename)
                                {
                                    Global.DocumentFiles.RemoveAt(i);
                                    break;
                                }
                            }
                        }
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Aktualisiert ein Item anhand des DocumentFiles
        /// </summary>
        /// <param name="docFile"></param>
        public void UpdateDocumentFile(Document.DocumentFile docFile)
        {
            // Rebuilds a file's node after its documents changed. The old node is removed from the
            // tree only, then re-added without touching the global list. The new node is appended,
            // so it moves to the last top-level position. Because openInWindow keeps its default,
            // the first child is selected and SelectedDocumentChanged is raised again.
            RemoveDocumentFile(docFile, true);
            int i = AddDocumentFile(docFile, false);
            TreeViewItem item = this.treeView.Items[i] as TreeViewItem;
            if (item != null) item.IsExpanded = true;
        }

        /// <summary>
        /// Only top-level file nodes are searched, by old filename. The text becomes the new name
        /// without its extension; the tag and its DocumentFile stay unchanged.
        /// </summary>
        public void ChangeItemText(string oldFilename, string newFilename)
        {
            TreeViewItem item = SearchItemByFilename(oldFilename);
            if (item != null)
            {
                StackPanel pnl = item.Header as StackPanel;
                if (pnl != null)
                { 
                    if (pnl.Children.Count == 2)
                    {
                        TextBlock txt = pnl.Children[1] as TextBlock;
                        if (txt != null)
                        {
                            txt.Text = System.IO.Path.GetFileNameWithoutExtension(newFilename);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sucht den TreeView-Item-Verweis anhand des Filenames
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public Document.DocumentFile SearchDocFileByFilename(string filename)
        {
            // Returns the DocumentFile stored on the matching top-level node, or null when no file
            // node matches.
            TreeViewItem item = SearchItemByFilename(filename);
            if (item != null)
            {
                NavigatorItemTag tag = (NavigatorItemTag)item.Tag;
                if (tag.Object != null)
                {
                    return tag.Object as Document.DocumentFile;
                }
            }
            return null;
        }

        /// <summary>
        /// Sucht den TreeView-Item-Verweis anhand des Filenames
        /// </summary>
        /// <param name="filename"></param>
        /// <returns></returns>
        public TreeViewItem SearchItemByFilename(string filename)
        {
            // Compares against the DocumentFile object's current Filename, not the tag's Filename
            // copy. After a rename has changed docFile.Filename, lookups therefore use the new
            // name.
            foreach (TreeViewItem item in this.Items)
            {
                NavigatorItemTag tag = (NavigatorItemTag)item.Tag;
                if (tag.Object != null)
                {
                    Document.DocumentFile file = tag.Object as Document.DocumentFile;
                    if (file != null && file.Filename == filename)
                        return item;
                }
            }
            return null;
        }

        /// <summary>
        /// Selects the file's node and returns its index among the top-level items, or -1 when the
        /// file is not shown.
        /// </summary>
        public int SelectDocumentFile(string filename)
        {
            TreeViewItem item = SearchItemByFilename(filename);
            if (item == null)
                return -1;
            item.IsSelected = true;
            item.BringIntoView();
            return this.Items.IndexOf(item);
        }

        /// <summary>
        /// Recomputes a document node's label from its current Label and dimensions, in the same
        /// way AddChilds does. For a Report both branches give "Report". Nodes whose tag holds a
        /// DocumentFile are left unchanged.
        /// </summary>
        public void UpdateDocumentHeader(TreeViewItem item)
        {
            string label = "";
            NavigatorItemTag tag = (NavigatorItemTag)item.Tag;
            Document.Document doc = tag.Object as Document.Document;
            Document.DocumentFile docFile = tag.Object as Document.DocumentFile;

            if (doc != null)
            {
                switch (doc.Type)
                {
                    case Document.DocType.Spectra:
                        if (doc.Label == "") label = "Spectra (" + doc.xDim.ToString() + ", " + doc.yDim.ToString() + ", " + doc.zDim.ToString() + ")";
                        else label = doc.Label + " (" + doc.xDim.ToString() + ", " + doc.yDim.ToString() + ", " + doc.zDim.ToString() + ")";
                        break;
                    case Document.DocType.Image:
                        if (doc.Label == "") label = "Image (" + doc.xDim.ToString() + ", " + doc.yDim.ToString() + ", " + doc.zDim.ToString() + ")";
                        else label = doc.Label + " (" + doc.xDim.ToString() + ", " + doc.yDim.ToString() + ", " + doc.zDim.ToString() + ")";
                        break;
                    case Document.DocType.Bitmap:
                        if (doc.Label == "") label = "Bitmap (" + doc.Images[0].Width.ToString() + " x " + doc.Images[0].Height.ToString() + ", " + doc.Images.Count.ToString() + ")";
                        else label = doc.Label + " (" + doc.Images[0].Width.ToString() + " x " + doc.Images[0].Height.ToString() + ", " + doc.Images.Count.ToString() + ")"; ;
                        break;
                    case Document.DocType.Report:
                        if (doc.Label == "") label = "Report";
                        else label = "Report";
                        break;
                }
                StackPanel pnl = item.Header as StackPanel;
                if (pnl == null) return;
                // Relies on CreateItem's icon-then-text layout of the header panel.
                TextBlock txt = pnl.Children[1] as TextBlock;
                if (txt == null) return;
                txt.Text = label;
            }
            else if (docFile != null)
            {

            }
        }


        /// <summary>
        /// Selected document
        /// </summary>
        public event RoutedEventHandler SelectedDocumentChanged
        {
            // Handlers attach to the static routed event on this control; node_MouseDoubleClick
            // raises it through RaiseEvent.
            add { this.AddHandler(OnSelectedDocumentChangedEvent, value); }
            remove { this.RemoveHandler(OnSelectedDocumentChangedEvent, value); }
        }

        #region ------------------ delegates -----------------------
        /// <summary>
        /// Acts on the currently selected node, which the right-click handler set before the menu
        /// opened.
        /// </summary>
        private void item_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            Document.Document doc = null;
            Document.DocumentFile docFile = null;
            MenuItem mi = sender as MenuItem;
            TreeViewItem item = treeView.SelectedItem as TreeViewItem;

            if (mi == null || item == null || item.Tag == null) 
                return;

            // A document node gives both doc and its owning docFile. A file node gives only
            // docFile, leaving doc null.
            NavigatorItemTag tag = (NavigatorItemTag)item.Tag;
            if (tag.Object is Document.Document)
            {
                doc = tag.Object as Document.Document;
                docFile = doc.DocFile;
            }
            else if (tag.Object is Document.DocumentFile)
            {
                docFile = tag.Object as Document.DocumentFile;
            }

            switch (mi.Tag.ToString())
            {
                // The main window closes the file first, then its node and global list entry are
                // removed.
                case "close":
                    Global.mainWindow.CloseDocumentFile(docFile);
                    this.RemoveDocumentFile(docFile);
                    break;
                // Closes every file in the global list, then clears the list and all top-level
                // nodes together.
                case "closeAll":
                    foreach (Document.DocumentFile file in Global.DocumentFiles)
                    {
                        Global.mainWindow.CloseDocumentFile(file);
                    }
                    Global.DocumentFiles.Clear();
                    this.Items.Clear();
                    break;
                // Detaches doc from its parent file or parent document, then rebuilds the whole
                // file node through UpdateDocumentFile. It needs a document node, because
                // doc.GetParent is called.
                case "remove":
                    MessageBoxResult result = MessageBox.Show("Do you really want to delete the document and it's child-documents?", "Delete document", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                    if (result == MessageBoxResult.Yes)
                    {
                        object parent = doc.GetParent();
                        if (parent is Document.DocumentFile)
                        {
                            ((Document.DocumentFile)parent).Documents.Remove(doc);
                        }
                        else if (parent is Document.Document)
                        {
                            ((Document.Document)parent).ChildDocuments.Remove(doc);
                        }
                        this.UpdateDocumentFile(docFile);
                    }
                    break;
                // For a document, the label is edited and the header recomputed. For a file, the
                // new path keeps the directory and extension: "C:\data\run1.spc" renamed to "run2"
                // becomes "C:\data\run2.spc".
                case "rename":
                    WindowChangeName win = new WindowChangeName();
                    win.Owner = Global.mainWindow;
                    if (doc != null)
                    {
                        win.TextBox.Text = doc.Label;
                        if (win.ShowDialog() != true) break;
                        doc.Label = win.TextBox.Text;

                        this.UpdateDocumentHeader(item);
                    }
                    else if (docFile != null)
                    {
                        string oldFilename = docFile.Filename;
                        win.TextBox.Text = System.IO.Path.GetFileNameWithoutExtension((docFile.Filename));
                        if (win.ShowDialog() != true) break;
                        FileInfo fInfo = new FileInfo(oldFilename);
                        // Filename and header text change before the file is moved on disk. If the
                        // move throws, the message is shown and docFile.Filename keeps the new
                        // value.
                        docFile.Filename = fInfo.DirectoryName + "\\" + win.TextBox.Text + fInfo.Extension;

                        StackPanel pnl = item.Header as StackPanel;
                        if (pnl == null) return;
                        TextBlock txt = pnl.Children[1] as TextBlock;
                        if (txt == null) return;

                        string newLabel = System.IO.Path.GetFileNameWithoutExtension(docFile.Filename);
                        txt.Text = newLabel;

                        try
                        {
                            System.IO.File.Move(oldFilename, docFile.Filename);
                            // Reached only when the move succeeded; the recent-document list gets
                            // the new path.
                            Global.mainWindow.recentDocManager.NotifyDocumentOpened(new Uri(docFile.Filename));
                        }
                        catch (System.Exception ex)
                        {
                            MessageBox.Show(ex.Message);
                        }
                    }
                    break;
                // The new report is added to the owning file through AddDocument, while its node
                // is built under the selected node.
                case "addReport":
                    Document.Document doc1 = new Document.Document();
                    doc1.Type = Document.DocType.Report;
                    doc1.DocFile = docFile;
                    docFile.AddDocument(doc1);

                    List<Document.Document> docs1 = new List<Document.Document>();
                    docs1.Add(doc1);
                    this.AddChilds(item, docs1);
                    break;
                // Remembers the selected document and enables the second item of the shared item
                // menu.
                case "copy":
                    this.docCopy = doc;
                    ((MenuItem)ItemContextMenu.Items[1]).IsEnabled = true;
                    break;
                // Clones the remembered document, points the clone at the selected document's
                // file, adds it to the selected node's Document or DocumentFile, and builds its
                // node. The clicked menu item is disabled afterwards in every case.
                case "paste":
                    if (docCopy != null)
                    {

                        Document.Document docCopy123 = docCopy.Clone();
                        docCopy123.DocFile = doc.DocFile;

                        if (item.Tag is NavigatorItemTag)
                        {
                            NavigatorItemTag t = (NavigatorItemTag)item.Tag;
                            if (t.Object is Document.Document)
                            {
                                ((Document.Document)(t.Object)).AddDocument(docCopy123);
                            }
                            else if (t.Object is Document.DocumentFile)
                            {
                                ((Document.DocumentFile)(t.Object)).AddDocument(docCopy123);
                            }

                            List<Document.Document> list = new List<Document.Document>();
                            list.Add(docCopy123);
                            this.AddChilds(item, list);
                        }
                    }
                    mi.IsEnabled = false;
                    break;
            }
        }

        private void node_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            TreeViewItem item = (TreeViewItem)sender;
            // A double-click also reaches each enclosing document item, which has the same handler
            // attached. Only the selected item raises the event, so it fires once. File nodes,
            // tagged DocType.NotDefined, never raise it.
            if (item.IsSelected)
            {
                NavigatorItemTag tag = (NavigatorItemTag)item.Tag;
                if (tag.Type != Document.DocType.NotDefined)
                {
                    RoutedEventArgs newEventArgs = new RoutedEventArgs();
                    newEventArgs.RoutedEvent = Navigator.OnSelectedDocumentChangedEvent;
                    // Source carries the backing Document or DocumentFile rather than the tree
                    // node.
                    newEventArgs.Source = tag.Object;
                    RaiseEvent(newEventArgs);
                }
            }
        }

        /// <summary>
        /// Right-button presses bubble from the clicked node up through its enclosing nodes, and
        /// each has this handler. The innermost node selects itself and clears check, so the outer
        /// ones skip; check stays false until a context menu closes.
        /// </summary>
        private void new_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            TreeViewItem item = sender as TreeViewItem;
            if (item != null && check)
            {
                check = false;
                item.IsSelected = true;
            }
        }

        /// <summary>
        /// Das Dokument wird aus dem Speicher UND dem Navigator-Tree entfernt
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ctrlDocumentRemove_Click(object sender, RoutedEventArgs e)
        {
            // SelectedDocumentFile is evaluated again for each use; the file owning the selected
            // node is closed in the main window, then removed from the tree and the list.
            if (this.SelectedDocumentFile != null)
            {
                Global.mainWindow.CloseDocumentFile(this.SelectedDocumentFile);
                this.RemoveDocumentFile(this.SelectedDocumentFile);
            }
        }

        /// <summary>
        /// Pattenate documentfile to navigator
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void paste_Click(object sender, RoutedEventArgs e)
        {
            // Gives the clipboard file the first unused "New File" name. If "New File1" and "New
            // File2" are already listed, the loop ends at "New File3". The file is then added with
            // default arguments, so it joins the global list and its first document is opened.
            Document.DocumentFile docCopy = Document.DocumentFile.FromClipboard();
            if (docCopy == null) return;
            int i = 0;
            do
            {
                i++;
                docCopy.Filename = "New File" + i.ToString();
            } while (this.DocumentExists(docCopy.Filename));
            this.AddDocumentFile(docCopy);
        }

        private void ContextMenu_Opened(object sender, RoutedEventArgs e)
        {
            if (Document.DocumentFile.FromClipboard() != null)
            {
            }
            else
            {
            }
        }
        #endregion

        #region ------------------ TreeView Drag Drop -------------------

        /// <summary>
        /// A drag with no source item carrying a string array gets the Copy effect. Dragging a node
        /// onto itself gets None. Any other drag keeps the effect the tree control set.
        /// </summary>
        private void treeview_eDragEnter(object sender, Controls.General.DragDropEventArgs e)
        {
            if (e.source == null && e.Data != null && e.Data.GetType() == typeof(string[]))
            {
                e.Effects = DragDropEffects.Copy;
            }
            else if (e.source == e.destination)
                e.Effects = DragDropEffects.None;
        }

        private void treeview_eDrop(object sender, Controls.General.DragDropEventArgs e)
        {
            // Each path in the dropped string array is handed to the main window's OpenFile. Drops
            // between tree nodes do nothing here.
            if (e.source == null && e.Data != null && e.Data.GetType() == typeof(string[]))
            {
                string[] list = (string[])e.Data;
                foreach (string file in list)
                {
                    Global.mainWindow.OpenFile(file, true, false);
                }
            }
            else if (e.source == null || ((TreeViewItem)e.source).Tag == null || ((TreeViewItem)e.destination).Tag == null)
            {
            }
        }

        #endregion

    }

    public partial class SplashWindow : Window
    {
        /// <summary>
        /// When true the window only shows version information, closes on a mouse press, and
        /// WindowLoaded skips all startup work.
        /// </summary>
        bool infoOnly = false;

        /// <summary>
        /// Only this constructor subscribes to the library's splash-text event, so text sent
        /// through it reaches the label during startup.
        /// </summary>
        public SplashWindow()
        {
            this.Init();
            Library.Global.OnSendTextToSplashWindow  += new Library.SendTextDelegate(Global_OnSendTextToSplashWindow);
        }

        public SplashWindow(bool InfoOnly)
        {
            this.infoOnly = InfoOnly;
            this.Init();
        }

        /// <summary>
        /// Holding Ctrl while the window is created turns on debug mode and opens the debug window.
        /// The saved settings are loaded here before they are read for positioning.
        /// </summary>
        private void Init()
        {
            this.InitializeComponent();

            // Setting Whole Window Start-Parameters
            if (System.Windows.Forms.Control.ModifierKeys == System.Windows.Forms.Keys.Control)
            {
                Library.Global.DebugMode = true;
                Global.DebugWindow = new WindowDebug();
                Global.DebugWindow.Show();
            }

            Global.Settings.Load(ref Global.Settings);
            if (Global.Settings.UserInterface.WindowState == System.Windows.WindowState.Maximized)
            {
                this.WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            }
            else
            {
                // Centres the splash over the saved main-window rectangle. With X = 100, a saved
                // width of 1200 and a splash width of 400, Left = 100 + 600 - 200 = 500. A saved X
                // or Y at or beyond the virtual screen size falls back to 0.
                double width = Global.Settings.UserInterface.WindowSize.Width;
                double height = Global.Settings.UserInterface.WindowSize.Height;
                if (Global.Settings.UserInterface.WindowPosition.X < System.Windows.SystemParameters.VirtualScreenWidth)
                    this.Left = Global.Settings.UserInterface.WindowPosition.X + width / 2 - this.Width / 2;
                else
                    this.Left = 0;
                if (Global.Settings.UserInterface.WindowPosition.Y < System.Windows.SystemParameters.VirtualScreenHeight)
                    this.Top = Global.Settings.UserInterface.WindowPosition.Y + height / 2 - this.Height / 2;
                else
                    this.Top = 0;
            }

            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetExecutingAssembly();
            Version ver = assembly.GetName().Version;
            // MinorRevision is the low 16 bits of the assembly version's Revision.
            this.labelVersion.Content = "Version: " + ver.Major.ToString() + "." + ver.Minor.ToString() + "." + ver.Build.ToString() + "." + ver.MinorRevision.ToString();
            FileInfo info = new FileInfo(assembly.Location);
            // The date shown is the last write time of the executing assembly's file.
            this.labelDate.Content = "Date: " + info.LastWriteTime.ToLocalTime().ToShortDateString();
        }

        /// <summary>
        /// The startup order matters. The main window is created, shown and disabled; settings,
        /// plugins, cameras and layout are loaded in sequence; then the window is enabled and
        /// shown. After a one-second wait, either the start plugin runs, when there are no
        /// command-line arguments, or each argument is opened. The splash then closes before
        /// DoApplicationInitialized is called.
        /// </summary>
        private void WindowLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            if (!this.infoOnly)
            { 
                this.SetInfoText("Initialize User-Interface");
                MainWindow mainWin = new MainWindow();
                mainWin.splashWindow = this;
                mainWin.Show();
                mainWin.IsEnabled = false;

                mainWin.StartupReadSettings();
                mainWin.StartupSearchPlugins();
                mainWin.StartupOpenCameras();
                mainWin.RestoreLayout();

                SetInfoText("Initialized");
                mainWin.IsEnabled = true;

                mainWin.Visibility = System.Windows.Visibility.Visible;
                mainWin.ShowMainWindow();
                DateTime dt = DateTime.Now;
                // Spins on the UI thread for one second; nothing else runs on that thread
                // meanwhile.
                while (DateTime.Now < dt.AddSeconds(1))
                {
                }

                if (Global.StartupArgs.Count == 0)
                    mainWin.StartupStartPlugin();
                else
                {
                    bool startNormal = true;
                    // With more than one argument, every file is opened with false as the third
                    // OpenFile argument.
                    if (Global.StartupArgs.Count > 1) startNormal = false;
                    foreach (string s in Global.StartupArgs)
                        mainWin.Document.OpenFile(s, true, startNormal);
                }
                this.Close();
                mainWin.DoApplicationInitialized();
            }
        }

        private void OnMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (infoOnly)
                this.Close();
        }

        /// <summary>
        /// Forwards text sent through the library event to the info label.
        /// </summary>
        private void Global_OnSendTextToSplashWindow(string text)
        {
            this.SetInfoText(text);
        }

        /// <summary>
        /// Called between the startup steps in WindowLoaded and from the library event. It sets the
        /// label, then calls labelInfo.Refresh and BackgroundThreadingSolution.DoEvents.
        /// </summary>
        public void SetInfoText(string text)
        {
            this.labelInfo.Content = text;
            this.labelInfo.Refresh();
            BackgroundThreadingSolution.DoEvents();
        }
    }
}
