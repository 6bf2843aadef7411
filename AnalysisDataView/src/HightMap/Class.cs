/*
 * Turns each frame into the Z coordinate of its stored position and labels the result document as
 * z-Position in µm. GetValue gives 0 for frames without a position, and every call clears the
 * child documents of the destination document. The class hands one shared settings control to the
 * host.
 */
using PeldaRa.Library.PlugInSystem;
using PeldaRa.Document;

namespace Analysis.DataView.HightMap
{
    /// <summary>
    /// Klasse zur Erstellung einer z-Position anhand von Spektrometerdaten
    /// </summary>
    public class Class : AnalysisDataViewBase
    {
        private ClassControl control = new ClassControl();

        public Class()
        {            
        }

        public override string Name
        {
            get
            {
                return "Hightmap";
            }
        }

        public override AnalysisDataViewUIBase SettingsControl
        {
            get
            {
                return control;
            }
        }

        public override bool Init(Document parentDocument, int xPosRef)
        {
            return base.Init(parentDocument, xPosRef);
        }

        public override bool Exit(Document sourceDocument, Document resultDocument)
        {
            resultDocument.Label = "z-Position";
            resultDocument.DataLabel = "µm";
            return true;
        }

        public override double GetValue(Frame frame, int xPos, int yPos, int xDest, int yDest)
        {
            if (DestinationDocument != null) DestinationDocument.ChildDocuments.Clear();
            // A frame without a position yields 0, so it can't be told apart from a measured Z of
            // exactly zero.
            if (!frame.ValuePosition.HasValue) return 0;
            else return frame.ValuePosition.Value.Z;
        }
    }
}
