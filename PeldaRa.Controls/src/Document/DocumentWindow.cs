/*
 * Hosts a DocumentControl as closable, raftable docking content, created empty, with one document,
 * or with a list of documents, and each starts in Graph display mode. Docking activation publishes
 * the control as the application's active document control and forwards activation to it.
 * Unloading clears that global reference and then runs the base Closing step.
 */
using ActiproSoftware.Windows.Controls.Docking;
using System.Linq;
using PeldaRa.Document;
using PeldaRa.Controls.General;
using PeldaRa.Controls.Document.Views;
using PeldaRa.Library;

namespace PeldaRa.Controls.Document
{
    public class DocumentWindow : PeldaRa.Controls.Docking.ContentWindow
    {
        /// <summary>
        /// Created by every constructor and used as the window's content.
        /// </summary>
        public DocumentControl DocumentControl;
        
        public DocumentWindow(DockSite dockSite)
        : base(dockSite)
        {
            CanRaft = true;

            DocumentControl = new DocumentControl();

            DocumentControl.DisplayMode = DisplayMode.Graph;

            this.Focusable = true;
            CanClose = true;

            this.Content = DocumentControl;

            Loaded += new System.Windows.RoutedEventHandler(OnLoaded);
            Unloaded += new System.Windows.RoutedEventHandler(OnUnloaded);
        }

        public DocumentWindow(DockSite dockSite, PeldaRa.Document.Document document)
        : base(dockSite)
        {
            CanRaft = true;

            DocumentControl = new DocumentControl();
            DocumentControl.Document = document;

            DocumentControl.DisplayMode = DisplayMode.Graph;

            this.Focusable = true;
            CanClose = true;

            this.Content = DocumentControl;

            Loaded += new System.Windows.RoutedEventHandler(OnLoaded);
            Unloaded += new System.Windows.RoutedEventHandler(OnUnloaded);
        }

        public DocumentWindow(DockSite dockSite, PeldaRa.Document.Document[] documents)
        : base(dockSite)
        {
            CanRaft = true;

            DocumentControl = new DocumentControl();
            // ToList copies the array into a new list, so later changes to the caller's array do
            // not reach the control.
            DocumentControl.Documents = documents.ToList();

            DocumentControl.DisplayMode = DisplayMode.Graph;

            this.Focusable = true;
            CanClose = true;

            this.Content = DocumentControl;

            Loaded += new System.Windows.RoutedEventHandler(OnLoaded);
            Unloaded += new System.Windows.RoutedEventHandler(OnUnloaded);

        }

        /// <summary>
        /// Loading the window into the visual tree runs the base Opened step.
        /// </summary>
        private void OnLoaded(object sender, System.Windows.RoutedEventArgs e)
        {
            Opened();
        }

        private void OnUnloaded(object sender, System.Windows.RoutedEventArgs e)
        {
            // The global active control is cleared before Closing, so it no longer refers to this
            // unloaded control.
            Global.application.Document.ActiveDocumentControl = null;
            Closing();
        }

        public override void Activated()
        {
            Global.application.Document.ActiveDocumentControl = DocumentControl;
            DocumentControl.Activated();
        }

        /// <summary>
        /// Deactivation only forwards to the control. The global active reference stays set until
        /// another window activates or this one unloads.
        /// </summary>
        public override void Deactivated()
        {
            DocumentControl.Deactivated();
        }

    }
}
