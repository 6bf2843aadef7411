/*
 * Channel and resolution choices. The Description text on each channel is what the settings
 * panel's channel list displays.
 */
using System.ComponentModel;

namespace Tektronix
{
    public enum eChannel
    {
        [Description("None")]
        None = 0,
        [Description("Channel 1")]
        CH1 = 1,
        [Description("Channel 2")]
        CH2 = 2,
        [Description("Channel 3")]
        CH3 = 3,
        [Description("Channel 4")]
        CH4 = 4,
        [Description("Math")]
        MATH = 5,
        [Description("Reference 1")]
        REF1 = 6,
        [Description("Reference 2")]
        REF2 = 7,
        [Description("Reference 3")]
        REF3 = 8,
        [Description("Reference 4")]
        REF4 = 9,
    }

    /// <summary>
    /// The settings panel only ever stores x500 or x10000, never None.
    /// </summary>
    public enum eResolution
    {
        None = 0,
        x500 = 1,
        x10000 = 2,
    }
}
