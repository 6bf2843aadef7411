/*
 * Removes from the current document the frame at the active window's cursor Z position, then
 * redraws the window and flags the file to be saved as new. CheckDocument reports a document as
 * applicable only when it has more than one frame along z.
 */
namespace Project.Remove
{
    public class RemoveFrame : PeldaRa.Library.PlugInSystem.PostprocessingBase
    {
        public RemoveFrame() : base() { }

        public override string Name { get => "Remove Frame"; }
        public override string Description { get => "Removes the current frame from document"; }
        public override PeldaRa.Library.PlugInSystem.PlugInTab Tab { get => PeldaRa.Library.PlugInSystem.PlugInTab.Postprocessing; }
        public override string GroupName { get => "General"; }
        public override string PanelName { get => "panelFrames"; }
        public override System.Windows.Controls.Image Icon { get => GetImageFromResource("Project.images.RemoveFrame.png"); }
        public override bool ShowName { get => false; }
        public override bool UseSmallImage { get => true; }

        public override bool Process(ref PeldaRa.Document.Document doc, bool showProcess = false)
        {
            if (doc == null)
                return true;

            // With no active window there is no cursor position to pick a frame from, so the call
            // reports success without changing anything.
            PeldaRa.Library.PlugInSystem.IDocumentControl docControl = this.Application.UserInterface.GetActiveDocumentWindow();
            if (docControl == null)
                return true;

            // The Z cursor coordinate is truncated to an integer frame index, so a Z of 2.7
            // removes frame 2.
            int iActiveFrame = (int)docControl.CursorPosition.Z;

            doc.Frames.RemoveAt(iActiveFrame);

            docControl.Update(false);

            if (doc.DocFile != null)
                doc.DocFile.SaveAsNew = true;

            return true;
        }

        public override bool CheckDocument(PeldaRa.Document.Document doc)
        {
            // A zDim of 1 yields false and 2 or more yields true.
            if (doc.zDim > 1)
                return true;
            else
                return false;
        }
    }
}
