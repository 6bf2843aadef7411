/*
 * Hosts a DocumentControl in a secondary window tied to whichever document control is active in
 * the application when the window is built. The parent's view and cursor events drive the virtual
 * UpdateData hook, and the child's view changes drive DocumentViewChanged. A double-click in the
 * child moves the parent's cursor to the matching element. Parent subscriptions are dropped on
 * closing, and the window closes itself when the parent unloads.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Media.Media3D;
using PeldaRa.Controls.Document.Views;
using PeldaRa.Controls.General.Windows;
using PeldaRa.Document;
using PeldaRa.Library;
using PeldaRa.Library.Math;
using PeldaRa.Library.PlugInSystem;

namespace PeldaRa.Controls.Document
{
    /// <summary>
    /// Subclasses override UpdateData, DocumentViewChanged and MouseDoubleClick; the base versions
    /// of the first two do nothing.
    /// </summary>
    public class ChildDocumentWindow : PeldaRa.Controls.General.Windows.Window
    {
        public DocumentControl DocumentControl;
        public PeldaRa.Document.Document Document = null;
        internal IDocumentControl docWindow = null;
        internal Point3D cursorPosition = new Point3D();
        public DocumentControl ParentDocumentControl = null;

        /// <summary>
        /// Last cursor this window pushed into the parent; it starts at (-1,-1,-1) so that it
        /// matches no real cursor, and every parent cursor change refreshes until the first
        /// double-click.
        /// </summary>
        private Point3D parentCursorPosition = new Point3D(-1, -1, -1);

        /// <summary>
        /// When false, parent cursor moves no longer call UpdateData; parent view updates still do.
        /// </summary>
        public bool CursorPositionChangedAutoUpdate = true;

        public ChildDocumentWindow()
        {
            DocumentControl = new DocumentControl();
            DocumentControl.MouseDoubleClick += DocumentControl_MouseDoubleClick;
            Content = DocumentControl;

            Width = 640;
            Height = 500;

            Loaded += Window_Loaded;
            Closing += Window_Closing;

            // The parent is read once here, so the window follows whichever control was active at
            // construction; if none is active or it is not a DocumentControl, no parent events are
            // wired and double-click does nothing.
            ParentDocumentControl = Global.application.Document.ActiveDocumentControl as DocumentControl;
            if (ParentDocumentControl != null)
            {
                ParentDocumentControl.ViewUpdated += ParentDocumentControl_ViewUpdated;
                ParentDocumentControl.CursorPositionChanged += ParentDocumentControl_CursorPositionChanged;
            }
        }

        private void DocumentControl_MouseDoubleClick(object sender, RoutedEventArgs e)
        {
            MouseDoubleClick();
        }

        public virtual void UpdateData()
        {
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            DocumentControl documentControl = Content as DocumentControl;
            if (documentControl != null)
            {
                // Snapshot of the child cursor at load; later cursor moves do not refresh this
                // field.
                cursorPosition = documentControl.CursorPosition;
                documentControl.DocumentViewChanged += docControl_DocumentViewChanged;
                // Subscribed only after loading, so a parent unloaded before this window loads
                // does not close it.
                if (ParentDocumentControl != null) ParentDocumentControl.Unloaded += parent_Unloaded;
            }
        }

        private void wnd_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            Close();
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // unregister event handler to avoid memory leak
            if (ParentDocumentControl != null)
            {
                ParentDocumentControl.ViewUpdated -= ParentDocumentControl_ViewUpdated;
                ParentDocumentControl.CursorPositionChanged -= ParentDocumentControl_CursorPositionChanged;
            }

            // Fixes missing documents in child documents due to delayed update:
            DocumentControl dc = docWindow as DocumentControl;
            if (dc != null)
                dc.Update(true);
        }

        /// <summary>
        /// Called every time when the document control sends a DocumentViewChanged-Event.
        /// (e.g. StackOperation)
        /// </summary>
        public virtual void DocumentViewChanged()
        {
        }

        /// <summary>
        /// Called every time when double clicked to this windiow.
        /// </summary>
        public virtual void MouseDoubleClick()
        {
            if (ParentDocumentControl == null) return;

            DocumentControl dcChild = DocumentControl;
            Point3D relCursorPosition = dcChild.CursorPosition; // = relative position
            // Flattens the child's X and Y into a row-major index within one xDim-wide plane; the
            // cast truncates any fraction.
            int xyPos = (int)(relCursorPosition.Y * dcChild.Document.xDim + relCursorPosition.X);
            // Stored before it is assigned to the parent, so a CursorPositionChanged raised for
            // this same position matches it and skips a redundant UpdateData.
            parentCursorPosition = ParentDocumentControl.CursorPosition;
            // Keeps the parent's X and Y and writes the flattened child position into Z, adding
            // one xDim*yDim plane per child Z step. With xDim 10, yDim 5 and child cursor (3,2,1):
            // 2*10+3 = 23, plus 1*50 gives 73.
            parentCursorPosition.Z = xyPos + (int)(relCursorPosition.Z * (dcChild.Document.xDim * dcChild.Document.yDim));
            ParentDocumentControl.CursorPosition = parentCursorPosition;
            ParentDocumentControl.Update(false);
            ParentDocumentControl.UpdateDocumentStatus();
        }

        private void docControl_DocumentViewChanged(DocumentControl sender, ViewBase view)
        {
            DocumentViewChanged();
        }

        private void parent_Unloaded(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void ParentDocumentControl_ViewUpdated()
        {
            UpdateData();
        }

        private void ParentDocumentControl_CursorPositionChanged(object sender, RoutedEventArgs e)
        {
            // Point3D compares by value, so only a cursor that differs from the one last pushed by
            // MouseDoubleClick triggers a refresh.
            if (parentCursorPosition != ParentDocumentControl.CursorPosition 
                && CursorPositionChangedAutoUpdate)
                UpdateData();
        }
    }
}
