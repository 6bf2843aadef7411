/*
 * Enumerations for spectrometer objects: connector kinds, front or side direction, and model
 * kinds, which also include a filter wheel, LS785 and a shutter.
 */
namespace PeldaRa.Designer.Objects
{
    public enum SpectrometerConnectorType
    {
        Connector,
        Slit
    }

    public enum SpectrometerDirection
    {
        Front,
        Side
    }

    public enum SpectrometerType
    {
        SP300,
        SP500,
        SP750,

        Filterwheel,
        LS785,
        Shutter,
    }
}
