/*
 * Declares the shutter modes and the spectral units for laser safety. Each unit carries its
 * display label in a Description attribute.
 */
using System.ComponentModel;
using static System.Net.Mime.MediaTypeNames;

namespace BRARARIO.Hardware.PowerBoard.Devices
{ 
    public enum LaserSafetyShutterMode
    {
        Open,
        Closed,
        OpenForExposure,
        OpenForExperiment
    }

    public enum LaserSafetyUnit
    {
        [Description("nm")]
        Nanometer,
        [Description("cm-¹ abs")]
        absWavenumber,
        [Description("cm-¹ rel")]
        relWavenumber,

        [Description("eV")]
        ElectronVolt
    }
}
