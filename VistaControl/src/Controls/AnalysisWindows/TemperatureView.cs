/*
 * Shows the Temperature analysis of the parent document at the parent cursor's X position.
 * UpdateData wraps the parent document in an Analysis and, at background dispatcher priority,
 * builds the new document; equal x, y and z sizes swap only its frames into the current document
 * and refresh the view, otherwise the document is replaced and its display mode re-derived.
 */
using System.Windows;
using PeldaRa.Controls.Document;
using PeldaRa.Document;
using PeldaRa.Library;


namespace PeldaRa.Controls.AnalysisWindows
{
    public class TemperatureView : Document.ChildDocumentWindow
    {
        public TemperatureView() : base()
        {
        }

        public override void UpdateData()
        {
            if (ParentDocumentControl == null || ParentDocumentControl.Document == null || !ParentDocumentControl.Document.HasData) return;
            
            Analysis anal = new Analysis(ParentDocumentControl.Document, true);
            Dispatcher.BeginInvoke(new VoidDelegate(delegate()
            {
                PeldaRa.Document.Document newDoc = anal.CreateDocumentFromSource((int)ParentDocumentControl.CursorPosition.X, AnalysisType.Temperature);
                // Unlike the matching-size path in AnalysisWindow, the data label is not copied
                // here, so the existing one stays.
                if (DocumentControl.Document != null && newDoc.xDim == DocumentControl.Document.xDim && newDoc.yDim == DocumentControl.Document.yDim && newDoc.zDim == DocumentControl.Document.zDim)
                {
                    DocumentControl.Document.Frames = newDoc.Frames;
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
