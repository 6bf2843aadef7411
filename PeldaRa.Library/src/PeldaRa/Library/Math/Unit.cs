/*
 * Measurement units for data axes. Each member has an explicit number, and its
 * DescriptionAttribute holds the short label used for display.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace PeldaRa.Library.Math
{
    public enum Unit
    {
        [Description("nm")]
        Nanometer = 0,
        /// <summary>
        /// Absolute and relative wavenumber share the cm-¹ symbol and are told apart only by the
        /// abs/rel suffix.
        /// </summary>
        [Description("cm-¹ abs")]
        absWavenumber = 1,
        [Description("cm-¹ rel")]
        relWavenumber = 2,
        [Description("eV")]
        ElectronVolt = 3,
        [Description("Manual"), ComVisible(false)]
        Manual = 4,
        [Description("Pixel")]
        Pixel = 5,
        [Description("µm")]
        Micrometer = 6,
        [Description("°")]
        Degrees = 7,
        [Description("°C")]
        C = 8,
        [Description("K")]
        K = 9,
        [Description("J")]
        Joule = 10,
        [Description("")]
        None = 11,
        [Description("cts")]
        cts = 12
    }
}
