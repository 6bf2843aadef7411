/*
 * Defines the position and time units that editors offer. Each unit has a Description label, and
 * two TimeUnit members have none.
 */
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using PeldaRa.Resources.Strings;

namespace PeldaRa.Controls.Editors
{
    #region Position
    public enum PositionUnit
    {
        [Description("µm")]
        micrometer = 0,
        [Description("mm")]
        millimeter = 1,
        [Description("cm")]
        centimeter = 2,
    }
    #endregion Position

    #region Time
    /// <summary>
    /// The names overlap with TimeUnitShortTime, but the numbers do not: microsecond is 0 here and
    /// 1 there. Casting between the two enums by value therefore changes the unit.
    /// </summary>
    public enum TimeUnit
    {
        [Description("µsec")]
        microsecond = 0,
        [Description("msec")]
        millisecond = 1,
        [Description("sec")]
        second = 2,
        [Description("min")]
        minute = 3,
        [Description("hour")]
        hour = 4,
        microSecondsGreaterEqualThanMilliSeconds = 5, microSecondsAndMilliSeconds = 6,   // exposure resolutions of the PvCam plug-in
    }

    /// <summary>
    /// This enum runs from nanosecond at 0 to millisecond at 2.
    /// </summary>
    public enum TimeUnitShortTime
    {
        [Description("ns")]
        nanosecond = 0,
        [Description("µs")]
        microsecond = 1,
        [Description("ms")]
        millisecond = 2,
    }
    #endregion
}
