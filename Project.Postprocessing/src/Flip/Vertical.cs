/*
 * A plug-in that mirrors every frame of a document vertically, in place. After flipping, it sets
 * SaveAsNew on the document's file when there is one. CheckDocument accepts only documents whose
 * yDim is greater than 1.
 */
using PeldaRa.Document;
using PeldaRa.Library.PlugInSystem;

namespace Project.Flip
{
    public class Vertical : PostprocessingBase
    {
        public Vertical() : base()
        {
        }

        public override string Name
        {
            get { return "Flip Vertical"; }
        }

        public override string Description
        {
            get { return "Flip Vertical"; }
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
            get { return GetImageFromResource("Project.images.shape_flip_vertical.png"); }
        }

        public override bool ShowName
        {
            get { return false; }
        }

        public override bool UseSmallImage
        {
            get { return true; }
        }

        public override bool Process(ref Document doc, bool showProcess = false)
        {
            // A null document counts as success, and nothing is changed.
            if (doc is null) return true;

            foreach (Frame frame in doc.Frames)
            {
                // A frame with yDim 1 stops the loop and returns false. Frames before it stay
                // flipped, and SaveAsNew is not set.
                if (frame.yDim == 1) return false;
                frame.FlipVertical();
            }
            if(doc.DocFile != null) doc.DocFile.SaveAsNew = true;

            return true;
        }

        public override bool CheckDocument(Document doc)
        {
            // This checks the document's yDim, while Process checks each frame's yDim separately.
            if (doc.yDim > 1)
                return true;
            else
                return false;
        }
    }
}
