namespace PeldaRa.Library.PlugInSystem
{
    /// <summary>
    /// A document window that acquires, such as AcquisitionControl; acquisition plug-ins receive it.
    /// </summary>
    public interface IAcquisitionControl : IDocumentControl
    {
    }
}
