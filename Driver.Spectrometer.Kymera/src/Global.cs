namespace Driver.Spectrometer.Kymera
{
    /// <summary>
    /// Process-wide state of the plug-in: whether the spectrograph library has been initialized.
    /// </summary>
    internal static class Global
    {
        internal static bool isInitialized = false;
    }
}
