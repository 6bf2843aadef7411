// Process-wide state of this plug-in: whether the spectrograph library has been initialized.
namespace Driver.Spectrometer.Kymera
{
    internal static class Global
    {
        internal static bool isInitialized = false;
    }
}
