/*
 * Declares a parameterless, void-returning delegate type for use in the Normalize namespace.
 */
namespace PeldaRa.PlugIns.Acquisition.CCD.Normalize
{
    using PeldaRa.Controls.Acquisition;
    using PeldaRa.Hardware.Detector;
    using PeldaRa.Hardware.Setup;
    using PeldaRa.Hardware.Spectrometer;
    using PeldaRa.Library;

    public delegate void VoidDelegate();
}
