namespace PeldaRa.Library.PlugInSystem
{
    /// <summary>
    /// A document window that acquires (056's AcquisitionControl); acquisition plug-ins receive it.
    /// </summary>
    public interface IAcquisitionControl : IDocumentControl
    {
    }
}
