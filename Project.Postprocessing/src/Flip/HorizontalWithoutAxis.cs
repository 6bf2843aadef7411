/*
 * A plug-in that mirrors every frame of a document horizontally, in place. After flipping, it sets
 * SaveAsNew on the document's file when there is one. CheckDocument accepts only documents whose
 * xDim is greater than 1.
 */
using PeldaRa.Document;
using PeldaRa.Library.PlugInSystem;

namespace Project.Flip
{
    public class HorizontalWithoutAxis : PostprocessingBase
    {
        public HorizontalWithoutAxis() : base()
        {
        }

        public override string Name
        {
            get { return "Flip Horizontal without axis"; }
        }

        public override string Description
        {
            get { return "Flip Horizontal without axis"; }
        }

        public override PlugInTab Tab
        {
            get { return PlugInTab.Postprocessing; }
        }

        public override string GroupName
        {
            get { return "General"; }
        }

        public override string PanelName
        {
            get { return "panel2"; }
        }

        public override System.Windows.Controls.Image Icon
        {
            get { return GetImageFromResource("Project.images.shape_flip_horizontal.png"); }
        }

        public override bool ShowName
        {
            get { return false; }
        }

        public override bool UseSmallImage
        {
            get { return true; }
        }

        /// <summary>
        /// Unlike Vertical, this plug-in overrides Behavior; it reports None, the base class default.
        /// </summary>
        public override PostprocessingBehavior Behavior
        {
            get { return PostprocessingBehavior.None; }
        }

        public override bool Process(ref Document doc, bool showProcess = false)
        {
            // A null document counts as success, and nothing is changed.
            if (doc is null) return true;

            foreach (Frame frame in doc.Frames)
            {
                // Every frame is flipped with no backup or progress, and showProcess is ignored.
                frame.FlipHorizontal();
            }
            // SaveAsNew is set only after all frames are flipped, and only if the document has a
            // file.
            if(doc.DocFile != null) doc.DocFile.SaveAsNew = true;

            return true;
        }

        public override bool CheckDocument(Document doc)
        {
            // An xDim of 1 or less is rejected, so a single-column document is never offered for
            // mirroring.
            if (doc.xDim > 1)
                return true;
            else
                return false;
        }
    }
}
