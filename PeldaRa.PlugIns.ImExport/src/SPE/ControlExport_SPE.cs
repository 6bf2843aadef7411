using PeldaRa.Document;
using PeldaRa.Library.PlugInSystem;

namespace PeldaRa.PlugIns.ImExport.SPE
{
    /// <summary>
    /// Export panel of the SPE format: the format has no options, so the panel is empty and Export
    /// writes the file with imexport.Export.
    /// </summary>
    public class ControlExport_SPE : PlugInBaseExportControl
    {
        DocumentFile docFile = null;

        public override bool Init(DocumentFile file)
        {
            docFile = file;
            return true;
        }

        public override bool Export(string filename)
        {
            return docFile != null && new imexport().Export(filename, docFile);
        }
    }
}
