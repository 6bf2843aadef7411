/*
 * Merges every document open in the active document control into one with Document.MergeDocuments,
 * then copies the merged frame data and x calibration into the document passed to Process. A null
 * document counts as success with nothing done. It returns false and leaves the document unchanged
 * when there is no DocumentControl, when it holds fewer than two documents, or when the merge
 * yields null.
 */
using PeldaRa.Document;

namespace Project.Merge
{
    public class Merge : PeldaRa.Library.PlugInSystem.PostprocessingBase
    {
        public Merge() : base() { }

        public override string Name { get => "Merge"; }
        public override string Description { get => "Merge Documents with Linearization"; }
        public override PeldaRa.Library.PlugInSystem.PlugInTab Tab { get => PeldaRa.Library.PlugInSystem.PlugInTab.Postprocessing; }
        public override string GroupName { get => "General"; }
        public override string PanelName { get => "panelFrames"; }
        public override System.Windows.Controls.Image Icon { get => GetImageFromResource("Project.images.merge.png"); }
        public override bool ShowName { get => false; }
        public override bool UseSmallImage { get => true; }

        public override bool Process(ref PeldaRa.Document.Document doc, bool showProcess = false)
        {
            if (doc == null)
                return true;

            if (PeldaRa.Library.Global.application.Document.ActiveDocumentControl == null)
                return false;

            PeldaRa.Controls.Document.DocumentControl documentControl =
                PeldaRa.Library.Global.application.Document.ActiveDocumentControl
                    as PeldaRa.Controls.Document.DocumentControl;

            if (documentControl == null)
                return false;

            if (documentControl.Documents.Count < 2)
                return false;

            Document docTemp = Document.MergeDocuments(documentControl.Documents);

            if (docTemp == null)
                return false;

            // The loop runs over doc's own frame count and reads docTemp at the same index, so the
            // merged document must have at least as many frames as doc.
            for (int index = 0; index < doc.Frames.Count; index++)
            {
                // Cloning the array keeps doc from sharing frame buffers with the temporary merged
                // document.
                doc.Frames[index].Data = (double[])docTemp.Frames[index].Data.Clone();
            }

            doc.xCalibration = docTemp.xCalibration.Clone();



            // The document's content now differs from its file, so the file is flagged to be saved
            // as new rather than overwritten.
            if (doc.DocFile != null)
                doc.DocFile.SaveAsNew = true;

            return true;
        }

        public override bool CheckDocument(Document doc)
        {
            return true;
        }
    }
}
