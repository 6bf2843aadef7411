/*
 * Shows a document derived from the parent document at the parent cursor's X position, using the
 * analysis type given at construction (Frame when none is given). UpdateData wraps the parent
 * document in an Analysis and then, at background dispatcher priority, builds the new document and
 * merges it into this window's DocumentControl.
 */
using System.Windows;
using PeldaRa.Controls.Document;
using PeldaRa.Document;
using PeldaRa.Library;

namespace PeldaRa.Controls.AnalysisWindows
{
    public class AnalysisWindow : Document.ChildDocumentWindow
    {
        private AnalysisType type = AnalysisType.Frame;

        public AnalysisWindow() : base()
        {
        }
        public AnalysisWindow(AnalysisType type)
            : base()
        {
            this.type = type;
        }

        public override void UpdateData()
        {
            // Without a parent, a parent document or data, the window keeps whatever it showed
            // before.
            if (ParentDocumentControl == null || ParentDocumentControl.Document == null || !ParentDocumentControl.Document.HasData) return;

            Analysis anal = new Analysis(ParentDocumentControl.Document, true);
            Dispatcher.BeginInvoke(new VoidDelegate(delegate()
            {
                PeldaRa.Document.Document newDoc = anal.CreateDocumentFromSource((int)ParentDocumentControl.CursorPosition.X, type);
                // With equal x, y and z sizes the current document object and view are kept and
                // only frames and data label are swapped; any size change replaces the document
                // and re-derives the display mode.
                if (DocumentControl.Document != null && newDoc.xDim == DocumentControl.Document.xDim && newDoc.yDim == DocumentControl.Document.yDim && newDoc.zDim == DocumentControl.Document.zDim)
                {
                    DocumentControl.Document.Frames = newDoc.Frames;
                    DocumentControl.Document.DataLabel = newDoc.DataLabel;
                    DocumentControl.CurrentView.UpdateData();
                }
                else
                {
                    DocumentControl.Document = newDoc;
                    DocumentControl.Update(DocumentControl.GetDisplayModeFromDocument(newDoc), true);
                }
            }), System.Windows.Threading.DispatcherPriority.Background, null);
            
        }
    }
}
