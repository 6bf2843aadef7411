/*
 * A dock window that shows a document's report in an RTF editor and writes it back on save. The
 * editor becomes the content when the window loads, and Initialize fills it from the document's
 * first report entry. The editor's save event replaces the report with the editor text and saves
 * through the main window. The application field must be set before the window loads, because both
 * the load and unload handlers use it.
 */
using ActiproSoftware.Windows.Controls.Docking;
using System.Windows;
using PeldaRa.Controls.Docking;
using PeldaRa.Document;
using PeldaRa.Library.PlugInSystem;

namespace PeldaRa
{
    public class ReportWindow : ContentWindow
    {
        public PeldaRa.Document.Document Document
        {
            get
            {
                return document;
            }
            set
            {
                document = value;
            }
        }
        public PeldaRa.Document.Document GetDocument()
        {
            return document;
        }
        public void SetDocument(PeldaRa.Document.Document document)
        {
            Document = document;
        }
        public DocumentFile DocumentFile
        {
            get
            {
                return documentFile;
            }
            set
            {
                documentFile = value;
            }
        }
        public DocumentFile GetDocumentFile()
        {
            return documentFile;
        }
        public void SetDocumentFile(DocumentFile documentFile)
        {
            this.DocumentFile = documentFile;
        }
        public IApplication application = null;
        public PeldaRa.RTFEditor.RTFBox Editor = new PeldaRa.RTFEditor.RTFBox();

        #region constructor
        public ReportWindow(DockSite dockSite) : base(dockSite)
        {
            Loaded += OnLoaded;
            Unloaded += OnUnloaded;

            CanRaft = true;
            Focusable = true;
            CanClose = true;

            Editor.OnSaveDocument += Editor_OnSaveDocument;
        }
        #endregion

        private PeldaRa.Document.Document document = null;
        private DocumentFile documentFile = null;

        /// <summary>
        /// The report list is cleared and refilled with a single RTF string, so any entries beyond
        /// the first are dropped. application must be a MainWindow, or the cast throws.
        /// </summary>
        private void Editor_OnSaveDocument(object sender, RoutedEventArgs e)
        {
            if (this.Document != null)
            {
                this.Document.Report.Clear();
                this.Document.Report.Add(Editor.GetRTF());
                PeldaRa.MainWindow mainWindow = (PeldaRa.MainWindow)application;
                mainWindow.Save();
            }
        }
        #region event handlers
        private void OnLoaded(object sender, RoutedEventArgs e)
        {
            application.UserInterface.PropertiesWindowContent = null;
            // The editor becomes the window content only here, once the window has loaded, not in
            // the constructor.
            this.Content = Editor;
        }

        private void OnUnloaded(object sender, RoutedEventArgs e)
        {
            application.UserInterface.PropertiesWindowContent = null;
        }
        /// <summary>
        /// True only while Initialize copies the report into the editor.
        /// </summary>
        public bool initializing = false;
        /// <summary>
        /// Document must be set first. Only the first report entry is shown, and an empty report
        /// leaves the editor as it is.
        /// </summary>
        public void Initialize()
        {
            initializing = true;
            if (this.Document.Report.Count > 0)
                Editor.SetRTF(this.Document.Report[0]);
            initializing = false;
        }
        public void Update()
        {
        }
        #endregion
    }
}
